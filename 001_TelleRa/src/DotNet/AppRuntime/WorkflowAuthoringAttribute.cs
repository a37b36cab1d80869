using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
     public class WorkflowAuthoringAttribute : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native attribute owned by this wrapper. It is null after disposal.
          /// </summary>
          internal unsafe TelleRa.AppRuntime.WorkflowAuthoringAttribute* wfAttribute;

          ~WorkflowAuthoringAttribute()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native WorkflowAuthoringAttribute object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (wfAttribute != null)
               {
                    // A single Destroy call frees it. The field is cleared afterwards so repeated
                    // disposal does nothing.
                    NativeHelper.Destroy_WorkflowAuthoringAttribute(wfAttribute);
                    wfAttribute = null;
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
