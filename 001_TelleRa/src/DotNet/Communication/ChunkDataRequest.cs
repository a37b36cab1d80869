/*
 * Wraps a native ChunkDataRequest pointer and releases it at most once, through Dispose or the
 * finalizer.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    public class ChunkDataRequest : IDisposable
    {
        // Native ChunkDataRequest
        unsafe TelleRa.Communication.ChunkDataRequest* chunkDataRequest = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.ChunkDataRequest* local_chunkDataRequest = chunkDataRequest;
            // The pointer is copied to a local before the check. Release is only
            // DeleteChunkDataRequest, with no NativeHeap.Delete following it.
            if (local_chunkDataRequest != null)
            {
                // destroy native ChunkDataRequest

                CommunicationNative.DeleteChunkDataRequest(local_chunkDataRequest);
                // Clearing the field makes later calls from Dispose or the finalizer skip the
                // delete.
                chunkDataRequest = null;
            }
        }

        ~ChunkDataRequest()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag plays no part; both paths run the same release.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Explicit disposal already freed the native request, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
