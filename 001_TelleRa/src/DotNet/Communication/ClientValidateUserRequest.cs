/*
 * Wraps a native ClientValidateUserRequest pointer and releases it once, through Dispose or the
 * finalizer.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    public class ClientValidateUserRequest : IDisposable
    {
        // Native ClientValidateUserRequest
        unsafe TelleRa.Communication.ClientValidateUserRequest* clientValidateRequest = null;

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Communication.ClientValidateUserRequest* local_clientValidateRequest = clientValidateRequest;
            // Release runs DeleteClientValidateUserRequest and then NativeHeap.Delete on the
            // copied pointer; a null pointer skips both steps.
            if (local_clientValidateRequest != null)
            {
                // destroy native ClientValidateUserRequest

                CommunicationNative.DeleteClientValidateUserRequest(local_clientValidateRequest);
                NativeHeap.Delete(local_clientValidateRequest);
                // The field is cleared after release, so repeated calls do nothing.
                clientValidateRequest = null;
            }
        }

        ~ClientValidateUserRequest()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is not used; both disposal paths release the same way.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // After explicit disposal there is nothing left for the finalizer, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
