/*
 * Runs DestroyNativeObjects from Dispose or from the finalizer, using the standard disposable
 * pattern.
 */
using System;

namespace TelleRa.DotNet.RPNParser
{
     public partial class RPNParser : IDisposable
     {
          /// <summary>
          /// Native parser freed by DestroyNativeObjects.
          /// </summary>
          unsafe TelleRa.RPNParser.RPNParser* Parser = null;

          ~RPNParser()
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
               DestroyNativeObjects();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
