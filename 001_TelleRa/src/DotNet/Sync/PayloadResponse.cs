using System;

namespace TelleRa.DotNet.Sync
{
     /// <summary>
     /// Encapsulates a complete response after processing the Payload Request.
     /// </summary>
     public class PayloadResponse : IDisposable
     {
          /// <summary>
          /// Pointer to the native response
          /// </summary>
          internal unsafe TelleRa.Sync.ClientPayloadResponse* response;

          ~PayloadResponse()
          {
               Dispose(false);
          }

          /// <summary>
          /// Frees the native response at most once. The field is cleared after both calls.
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (response != null)
               {
                    // Destroy precedes Dispose on the same pointer.
                    NativeHelper.Destroy_ClientPayloadResponse(response);
                    NativeHelper.Dispose_ClientPayloadResponse(response);
                    response = null;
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
