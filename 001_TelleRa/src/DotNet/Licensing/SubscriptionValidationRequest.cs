/*
 * Holds a native validation request pointer and runs DisposeMFNativeObjects from Dispose or the
 * finalizer.
 */
using System;

namespace TelleRa.DotNet.Licensing
{
     public partial class SubscriptionValidationRequest : IDisposable
     {
          /// <summary>
          /// Native request released through DisposeMFNativeObjects.
          /// </summary>
          unsafe private TelleRa.Licensing.SubscriptionValidationRequest* subValRequest;

          public SubscriptionValidationRequest()
          {
          }

          ~SubscriptionValidationRequest()
          {
               Dispose(false);
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               // Runs both from Dispose and from the finalizer.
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
