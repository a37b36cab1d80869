using System;

namespace TelleRa.DotNet
{
     public class MFHSLColor : IDisposable
     {
          unsafe TelleRa.MFHSLColor* hslColor;

          ~MFHSLColor()
          {
               Dispose(false);
          }

          /// <summary>
          /// A single native delete frees the colour.
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (hslColor != null)
               {
                    NativeHelper.MF_HSLColor_Delete(hslColor);
                    // Cleared after deletion so a later disposal skips the delete.
                    hslColor = null;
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
