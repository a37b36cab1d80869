/*
 * Wraps a native EndTransactionRequest pointer and releases it once, from Dispose or the
 * finalizer.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    public class EndTransactionRequest : IDisposable
    {
        // Native EndTransactionRequest
        unsafe TelleRa.Communication.EndTransactionRequest* endTransactionRequest = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.EndTransactionRequest* local_endTransactionRequest = endTransactionRequest;
            // Release is a single DeleteEndTransactionRequest call, with no NativeHeap.Delete
            // after it; a null pointer means it has already happened.
            if (local_endTransactionRequest != null)
            {
                // destroy native EndTransactionRequest

                CommunicationNative.DeleteEndTransactionRequest(local_endTransactionRequest);
                // Clearing the field makes every later call skip the delete.
                endTransactionRequest = null;
            }
        }

        ~EndTransactionRequest()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is not consulted, so both paths release the same way.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Explicit disposal leaves nothing for the finalizer, so it is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
