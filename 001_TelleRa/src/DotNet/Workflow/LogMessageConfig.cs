/*
 * Holds a native LogMessageConfig pointer and releases it once, through Dispose or the finalizer.
 */
using System;
using TelleRa.Workflow;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
    public partial class LogMessageConfig : IDisposable
    {
        // Native LogMessageConfig
        unsafe TelleRa.Workflow.LogMessageConfig* logMessageConfig = null;


        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.LogMessageConfig* local_logMessageConfig = logMessageConfig;
            // Release runs LogMessageConfig_deinit, then returns the block with NativeHeap.Delete;
            // a null pointer means it has already been done.
            if (local_logMessageConfig != null)
            {
                // destroy native LogMessageConfig

                WorkflowNative.LogMessageConfig_deinit(local_logMessageConfig);
                NativeHeap.Delete(local_logMessageConfig);
                // Clearing the field keeps the finalizer from releasing the same pointer again.
                logMessageConfig = null;
            }
        }

        ~LogMessageConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored; both paths perform the same release.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Nothing native remains after Dispose, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
