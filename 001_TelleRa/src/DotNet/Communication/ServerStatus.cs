using System;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.AppRuntime;

namespace TelleRa.DotNet.Communication
{
     /// <summary>
     /// Wraps a native server status and frees it on disposal or finalization.
     /// </summary>
     public class ServerStatus : MFISerialize, IDisposable
     {
          unsafe TelleRa.Communication.ServerStatus* serverStatus;

          ~ServerStatus()
          {
               Dispose(false);
          }

          unsafe private void DisposeMFNativeObjects()
          {
               if (this.serverStatus != null)
               {
                    // Destroy precedes Dispose. The field is cleared after both so a second call
                    // does nothing.
                    NativeHelper.Destroy_ServerStatus(this.serverStatus);
                    NativeHelper.Dispose_ServerStatus(this.serverStatus);
                    this.serverStatus = null;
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
