/*
 * Builds a native AppOperationConfig filled from an existing native one, and frees it on disposal.
 * The constructor allocates a fixed-size block on the native heap, runs the native constructor in
 * it, and then copies the given config in through AppOperationConfig_init_2. CommonDispose undoes
 * this with AppOperationConfig_deinit followed by NativeHeap.Delete, and only once.
 */
using System;
using System.Runtime.InteropServices;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public partial class AppOperationConfig : IDisposable
    {
        // Native AppOperationConfig
        unsafe TelleRa.Workflow.AppOperationConfig* appOperationConfig = null;

        unsafe AppOperationConfig(TelleRa.Workflow.AppOperationConfig* NativeConfig)
        {
            // create new native AppOperationConfig
            TelleRa.Workflow.AppOperationConfig* local_appOperationConfig = (TelleRa.Workflow.AppOperationConfig*)NativeHeap.New(160);

            // fInit stays false only if the native constructor throws; in that case the finally
            // block returns the raw block to the native heap so it is not lost.
            bool fInit = false;
            try
            {
                if (local_appOperationConfig != null)
                {
                    appOperationConfig = WorkflowNative.AppOperationConfig_ctor(local_appOperationConfig);
                    fInit = true;
                }
                else
                {
                    appOperationConfig = null;
                    fInit = true;
                }
            }
            finally
            {
                if (!fInit)
                    NativeHeap.Delete(local_appOperationConfig);
            }

            // init native AppOperationConfig
            TelleRa.Workflow.AppOperationConfig* local_Config = appOperationConfig;
            
            // Init runs after the try/finally, so an exception here leaves the constructed pointer
            // in the field, where CommonDispose can still find and release it.
            WorkflowNativeI.AppOperationConfig_init_2(local_Config, NativeConfig);   
        }

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.AppOperationConfig* local_appOperationConfig = appOperationConfig;
            // The null check makes repeated Dispose or finalizer calls do nothing; the field is
            // cleared only after deinit and delete.
            if (local_appOperationConfig != null)
            {
                // destroy native AppOperationConfig

                WorkflowNative.AppOperationConfig_deinit(local_appOperationConfig);
                NativeHeap.Delete(local_appOperationConfig);
                appOperationConfig = null;
            }
        }

        ~AppOperationConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored; disposal and finalization release the same way.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // The native config is already freed after Dispose, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
