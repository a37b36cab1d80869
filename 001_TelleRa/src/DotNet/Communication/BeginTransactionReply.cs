/*
 * Wraps a native BeginTransactionReply pointer and releases it once, through either Dispose or the
 * finalizer, both of which route to CommonDispose.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    public class BeginTransactionReply : IDisposable
    {
        // Native BeginTransactionReply
        unsafe TelleRa.Communication.BeginTransactionReply* beginTransactionReply = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.BeginTransactionReply* local_beginTransactionReply = beginTransactionReply;
            // Release is a single native call given 1u, with no separate NativeHeap.Delete; the
            // null check turns repeat calls into no-ops.
            if (local_beginTransactionReply != null)
            {
                // destroy native BeginTransactionReply

                CommunicationNative.DeleteBeginTransactionReply(local_beginTransactionReply, 1u);
                // Clearing the field after release keeps the finalizer from deleting the same
                // pointer again.
                beginTransactionReply = null;
            }
        }

        ~BeginTransactionReply()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is skipped, since it would find a null
            // pointer anyway.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
