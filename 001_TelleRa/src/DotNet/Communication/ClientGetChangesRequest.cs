/*
 * Wraps a native ClientGetChangesRequest pointer and frees it once, whether through Dispose or the
 * finalizer.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    public class ClientGetChangesRequest : IDisposable
    {
        // Native ClientGetChangesRequest
        unsafe TelleRa.Communication.ClientGetChangesRequest* clientGetChangesRequest = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.ClientGetChangesRequest* local_clientGetChangesRequest = clientGetChangesRequest;
            // A null pointer means already released; otherwise DeleteClientGetChangesRequest runs
            // first and NativeHeap.Delete then returns the block.
            if (local_clientGetChangesRequest != null)
            {
                // destroy native ClientGetChangesRequest

                CommunicationNative.DeleteClientGetChangesRequest(local_clientGetChangesRequest);
                NativeHeap.Delete(local_clientGetChangesRequest);
                // Clearing the field after both deletes prevents a second release from the
                // finalizer.
                clientGetChangesRequest = null;
            }
        }

        ~ClientGetChangesRequest()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag does not change what is released.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // The finalizer would only find a null pointer after Dispose, so it is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
