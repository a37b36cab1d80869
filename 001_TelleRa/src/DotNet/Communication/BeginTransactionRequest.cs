/*
 * Wraps a native BeginTransactionRequest pointer and frees it once, whether Dispose or the
 * finalizer gets there first.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    public class BeginTransactionRequest : IDisposable
    {
        // Native BeginTransactionRequest
        unsafe TelleRa.Communication.BeginTransactionRequest* beginTransactionRequest = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.BeginTransactionRequest* local_beginTransactionRequest = beginTransactionRequest;
            // Teardown is two steps on the same pointer, in this order:
            // DeleteBeginTransactionRequest, then NativeHeap.Delete to return its block.
            if (local_beginTransactionRequest != null)
            {
                // destroy native BeginTransactionRequest

                CommunicationNative.DeleteBeginTransactionRequest(local_beginTransactionRequest);
                NativeHeap.Delete(local_beginTransactionRequest);
                // Nulling the field afterwards makes every later CommonDispose call skip both
                // deletes.
                beginTransactionRequest = null;
            }
        }

        ~BeginTransactionRequest()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored; managed and finalizer paths perform the same release.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Explicit disposal has already freed the native side, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
