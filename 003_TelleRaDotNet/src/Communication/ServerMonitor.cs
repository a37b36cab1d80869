/*
 * Takes a snapshot of one server's load and serializes it to bytes for transfer. The snapshot
 * holds the UTC time, CPU and disk-time percentages from shared Windows performance counters, and
 * program memory. It also holds either the sync and dedicated-results channel tables of a regular
 * server or the web sessions of a thin client server. Each of the two live constructors samples
 * hardware first through GetHardwareInformation and then records its own half of the data. The
 * receiving side rebuilds the object with LoadFromBytes and can fold newer snapshots into an
 * existing one with MergeMonitorState, which updates channel entries in place under a lock on each
 * dictionary. Counts and percentages are recomputed from the channel tables on every property
 * read, and a channel counts as in use whenever its state is not Idle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

using TelleRa.DotNet;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Implements MFISerialize so it can be nested in other serialized objects. The
    /// isThinClientServer flag decides which half of the fields holds data and which half is
    /// serialized and merged.
    /// </summary>
    public class ServerMonitorState : MFISerialize
    {
        /// <summary>
        /// Set by the web-session constructor, or taken from deserialized or merged data; when
        /// true, the web-session fields carry the data and the channel totals stay 0.
        /// </summary>
        bool isThinClientServer = false;

        /// <summary>
        /// Stored in UTC, and also used as the state date of the placeholder idle channels returned
        /// by the channel lookups.
        /// </summary>
        DateTime serverDate;
        /// <summary>
        /// Whole percentages clamped to 0–100 when sampled; they stay 0 on a new instance if the
        /// counters cannot be read.
        /// </summary>
        int cpuPercent = 0;
        int diskIOPercent = 0;
        /// <summary>
        /// Byte counts filled by Hardware.GetProgramMemory; PercentMemoryInUse derives from their
        /// difference.
        /// </summary>
        Int64 totalMemory = 0;
        Int64 freeMemory = 0;

        //For regular FPlus servers
        int totalSyncChannels = 0;
        /// <summary>
        /// Configured capacities that act as denominators for the percentage properties; a total of
        /// 0 makes the matching percentage 0.
        /// </summary>
        int totalDedicatedResultsChannels = 0;
        int totalDBConnections = 0;
        int totalDedicatedResultsDBConnections = 0;
        /// <summary>
        /// Keyed by channel number. The counting, lookup and merge members lock on the dictionary
        /// instance itself. Dictionaries passed to the constructor are stored as given, not copied,
        /// so the counts reflect later changes the caller makes to them.
        /// </summary>
        Dictionary<int, SyncChannelState> syncChannels = null;
        Dictionary<int, SyncChannelState> resultsChannels = null;

        //For thin client servers
        int totalWebSessions = 0;
        /// <summary>
        /// Its Count gives the sessions in use; a merge replaces the whole collection.
        /// </summary>
        WebSessions webSessions = null;

        /// <summary>
        /// Static, so every instance in the process shares one pair of counters. They are created
        /// lazily on the first sample and nulled by DestroyCounters after any failure, so the next
        /// sample tries to build them again.
        /// </summary>
        static PerformanceCounter performanceCounterCPU = null;
        static PerformanceCounter performanceCounterDiskIO = null;

        /// <summary>
        /// Disposes each counter in its own try, so an error disposing one does not stop the other,
        /// and swallows any error. Both references end up null, so GetHardwareInformation will
        /// rebuild them on its next call.
        /// </summary>
        public static void DestroyCounters()
        {
            try
            {
                if (performanceCounterCPU != null)
                {
                    performanceCounterCPU.Dispose();

                    performanceCounterCPU = null;
                }
            }
            catch
            {
            }

            try
            {
                if (performanceCounterDiskIO != null)
                {
                    performanceCounterDiskIO.Dispose();

                    performanceCounterDiskIO = null;
                }
            }
            catch
            {
            }

            performanceCounterCPU = null;
            performanceCounterDiskIO = null;
        }

        /// <summary>
        /// Regular sync-server snapshot: samples hardware, then records the capacities. Null
        /// channel dictionaries are replaced by empty ones so the in-use counts and merges can
        /// iterate them.
        /// </summary>
        public ServerMonitorState(int TotalSyncChannels,
                                  int TotalDBConnections,
                                  int TotalDedicatedResultsChannels,
                                  int TotalDedicatedResultsDBConnections, 
                                  Dictionary<int, SyncChannelState> SyncChannels,
                                  Dictionary<int, SyncChannelState> ResultsChannels)
        {
            GetHardwareInformation();

            totalSyncChannels = TotalSyncChannels;
            totalDedicatedResultsChannels = TotalDedicatedResultsChannels;
            totalDBConnections = TotalDBConnections;
            totalDedicatedResultsDBConnections = TotalDedicatedResultsDBConnections;

            if (SyncChannels == null)
            {
                syncChannels = new Dictionary<int, SyncChannelState>();
            }
            else
            {
                syncChannels = SyncChannels;
            }

            if (ResultsChannels == null)
            {
                resultsChannels = new Dictionary<int, SyncChannelState>();
            }
            else
            {
                resultsChannels = ResultsChannels;
            }
        }

        /// <summary>
        /// Thin client snapshot: sets the flag before sampling and leaves every channel total at 0.
        /// </summary>
        public ServerMonitorState(int TotalWebSessionsAllowed,
                                  WebSessions CurrentSessions)
        {
            isThinClientServer = true;

            GetHardwareInformation();

            totalWebSessions = TotalWebSessionsAllowed;
            webSessions = CurrentSessions;
        }

        /// <summary>
        /// Fills serverDate, the memory figures and the CPU and disk percentages; the percentages
        /// keep their current values if the counters fail.
        /// </summary>
        private void GetHardwareInformation()
        {
            serverDate = DateTime.Now.ToUniversalTime();

            Hardware.GetProgramMemory(ref this.freeMemory, ref this.totalMemory);

            try
            {
                // Runs on first use only. A rate counter needs two samples, so the first NextValue
                // primes it and the 500 ms sleep gives the second read a real interval. Later
                // calls reuse the primed counters and do not sleep.
                if (performanceCounterCPU == null)
                {
                    performanceCounterCPU = new PerformanceCounter("Processor", "% Processor Time", "_Total", true);
                    performanceCounterDiskIO = new PerformanceCounter("PhysicalDisk", "% Disk Time", "_Total", true);

                    performanceCounterCPU.NextValue();
                    performanceCounterDiskIO.NextValue();

                    System.Threading.Thread.Sleep(500);
                }
            }
            catch
            {
                // Creation failed, so whatever was built is dropped; the read below then throws
                // and is caught too, leaving the percentages unchanged.
                DestroyCounters();
            }

            try
            {
                // Convert.ToInt32 rounds the float reading to the nearest integer, with halves
                // going to the even neighbour.
                cpuPercent = Convert.ToInt32(performanceCounterCPU.NextValue());
                diskIOPercent = Convert.ToInt32(performanceCounterDiskIO.NextValue());
            }
            catch
            {
                DestroyCounters();
            }

            // Clamp both readings into 0–100 so consumers can treat them as percentages.
            if (cpuPercent < 0)
            {
                cpuPercent = 0;
            }

            if (cpuPercent > 100)
            {
                cpuPercent = 100;
            }

            if (diskIOPercent < 0)
            {
                diskIOPercent = 0;
            }

            if (diskIOPercent > 100)
            {
                diskIOPercent = 100;
            }
        }

        public DateTime ServerDate
        {
            get
            {
                return serverDate;
            }
        }

        public bool IsThinClientServer
        {
            get
            {
                return isThinClientServer;
            }
        }

        public int TotalSyncChannels
        {
            get
            {
                return this.totalSyncChannels;
            }
        }

        public int TotalDedicatedResultsChannels
        {
            get
            {
                return this.totalDedicatedResultsChannels;
            }
        }

        public int TotalDBConnections
        {
            get
            {
                return this.totalDBConnections;
            }
        }

        public int TotalDedicatedResultsDBConnections
        {
            get
            {
                return this.totalDedicatedResultsDBConnections;
            }
        }

        /// <summary>
        /// Counts channels in any state but Idle. It holds the dictionary lock so a concurrent
        /// merge cannot change the dictionary mid-enumeration, which would make the enumeration
        /// throw.
        /// </summary>
        public int TotalSyncChannelsInUse
        {
            get
            {
                int sessions = 0;

                lock (syncChannels)
                {
                    foreach (SyncChannelState S in syncChannels.Values)
                    {
                        if (S.State != ChannelState.Idle)
                        {
                            sessions++;
                        }
                    }

                    return sessions;
                }
            }
        }

        public int TotalDedicatedResultsChannelsInUse
        {
            get
            {
                int sessions = 0;

                lock (resultsChannels)
                {
                    foreach (SyncChannelState S in resultsChannels.Values)
                    {
                        if (S.State != ChannelState.Idle)
                        {
                            sessions++;
                        }
                    }

                    return sessions;
                }
            }
        }

        /// <summary>
        /// A connection counts only when its channel is not idle and flags DBConnectionInUse, so an
        /// idle channel that still carries the flag is not counted.
        /// </summary>
        public int TotalDBConnectionsInUse
        {
            get
            {
                int sessions = 0;

                lock (syncChannels)
                {
                    foreach (SyncChannelState S in syncChannels.Values)
                    {
                        if (S.State != ChannelState.Idle && S.DBConnectionInUse)
                        {
                            sessions++;
                        }
                    }
                }

                return sessions;
            }
        }

        public int TotalDedicatedResultsDBConnectionsInUse
        {
            get
            {
                int sessions = 0;

                lock (resultsChannels)
                {
                    foreach (SyncChannelState S in resultsChannels.Values)
                    {
                        if (S.State != ChannelState.Idle && S.DBConnectionInUse)
                        {
                            sessions++;
                        }
                    }

                    return sessions;
                }
            }
        }

        /// <summary>
        /// Example: 3 channels in use out of 8 gives 37.5, which Convert.ToInt32 rounds to 38. A
        /// total of 0 returns 0 instead of dividing. The in-use count is recomputed under the lock
        /// on every read.
        /// </summary>
        public int PercentSyncChannelsInUse
        {
            get
            {
                if (totalSyncChannels == 0)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt32(((double)TotalSyncChannelsInUse / (double)totalSyncChannels) * 100.0f);
                }
            }
        }

        public int PercentDedicatedResultsChannelsInUse
        {
            get
            {
                if (totalDedicatedResultsChannels == 0)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt32(((double)TotalDedicatedResultsChannelsInUse / (double)totalDedicatedResultsChannels) * 100.0f);
                }
            }
        }

        public int PercentDBConnectionsInUse
        {
            get
            {
                if (totalDBConnections == 0)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt32(((double)TotalDBConnectionsInUse / (double)totalDBConnections) * 100.0f);
                }
            }
        }

        public int PercentDedicatedResultsDBConnectionsInUse
        {
            get
            {
                if (totalDedicatedResultsDBConnections == 0)
                {
                    return 0;
                }
                else
                {
                    return Convert.ToInt32(((double)TotalDedicatedResultsDBConnectionsInUse / (double)totalDedicatedResultsDBConnections) * 100.0f);
                }
            }
        }

        /// <summary>
        /// Used bytes over total bytes; for example, a total of 8,000 with 2,000 free gives 75.
        /// </summary>
        public int PercentMemoryInUse
        {
            get
            {
                Int64 usedBytes = this.totalMemory - this.freeMemory;

                return Convert.ToInt32(((double)usedBytes / (double)totalMemory) * 100.0f);
            }
        }

        public int PercentCPUInUse
        {
            get
            {
                return this.cpuPercent;
            }
        }

        public int PercentDiskIOInUse
        {
            get
            {
                return this.diskIOPercent;
            }
        }

        public int TotalWebSessions
        {
            get
            {
                return totalWebSessions;
            }
        }

        public int TotalWebSessionsInUse
        {
            get
            {
                if (webSessions != null)
                {
                    return webSessions.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Unlike the channel percentages, this returns -1 rather than 0 when the allowance is 0,
        /// so a caller can tell that case apart from no sessions being in use.
        /// </summary>
        public int PercentWebSessionsInUse
        {
            get
            {
                if (totalWebSessions == 0)
                {
                    return -1;
                }
                else
                {
                    return Convert.ToInt32(((double)TotalWebSessionsInUse / (double)totalWebSessions) * 100.0f);
                }
            }
        }

        public WebSessions WebSessions
        {
            get
            {
                return webSessions;
            }
        }

        /// <summary>
        /// An unknown channel number yields a fresh Idle placeholder stamped with serverDate
        /// instead of throwing. Because its state is Idle, the SyncChannelState constructor ignores
        /// the operation and device arguments and keeps its defaults.
        /// </summary>
        public SyncChannelState GetSyncChannelState(int ChannelNumber)
        {
            SyncChannelState state;

            lock (syncChannels)
            {
                if (syncChannels.ContainsKey(ChannelNumber))
                {
                    state = syncChannels[ChannelNumber];
                }
                else
                {
                    state = new SyncChannelState(ChannelState.Idle, serverDate, (ChannelOperation)ChannelState.Idle, null, false, null);
                }
            }

            return state;
        }

        public SyncChannelState GetDedicatedResultsChannelState(int ChannelNumber)
        {
            SyncChannelState state;

            lock (resultsChannels)
            {
                if (resultsChannels.ContainsKey(ChannelNumber))
                {
                    state = resultsChannels[ChannelNumber];
                }
                else
                {
                    state = new SyncChannelState(ChannelState.Idle, serverDate, (ChannelOperation)ChannelState.Idle, null, false, null);
                }
            }

            return state;
        }

        /// <summary>
        /// Copies the hardware figures and server kind from LatestState. For a regular server it
        /// then upserts each channel entry from LatestState into this object's dictionaries under
        /// their locks. Entries missing from LatestState are removed only when its configured total
        /// shrank; otherwise they keep their last known state. Example: this holds channels 1–4
        /// with total 4, LatestState has total 2 and channels 1–2, so 3 and 4 are removed. A thin
        /// client takes LatestState's session collection by reference.
        /// </summary>
        public void MergeMonitorState(ServerMonitorState LatestState)
        {
            this.serverDate = LatestState.serverDate;
            isThinClientServer = LatestState.isThinClientServer;

            this.cpuPercent = LatestState.cpuPercent;
            this.diskIOPercent = LatestState.diskIOPercent;
            this.totalMemory = LatestState.totalMemory;
            this.freeMemory = LatestState.freeMemory;

            if (isThinClientServer == false)
            {
                // Computed before the totals are overwritten below, because the comparison needs
                // the old values.
                bool fewerSyncChannels = (this.totalSyncChannels > LatestState.totalSyncChannels) && isThinClientServer == false;
                bool fewerResultsChannels = (this.totalDedicatedResultsChannels > LatestState.totalDedicatedResultsChannels) && isThinClientServer == false;

                this.totalSyncChannels = LatestState.totalSyncChannels;
                this.totalDedicatedResultsChannels = LatestState.totalDedicatedResultsChannels;
                this.totalDBConnections = LatestState.totalDBConnections;
                this.totalDedicatedResultsDBConnections = LatestState.totalDedicatedResultsDBConnections;

                lock (syncChannels)
                {
                    foreach (int i in LatestState.syncChannels.Keys)
                    {
                        this.syncChannels[i] = LatestState.syncChannels[i];
                    }

                    if (fewerSyncChannels)
                    {
                        // Keys are collected first because removing from a Dictionary while
                        // enumerating its keys throws.
                        List<int> sessionsToRemove = new List<int>();

                        foreach (int i in this.syncChannels.Keys)
                        {
                            if (LatestState.syncChannels.ContainsKey(i) == false)
                            {
                                sessionsToRemove.Add(i);
                            }
                        }

                        foreach (int i in sessionsToRemove)
                        {
                            this.syncChannels.Remove(i);
                        }
                    }
                }

                lock (resultsChannels)
                {
                    foreach (int i in LatestState.resultsChannels.Keys)
                    {
                        this.resultsChannels[i] = LatestState.resultsChannels[i];
                    }

                    if (fewerResultsChannels)
                    {
                        List<int> sessionsToRemove = new List<int>();

                        foreach (int i in this.resultsChannels.Keys)
                        {
                            if (LatestState.resultsChannels.ContainsKey(i) == false)
                            {
                                sessionsToRemove.Add(i);
                            }
                        }

                        foreach (int i in sessionsToRemove)
                        {
                            this.resultsChannels.Remove(i);
                        }
                    }
                }
            }
            else
            {
                this.totalWebSessions = LatestState.totalWebSessions;
                this.webSessions = LatestState.webSessions;
            }
        }

        /// <summary>
        /// Writes through Serialize and returns the bytes from Close; LoadFromBytes reverses it
        /// through the deserializing constructor.
        /// </summary>
        public byte[] SaveToBytes()
        {
            MFSerializer serializer = new MFSerializer(true);

            Serialize(serializer);

            return serializer.Close();
        }

        public static ServerMonitorState LoadFromBytes(byte[] Bytes)
        {
            MFSerializer serializer = new MFSerializer(Bytes, true);

            ServerMonitorState serverMonitorState = new ServerMonitorState(serializer);

            serializer.Close();

            return serverMonitorState;
        }

        /// <summary>
        /// Writes layout version 2. The order is: version byte, date, server-kind flag, hardware
        /// figures. Then come either the four totals and two count-prefixed lists of channel number
        /// plus channel state, or the web-session allowance followed by the sessions. The field
        /// order must match the deserializing constructor exactly.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(2);

            Serializer.PushDate(serverDate);
            Serializer.PushBoolean(isThinClientServer);

            Serializer.PushInt32(cpuPercent);
            Serializer.PushInt32(diskIOPercent);
            Serializer.PushInt64(totalMemory);
            Serializer.PushInt64(freeMemory);

            if (isThinClientServer == false)
            {
                Serializer.PushInt32(totalSyncChannels);
                Serializer.PushInt32(totalDedicatedResultsChannels);
                Serializer.PushInt32(totalDBConnections);
                Serializer.PushInt32(totalDedicatedResultsDBConnections);

                Serializer.PushInt32(syncChannels.Count);

                foreach (int i in syncChannels.Keys)
                {
                    Serializer.PushInt32(i);

                    syncChannels[i].Serialize(Serializer);
                }

                Serializer.PushInt32(resultsChannels.Count);

                foreach (int i in resultsChannels.Keys)
                {
                    Serializer.PushInt32(i);

                    resultsChannels[i].Serialize(Serializer);
                }
            }
            else
            {
                Serializer.PushInt32(this.totalWebSessions);

                webSessions.Serialize(Serializer);
            }
        }

        /// <summary>
        /// Reads the version byte first. Version 1 selects the older layout, and any other value is
        /// read as the version-2 layout written by Serialize.
        /// </summary>
        public ServerMonitorState(MFSerializer Serializer)
        {
            byte versionNumber = Serializer.GetByte();

            if (versionNumber == 1)
            {
                DeserializeOriginalVersion(Serializer);
            }
            else
            { 
                serverDate = Serializer.GetDate();
                isThinClientServer = Serializer.GetBoolean();

                cpuPercent = Serializer.GetInt32();
                diskIOPercent = Serializer.GetInt32();
                totalMemory = Serializer.GetInt64();
                freeMemory = Serializer.GetInt64();

                if (isThinClientServer == false)
                {
                    totalSyncChannels = Serializer.GetInt32();
                    totalDedicatedResultsChannels = Serializer.GetInt32();
                    totalDBConnections = Serializer.GetInt32();
                    totalDedicatedResultsDBConnections = Serializer.GetInt32();

                    int numberOfChannels = Serializer.GetInt32();

                    // A fresh dictionary replaces any existing one; a duplicate channel number in
                    // the stream makes Add throw.
                    this.syncChannels = new Dictionary<int, SyncChannelState>();

                    for (int i = 0; i < numberOfChannels; i++)
                    {
                        int sessionNumber = Serializer.GetInt32();

                        syncChannels.Add(sessionNumber, new SyncChannelState(Serializer));
                    }

                    numberOfChannels = Serializer.GetInt32();

                    resultsChannels = new Dictionary<int, SyncChannelState>();

                    for (int i = 0; i < numberOfChannels; i++)
                    {
                        int sessionNumber = Serializer.GetInt32();

                        resultsChannels.Add(sessionNumber, new SyncChannelState(Serializer));
                    }
                }
                else
                {
                    totalWebSessions = Serializer.GetInt32();

                    webSessions = new WebSessions(Serializer);
                }
            }
        }

        /// <summary>
        /// The version-1 layout has no server-kind flag and puts the four totals before the
        /// hardware figures. It always carries both channel lists, so the result is always a
        /// regular server.
        /// </summary>
        private void DeserializeOriginalVersion(MFSerializer Serializer)
        {
            serverDate = Serializer.GetDate();

            totalSyncChannels = Serializer.GetInt32();
            totalDedicatedResultsChannels = Serializer.GetInt32();
            totalDBConnections = Serializer.GetInt32();
            totalDedicatedResultsDBConnections = Serializer.GetInt32();
            cpuPercent = Serializer.GetInt32();
            diskIOPercent = Serializer.GetInt32();
            totalMemory = Serializer.GetInt64();
            freeMemory = Serializer.GetInt64();

            int numberOfChannels = Serializer.GetInt32();

            this.syncChannels = new Dictionary<int, SyncChannelState>();

            for (int i = 0; i < numberOfChannels; i++)
            {
                int sessionNumber = Serializer.GetInt32();

                syncChannels.Add(sessionNumber, new SyncChannelState(Serializer));
            }

            numberOfChannels = Serializer.GetInt32();

            resultsChannels = new Dictionary<int, SyncChannelState>();

            for (int i = 0; i < numberOfChannels; i++)
            {
                int sessionNumber = Serializer.GetInt32();

                resultsChannels.Add(sessionNumber, new SyncChannelState(Serializer));
            }
        }
    }

    /// <summary>
    /// One channel's status: its state, its operation, the connected device, when the state was
    /// entered, whether it holds a database connection, and optional free-text details.
    /// </summary>
    public class SyncChannelState : MFISerialize
    {
        ChannelState channelState;
        DateTime stateDate;
        /// <summary>
        /// These defaults stay in place for Idle channels, because the constructor records the
        /// operation and device only for states other than Idle.
        /// </summary>
        ChannelOperation channelOperation = ChannelOperation.ReceivingResultsFromClient;
        string connectedDeviceID = "";
        bool dbConnectionInUse;
        string details;

        public SyncChannelState(ChannelState State, 
                                DateTime EnteredStateDate,
                                ChannelOperation Operation,
                                string ConnectedDeviceID,
                                bool DBConnectionInUse,
                                string Details)
        {
            this.channelState = State;
            this.stateDate = EnteredStateDate;
            this.dbConnectionInUse = DBConnectionInUse;

            // A null device ID on an active channel is stored as "(Unspecified)".
            if (channelState != ChannelState.Idle)
            {
                this.channelOperation = Operation;
                this.connectedDeviceID = (ConnectedDeviceID == null) ? "(Unspecified)" : ConnectedDeviceID;
            }

            this.details = Details;
        }

        public ChannelState State
        {
            get
            {
                return channelState;
            }
        }

        public ChannelOperation Operation
        {
            get
            {
                return channelOperation;
            }
        }

        /// <summary>
        /// Returns an empty string instead of null.
        /// </summary>
        public string DeviceID
        {
            get
            {
                return this.connectedDeviceID==null?"":this.connectedDeviceID;
            }
        }

        public bool DBConnectionInUse
        {
            get
            {
                return this.dbConnectionInUse;
            }
        }

        /// <summary>
        /// The age is ServerTime minus the state date, rounded to whole seconds and rendered by
        /// UI.SecondsToText. A state date equal to Utility.NullDate is reported as unknown instead.
        /// </summary>
        public string GetStateAgeDisplay(DateTime ServerTime)
        {
            TimeSpan stateAge = ServerTime.Subtract(stateDate);

            if (this.stateDate == Utility.NullDate)
            {
                return "(Unknown Age)";
            }
            else
            {
                return UI.SecondsToText(Convert.ToInt32(stateAge.TotalSeconds), true);
            }
        }

        public string Details
        {
            get
            {
                return details;
            }
        }

        /// <summary>
        /// Version 2 adds a presence byte for details (0 for null, or 1 followed by the string). A
        /// null device ID is written as an empty string, so it reads back as empty.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(2);

            Serializer.PushByte((byte)channelState);
            Serializer.PushByte((byte)channelOperation);
            Serializer.PushString(this.connectedDeviceID == null ? "" : this.connectedDeviceID);
            Serializer.PushDate(stateDate);
            Serializer.PushBoolean(this.dbConnectionInUse);

            if (details == null)
            {
                Serializer.PushByte(0);
            }
            else
            {
                Serializer.PushByte(1);
                Serializer.PushString(details);
            }
        }

        /// <summary>
        /// Version-1 streams end after the connection flag, so details is null for them.
        /// </summary>
        public SyncChannelState(MFSerializer Serializer)
        {
            byte version=Serializer.GetByte();

            channelState = (ChannelState)Serializer.GetByte();
            channelOperation = (ChannelOperation)Serializer.GetByte();
            this.connectedDeviceID = Serializer.GetString();
            stateDate = Serializer.GetDate();
            this.dbConnectionInUse = Serializer.GetBoolean();

            if (version > 1)
            {
                if (Serializer.GetByte() == 0)
                {
                    details = null;
                }
                else
                {
                    details = Serializer.GetString();
                }
            }
            else
            {
                this.details = null;
            }
        }
    }
}
