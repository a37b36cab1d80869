/*
 * Holds a native LicenseRequest pointer and frees it once, with one Destroy call, through Dispose
 * or the finalizer.
 */
using System;

namespace TelleRa.DotNet.Licensing
{
     public class LicenseRequest : IDisposable
     {
          /// <summary>
          /// Native request; null when there is nothing to free.
          /// </summary>
          unsafe TelleRa.Licensing.LicenseRequest* licenseRequest;

          public LicenseRequest()
          {
          }

          ~LicenseRequest()
          {
               Dispose(false);
          }

          /// <summary>
          /// Deallocates the native LicenseRequest object
          /// </summary>
          unsafe void DisposeMFNativeObjects()
          {
               if (licenseRequest != null)
               {
                    // Release is this single call; the field is then cleared, so later calls do
                    // nothing.
                    NativeHelper.Destroy_LicenseRequest(licenseRequest, 1);
                    licenseRequest = null;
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
               // Finalization is skipped because release has already run.
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
