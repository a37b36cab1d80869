/*
 * Keeps an ordered list of screen layouts that can be added, removed, indexed and saved to bytes.
 * Serialize writes a version byte and then the layouts one after another, and the MFSerializer
 * constructor reads them back in the same order. A process-wide counter hands out IDs for loaded
 * layouts, pages and views. A native collection pointer is freed once through Dispose or the
 * finalizer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Serialization;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
     /// <summary>
     /// Contains a collection of screen layouts.
     /// </summary>
     public class MFScreenLayoutCollection : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native collection freed in DisposeMFNativeObjects.
          /// </summary>
          internal unsafe TelleRa.ScreenDesign.MFScreenLayoutCollection* layoutCollection;
          private List<MFScreenLayout> layouts = new List<MFScreenLayout>();
          /// <summary>
          /// Static, so one counter serves every collection in the process; it starts at 0.
          /// </summary>
          private static long lastInternalID;

          public MFScreenLayoutCollection()
          {
          }

          /// <summary>
          /// A number that identifies a layout, page or view while it is loaded.
          /// </summary>
          internal static long NewInternalID()
          {
               // Atomic across threads: the first call returns 1, the next 2, and no two calls get
               // the same number.
               return Interlocked.Increment(ref lastInternalID);
          }

          public uint Count
          {
               // Never negative, since List.Count is not.
               get { return (uint)layouts.Count; }
          }

          public MFScreenLayout this[uint Index]
          {
               // Index beyond the last layout makes the list throw ArgumentOutOfRangeException.
               get { return layouts[(int)Index]; }
          }

          /// <summary>
          /// Adds a layout with one empty page at the end.
          /// </summary>
          public void Add(ScreenLayoutType TargetDevice, List<uint> TargetLCIDs, List<string> TargetSystemTags, string Name, bool ServerSideOnly)
          {
               layouts.Add(new MFScreenLayout(TargetDevice, TargetLCIDs, TargetSystemTags, Name, ServerSideOnly));
          }

          public void RemoveAt(uint Index)
          {
               // Later layouts shift down one index.
               layouts.RemoveAt((int)Index);
          }

          /// <summary>
          /// The names of the pages of all layouts.
          /// </summary>
          public string[] GetPageNames()
          {
               // Names are listed layout by layout, pages in order within each layout; the same
               // name appearing twice is kept twice.
               List<string> names = new List<string>();
               foreach (MFScreenLayout layout in layouts)
                    for (uint i = 0; i < layout.PageCount; i++)
                         names.Add(layout[i].Name);
               return names.ToArray();
          }

          public static MFScreenLayoutCollection LoadFromBytes(byte[] Bytes)
          {
               return MFSerializer.Deserialize<MFScreenLayoutCollection>(Bytes);
          }

          public byte[] SaveToBytes()
          {
               return MFSerializer.Serialize(this);
          }

          public void Serialize(MFSerializer Serializer)
          {
               Serializer.PushByte(1);  //Version
               // A version byte, then the layouts one after another.
               Serializer.PushListSequentially(layouts);
          }

          internal MFScreenLayoutCollection(MFSerializer Serializer)
          {
               byte version = Serializer.GetByte();
               // Replaces the empty list the field initializer created with the layouts read.
               layouts = Serializer.GetListSequentially<MFScreenLayout>();
          }

          ~MFScreenLayoutCollection()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (this.layoutCollection != null)
               {
                    // Two native calls release the collection; the field is then cleared so a
                    // second call does nothing.
                    NativeHelper.Dispose_LayoutCollection(layoutCollection);
                    NativeHelper.Delete_LayoutCollection(layoutCollection);
                    layoutCollection = null;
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
