/*
 * Holds a native EndTransactionReply pointer and frees its memory once, through Dispose or the
 * finalizer.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    public class EndTransactionReply : IDisposable
    {
        // Native EndTransactionReply
        unsafe TelleRa.Communication.EndTransactionReply* endTransactionReply = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.EndTransactionReply* local_endTransactionReply = endTransactionReply;
            // Release here is only NativeHeap.Delete; no CommunicationNative delete call runs
            // before it.
            if (local_endTransactionReply != null)
            {
                // destroy native EndTransactionReply

                NativeHeap.Delete(local_endTransactionReply);
                // Nulling the field keeps a later finalizer or Dispose call from freeing the block
                // twice.
                endTransactionReply = null;
            }
        }

        ~EndTransactionReply()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored; both paths release the same block.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // The native reply is already freed after Dispose, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
