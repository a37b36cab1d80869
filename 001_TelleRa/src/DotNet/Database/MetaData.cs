/*
 * Owns a native MetaData object and two caches of ObjectInfo keyed by long. Dispose or the
 * finalizer releases the native object once and drops both caches.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;

namespace TelleRa.DotNet.Database
{
     public class MetaData : IDisposable
     {
          unsafe TelleRa.Database.MetaData* metaData;
          /// <summary>
          /// Cache of ObjectInfo by long key; cleared to null on release.
          /// </summary>
          private Dictionary<long, ObjectInfo> cacheObjectsNoColumns;
          /// <summary>
          /// Second cache of ObjectInfo by long key; also cleared to null on release.
          /// </summary>
          private Dictionary<long, ObjectInfo> cacheObjects;

          ~MetaData()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native MetaData object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (this.metaData != null)
               {
                    // The field is cleared before the native calls, so a throwing release is not
                    // attempted again for the same pointer.
                    TelleRa.Database.MetaData* tempPointer = metaData;
                    metaData = null;
                    NativeHelper.Destroy_MetaData(tempPointer);
                    NativeHelper.Dispose_MetaData(tempPointer);
               }

               // The caches are dropped even when there was no native object to free.
               cacheObjects = null;
               cacheObjectsNoColumns = null;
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
