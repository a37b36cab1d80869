/*
 * Builds a native PopulateGridConfig directly from an existing native one, exposes search criteria
 * and an external connection as plain properties, and frees the native object on disposal. Unlike
 * the other configs, the source config goes straight into PopulateGridConfig_ctor, with no
 * separate init step. Disposal runs PopulateGridConfig_deinit and NativeHeap.Delete once.
 */
using System;
using TelleRa.Workflow;
using TelleRa.DotNet.Database;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
    public partial class PopulateGridConfig : IDisposable
    {
        // Native PopulateGridConfig
        unsafe TelleRa.Workflow.PopulateGridConfig* populateGridConfig = null;

        unsafe PopulateGridConfig(TelleRa.Workflow.PopulateGridConfig* Config)
        {
            // create new native PopulateGridConfig
            TelleRa.Workflow.PopulateGridConfig* local_populateGridConfig = (TelleRa.Workflow.PopulateGridConfig*)NativeHeap.New(176);

            // A throw from PopulateGridConfig_ctor leaves fInit false, so the finally block
            // returns the allocated block to the native heap.
            bool fInit = false;
            try
            {
                if (local_populateGridConfig != null)
                {
                    // The source config is passed to the native constructor itself, so the copy
                    // happens as part of construction.
                    populateGridConfig = WorkflowNative.PopulateGridConfig_ctor(local_populateGridConfig, Config);
                    fInit = true;
                }
                else
                {
                    populateGridConfig = null;
                    fInit = true;
                }
            }
            finally
            {
                if (!fInit)
                    NativeHeap.Delete(local_populateGridConfig);
            }
        }

        /// <summary>
        /// Getter and setter go straight to searchCriteria, with no native call in between.
        /// </summary>
        public unsafe MFCriteria SearchCriteria
        {
            get
            {
                return searchCriteria;
            }
            set
            {
                searchCriteria = value;
            }
        }

        /// <summary>
        /// Reads and writes externalConnection directly; the native config is not touched here.
        /// </summary>
        public unsafe ExternalDBConnectionInfo ExternalConnection
        {
            get
            {
                return externalConnection;
            }
            set
            {
                externalConnection = value;
            }
        }

        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.PopulateGridConfig* local_populateGridConfig = populateGridConfig;
            // Deinit runs before the heap delete, and the field is cleared afterwards, so later
            // calls skip both.
            if (local_populateGridConfig != null)
            {
                // destroy native PopulateGridConfig

                WorkflowNativeI.PopulateGridConfig_deinit(local_populateGridConfig);
                NativeHeap.Delete(local_populateGridConfig);
                populateGridConfig = null;
            }
        }

        ~PopulateGridConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored; both paths release the same way.
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            // Explicit disposal has freed the native config, so finalization is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
