using System;
using TelleRa.DotNet.Serialization;
using System.Data.Common;

namespace TelleRa.DotNet.Database
{
     /// <summary>
     /// Interface to the native ItemEntry class. This class stores a full entry in a database table
     /// </summary>
     public partial class ItemEntry : MFISerialize, IDisposable
     {   
          /// <summary>
          /// Native entry owned by this wrapper. It is freed on disposal.
          /// </summary>
          internal unsafe TelleRa.Database.ItemEntry* itemEntry;
          private ObjectInfo objectInfoWrapper = null;

          ~ItemEntry()
          {
               Dispose(false);
          }

          /// <summary>
          /// Adopts Item without copying it. This wrapper frees it on disposal, so the caller must
          /// not free it as well.
          /// </summary>
          private unsafe ItemEntry(TelleRa.Database.ItemEntry* Item)
          {
               this.itemEntry = Item;
          }

          /// <summary>
          /// Deallocates the native object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (itemEntry != null)
               {
                    // The field is cleared before the native calls, so repeated disposal skips
                    // them. Destroy runs before Dispose on the same pointer.
                    TelleRa.Database.ItemEntry* tempPointer = itemEntry;
                    itemEntry = null;
                    NativeHelper.Destroy_ItemEntry(tempPointer);
                    NativeHelper.Dispose_ItemEntry(tempPointer);
               }
               // The cached ObjectInfo wrapper is dropped on every disposal, even when the native
               // pointer was already null.
               objectInfoWrapper = null;
          }

          /// <summary>
          /// Contains the number of columns (or fields) in this item
          /// </summary>
          public unsafe int ColumnCount
          {
               get { return columns.Count; }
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
