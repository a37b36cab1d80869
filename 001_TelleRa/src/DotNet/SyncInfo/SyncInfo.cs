using System;

namespace TelleRa.DotNet.SyncInfo
{
     /// <summary>
     /// Contains whether and what kind of object information was stored. This is applicable 
     /// for objects that exist in two environments, where one version is updated and later synced 
     /// down to the appliance version of the same object, e.g., an application or object definition
     /// </summary>
     public class SyncInfo : IDisposable
     {
          /// <summary>
          /// Native sync info owned by this wrapper. It is null after disposal.
          /// </summary>
          unsafe TelleRa.SyncInfo.SyncInfo* syncInfo;
     
          /// <summary>
          /// Adopts NativePointer without copying. This wrapper frees it, so the caller must not.
          /// </summary>
          unsafe private SyncInfo(TelleRa.SyncInfo.SyncInfo* NativePointer)
          {
               this.syncInfo = NativePointer;
          }

          ~SyncInfo()
          {
               Dispose(false);
          }

          unsafe private void DisposeMFNativeObjects()
          {
               if (syncInfo != null)
               {
                    // Destroy precedes Dispose. The field is cleared after both, so further
                    // disposals skip them.
                    NativeHelper.Destroy_SyncInfo(syncInfo);
                    NativeHelper.Dispose_SyncInfo(syncInfo);
                    this.syncInfo = null;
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
