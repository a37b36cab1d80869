using System;
using System.Collections.Generic;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.Serialization;
using TelleRa.DotNet.Serialization;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Asks a server for device statistics: those of some devices since a date, or those of a
    /// user's devices that reported within some minutes.
    /// </summary>
    public class GetStatisticsRequest : MFISerialize, IDisposable
    {
        unsafe TelleRa.Communication.GetStatisticsRequest* getStatsRequest = null;
        private List<string> deviceIDs;
        private DateTime afterDate;
        private long userID = -1;
        private int ageInMinutes;
        private bool protectReply;

        /// <summary>
        /// ProtectReply asks for the reply bytes to be protected, as CreateReplySet then reads
        /// them.
        /// </summary>
        public GetStatisticsRequest(List<string> DeviceIDs, DateTime AfterDate, bool ProtectReply)
        {
            deviceIDs = new List<string>(DeviceIDs);
            afterDate = AfterDate;
            protectReply = ProtectReply;
        }

        public GetStatisticsRequest(long UserID, int AgeInMinutes, bool ProtectReply)
        {
            deviceIDs = new List<string>();
            userID = UserID;
            ageInMinutes = AgeInMinutes;
            protectReply = ProtectReply;
        }

        public List<string> DeviceIDs { get { return new List<string>(deviceIDs); } }
        public DateTime AfterDate { get { return afterDate; } }
        /// <summary>
        /// The user whose devices are asked for, or -1 when devices are asked for by ID.
        /// </summary>
        public long UserID { get { return userID; } }
        public int AgeInMinutes { get { return ageInMinutes; } }
        public bool ProtectReply { get { return protectReply; } }

        /// <summary>
        /// The statistics of a reply: their count, then each one.
        /// </summary>
        public static List<DeviceStatistics> CreateReplySet(byte[] Reply, bool Protected)
        {
            MFSerializer serializer = new MFSerializer(Reply, Protected);
            List<DeviceStatistics> stats = serializer.GetListSequentially<DeviceStatistics>();
            serializer.Close();
            return stats;
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1);  //Version
            Serializer.PushListSequentially(deviceIDs);
            Serializer.PushDate(afterDate);
            Serializer.PushInt64(userID);
            Serializer.PushInt32(ageInMinutes);
            Serializer.PushBoolean(protectReply);
        }

        internal GetStatisticsRequest(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();
            deviceIDs = Serializer.GetListSequentially<string>();
            afterDate = Serializer.GetDate();
            userID = Serializer.GetInt64();
            ageInMinutes = Serializer.GetInt32();
            protectReply = Serializer.GetBoolean();
        }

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
