/*
 * Holds a native JumpToStepConfig pointer and releases it once, through Dispose or the finalizer.
 */
using System;
using TelleRa.Workflow;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
    public partial class JumpToStepConfig : IDisposable
    {
        // Native JumpToStepConfig
        unsafe TelleRa.Workflow.JumpToStepConfig* jumpToStepConfig = null;


        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.JumpToStepConfig* local_jumpToStepConfig = jumpToStepConfig;
            // Teardown is JumpToStepConfig_deinit and then NativeHeap.Delete on the copied
            // pointer; a null pointer skips both.
            if (local_jumpToStepConfig != null)
            {
                // destroy native JumpToStepConfig

                WorkflowNative.JumpToStepConfig_deinit(local_jumpToStepConfig);
                NativeHeap.Delete(local_jumpToStepConfig);
                // The field is cleared after release, so repeated calls do nothing.
                jumpToStepConfig = null;
            }
        }

        ~JumpToStepConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is not used; both paths release the same way.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because Dispose has already freed the native config.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
