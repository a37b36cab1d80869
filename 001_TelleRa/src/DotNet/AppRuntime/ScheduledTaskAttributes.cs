/*
 * Carries the settings an app is deployed with and round-trips them through SaveToBytes and
 * LoadFromBytes. Serialize writes a version byte, then seven optional strings, each behind a
 * presence flag. After them come the image, the timer interval and an optional nested
 * WorkflowAuthoringAttributes. The MFSerializer constructor reads the same sequence back, so the
 * two must change together. The public constructors fill the managed fields. The pointer
 * constructors only hold a native object, which Dispose or the finalizer frees once.
 */
using System;
using System.Drawing;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
     /// <summary>
     /// The attributes an app is deployed with: the steps that show sync state, messages and
     /// errors, its timer, image, licence key, the version it was last validated on and its
     /// workflow authoring attributes.
     /// </summary>
     public class ScheduledTaskAttributes : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native attributes set only by the pointer constructors; DisposeMFNativeObjects frees
          /// them.
          /// </summary>
          private unsafe TelleRa.AppRuntime.ScheduledTaskAttributes* taskAttributes;
          WorkflowAuthoringAttributes authoringAttributes;
          private string syncStatusStep;
          private string syncMessageStep;
          private string errorStep;
          private string lastValidatedVersion;
          private string customerLicenseKey;
          private Bitmap image;
          private string timerStep;
          private uint timerIntervalSeconds;
          private string messageStep;

          public ScheduledTaskAttributes()
          {
          }

          /// <summary>
          /// Image and AuthoringAttributes are stored as references, not copied, so later changes
          /// to those objects show through this instance.
          /// </summary>
          public ScheduledTaskAttributes(string SyncStatusStep, string SyncMessageStep, string ErrorStep, string LastValidatedVersion, string CustomerLicenseKey,
               Bitmap Image, string TimerStep, uint TimerIntervalSeconds, WorkflowAuthoringAttributes AuthoringAttributes, string MessageStep)
          {
               syncStatusStep = SyncStatusStep;
               syncMessageStep = SyncMessageStep;
               errorStep = ErrorStep;
               lastValidatedVersion = LastValidatedVersion;
               customerLicenseKey = CustomerLicenseKey;
               image = Image;
               timerStep = TimerStep;
               timerIntervalSeconds = TimerIntervalSeconds;
               authoringAttributes = AuthoringAttributes;
               messageStep = MessageStep;
          }

          public static ScheduledTaskAttributes LoadFromBytes(byte[] Bytes)
          {
               // Reverse of SaveToBytes.
               return MFSerializer.Deserialize<ScheduledTaskAttributes>(Bytes);
          }

          public byte[] SaveToBytes()
          {
               return MFSerializer.Serialize(this);
          }

          public string SyncStatusStep { get { return syncStatusStep; } }
          public string SyncMessageStep { get { return syncMessageStep; } }
          public string ErrorStep { get { return errorStep; } }
          public string LastValidatedVersion { get { return lastValidatedVersion; } }
          public string CustomerLicenseKey { get { return customerLicenseKey; } }
          public Bitmap Image { get { return image; } }
          public string TimerStep { get { return timerStep; } }
          public uint TimerIntervalSeconds { get { return timerIntervalSeconds; } }
          public WorkflowAuthoringAttributes AuthoringAttributes { get { return authoringAttributes; } }
          public string MessageStep { get { return messageStep; } }

          public void Serialize(MFSerializer Serializer)
          {
               Serializer.PushByte(1);  //Version
               // The step names may be missing; each is preceded by whether it is there.
               foreach (string text in new string[] { syncStatusStep, syncMessageStep, errorStep, lastValidatedVersion, customerLicenseKey, timerStep, messageStep })
               {
                    // The string is pushed even when null, and the reader always reads it before
                    // applying the flag, so the two sides stay in step.
                    Serializer.PushBoolean(text != null);
                    Serializer.PushString(text);
               }
               // The image is written without a presence flag of its own.
               Serializer.PushImage(image);
               // Written as Int32: 3,000,000,000 travels as -1,294,967,296, and the cast back to
               // uint in the constructor restores 3,000,000,000.
               Serializer.PushInt32((int)timerIntervalSeconds);
               // The nested attributes follow only when this flag is true; the reader checks the
               // same flag before reading them.
               Serializer.PushBoolean(authoringAttributes != null);
               if (authoringAttributes != null)
                    Serializer.PushObject(authoringAttributes);
          }

          internal ScheduledTaskAttributes(MFSerializer Serializer)
          {
               byte version = Serializer.GetByte();
               // Seven slots, matching the seven strings of the array in Serialize, in the same
               // order.
               string[] texts = new string[7];
               for (int i = 0; i < texts.Length; i++)
               {
                    bool present = Serializer.GetBoolean();
                    texts[i] = Serializer.GetString();
                    // An absent string becomes null whatever text was read for its slot.
                    if (!present)
                         texts[i] = null;
               }
               // Slot order matches the array order in Serialize: sync status, sync message,
               // error, validated version, licence key, timer, message.
               syncStatusStep = texts[0];
               syncMessageStep = texts[1];
               errorStep = texts[2];
               lastValidatedVersion = texts[3];
               customerLicenseKey = texts[4];
               timerStep = texts[5];
               messageStep = texts[6];
               image = Serializer.GetImage();
               // Casting back to uint undoes the Int32 cast in Serialize.
               timerIntervalSeconds = (uint)Serializer.GetInt32();
               if (Serializer.GetBoolean())
                    authoringAttributes = Serializer.GetObject<WorkflowAuthoringAttributes>();
          }

          internal unsafe ScheduledTaskAttributes(ref TelleRa.AppRuntime.ScheduledTaskAttributes Attributes)
          {
               // Attributes is pinned so its address stays fixed during the native call; only the
               // pointer returned by Dup_ScheduledTaskAttributes is kept and later freed.
               fixed (TelleRa.AppRuntime.ScheduledTaskAttributes* source = &Attributes)
               {
                    this.taskAttributes = NativeHelper.Dup_ScheduledTaskAttributes(source);
               }
          }

          private unsafe ScheduledTaskAttributes(TelleRa.AppRuntime.ScheduledTaskAttributes* NewAttributes)
          {
               // Takes the given native object as is; Dispose will free it.
               this.taskAttributes = NewAttributes;
          }

          ~ScheduledTaskAttributes()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native ScheduledTaskAttributes object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               // The null check plus clearing the field make a second release do nothing.
               if (taskAttributes != null)
               {
                    NativeHelper.Destroy_ScheduledTaskAttributes(taskAttributes);
                    NativeHelper.Dispose_ScheduledTaskAttributes(taskAttributes);
                    taskAttributes = null;
               }
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               DisposeMFNativeObjects();
          }
          public void Dispose()
          {
               Dispose(true);
               // The native object is already freed, so finalization is skipped.
               GC.SuppressFinalize(this);
          }
          #endregion
     }

}
