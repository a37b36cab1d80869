/*
 * Builds a native CommentConfig filled from an existing native one, frees it on disposal, and
 * gives the UI a summary string. The constructor allocates a native block, constructs the object
 * in it, and then copies the source config in with CommentConfig_init_2. GetConfigSummary reads
 * the Comment property. CommonDispose deinitializes and deletes the native object once.
 */
using System;
using TelleRa.Workflow;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Workflow
{
    public partial class CommentConfig : IDisposable
    {
        // Native CommentConfig
        unsafe TelleRa.Workflow.CommentConfig* commentConfig = null;

        unsafe CommentConfig(TelleRa.Workflow.CommentConfig* CommentConfig)
        {
            // create new native CommentConfig
            TelleRa.Workflow.CommentConfig* local_commentConfig = (TelleRa.Workflow.CommentConfig*)NativeHeap.New(144);

            // A throw from CommentConfig_ctor leaves fInit false, so the finally block returns the
            // unconstructed block to the native heap.
            bool fInit = false;
            try
            {
                if (local_commentConfig != null)
                {
                    commentConfig = WorkflowNative.CommentConfig_ctor(local_commentConfig);
                    fInit = true;
                }
                else
                {
                    commentConfig = null;
                    fInit = true;
                }
            }
            finally
            {
                if (!fInit)
                    NativeHeap.Delete(local_commentConfig);
            }

            // init native CommentConfig
            TelleRa.Workflow.CommentConfig* local_Config = commentConfig;

            // Initialization from the source config happens after commentConfig is set, so if it
            // throws the pointer is still released by CommonDispose.
            WorkflowNativeI.CommentConfig_init_2(local_Config, CommentConfig);
        }

        /// <summary>
        /// comment in string format, used for UI
        /// </summary>
        public string GetConfigSummary()
        {
            // Any exception raised while reading Comment becomes "Unexpected error: " plus its
            // message, so the caller gets a string in both cases.
            try
            {
                return this.Comment;
            }
            catch (Exception ex)
            {
                return "Unexpected error: " + ex.Message;
            }
        }


        #region IDisposable Members
        unsafe void CommonDispose()
        {
            TelleRa.Workflow.CommentConfig* local_commentConfig = commentConfig;
            // The pointer is copied and null-checked; deinit then heap delete, and the field is
            // cleared so later calls do nothing.
            if (local_commentConfig != null)
            {
                // destroy native CommentConfig

                WorkflowNative.CommentConfig_deinit(local_commentConfig);
                NativeHeap.Delete(local_commentConfig);
                commentConfig = null;
            }
        }

        ~CommentConfig()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The disposing flag is ignored; explicit and finalizer disposal are the same.
            CommonDispose();
        }

        public void Dispose()
        {
            Dispose(true);
            // The native config is gone after Dispose, so the finalizer is suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
