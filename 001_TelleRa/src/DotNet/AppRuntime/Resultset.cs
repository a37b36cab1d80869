using System;

namespace TelleRa.DotNet.AppRuntime
{
     public class Resultset : IDisposable
     {
          /// <summary>
          /// Native result set owned by this wrapper. It is null after disposal.
          /// </summary>
          internal unsafe TelleRa.AppRuntime.Resultset* resultset;

          ~Resultset()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native Resultset object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (this.resultset != null)
               {
                    // Destroy then Dispose. The field is cleared afterwards so a repeated disposal
                    // skips both.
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
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
