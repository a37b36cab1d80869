/*
 * Owns three native objects for one sync segment: a data store, a DBID and a sync date. The
 * constructor creates them, and DisposeMFNativeObjects frees each one that is not null. Release
 * runs once, from Dispose or else from the finalizer.
 */
using System;

using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Sync
{
     public class PayloadSegment : IDisposable
     {
          /// <summary>
          /// Native data store, created as an MFString in the constructor.
          /// </summary>
          internal unsafe NativeLayouts.NativeDataStore* dataStore;
          /// <summary>
          /// Native DBID created in the constructor.
          /// </summary>
          internal unsafe NativeLayouts.NativeDbId* dbid;
          /// <summary>
          /// Native date created in the constructor.
          /// </summary>
          internal unsafe MFDateTime* syncDate;

          /// <summary>
          /// Create an empty PayloadSegment instance
          /// </summary>
          internal unsafe PayloadSegment()
          {
               // Each field starts null, so if a later allocation throws, release frees only the
               // objects already made.
               dataStore = null;
               dbid = null;
               syncDate = null;

               // Create a data store for the PayloadSegment
               dataStore = NativeHelper.MFString_new();

               // Create a DBID for the PayloadSegment
               dbid = NativeHelper.DBID_new();

               // Create an MFDateTime for the PayloadSegment
               syncDate = NativeHelper.MFDateTime_new(0);
          }

          ~PayloadSegment()
          {
               Dispose(false);
          }

          unsafe void DisposeMFNativeObjects()
          {
               // Each object is checked and cleared on its own, so one missing object does not
               // stop the others from being freed.
               if (this.dataStore != null)
               {
                    NativeHelper.Destroy_DataStore((NativeLayouts.NativeLaurel*)dataStore);
                    NativeHelper.Dispose_Segment(dataStore);
                    dataStore = null;
               }

               if (this.dbid != null)
               {
                    NativeHelper.Destroy_DBID(dbid);
                    NativeHelper.Dispose_DBID(dbid);
                    dbid = null;
               }

               // The sync date is released with a single call.
               if (this.syncDate != null)
               {
                    NativeHelper.Destroy_SyncDate(syncDate);
                    syncDate = null;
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
