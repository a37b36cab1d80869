/*
 * Chooses the ordered list of sync servers a user should try, according to the server
 * environment's load-balancing method. Even unweighted distribution rotates the environment's full
 * sync server list by the user's ID. User-criteria distribution takes the first entry whose column
 * comparison matches the user, optionally rotating that entry's servers the same way, and
 * otherwise falls back to the full list. Entries are pruned against the environment whenever
 * criteria are set, validated or deserialized, and both classes serialize to a versioned byte
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Belongs to a ServerEnvironment, whose SyncServers list and server lookup supply the
    /// candidate servers.
    /// </summary>
    public class SyncLoadBalancing : MFISerialize
    {
        LoadBalancingMethod distributionMethod;
        List<UserCriteriaDistributionEntry> userCriteria = new List<UserCriteriaDistributionEntry>();
        ServerEnvironment parent;

        internal SyncLoadBalancing(ServerEnvironment Parent)
        {
            this.parent = Parent;
        }

        /// <summary>
        /// Only criteria distribution has entries to prune; each entry is rewritten to the servers
        /// still valid in the parent.
        /// </summary>
        internal void AutoCorrect()
        {
            if (distributionMethod == LoadBalancingMethod.UserCriteriaDistribution)
            {
                foreach (UserCriteriaDistributionEntry entry in this.userCriteria)
                {
                    entry.AutoCorrectEntry(parent);
                }
            }
        }

        /// <summary>
        /// Prunes first, so validation sees the corrected sequences; any problem with an entry
        /// surfaces as an exception from ValidateEntry.
        /// </summary>
        internal void ValidateConfiguration(DBConnection Connection)
        {
            this.AutoCorrect();

            if (distributionMethod == LoadBalancingMethod.UserCriteriaDistribution)
            {
                foreach (UserCriteriaDistributionEntry entry in userCriteria)
                {
                    entry.ValidateEntry(Connection);
                }
            }
        }

        /// <summary>
        /// Returns the servers in the order this user should try them.
        /// </summary>
        internal List<long> GetSyncServersForUser(ItemEntry User)
        {
            if (distributionMethod == LoadBalancingMethod.EvenUnweightedDistribution)
            {
                // Example: servers [10, 20, 30] and user ID 7 give start 7 % 3 = 1 and the
                // sequence [20, 30, 10]. Users are spread over the servers, while each user always
                // gets the same order.
                long[] syncServers = parent.SyncServers.ToArray();

                //Remove the server number of servers so that we always get a start that is within range
                int start = Convert.ToInt32( Convert.ToInt64(User.ID) % syncServers.LongLength);

                List<long> syncServerSequence = new List<long>();

                //From the start offset we take all servers to the end of the list
                for (int i = start; i < syncServers.Length; i++)
                {
                    syncServerSequence.Add(syncServers[i]);
                }

                if (start > 0)
                {
                    //We then take servers from the beginning of the list until we reach the start offset
                    for (int i = 0; i < start; i++)
                    {
                        syncServerSequence.Add(syncServers[i]);
                    }
                }

                return syncServerSequence;
            }
            else if (distributionMethod == LoadBalancingMethod.UserCriteriaDistribution)
            {
                // Entries are tried in list order and the first match wins, so a more specific
                // criterion must come before a broader one.
                int count=this.userCriteria.Count;

                List<long> serverSequence = null;
                bool roundRobin = false;

                for (int i = 0; i < count; i++)
                {
                    if (userCriteria[i].IsMatched(User))
                    {
                        serverSequence = userCriteria[i].ServerSequence;
                        roundRobin = userCriteria[i].RoundRobinServers;
                        break;
                    }
                }

                //If we have criteria mapping a round robin to the user then rotate the servers
                if (roundRobin&&serverSequence!=null&&serverSequence.Count>=2)
                {
                    // Applies the same rotation as the even method to the entry's own servers.
                    // With [5, 9], user ID 4 gives start 0 and the order is unchanged, while ID 5
                    // gives [9, 5].
                    long[] syncServers = serverSequence.ToArray();

                    //Remove the server number of servers so that we always get a start that is within range
                    int start = Convert.ToInt32(Convert.ToInt64(User.ID) % syncServers.LongLength);

                    List<long> syncServerSequence = new List<long>();

                    //From the start offset we take all servers to the end of the list
                    for (int i = start; i < syncServers.Length; i++)
                    {
                        syncServerSequence.Add(syncServers[i]);
                    }

                    if (start > 0)
                    {
                        //We then take servers from the beginning of the list until we reach the start offset
                        for (int i = 0; i < start; i++)
                        {
                            syncServerSequence.Add(syncServers[i]);
                        }
                    }

                    serverSequence = syncServerSequence;
                }

                // No entry matched, so the user gets the environment's full list without rotation.
                if (serverSequence == null)
                {
                    return this.parent.SyncServers;
                }
                else
                {
                    return serverSequence;
                }
            }
            else
            {
                // Any other method uses the environment's list as it is.
                return parent.SyncServers;
            }
        }

        public List<UserCriteriaDistributionEntry> UserCriteria
        {
            get
            {
                return userCriteria;
            }
            // A non-empty list can only be assigned after Method is set to user criteria
            // distribution, so set Method first. Null is stored as an empty list, and the new
            // entries are pruned at once.
            set
            {
                if (distributionMethod != LoadBalancingMethod.UserCriteriaDistribution && value != null && value.Count > 0)
                {
                    throw new Exception("The load balancing distribution model is currently not set for user criteria.");
                }

                userCriteria = value ?? new List<UserCriteriaDistributionEntry>();

                AutoCorrect();
            }
        }

        public LoadBalancingMethod Method
        {
            get
            {
                return distributionMethod;
            }
            set
            {
                distributionMethod = value;
            }
        }

        public ServerEnvironment Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Writes layout version 1: version byte, method byte, and, for criteria distribution only,
        /// a count followed by each entry. Criteria are not written for other methods, so they do
        /// not survive a round trip.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1);
            Serializer.PushByte((byte)distributionMethod);

            if (distributionMethod == LoadBalancingMethod.UserCriteriaDistribution)
            {
                Serializer.PushInt32(userCriteria.Count);

                foreach (UserCriteriaDistributionEntry entry in userCriteria)
                {
                    entry.Serialize(Serializer);
                }
            }
        }

        /// <summary>
        /// The parent environment comes from the serializer's PARENTENVIRONMENT context, which the
        /// caller must set before reading. Each entry is pruned against that environment as soon as
        /// it is read.
        /// </summary>
        public SyncLoadBalancing(MFSerializer Serializer)
        {
            this.parent = (ServerEnvironment)Serializer.GetContext("PARENTENVIRONMENT");

            Serializer.GetByte();  //Version
            distributionMethod = (LoadBalancingMethod)Serializer.GetByte();

            if (distributionMethod == LoadBalancingMethod.UserCriteriaDistribution)
            {
                int entries = Serializer.GetInt32();

                for (int i = 0; i < entries; i++)
                {
                    userCriteria.Add(new UserCriteriaDistributionEntry(Serializer));
                    userCriteria[i].AutoCorrectEntry(parent);
                }
            }
        }
    }

    /// <summary>
    /// One rule: users whose column compares true against a value with the given operator symbol
    /// are sent to an ordered list of server IDs, optionally rotated per user.
    /// </summary>
    public class UserCriteriaDistributionEntry : MFISerialize
    {
        string columnName;
        string matchSymbol;
        object matchValue;
        bool roundRobin;
        List<long> serverSequence;

        public UserCriteriaDistributionEntry(string ColumnName,
                                             string MatchSymbol,
                                             object MatchValue,
                                             List<long> ServerSequence,
                                             bool RoundRobinSequence)
        {
            // Rejects unknown operator symbols, so this constructor cannot store an invalid
            // operator.
            if (MFOperators.IsOperatorValid(MatchSymbol) == false)
            {
                throw new Exception("The match symbol isn't valid.");
            }

            this.columnName = ColumnName;
            this.matchSymbol = MatchSymbol;
            this.matchValue = MatchValue;
            this.serverSequence = ServerSequence;
            this.roundRobin = RoundRobinSequence;
        }

        /// <summary>
        /// Keeps, in their original order, only the IDs that resolve to a server that is not a thin
        /// client and is still in the environment's SyncServers. For example, [3, 8, 5] where
        /// server 8 no longer exists becomes [3, 5].
        /// </summary>
        internal void AutoCorrectEntry(ServerEnvironment Environment)
        {
            List<long> newSequence=new List<long>();
            List<long> allSyncServers = Environment.SyncServers;

            Server syncServer;

            foreach (long serverID in this.serverSequence)
            {
                syncServer = Environment.GetServerByID(serverID);

                //If the server exists and it's a sync server and the sync server is enabled...
                //(When the Sync Server Modifier is disabled it removes it from the SyncServers property)
                if (syncServer != null && syncServer.IsThinClientServer == false && allSyncServers.Contains(syncServer.ServerID) == true)
                {
                    newSequence.Add(syncServer.ServerID);
                }
            }

            this.serverSequence = newSequence;

            //If we only have one sync server then round robin won't be valid
            if (roundRobin == true && this.serverSequence.Count < 2)
            {
                // Rotation needs at least two servers, so round robin is switched off when pruning
                // leaves fewer.
                roundRobin = false;
            }
        }

        /// <summary>
        /// Throws when the MF_USER object lacks the column, when no servers remain, or when round
        /// robin is set with fewer than two servers.
        /// </summary>
        internal void ValidateEntry(DBConnection Connection)
        {
            if (Connection.GetObjectInfo("MF_USER", true).HasColumn(this.columnName) == true)
            {
                if (this.serverSequence.Count == 0)
                {
                    throw new Exception("The load balancing configuration contains criteria that no longer has any valid server sequences.");
                }

                if (roundRobin && this.serverSequence.Count < 2)
                {
                    throw new Exception("The system cannot assign primary servers automatically if there are 1 or zero servers to choose from.");
                }
            }
            else
            {
                throw new Exception("The load balancing configuration contains criteria that references TelleRa User columns that no longer exist.");
            }
        }

        public string ColumnName
        {
            get
            {
                return columnName;
            }
        }

        public string MatchSymbol
        {
            get
            {
                return matchSymbol;
            }
        }

        public object MatchValue
        {
            get
            {
                return matchValue;
            }
        }

        public List<long> ServerSequence
        {
            get
            {
                return this.serverSequence;
            }
        }

        public bool RoundRobinServers
        {
            get
            {
                return roundRobin;
            }
        }

        /// <summary>
        /// Returns false when the entry has no servers or the user lacks the column. Otherwise it
        /// compares using the column's declared data type, and any exception from the comparison
        /// counts as no match.
        /// </summary>
        public bool IsMatched(ItemEntry User)
        {
            try
            {
                if (this.serverSequence.Count > 0 && User.ObjectInfo.HasColumn(this.columnName) == true)
                {
                    return MFOperandCompare.Compare(User[this.columnName].Value, this.matchValue, this.matchSymbol, User.ObjectInfo[this.columnName].DataType);
                }
                else
                {
                    return false;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Thread aborts are rethrown here so the general catch below does not swallow them
                // as a non-match.
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Version 2 is written only when round robin is on, and it appends the flag. Otherwise the
        /// version-1 layout is used and the flag reads back as false.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            byte version = 1;

            if (roundRobin)
            {
                version = 2;
            }

            Serializer.PushByte(version);
            Serializer.PushString(columnName);
            Serializer.PushString(matchSymbol);

            // The match value is tagged by type: every integer width is widened to Int64, float
            // and double become double, and DateTime is kept. Anything else is stored as its
            // ToString text, so an Int32 value reads back as Int64.
            if (matchValue is Int16 || matchValue is Int32 || matchValue is Int64)
            {
                Serializer.PushByte((byte)MFDataType.MFInt64);
                Serializer.PushInt64(Convert.ToInt64(matchValue));
            }
            else if (matchValue is Double || matchValue is Single)
            {
                Serializer.PushByte((byte)MFDataType.MFFloat64);
                Serializer.PushDouble(Convert.ToDouble(matchValue));
            }
            else if (matchValue is DateTime)
            {
                Serializer.PushByte((byte)MFDataType.MFDateTime);
                Serializer.PushDate(Convert.ToDateTime(matchValue));
            }
            else
            {
                Serializer.PushByte((byte)MFDataType.MFString);
                Serializer.PushString(matchValue.ToString());
            }

            Serializer.PushInt32(serverSequence.Count);

            foreach (long serverID in serverSequence)
            {
                Serializer.PushInt64(serverID);
            }

            if (version >= 2)
            {
                Serializer.PushBoolean(roundRobin);
            }
        }

        /// <summary>
        /// An unknown type tag throws rather than leaving the match value unset; version-1 streams
        /// leave round robin false.
        /// </summary>
        public UserCriteriaDistributionEntry(MFSerializer Serializer)
        {
            byte serializationVersion = Serializer.GetByte();
            this.columnName = Serializer.GetString();
            this.matchSymbol = Serializer.GetString();
            MFDataType dataType = (MFDataType)Serializer.GetByte();

            switch (dataType)
            {
                case MFDataType.MFString: matchValue = Serializer.GetString(); break;
                case MFDataType.MFInt64: matchValue = Serializer.GetInt64(); break;
                case MFDataType.MFFloat64: matchValue = Serializer.GetDouble(); break;
                case MFDataType.MFDateTime: matchValue = Serializer.GetDate(); break;
                default: throw new Exception("Invalid match value found in user criteria distribution entry.  Possible corruption of entry.");
            }

            int serverCount = Serializer.GetInt32();

            this.serverSequence = new List<long>();

            for (int i = 0; i < serverCount; i++)
            {
                this.serverSequence.Add(Serializer.GetInt64());
            }

            if (serializationVersion >= 2)
            {
                roundRobin = Serializer.GetBoolean();
            }
        }
    }
}
