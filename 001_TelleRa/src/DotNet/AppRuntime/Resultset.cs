/*
 * Holds the outcome of one app run: session, scheduled task and its version, user, database ID,
 * save date, sync URLs and each step's ResultValue. It turns that outcome to and from bytes
 * through MFSerializer. Step values sit in a case-insensitive dictionary, and a separate list
 * keeps the order in which steps got values. Serialize walks that list, so the list and the
 * dictionary must hold the same names. The MFSerializer constructor reads the fields in exactly
 * the order Serialize pushes them. Dispose or, failing that, the finalizer releases the native
 * pointer once.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
     /// <summary>
     /// The results of one run of an app: the value of each step that has one, who made them,
     /// when, for which app and where they are sent.
     /// </summary>
     public partial class Resultset : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native resultset released by DisposeMFNativeObjects; null means there is nothing to
          /// free.
          /// </summary>
          internal unsafe TelleRa.AppRuntime.Resultset* resultset;
          internal string sessionID;
          internal long scheduledTaskID;
          internal long scheduledTaskVersion;
          internal long userID;
          internal string masterDBID;
          internal DateTime saveDate;
          /// <summary>
          /// Kept private and handed out only as a copy through SyncURLs.
          /// </summary>
          internal List<string> syncURLs = new List<string>();
          /// <summary>
          /// Serialize writes values in this order and looks each name up in values, so every name
          /// here must also be a key there.
          /// </summary>
          internal List<string> stepNames = new List<string>();
          /// <summary>
          /// Keys ignore case: "Qty" and "qty" reach the same step's value.
          /// </summary>
          internal Dictionary<string, ResultValue> values = new Dictionary<string, ResultValue>(StringComparer.OrdinalIgnoreCase);

          public string SessionID { get { return sessionID; } }
          public long ScheduledTaskID { get { return scheduledTaskID; } }
          public long ScheduledTaskVersion { get { return scheduledTaskVersion; } }
          public long UserID { get { return userID; } }
          public string MasterDBID { get { return masterDBID; } }
          public DateTime SaveDate { get { return saveDate; } }
          /// <summary>
          /// A new list on each read, so a caller adding or removing URLs does not change this
          /// resultset.
          /// </summary>
          public List<string> SyncURLs { get { return new List<string>(syncURLs); } }

          /// <summary>
          /// The steps that have a value, in the order they were given one.
          /// </summary>
          public string[] StepsWithResults
          {
               get { return stepNames.ToArray(); }
          }

          /// <summary>
          /// The size of the resultset as it is saved and sent.
          /// </summary>
          public long SizeInBytes
          {
               // Serializes the whole resultset on every read, so the cost grows with the number
               // and size of step values.
               get { return MFSerializer.Serialize(this).LongLength; }
          }

          public bool HasResultForStep(string StepName)
          {
               return values.ContainsKey(StepName);
          }

          public ResultValue GetResultValue(string StepName)
          {
               ResultValue value;
               // A step without a value gives null rather than an exception.
               return values.TryGetValue(StepName, out value) ? value : null;
          }

          public void Serialize(MFSerializer Serializer)
          {
               // The version byte comes first; the MFSerializer constructor reads it first, before
               // any field.
               Serializer.PushByte(1);  //Version
               Serializer.PushString(sessionID);
               Serializer.PushInt64(scheduledTaskID);
               Serializer.PushInt64(scheduledTaskVersion);
               Serializer.PushInt64(userID);
               Serializer.PushString(masterDBID);
               Serializer.PushDate(saveDate);
               Serializer.PushListSequentially(syncURLs);
               // The count precedes the name/value pairs so the reader knows how many pairs to
               // read.
               Serializer.PushInt32(stepNames.Count);
               foreach (string stepName in stepNames)
               {
                    Serializer.PushString(stepName);
                    // Throws KeyNotFoundException if a name in stepNames has no entry in values.
                    Serializer.PushObject(values[stepName]);
               }
          }

          internal Resultset(MFSerializer Serializer)
          {
               // Each Get here mirrors a Push in Serialize, in the same order; changing one side
               // means changing the other.
               byte version = Serializer.GetByte();
               sessionID = Serializer.GetString();
               scheduledTaskID = Serializer.GetInt64();
               scheduledTaskVersion = Serializer.GetInt64();
               userID = Serializer.GetInt64();
               masterDBID = Serializer.GetString();
               saveDate = Serializer.GetDate();
               syncURLs = Serializer.GetListSequentially<string>();
               int count = Serializer.GetInt32();
               for (int i = 0; i < count; i++)
               {
                    string stepName = Serializer.GetString();
                    stepNames.Add(stepName);
                    // Assignment rather than Add: a later name equal to an earlier one apart from
                    // case replaces its value, while stepNames keeps both entries.
                    values[stepName] = Serializer.GetObject<ResultValue>();
               }
          }

          ~Resultset()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native Resultset object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               // After the first release the field is null, so a second Dispose or the finalizer
               // does nothing.
               if (this.resultset != null)
               {
                    NativeHelper.Destroy_Resultset(resultset);
                    NativeHelper.Dispose_Resultset(resultset);
                    resultset = null;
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
               // The native object is already freed, so the finalizer has nothing left to do.
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
