/*
 * Holds the three authoring flags of one workflow line. They are written as three booleans, with
 * no version byte, and the MFSerializer constructor reads them back in the same order. A native
 * pointer, if held, is released once through Dispose or the finalizer.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
     /// <summary>
     /// How the author left one workflow line: disabled, collapsed, or with a breakpoint.
     /// </summary>
     public class WorkflowAuthoringAttribute : MFISerialize, IDisposable
     {
          /// <summary>
          /// Native attribute freed by DisposeMFNativeObjects; null when there is none.
          /// </summary>
          internal unsafe TelleRa.AppRuntime.WorkflowAuthoringAttribute* wfAttribute;
          private bool disabled;
          private bool collapsed;
          private bool breakpoint;

          public WorkflowAuthoringAttribute()
          {
          }

          public bool Disabled { get { return disabled; } set { disabled = value; } }
          public bool Collapsed { get { return collapsed; } set { collapsed = value; } }
          public bool Breakpoint { get { return breakpoint; } set { breakpoint = value; } }

          public void Serialize(MFSerializer Serializer)
          {
               // No version byte precedes the flags; the reader expects exactly these three
               // booleans in this order.
               Serializer.PushBoolean(disabled);
               Serializer.PushBoolean(collapsed);
               Serializer.PushBoolean(breakpoint);
          }

          internal WorkflowAuthoringAttribute(MFSerializer Serializer)
          {
               // Order must match Serialize: disabled, collapsed, breakpoint.
               disabled = Serializer.GetBoolean();
               collapsed = Serializer.GetBoolean();
               breakpoint = Serializer.GetBoolean();
          }

          ~WorkflowAuthoringAttribute()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native WorkflowAuthoringAttribute object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               // Release is a single Destroy call, after which the field is cleared so a repeated
               // Dispose does nothing.
               if (wfAttribute != null)
               {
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
