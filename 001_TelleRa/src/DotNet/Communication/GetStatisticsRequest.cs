using System;
using TelleRa.Serialization;
using TelleRa.DotNet.Serialization;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Communication
{
    public class GetStatisticsRequest : MFISerialize, IDisposable
    {
        unsafe TelleRa.Communication.GetStatisticsRequest* getStatsRequest = null;

        #region IDisposable Members
        /// <summary>
        /// Shared by Dispose and the finalizer. The pointer is copied once, freed by the single
        /// native delete, and the field is cleared so no path frees it twice.
        /// </summary>
        unsafe void CommonDispose()
        {
            TelleRa.Communication.GetStatisticsRequest* local_getStatsRequest = getStatsRequest;
            if (local_getStatsRequest != null)
            {
                // destroy native GetStatisticsRequest

                CommunicationNative.DeleteGetStatisticsRequest(local_getStatsRequest);
                getStatsRequest = null;
            }
        }

        ~GetStatisticsRequest()
        {
            CommonDispose();
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            CommonDispose();
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
