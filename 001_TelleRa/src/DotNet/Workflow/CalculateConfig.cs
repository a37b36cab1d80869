/*
 * Builds a native CalculateConfig filled from an existing native one, and frees it on disposal.
 * The constructor allocates a fixed-size native block, constructs the native object in it, and
 * then copies the given config in with CalculateConfig_init_2. Disposal runs
 * CalculateConfig_deinit and NativeHeap.Delete once, from either Dispose or the finalizer.
 */
using System;
using TelleRa.Workflow;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
    public partial class CalculateConfig : IDisposable
    {
        // Native CalculateConfig
        unsafe TelleRa.Workflow.CalculateConfig* calcConfig = null;

        unsafe CalculateConfig(TelleRa.Workflow.CalculateConfig* CalculateConfig)
        {
            // create new native CalculateConfig
            TelleRa.Workflow.CalculateConfig* local_calcConfig = (TelleRa.Workflow.CalculateConfig*)NativeHeap.New(272);

            // If CalculateConfig_ctor throws, fInit remains false and the finally block deletes
            // the allocated block; on success the constructed pointer is kept in calcConfig.
            bool fInit = false;
            try
            {
                if (local_calcConfig != null)
                {
                    calcConfig = WorkflowNative.CalculateConfig_ctor(local_calcConfig);
                    fInit = true;
                }
                else
                {
                    calcConfig = null;
                    fInit = true;
                }
            }
            finally
            {
                if (!fInit)
                    NativeHeap.Delete(local_calcConfig);
            }

            // init native CalculateConfig
            TelleRa.Workflow.CalculateConfig* local_Config = calcConfig;

            // Copying from the source config happens outside the try/finally, so an exception here
            // keeps calcConfig set for CommonDispose to release.
            WorkflowNativeI.CalculateConfig_init_2(local_Config,CalculateConfig);            
        }

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.CalculateConfig* local_calcConfig = calcConfig;
            // Deinit comes before the heap delete, and the field is nulled last so a second call
            // skips both.
            if (local_calcConfig != null)
            {
                // destroy native CalculateConfig

                WorkflowNative.CalculateConfig_deinit(local_calcConfig);
                NativeHeap.Delete(local_calcConfig);
                calcConfig = null;
            }
        }

        ~CalculateConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag plays no part; both paths release the same way.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Dispose has already freed the native config, so finalization is skipped.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
