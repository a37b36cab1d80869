using System;

namespace TelleRa.DotNet
{
     public class MFOperandCompare : IDisposable
     {
          unsafe TelleRa.MFOperandCompare* opCompare;

          ~MFOperandCompare()
          {
               Dispose(false);
          }

          unsafe void DisposeMFNativeObjects()
          {
               if (opCompare != null)
               {
                    // Destroy runs before Delete on the same pointer.
                    NativeHelper.Destroy_MFOperandCompare(opCompare);
                    NativeHelper.MF_OperandCompare_Delete(opCompare);
                    // Cleared last, so a second disposal finds null and does nothing.
                    opCompare = null;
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
