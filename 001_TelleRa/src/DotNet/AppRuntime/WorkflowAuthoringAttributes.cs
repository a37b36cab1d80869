using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
     public class WorkflowAuthoringAttributes : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native attribute set owned by this wrapper. It is null after disposal.
          /// </summary>
          internal unsafe TelleRa.AppRuntime.WorkflowAuthoringAttributes* wfAttributes;

          ~WorkflowAuthoringAttributes()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native WorkflowAuthoringAttributes object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (wfAttributes != null)
               {
                    // Destroy precedes Dispose on the same pointer. The field is cleared
                    // afterwards so repeated disposal skips both.
                    NativeHelper.Destroy_WorkflowAuthoringAttributes(wfAttributes);
                    NativeHelper.Dispose_WorkflowAuthoringAttributes(wfAttributes);
                    wfAttributes = null;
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
