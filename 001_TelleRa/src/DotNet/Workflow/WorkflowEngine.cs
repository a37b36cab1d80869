/*
 * Wraps native workflow configuration objects and the native workflow engine in managed classes
 * that hold raw pointers into native memory. The config constructors here all follow one pattern:
 * reserve a native block, construct an object in it, store the pointer, then attach it to a native
 * config the caller passes in. Each class frees its native memory through ReleaseNative. Both
 * Dispose and the finalizer (through ReleaseResources) lead there, and Dispose suppresses
 * finalization so the normal path releases only once.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using TelleRa;

namespace TelleRa.DotNet.Workflow
{
    public partial class GetDeviceStatusesConfig : IDisposable
    {

        /// <summary>
        /// Native object this wrapper owns and frees through ReleaseNative.
        /// </summary>
        unsafe TelleRa.Workflow.GetDeviceStatusesConfig* getDeviceStatusesConfig;

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization; it is
        /// the fallback that frees native memory the garbage collector cannot see.
        /// </summary>
        ~GetDeviceStatusesConfig()
        {
            ReleaseResources();
        }

        void ReleaseResources()
        {
            ReleaseNative();
        }



        #region IDisposable members

        /// <summary>
        /// Both branches call ReleaseNative, so the disposing flag does not change what is
        /// released; the U1 marshaling passes the flag as a single byte.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
                return;
            }
            ReleaseNative();
        }

        /// <summary>
        /// Frees native memory right away, then suppresses the finalizer so finalization does not
        /// reach ReleaseNative a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }


        #endregion IDisposable
    }
    public partial class ChangePhotoConfig : IDisposable
    {
        /// <summary>
        /// Holds the object built by the constructor and is reset to null once released.
        /// </summary>
        unsafe TelleRa.Workflow.ChangePhotoConfig* changePhotoConfig;

        ~ChangePhotoConfig()
        {
            ReleaseResources();
        }

        void ReleaseResources()
        {
            ReleaseNative();
        }

        /// <summary>
        /// Builds a new native ChangePhotoConfig and attaches it to Config. If Construct throws,
        /// constructed stays false and the finally block deletes the raw block so it does not leak,
        /// while the exception still propagates. If NativeHeap.New returns null, no construction is
        /// attempted and newConfig stays null.
        /// </summary>
        unsafe ChangePhotoConfig(TelleRa.Workflow.ChangePhotoConfig* Config)
        {
            TelleRa.Workflow.ChangePhotoConfig* newConfig;
            TelleRa.Workflow.ChangePhotoConfig* block =
                (TelleRa.Workflow.ChangePhotoConfig*)NativeHeap.New(176ul);
            bool constructed = false;
            try
            {
                if (block != null)
                {
                    newConfig =
                        TelleRa.Workflow.ChangePhotoConfig.Construct(block);
                }
                else
                {
                    newConfig = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    NativeHeap.Delete(block);
                }
            }
            // The field is set before Attach runs, so if Attach throws, the constructed object is
            // already owned by this instance and reachable from ReleaseNative through the
            // finalizer.
            this.changePhotoConfig = newConfig;
            TelleRa.Workflow.ChangePhotoConfig.Attach(newConfig, Config);
        }

        /// <summary>
        /// Destruct runs before Delete so the object's own cleanup finishes before its memory is
        /// returned; setting the field to null afterwards turns a second call into a no-op.
        /// </summary>
        unsafe void ReleaseNative()
        {
            TelleRa.Workflow.ChangePhotoConfig* config = changePhotoConfig;
            if (config != null)
            {
                TelleRa.Workflow.ChangePhotoConfig.Destruct(config);
                NativeHeap.Delete(config);
                changePhotoConfig = null;
            }
        }


        #region IDisposable members

        /// <summary>
        /// Releases the same way whether it is called from Dispose or not.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
                return;
            }
            ReleaseNative();
        }

        /// <summary>
        /// Deterministic release, followed by suppressing the finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion IDisposable
    }
    public partial class CreateChartConfig : IDisposable
    {
        /// <summary>
        /// Native CreateChartConfig owned by this wrapper; it is null after release.
        /// </summary>
        unsafe TelleRa.Workflow.CreateChartConfig* createChartConfig;
        ~CreateChartConfig()
        {
            ReleaseResources();
        }

        void ReleaseResources()
        {
            ReleaseNative();
        }

        /// <summary>
        /// Same construct-then-attach pattern as ChangePhotoConfig with a larger block: a failing
        /// Construct deletes the block in finally, and a null block leaves newConfig null.
        /// </summary>
        unsafe CreateChartConfig(TelleRa.Workflow.CreateChartConfig* Config)
        {
            TelleRa.Workflow.CreateChartConfig* newConfig;
            TelleRa.Workflow.CreateChartConfig* block =
                (TelleRa.Workflow.CreateChartConfig*)NativeHeap.New(216ul);
            bool constructed = false;
            try
            {
                if (block != null)
                {
                    newConfig =
                        TelleRa.Workflow.CreateChartConfig.Construct(block);
                }
                else
                {
                    newConfig = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    NativeHeap.Delete(block);
                }
            }
            // Ownership is taken before Attach, so an exception in Attach still leaves the object
            // for ReleaseNative to free.
            this.createChartConfig = newConfig;
            TelleRa.Workflow.CreateChartConfig.Attach(newConfig, Config);
        }

        /// <summary>
        /// Destruct, then Delete, then clear the field, so repeated calls are harmless.
        /// </summary>
        unsafe void ReleaseNative()
        {
            TelleRa.Workflow.CreateChartConfig* config = createChartConfig;
            if (config != null)
            {
                TelleRa.Workflow.CreateChartConfig.Destruct(config);
                NativeHeap.Delete(config);
                createChartConfig = null;
            }
        }


        #region IDisposable members

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
                return;
            }
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion IDisposable
    }
    public partial class EncryptionConfig : IDisposable
    {
        /// <summary>
        /// Native EncryptionConfig owned by this wrapper.
        /// </summary>
        unsafe TelleRa.Workflow.EncryptionConfig* encryptionConfig;

        ~EncryptionConfig()
        {
            ReleaseResources();
        }

        void ReleaseResources()
        {
            ReleaseNative();
        }

        /// <summary>
        /// The parameter has the same name as the class, so the native type is written fully
        /// qualified; otherwise this is the same allocate, construct, attach sequence as the other
        /// configs.
        /// </summary>
        unsafe EncryptionConfig(TelleRa.Workflow.EncryptionConfig* EncryptionConfig)
        {
            TelleRa.Workflow.EncryptionConfig* newConfig;
            TelleRa.Workflow.EncryptionConfig* block =
                (TelleRa.Workflow.EncryptionConfig*)NativeHeap.New(112ul);
            bool constructed = false;
            try
            {
                if (block != null)
                {
                    newConfig =
                        TelleRa.Workflow.EncryptionConfig.Construct(block);
                }
                else
                {
                    newConfig = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    NativeHeap.Delete(block);
                }
            }
            this.encryptionConfig = newConfig;
            TelleRa.Workflow.EncryptionConfig.Attach(newConfig, EncryptionConfig);
        }

        /// <summary>
        /// Unlike the other configs, release is one Destroy call with no separate NativeHeap.Delete
        /// here; the field is then cleared so a repeat call does nothing.
        /// </summary>
        unsafe void ReleaseNative()
        {
            TelleRa.Workflow.EncryptionConfig* config = encryptionConfig;
            if (config != null)
            {
                TelleRa.Workflow.EncryptionConfig.Destroy(config, 1u);
                encryptionConfig = null;
            }
        }


        #region IDisposable members

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
                return;
            }
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion IDisposable
    }
    public partial class GetMapConfig : IDisposable
    {
        /// <summary>
        /// Native GetMapConfig owned by this wrapper; it uses the largest block of the config types
        /// here.
        /// </summary>
        unsafe TelleRa.Workflow.GetMapConfig* getMapConfig;

        ~GetMapConfig()
        {
            ReleaseResources();
        }

        void ReleaseResources()
        {
            ReleaseNative();
        }

        /// <summary>
        /// Same guarded construction as the other configs: the block is deleted only when Construct
        /// throws, and a null block gives a null newConfig.
        /// </summary>
        unsafe GetMapConfig(TelleRa.Workflow.GetMapConfig* NativeConfig)
        {
            TelleRa.Workflow.GetMapConfig* newConfig;
            TelleRa.Workflow.GetMapConfig* block =
                (TelleRa.Workflow.GetMapConfig*)NativeHeap.New(368ul);
            bool constructed = false;
            try
            {
                if (block != null)
                {
                    newConfig =
                        TelleRa.Workflow.GetMapConfig.Construct(block);
                }
                else
                {
                    newConfig = null;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    NativeHeap.Delete(block);
                }
            }
            // Stored before Attach, so the object stays releasable if attaching fails.
            this.getMapConfig = newConfig;
            TelleRa.Workflow.GetMapConfig.Attach(newConfig, NativeConfig);
        }

        /// <summary>
        /// Destructs and deletes the map config, then nulls the pointer to guard against a double
        /// free on a later call.
        /// </summary>
        unsafe void ReleaseNative()
        {
            TelleRa.Workflow.GetMapConfig* config = getMapConfig;
            if (config != null)
            {
                TelleRa.Workflow.GetMapConfig.Destruct(config);
                NativeHeap.Delete(config);
                getMapConfig = null;
            }
        }


        #region IDisposable members

        /// <summary>
        /// Both paths lead to the same ReleaseNative call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
                return;
            }
            ReleaseNative();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion IDisposable
    }     


    public partial class WorkflowEngine : IDisposable
    {
        /// <summary>
        /// Native host handler pointer held by the engine wrapper.
        /// </summary>
        unsafe WorkflowEngineHostHandler* hostHandler;
        /// <summary>
        /// Native debug host handler pointer held alongside the host handler.
        /// </summary>
        unsafe WorkflowEngineDebugHostHandler* debugHandler;
        /// <summary>
        /// The native engine instance this wrapper fronts.
        /// </summary>
        unsafe TelleRa.Workflow.WorkflowEngine* workflowEngine;

        /// <summary>
        /// Fallback release when the engine is never disposed explicitly.
        /// </summary>
        ~WorkflowEngine()
        {
            ReleaseResources();
        }

        void ReleaseResources()
        {
            ReleaseNative();
        }



        #region IDisposable members

        /// <summary>
        /// The disposing flag does not affect the outcome here either, since each branch calls
        /// ReleaseNative.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                ReleaseNative();
                return;
            }
            ReleaseNative();
        }

        /// <summary>
        /// Releases engine resources and suppresses finalization so cleanup is not repeated by the
        /// finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }


        #endregion IDisposable
    }
}
