/*
 * Wraps a native ClientAuthenticationRequest pointer and releases it once, from Dispose or the
 * finalizer. The pointer field is internal, so other code in the assembly can reach the native
 * request directly.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class ClientAuthenticationRequest : IDisposable
    {
        // Native ClientAuthenticationRequest
        internal unsafe TelleRa.Communication.ClientAuthenticationRequest* clientAuthRequest = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.ClientAuthenticationRequest* local_clientAuthRequest = clientAuthRequest;
            // Teardown calls DeleteClientAuthenticationRequest and then NativeHeap.Delete on the
            // same pointer, in that order.
            if (local_clientAuthRequest != null)
            {
                // destroy native ClientAuthenticationRequest

                CommunicationNative.DeleteClientAuthenticationRequest(local_clientAuthRequest);
                NativeHeap.Delete(local_clientAuthRequest);
                // The field is nulled last, so any later call finds null and does nothing.
                clientAuthRequest = null;
            }
        }

        ~ClientAuthenticationRequest()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored; explicit and finalizer disposal release alike.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // The native side is gone after Dispose, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
