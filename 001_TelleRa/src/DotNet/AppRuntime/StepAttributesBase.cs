using System;

namespace TelleRa.DotNet.AppRuntime
{
     public class StepAttributesBase : IDisposable
     {
          private unsafe TelleRa.AppRuntime.StepAttributes* stepAttributes;

          /// <summary>
          /// Copies the caller's struct into a newly duplicated native object. The caller keeps its
          /// own struct. fixed pins it only during the duplicate call.
          /// </summary>
          internal unsafe StepAttributesBase(ref TelleRa.AppRuntime.StepAttributes Attributes)
          {
               fixed (TelleRa.AppRuntime.StepAttributes* source = &Attributes)
               {
                    this.stepAttributes = NativeHelper.Dup_StepAttributes(source);
               }
          }

          /// <summary>
          /// Adopts NewAttributes directly, with no copy. This wrapper becomes responsible for
          /// freeing it.
          /// </summary>
          private unsafe StepAttributesBase(TelleRa.AppRuntime.StepAttributes* NewAttributes)
          {
               this.stepAttributes = NewAttributes;
          }

          ~StepAttributesBase()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native StepAttributes object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (stepAttributes != null)
               {
                    // Destroy then Dispose on the same pointer. The field is cleared afterwards so
                    // repeated disposal skips both.
                    NativeHelper.Destroy_StepAttributes(stepAttributes);
                    NativeHelper.Dispose_StepAttributes(stepAttributes);
                    stepAttributes = null;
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
