using System;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Sync
{
     /// <summary>
     /// Encapsulate a complete sync payload. It's a collection of segments.
     /// </summary>
     public partial class Payload : IDisposable
     {
          unsafe TelleRa.Sync.Payload* payload;
          /// <summary>
          /// Held alongside the native payload.
          /// </summary>
          DBConnection dbConnection;

          ~Payload()
          {
               Dispose(false);
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               // When reached from the finalizer, other managed objects such as dbConnection may
               // already be finalized.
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
