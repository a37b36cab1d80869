/*
 * Snapshot of one entry's scheduling and run statistics, with times held in UTC and the moment the
 * snapshot was built kept as CurrentTime. It round-trips through MFSerializer as a version byte
 * followed by fixed fields. The writer always emits version 2, and the reader only takes the
 * trailing ExecutingNow flag when the version is above 1.
 */
using System;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class DEDStateEntry : MFISerialize
    {
        private long entryId;
        private DateTime lastRunTime;
        private DateTime nextRunTime;
        public int RunCount;
        public int MaxDuration;
        public long TotalDuration;
        public bool ExecutingNow;
        private DateTime currentTime;

        public DEDStateEntry(long DEDId, DateTime LastRunTime, DateTime NextRunTime)
        {
            // All three times are stored in UTC. currentTime records when this object was built,
            // and the deserializing constructor takes it from the stream instead.
            entryId = DEDId;
            lastRunTime = LastRunTime.ToUniversalTime();
            nextRunTime = NextRunTime.ToUniversalTime();
            currentTime = DateTime.Now.ToUniversalTime();
        }

        public DateTime CurrentTime
        {
            get { return currentTime; }
        }

        public long DEDId
        {
            get { return entryId; }
        }

        public DateTime LastRunTime
        {
            get { return lastRunTime; }
        }
        public DateTime NextRunTime
        {
            get { return nextRunTime; }
        }

        #region Serialization Functionality

        public DEDStateEntry(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            entryId = Serializer.GetInt64();
            lastRunTime = Serializer.GetDate();
            nextRunTime = Serializer.GetDate();
            currentTime = Serializer.GetDate();
            RunCount = Serializer.GetInt32();
            MaxDuration = Serializer.GetInt32();
            TotalDuration = Serializer.GetInt64();
            // Version 1 streams end after TotalDuration, so ExecutingNow stays false for them.
            if (version > 1)
                ExecutingNow = Serializer.GetBoolean();

        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte((byte)2);

            Serializer.PushInt64(entryId);
            Serializer.PushDate(lastRunTime);
            Serializer.PushDate(nextRunTime);
            Serializer.PushDate(currentTime);
            Serializer.PushInt32(RunCount);
            Serializer.PushInt32(MaxDuration);
            Serializer.PushInt64(TotalDuration);
            Serializer.PushBoolean(ExecutingNow);

        }

        #endregion
    }
}
