using System;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.ScreenDesign
{
     /// <summary>
     /// Contains a collection of screen layouts.
     /// </summary>
     public class MFScreenLayoutCollection : IDisposable
     {
          /// <summary>
          /// Native collection owned by this wrapper. It is null after disposal.
          /// </summary>
          internal unsafe TelleRa.ScreenDesign.MFScreenLayoutCollection* layoutCollection;

          ~MFScreenLayoutCollection()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (this.layoutCollection != null)
               {
                    // Here Dispose_ runs before Delete_ on the same pointer. Keep this order,
                    // which differs from the Destroy/Dispose pairs in the other wrappers.
                    NativeHelper.Dispose_LayoutCollection(layoutCollection);
                    NativeHelper.Delete_LayoutCollection(layoutCollection);
                    // Cleared after both calls so repeated disposal skips them.
                    layoutCollection = null;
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
