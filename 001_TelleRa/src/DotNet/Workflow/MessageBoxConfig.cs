/*
 * Builds a native MessageBoxConfig filled from an existing native one, and releases it on
 * disposal. The constructor allocates a native block, constructs the object in it, and then copies
 * the given config in with MessageBoxConfig_init_2. Disposal is a single MessageBoxConfig_deinit
 * call given 1u, with no separate NativeHeap.Delete.
 */
using System;
using TelleRa.Workflow;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
    public partial class MessageBoxConfig : IDisposable
    {
        // Native MessageBoxConfig
        unsafe TelleRa.Workflow.MessageBoxConfig* messageBoxConfig = null;

        unsafe MessageBoxConfig(TelleRa.Workflow.MessageBoxConfig* Config)
        {
            // create new native MessageBoxConfig
            TelleRa.Workflow.MessageBoxConfig* local_messageBoxConfig = (TelleRa.Workflow.MessageBoxConfig*)NativeHeap.New(120);

            // fInit is false only when MessageBoxConfig_ctor throws; the finally block then
            // deletes the allocated block.
            bool fInit = false;
            try
            {
                if (local_messageBoxConfig != null)
                {
                    messageBoxConfig = WorkflowNative.MessageBoxConfig_ctor(local_messageBoxConfig);
                    fInit = true;
                }
                else
                {
                    messageBoxConfig = null;
                    fInit = true;
                }
            }
            finally
            {
                // After a successful constructor call, the pointer lives in messageBoxConfig and
                // is passed straight to the init call below.
                if (!fInit)
                    NativeHeap.Delete(local_messageBoxConfig);
            }

            // init native MessageBoxConfig
            WorkflowNativeI.MessageBoxConfig_init_2(messageBoxConfig, Config);
        }

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.MessageBoxConfig* local_messageBoxConfig = messageBoxConfig;
            // The null check makes repeated calls safe no-ops. Release here is one deinit call,
            // unlike the deinit-plus-delete pair in the other configs.
            if (local_messageBoxConfig != null)
            {
                // destroy native MessageBoxConfig

                WorkflowNativeI.MessageBoxConfig_deinit(local_messageBoxConfig, 1u);
                // Nulling the field after deinit keeps the finalizer from running it twice.
                messageBoxConfig = null;
            }
        }

        ~MessageBoxConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag does not change the release.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Dispose has already released the native config, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
