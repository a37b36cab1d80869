using System;

namespace TelleRa.DotNet
{
     public class MFCSVUtility : IDisposable
     {
          unsafe TelleRa.MFCSVUtility* csv;

          ~MFCSVUtility()
          {
               Dispose(false);
          }

          /// <summary>
          /// Frees the native CSV object. A repeated call does nothing, since csv is null
          /// afterwards.
          /// </summary>
          public unsafe void Close()
          {
               if (csv != null)
               {
                    // Reset, Destroy and Dispose run in this order on the same pointer.
                    NativeHelper.MF_CSV_Reset(csv);
                    NativeHelper.Destroy_MFCSVUtility(csv);
                    NativeHelper.Dispose_MFCSVUtility(csv);
               }
               csv = null;
          }

          #region IDisposable Members

          /// <summary>
          /// Clears the memory associated with this object
          /// </summary>
          [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
          protected virtual void Dispose(bool disposing)
          {
               // Disposal is the same as Close.
               Close();
          }
          public void Dispose()
          {
               Dispose(true);
               GC.SuppressFinalize(this);
          }
          #endregion
     }
}
