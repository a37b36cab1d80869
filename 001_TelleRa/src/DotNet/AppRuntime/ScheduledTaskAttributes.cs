using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
     public class ScheduledTaskAttributes : IDisposable
     {
          private unsafe TelleRa.AppRuntime.ScheduledTaskAttributes* taskAttributes;
          WorkflowAuthoringAttributes authoringAttributes;

          /// <summary>
          /// Duplicates the caller's struct so this wrapper owns a separate native copy. The
          /// caller's struct stays the caller's. fixed pins it only for the duplicate call.
          /// </summary>
          internal unsafe ScheduledTaskAttributes(ref TelleRa.AppRuntime.ScheduledTaskAttributes Attributes)
          {
               fixed (TelleRa.AppRuntime.ScheduledTaskAttributes* source = &Attributes)
               {
                    this.taskAttributes = NativeHelper.Dup_ScheduledTaskAttributes(source);
               }
          }

          /// <summary>
          /// Adopts NewAttributes without copying. This wrapper frees it on disposal.
          /// </summary>
          private unsafe ScheduledTaskAttributes(TelleRa.AppRuntime.ScheduledTaskAttributes* NewAttributes)
          {
               this.taskAttributes = NewAttributes;
          }

          ~ScheduledTaskAttributes()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native ScheduledTaskAttributes object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (taskAttributes != null)
               {
                    // Destroy then Dispose. The field is cleared afterwards so repeated disposal
                    // skips both.
                    NativeHelper.Destroy_ScheduledTaskAttributes(taskAttributes);
                    NativeHelper.Dispose_ScheduledTaskAttributes(taskAttributes);
                    taskAttributes = null;
               }
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               DisposeMFNativeObjects();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }

}
