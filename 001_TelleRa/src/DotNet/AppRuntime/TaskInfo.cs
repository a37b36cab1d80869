using System;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.AppRuntime
{
    public class TaskInfo : IDisposable
    {
        // Native TaskInfo
        internal unsafe TelleRa.AppRuntime.TaskInfo* taskInfo = null;

        #region IDisposable Members
        /// <summary>
        /// Frees the native TaskInfo in two steps: DeleteTaskInfo releases its contents, then
        /// NativeHeap.Delete frees the block. Clearing the field makes repeat calls no-ops.
        /// </summary>
        unsafe void CommonDispose()
        {
            if (taskInfo != null)
            {
                TelleRa.AppRuntime.TaskInfo* local_taskInfo = taskInfo;

                TelleRa.AppRuntimeI.DeleteTaskInfo(local_taskInfo);
                NativeHeap.Delete(local_taskInfo);
                taskInfo = null;
            }
        }

        ~TaskInfo()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
