/*
 * Holds the attributes stored with a step and round-trips them through SaveToBytes and
 * LoadFromBytes. Serialize writes a version byte, then five optional objects: the default, minimum
 * and maximum values and the list and grid definitions. Each object sits behind a presence flag.
 * Then come group name and format, each with a flag, followed by the web flag, two colours and
 * bold. The MFSerializer constructor reads them back in the same order. A native StepAttributes
 * pointer, held only by the pointer constructors, is freed once by Dispose or the finalizer.
 */
using System;
using System.Drawing;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
     /// <summary>
     /// The attributes of a step kept with it: default, minimum and maximum values, the list or
     /// grid definition, its group, format and look.
     /// </summary>
     public class StepAttributesBase : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native attributes set only by the pointer constructors and freed in
          /// DisposeMFNativeObjects.
          /// </summary>
          private unsafe TelleRa.AppRuntime.StepAttributes* stepAttributes;
          private ResultValue defaultValue;
          private ResultValue minValue;
          private ResultValue maxValue;
          private ListDefinition listDefinition;
          private GridDefinition gridDefinition;
          private string groupName;
          private string format;
          private bool webSetAllowed;
          /// <summary>
          /// Color.Empty stands for no colour chosen; it is written and read back like any other
          /// colour.
          /// </summary>
          private Color foreColor = Color.Empty;
          private Color backColor = Color.Empty;
          private bool bold;

          public StepAttributesBase()
          {
          }

          /// <summary>
          /// Reads attributes saved with SaveToBytes. They carry all their values, so the step's
          /// record is not read.
          /// </summary>
          public static StepAttributesBase LoadFromBytes(byte[] Bytes, MFRecord RecordInfo)
          {
               return MFSerializer.Deserialize<StepAttributesBase>(Bytes);
          }

          public byte[] SaveToBytes()
          {
               return MFSerializer.Serialize(this);
          }

          /// <summary>
          /// Every property is a plain read/write pass-through with no validation; the values are
          /// checked only when serialized.
          /// </summary>
          public ResultValue DefaultValue { get { return defaultValue; } set { defaultValue = value; } }
          public ResultValue MinValue { get { return minValue; } set { minValue = value; } }
          public ResultValue MaxValue { get { return maxValue; } set { maxValue = value; } }
          public ListDefinition ListDefinition { get { return listDefinition; } set { listDefinition = value; } }
          public GridDefinition GridDefinition { get { return gridDefinition; } set { gridDefinition = value; } }
          public string GroupName { get { return groupName; } set { groupName = value; } }
          public string Format { get { return format; } set { format = value; } }
          public bool WebSetAllowed { get { return webSetAllowed; } set { webSetAllowed = value; } }
          public Color ForeColor { get { return foreColor; } set { foreColor = value; } }
          public Color BackColor { get { return backColor; } set { backColor = value; } }
          public bool Bold { get { return bold; } set { bold = value; } }

          public void Serialize(MFSerializer Serializer)
          {
               Serializer.PushByte(1);  //Version
               // Each value that may be missing is preceded by whether it is there.
               foreach (MFISerialize item in new MFISerialize[] { defaultValue, minValue, maxValue, listDefinition, gridDefinition })
               {
                    Serializer.PushBoolean(item != null);
                    // An object is written only when present, whereas groupName and format below
                    // write their string either way.
                    if (item != null)
                         Serializer.PushObject(item);
               }
               // The string follows even when null, and the reader discards it when the flag is
               // false.
               Serializer.PushBoolean(groupName != null);
               Serializer.PushString(groupName);
               Serializer.PushBoolean(format != null);
               Serializer.PushString(format);
               // Web flag, colours and bold are always written, with no presence flag.
               Serializer.PushBoolean(webSetAllowed);
               Serializer.PushColor(foreColor);
               Serializer.PushColor(backColor);
               Serializer.PushBoolean(bold);
          }

          internal StepAttributesBase(MFSerializer Serializer)
          {
               // Read first to move past the version byte; the fields follow in Serialize's order.
               byte version = Serializer.GetByte();
               // Each object is read only when its flag is true, matching Serialize skipping
               // absent ones.
               if (Serializer.GetBoolean())
                    defaultValue = Serializer.GetObject<ResultValue>();
               if (Serializer.GetBoolean())
                    minValue = Serializer.GetObject<ResultValue>();
               if (Serializer.GetBoolean())
                    maxValue = Serializer.GetObject<ResultValue>();
               if (Serializer.GetBoolean())
                    listDefinition = Serializer.GetObject<ListDefinition>();
               if (Serializer.GetBoolean())
                    gridDefinition = Serializer.GetObject<GridDefinition>();
               bool hasGroupName = Serializer.GetBoolean();
               groupName = Serializer.GetString();
               // A missing group name is restored as null, not as the string that was read.
               if (!hasGroupName)
                    groupName = null;
               bool hasFormat = Serializer.GetBoolean();
               format = Serializer.GetString();
               // Same rule as group name: the read string is dropped when the flag says absent.
               if (!hasFormat)
                    format = null;
               webSetAllowed = Serializer.GetBoolean();
               // Colours are read back in the order they were pushed: fore, then back.
               foreColor = Serializer.GetColor();
               backColor = Serializer.GetColor();
               bold = Serializer.GetBoolean();
          }

          internal unsafe StepAttributesBase(ref TelleRa.AppRuntime.StepAttributes Attributes)
          {
               // Pins Attributes for the native call and keeps only the returned pointer, which
               // Dispose later frees.
               fixed (TelleRa.AppRuntime.StepAttributes* source = &Attributes)
               {
                    this.stepAttributes = NativeHelper.Dup_StepAttributes(source);
               }
          }

          private unsafe StepAttributesBase(TelleRa.AppRuntime.StepAttributes* NewAttributes)
          {
               // Takes ownership of the given native object; Dispose will free it.
               this.stepAttributes = NewAttributes;
          }

          ~StepAttributesBase()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native StepAttributes object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               // The field is cleared after release, so later calls do nothing.
               if (stepAttributes != null)
               {
                    NativeHelper.Destroy_StepAttributes(stepAttributes);
                    NativeHelper.Dispose_StepAttributes(stepAttributes);
                    stepAttributes = null;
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
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
