/*
 * Holds a native criteria object and frees it once, through Dispose or the finalizer, using the
 * standard disposable pattern.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Database
{
     public partial class MFCriteria : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native criteria; null after release.
          /// </summary>
          internal unsafe TelleRa.Database.MFCriteria* criteria;

          ~MFCriteria()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native MFCriteria object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (this.criteria != null)
               {
                    // The field is cleared before the native calls, so if they throw, a later
                    // Dispose or the finalizer will not release the same pointer again.
                    TelleRa.Database.MFCriteria* tempPointer = criteria;
                    criteria = null;
                    NativeHelper.Destroy_MFCriteria(tempPointer);
                    NativeHelper.Dispose_MFCriteria(tempPointer);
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
               // Finalization is skipped because the native object is already freed.
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
