/*
 * Owns a native ChunkDataReply pointer and deletes it once, through Dispose or the finalizer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace TelleRa.DotNet.Communication
{
    public class ChunkDataReply : IDisposable
    {
        // Native ChunkDataReply
        unsafe TelleRa.Communication.ChunkDataReply* chunkDataReply = null;
        long dotNetSize;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            // The field is tested and cleared directly, without a local copy; a null pointer means
            // there is nothing left to delete.
            if (chunkDataReply != null)
            {
                // native dataBlock will be deleted by native ChunkDataReply destructor
                CommunicationNative.DeleteChunkDataReply(chunkDataReply);
                // Cleared after deletion, so a second Dispose or the finalizer does nothing.
                chunkDataReply = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Disposal has already released the native reply, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }

        ~ChunkDataReply()
        {
            CommonDispose();
        }
        #endregion
    }
}
