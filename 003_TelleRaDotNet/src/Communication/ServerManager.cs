/*
 * Keeps an in-memory list of registered servers loaded from the MF_SERVER table, capped by the
 * server and thin client server license counts, and the server environment that says which role
 * each server plays. Refresh rebuilds the list and then reloads the environment, so role lookups
 * always see the new list. Registration methods change the list locally and notify the other
 * servers. The request methods send one request to every other server whose environment role or
 * thin client flag matches a bit mask, and collect the replies per server. Thin client and device
 * monitor methods build and read byte payloads with MFSerializer in a fixed field order.
 */
using System.Collections.Generic;
using TelleRa.Communication;
using TelleRa.Database;
using System;
using TelleRa.DotNet.Licensing;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Enumerates its servers in ascending ServerID order, because they are kept in a SortedList
    /// keyed by ServerID.
    /// </summary>
    public class ServerManager : IEnumerable<Server>, System.IDisposable
    {
        /// <summary>
        /// Loads with no current server, so every registered server is a target for broadcast
        /// requests.
        /// </summary>
        public ServerManager(DBConnection DBConnection) : this(DBConnection, -1)
        {
        }

        /// <summary>
        /// Registered servers keyed by ServerID; Refresh replaces the whole list and Dispose sets
        /// it to null.
        /// </summary>
        SortedList<long, Server> servers = new SortedList<long, Server>();
        /// <summary>
        /// Stays null until RefreshEnvironment runs; the role checks, the client monitor properties
        /// and the mask requests all read it.
        /// </summary>
        ServerEnvironment environmentSetup = null;
        /// <summary>
        /// -1 means this process is not one of the registered servers; otherwise the ID is left out
        /// of broadcasts and used by CurrentServer.
        /// </summary>
        long currentServerID = -1;
        /// <summary>
        /// These starting values are replaced by Refresh, which the constructors always call; an
        /// unlicensed feature gives 0.
        /// </summary>
        int licensedServerCount = 1;
        int licensedThinClientServerCount = 1;

        /// <summary>
        /// The current ID is kept only if Refresh loaded a server with that ID. An unknown,
        /// unlicensed or deleted ID falls back to -1, so CurrentServer returns null.
        /// </summary>
        public ServerManager(DBConnection DBConnection, long CurrentServerID)
        {
            this.Refresh(DBConnection);
            if(servers.ContainsKey(CurrentServerID))
                currentServerID = CurrentServerID;
            else
                currentServerID = -1;
        }
        
        /// <summary>
        /// Reads license counts, then every non-deleted server row, in the order the query returns
        /// them. Rows past the license count for their kind are skipped but kept in the table. Rows
        /// that fail to load are logged and deleted.
        /// </summary>
        public void Refresh(DBConnection DBConnection)
        {
            LicenseInfo info = DBConnection.LicenseInfo;
            // If the feature is not available the count is 0, so no server of that kind is loaded
            // at all.
            licensedServerCount = info.IsFeatureAvailable(SKUS.ServerMachineLicense) ? info.GetSKUInstanceCount(SKUS.ServerMachineLicense) : 0;
            licensedThinClientServerCount = info.IsFeatureAvailable(SKUS.ThinClientServerMachineLicense) ? info.GetSKUInstanceCount(SKUS.ThinClientServerMachineLicense) : 0;
            
            // Built apart and swapped in at the end, so the old list stays in use if the query or
            // reader throws before the swap.
            SortedList<long, Server> tempServers = new SortedList<long, Server>();
            MFRecords records = DBConnection.ExecuteReader("SELECT ID,NAME,CONFIGURATION FROM MF_SERVER WHERE DELETED_BY<0").GetAsRecords();

            int serverCount = 0;
            int clientServerCount = 0;
            for (int i = 0; i < records.RecordCount; i++)
            {
                Server srv = null;
                // A null or short array throws when indexed below. That lands in the catch, which
                // deletes the row like any other unreadable one.
                byte[] config = records[i].GetByteArray("CONFIGURATION");
                try
                {
                    // A blob that starts with the bytes 6, 'M', 'F' is rejected with
                    // BackwardCompatibilityNotSupported. The catch then removes the row.
                    if (config[0] == 6 && config[1] == (byte)'M' && config[2] == (byte)'F')
                        throw new MFException(MFErrors.BackwardCompatibilityNotSupported);

                    MFSerializer deserializer = null;
                    try
                    {
                        // The deserializer is closed in the finally even if the Server constructor
                        // throws, so the reader is released before the catch deletes the row.
                        deserializer = new MFSerializer(config, true);
                        srv = new Server(deserializer);
                    }
                    finally
                    {
                        if (deserializer != null)
                            deserializer.Close();
                    }
                    // ID and name come from the table columns and override whatever the serialized
                    // configuration held.
                    srv.serverId = Convert.ToInt64(records[i][0]);
                    srv.DisplayName = Convert.ToString(records[i][1]);

                    // Thin client servers and other servers count against separate licenses. For
                    // example, with a license count of 2 and three non-thin-client rows, the third
                    // row is skipped.
                    if(srv.IsThinClientServer)
                    {
                        if (clientServerCount < this.licensedThinClientServerCount)
                        {
                            tempServers.Add(srv.ServerID, srv);
                            clientServerCount++;
                        }
                    }
                    else
                    {
                        if (serverCount < this.licensedServerCount)
                        {
                            tempServers.Add(srv.ServerID, srv);
                            serverCount++;
                        }
                    }
                }
                catch
                {
                    // Any exception while loading a row, including a duplicate ID on Add, ends
                    // here. The row is logged by its name and deleted from MF_SERVER.
                    DBConnection.LogMessage("Server configuration entry for \"" + records[i][1].ToString() + "\" deleted due to a corrupted or incompatible configuration.  Please remake the configuration using the Server Manager.", MessageSource.NA, MessageSeverity.Error);
                    DBConnection.Delete("MF_SERVER", Convert.ToInt64(records[i][0]));
                }
            }

            records.Dispose();
            this.servers = tempServers;

            // Runs after the swap because the environment loader receives this manager and must
            // see the refreshed list.
            this.RefreshEnvironment(DBConnection);
        }

        /// <summary>
        /// Loads the role assignments under a lock on the connection. On any failure it logs,
        /// clears the stored environment and loads a fresh default one. If that second load also
        /// fails, the exception reaches the caller.
        /// </summary>
        public void RefreshEnvironment(DBConnection DBConnection)
        {
            try
            {
                lock (DBConnection)
                    environmentSetup = ServerEnvironment.GetEnvironmentFromDatabase(this, DBConnection);
            }
            catch (System.Exception ex)
            {
                // The log prefix names the running component: the current server's name if there
                // is one, otherwise the first available assembly name, checked in the order entry,
                // executing, calling.
                string sourceDescription = "";
                try
                {
                    if (this.currentServerID > -1)
                        sourceDescription = "[Server: " + this.CurrentServer.DisplayName + "] ";
                    else if (System.Reflection.Assembly.GetEntryAssembly() != null)
                        sourceDescription = "[Non-Server Component: Entry Assembly: " + System.Reflection.Assembly.GetEntryAssembly().FullName + "] ";
                    else if (System.Reflection.Assembly.GetExecutingAssembly() != null)
                        sourceDescription = "[Non-Server Component: Executing Assembly: " + System.Reflection.Assembly.GetExecutingAssembly().FullName + "] ";
                    else if (System.Reflection.Assembly.GetCallingAssembly() != null)
                        sourceDescription = "[Non-Server Component: Calling Assembly: " + System.Reflection.Assembly.GetCallingAssembly().FullName + "] ";
                    else
                        sourceDescription = "[Non-Server Component: Cannot retrieve information] ";
                }
                catch 
                {
                    sourceDescription = "[Non-Server Component, Exception retrieving information] ";
                }
                
                sourceDescription += "Your server environment configuration was unable to be loaded by this component.  A new default environment was created.\r\n\r\n" +
                                     "Error Details: " + ex.Message;

                // Logging, clearing and reloading share one lock, so other code locking the same
                // connection does not see the cleared environment half way.
                lock (DBConnection)
                {
                    DBConnection.LogMessage(sourceDescription, MessageSource.NA, MessageSeverity.Error);
                    ServerEnvironment.ClearEnvironmentFromDatabase(DBConnection);
                    environmentSetup = ServerEnvironment.GetEnvironmentFromDatabase(this, DBConnection);
                }
            }
        }
        
        public ServerEnvironment Environment { get { return this.environmentSetup; } }

        /// <summary>
        /// Looks up by key, so it depends on the constructor having checked that the ID exists in
        /// the list.
        /// </summary>
        public Server CurrentServer
        {
            get
            {
                if (this.currentServerID > -1)
                    return this.servers[this.currentServerID];
                return null;
            }
        }

        /// <summary>
        /// The environment stores the client monitor as a ServerID. If that ID is not in the list,
        /// the result is null.
        /// </summary>
        public string ClientMonitorExternalURL
        {
            get
            {
                if (servers.ContainsKey(environmentSetup.ClientMonitor))
                    return servers[environmentSetup.ClientMonitor].ClientMessageURL;
                return null;
            }
        }

        public string ClientMonitorInternalURL
        {
            get
            {
                if (servers.ContainsKey(environmentSetup.ClientMonitor))
                    return servers[environmentSetup.ClientMonitor].InternalMessageURL;
                return null;
            }
        }

        /// <summary>
        /// When no registered client monitor is found, it returns a fixed default version string
        /// rather than null.
        /// </summary>
        public string ClientMonitorServerVersion
        {
            get
            {
                if (servers.ContainsKey(environmentSetup.ClientMonitor))
                    return servers[environmentSetup.ClientMonitor].ServerVersion;
                return "6.0.0.0";
            }
        }

        /// <summary>
        /// Takes one component type, not a mask. The first four types are checked through the
        /// environment roles, while thin client servers are matched by their own flag. Any other
        /// type gives an empty list.
        /// </summary>
        public List<Server> GetServersOfType(MFServerComponentType ServerType)
        {
            List<Server> serverList = new List<Server>(1);

            foreach (Server registeredServer in this.servers.Values)
            {
                switch (ServerType)
                {
                    case MFServerComponentType.SyncServer:
                        if (this.environmentSetup.IsSyncServer(registeredServer))
                            serverList.Add(registeredServer);
                        break;
                    case MFServerComponentType.WorkflowServer:
                        if (this.environmentSetup.IsWorkflowServer(registeredServer))
                            serverList.Add(registeredServer);
                        break;
                    case MFServerComponentType.DBMonitor:
                        if (this.environmentSetup.IsDBMonitor(registeredServer))
                            serverList.Add(registeredServer);
                        break;
                    case MFServerComponentType.ClientMonitor:
                        if (this.environmentSetup.IsClientMonitor(registeredServer))
                            serverList.Add(registeredServer);
                        break;

                    case MFServerComponentType.ThinClientServer:
                        if(registeredServer.IsThinClientServer)
                            serverList.Add(registeredServer);
                        break;
                }
            }
            return serverList;
        }
        
        public int Count { get { return this.servers.Count; } }

        /// <summary>
        /// Position in ascending ServerID order, not the ID. For example, with IDs 4, 9 and 12,
        /// this[1] is the server with ID 9.
        /// </summary>
        public Server this[int Index]
        {
            get { return this.servers.Values[Index]; }
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing, unlike a direct lookup in the list.
        /// </summary>
        public Server GetByServerID(long ServerID)
        {
            if (this.servers.ContainsKey(ServerID))
                return this.servers[ServerID];
            return null;
        }
        
        #region Registration Management Methods

        /// <summary>
        /// A negative serverId marks a new server. A new server must fit within its license count
        /// and must not repeat the notification server and service pair of a registered server. An
        /// existing server must already be in the list. The credentials are set on the passed
        /// object, then the registration goes to that server, which returns the stored copy.
        /// </summary>
        public void RegisterServer(Server Server, string MachineUserName, string MachineUserPassword, string MachineDomain, bool SupressNotificationOfChangesToOtherServers = false)
        {
            // Used counts come from the current list, so after Refresh has capped it, a full
            // license stops any new server of that kind.
            if (Server.serverId < 0 && Server.IsThinClientServer && this.LicensedThinClientServersUsed >= this.LicensedThinClientServerCount)
                throw new System.Exception("A new thin client server cannot be added.  This system is only licensed to contain " + this.LicensedThinClientServerCount + " thin client server(s).  Please contact TelleRa Support or Sales to have purchase additional thin client server licenses.");

            if (Server.serverId < 0 && !Server.IsThinClientServer && this.LicensedServersUsed >= this.LicensedServerCount)
                throw new System.Exception("A new server cannot be added.  This system is only licensed to contain " + this.LicensedServerCount + " server(s).  Please contact TelleRa Support or Sales to have purchase additional server licenses.");
            if (Server.serverId >= 0)
            {
                if (!this.servers.ContainsKey(Server.serverId))
                    throw new System.Exception("This server is not part of this servers list and cannot be re-registered.  Create a new server to register or use an existing server entry to update a registration.");
            }
            else
            {
                foreach (Server registeredServer in this.servers.Values)
                {
                    // The match ignores case through ToLower, so "Host1" and "host1" with the same
                    // service count as the same server.
                    if (registeredServer.NotificationServer.ToLower() == Server.NotificationServer.ToLower() &&
                        registeredServer.NotificationService.ToLower() == Server.NotificationService.ToLower())
                        throw new System.Exception("The server cannot be saved because there is already a server registered with this name and service name.");
                }
            }
            Server.machineDomain = MachineDomain;
            Server.machineUserPassword = MachineUserPassword;
            Server.machineUserName = MachineUserName;

            byte[] result;
            Server resultServer;
            try
            {
                // The serialized server is sent to the machine it describes, with a 30 second
                // timeout. The reply is a serialized Server carrying the ID assigned there.
                result = (byte[])Server.SendServerRequest(RequestType.CommonRegisterServer, MFSerializer.Serialize(Server), 30);
                resultServer = MFSerializer.Deserialize<Server>(result);

                // A new entry is added under its returned ID; an existing one is replaced in
                // place, so its index position does not move.
                if (Server.serverId < 0)
                    this.servers.Add(resultServer.serverId, resultServer);
                else
                    this.servers[resultServer.serverId] = resultServer;
                
                // The environment is told before the other servers, so the role data is current
                // when they are notified.
                this.environmentSetup.NotifyServerRegistered(resultServer.serverId);
                if (!SupressNotificationOfChangesToOtherServers)
                    this.NotifyRegisteredServersChanges();
            }
            catch (System.Exception ex)
            {
                // Every failure, including the license and duplicate checks above being bypassed
                // by a thrown Add, is rethrown with only its message kept.
                throw new System.Exception("This server could not be registered because of an error: " + ex.Message + "");
            }
        }

        /// <summary>
        /// The unregister request goes out first. If it throws, the local list and the environment
        /// are left unchanged.
        /// </summary>
        public void UnregisterServer(Server ServerToUnregister)
        {
            if (ServerToUnregister.serverId < 0)
                throw new System.Exception("The server must be an existing entry.");

            ServerToUnregister.SendServerRequest(RequestType.CommonUnregisterServer, MFSerializer.Serialize(ServerToUnregister), 30);
            servers.Remove(ServerToUnregister.serverId);
            this.environmentSetup.NotifyServerUnregistered(ServerToUnregister.serverId);
            this.NotifyRegisteredServersChanges();
        }

        public int LicensedServerCount
        {
            get { return this.licensedServerCount; }
        }

        public int LicensedThinClientServerCount
        {
            get { return this.licensedThinClientServerCount; }
        }

        /// <summary>
        /// Counted from the list on every call, not stored, so it follows registrations and
        /// unregistrations right away.
        /// </summary>
        public int LicensedServersUsed
        {
            get
            {
                int serverCount = 0;
                foreach (Server srv in servers.Values)
                    if (!srv.IsThinClientServer)
                        serverCount++;
                return serverCount;
            }
        }

        public int LicensedThinClientServersUsed
        {
            get
            {
                int serverCount = 0;
                foreach (Server srv in servers.Values)
                    if (srv.IsThinClientServer)
                        serverCount++;
                return serverCount;
            }
        }

        #endregion
        
        #region Interserver Communication Request Methods

        /// <summary>
        /// True only when every bit of the type's value is set in the mask. For example, mask 3
        /// against a type value of 2 gives 3 &amp; 2 = 2, which is true.
        /// </summary>
        public static bool MaskContains(int ServerTypeMask, MFServerComponentType ServerType)
        {
            return (ServerTypeMask & (int)ServerType) == (int)ServerType;            
        }

        /// <summary>
        /// Sends to every server except the current one. A negative mask selects all of them;
        /// otherwise a server is picked if any of its roles has its bit in the mask. Replies are
        /// keyed by server. Servers that fail are left out, unless ThrowExceptions is set, in which
        /// case the first failure escapes and the partial results are dropped.
        /// </summary>
        public Dictionary<Server, object> SendServerRequest(int ServerTypeMask, RequestType RequestType, object Parameters, bool ThrowExceptions, int TimeoutSeconds = 30)
        {
            Dictionary<Server, object> serverResults = new Dictionary<Server, object>();

            object replyResult;
            foreach(Server srv in this.servers.Values)
            {
                // With no current server (-1) nothing is skipped; this is how a component outside
                // the server list reaches all of them.
                if (this.currentServerID < 0 || srv.ServerID != this.currentServerID)
                {
                    if (ServerTypeMask < 0 ||
                        (this.environmentSetup.IsSyncServer(srv) && MaskContains(ServerTypeMask, MFServerComponentType.SyncServer)) ||
                        (this.environmentSetup.IsDBMonitor(srv) && MaskContains(ServerTypeMask, MFServerComponentType.DBMonitor)) ||
                        (this.environmentSetup.IsWorkflowServer(srv) && MaskContains(ServerTypeMask, MFServerComponentType.WorkflowServer)) ||
                        (this.environmentSetup.IsClientMonitor(srv) && MaskContains(ServerTypeMask, MFServerComponentType.ClientMonitor)) ||
                        (srv.IsThinClientServer && MaskContains(ServerTypeMask, MFServerComponentType.ThinClientServer)))
                    {
                        try
                        {
                            replyResult = srv.SendServerRequest(RequestType, Parameters, TimeoutSeconds);
                            serverResults.Add(srv, replyResult);
                        }
                        catch
                        {
                            if (ThrowExceptions)
                                throw;
                        }
                    }
                }
            }
            return serverResults;
        }
        #endregion

        #region Scoped Interserver Communications

        /// <summary>
        /// The notify methods broadcast with ThrowExceptions false, so unreachable servers are
        /// ignored and the caller never sees a failure.
        /// </summary>
        public void NotifyRegisteredServersChanges()
        {
            this.SendServerRequest(-1, RequestType.CommonNotifyRegisteredServersChanges, null, false);
        }

        public void NotifySystemConfigurationUpdated()
        {
            this.SendServerRequest(-1, RequestType.CommonNotifySystemConfigurationUpdate, null, false);
        }

        public void NotifyMetaDataUpdate(long ObjectID)
        {
            this.SendServerRequest(-1, RequestType.CommonNotifyMetaDataUpdate, ObjectID, false);
        }

        public void NotifyAdminLogsUpdated()
        {
            this.SendServerRequest(-1, RequestType.CommonNotifyAdminLogsUpdated, null, false);
        }

        public void NotifyProjectUpdate(long ProjectID)
        {
            this.SendServerRequest(-1, RequestType.CommonNotifyProjectUpdate, ProjectID, false);
        }

        public void NotifyDEDDataChanged(long DEDID)
        {
            // Masks below are raw numbers and are tested bit by bit through MaskContains against
            // each server's roles.
            this.SendServerRequest(1, RequestType.ServerDEDEntryDetectedChange, DEDID, false);
        }

        public void NotifyEDDelete(ItemReferences DeletedItems)
        {
            EDItemsChanged updatedItems = new EDItemsChanged(true, DeletedItems);
            this.SendServerRequest(3, RequestType.ServerNotifyEDDelete, MFSerializer.Serialize(updatedItems), false);
        }

        public void NotifyEDChange(ItemReferences ChangedItems)
        {
            EDItemsChanged updatedItems = new EDItemsChanged(true, ChangedItems);
            this.SendServerRequest(3, RequestType.ServerNotifyEDChange, MFSerializer.Serialize(updatedItems), false);
        }
        

        /// <summary>
        /// Unlike the notify methods, this passes true, so the first server that fails the cleanup
        /// request throws to the caller.
        /// </summary>
        public void ExecuteDatabaseCleanup(DBCleanupRequest CleanupParameters)
        {
            this.SendServerRequest(2, RequestType.ServerExecuteDatabaseCleanup, MFSerializer.Serialize(CleanupParameters), true);
        }

        public void NotifyServerWorkflowChanges()
        {
            this.SendServerRequest(4, RequestType.ServerActivateNextWorkflowServer, null, false);
        }

        public void NotifyResetSyncForDBID(string DBID)
        {
            this.SendServerRequest(3, RequestType.ServerResetDBIDSync, DBID, false);
        }
        

        /// <summary>
        /// Asks only the server named as database monitor in the environment, and sends to it
        /// directly even if it is the current server. It returns an empty dictionary if that ID is
        /// not registered, and keeps the first entry for any repeated state ID.
        /// </summary>
        public Dictionary<long, ServerStateEntry> ExecuteGetDynamicDataStates()
        {
            Dictionary<long, ServerStateEntry> itemStates = new Dictionary<long, ServerStateEntry>();

            Server dbServer = this.GetByServerID(environmentSetup.DatabaseMonitor);
            if (dbServer != null)
            {
                ServerStateCollection states = MFSerializer.Deserialize<ServerStateCollection>((byte[])dbServer.SendServerRequest(RequestType.ServerGetDynamicDataStates, null));
                foreach (ServerStateEntry state in states.States.Values)
                {
                    if (!itemStates.ContainsKey(state.ID))
                        itemStates.Add(state.ID, state);
                }
            }
            return itemStates;
        }


        public Dictionary<long, ServerStateEntry> ExecuteGetBackgroundJobStates()
        {
            Dictionary<long, ServerStateEntry> itemStates = new Dictionary<long, ServerStateEntry>();

            Server dbServer = this.GetByServerID(environmentSetup.DatabaseMonitor);
            if (dbServer != null)
            {
                ServerStateCollection states = MFSerializer.Deserialize<ServerStateCollection>((byte[])dbServer.SendServerRequest(RequestType.ServerGetBackgroundJobStates, null));
                foreach (ServerStateEntry state in states.States.Values)
                {
                    if (!itemStates.ContainsKey(state.ID))
                        itemStates.Add(state.ID, state);
                }
            }
            return itemStates;
        }

        public void ExecuteResetBackgroundJobStateInfo(long ProjectID)
        {
            this.SendServerRequest(2, RequestType.ServerResetBackgroundJobState, ProjectID, false);
        }

        public void ExecuteResetDEDStateInfo(long DEDEntryID)
        {            
           this.SendServerRequest(2, RequestType.ServerResetDEDState, DEDEntryID, false);
        }
        

        public void ExecuteBackgroundJob(long ProjectID)
        {
            this.SendServerRequest(2, RequestType.ServerExecuteBackgroundJob, ProjectID, true);
        }

        /// <summary>
        /// Queues a workflow job for a session by inserting a row into MF_EVENT_QUEUE with null
        /// server and project IDs. It then optionally wakes the workflow servers. A null or empty
        /// session does nothing.
        /// </summary>
        public void ExecuteServerWorkflow(DBConnection Connection, string SessionID, bool NotifyServers)
        {
            if (SessionID == null || SessionID.Length == 0)
                return;
            bool reconnect = false;
            // The loop exists only for one retry. A failure on a disconnected connection
            // reconnects once and tries the insert again. A second failure, or any failure while
            // still connected, throws.
            while(true)
            {
                try
                {
                    MFDBValues sysValues = new MFDBValues();
                    sysValues.AddNull(ColumnDataType.MF_Integer, "SERVERID");
                    sysValues.AddNull(ColumnDataType.MF_Integer, "PROJECTID");
                    sysValues.AddString(SessionID, "SESSIONID");
                    Connection.Insert("MF_EVENT_QUEUE", sysValues);
                    // Without notification it returns right after the insert, skipping the wake-up
                    // at the end.
                    if (!NotifyServers)
                        return;
                }
                catch (System.Exception DBError)
                {
                    if (!Connection.Connected && !reconnect)
                    {
                        reconnect = true;
                        try
                        {
                            Connection.Reconnect();
                            continue;
                        }
                        catch (System.Exception reconnectError)
                        {
                            throw new System.Exception("Request to execute server workflow for session " + SessionID + " failed because the connection to the database is no longer connected and an attempt to reconnect has failed.  Reconnection attempt error: " + reconnectError.Message + "\r\n\r\nOriginal error: " + DBError.Message);
                        }
                    }
                    else if (reconnect)
                        throw new System.Exception("The original connection to the database was severed and a reconnect was automatically made, however, the request to execute server workflow for session " + SessionID + 
                                                   " failed because of a database error attempting to write the job entry into event queue system table: " + DBError.Message);
                    else
                        throw new System.Exception("Request to execute server workflow for session " + SessionID +
                                                   " failed because of a database error attempting to write the job entry into event queue system table: " + DBError.Message);
                }
                // Reached only after a successful insert with NotifyServers set.
                break;
            }

            // The row is already queued, so a failed wake-up must not make the call look failed.
            // Workflow servers can still read the queue later.
            try { this.NotifyServerWorkflowChanges(); }
            catch { }
        }


        public void ExecuteDynamicDataEntry(long ProjectID, long DynamicDataItemID)
        {
            DynDataReference reference = new DynDataReference(ProjectID, DynamicDataItemID);           
            this.SendServerRequest(2, RequestType.ServerExecuteDynamicDataEntry, MFSerializer.Serialize(reference), true);
        }

        #endregion



        #region device monitor requests

        /// <summary>
        /// Sent with ThrowExceptions true. Only the first reply in the dictionary is read, and null
        /// comes back if there is no reply or it is not a byte array.
        /// </summary>
        public List<DeviceMonitor.DeviceStatistics> ExecuteGetDeviceStats(List<string> DeviceIDs, DateTime AfterDate)
        {
            GetStatisticsRequest request = new GetStatisticsRequest(DeviceIDs, AfterDate, false);
            Dictionary<Server, object> serverResults = this.SendServerRequest(8, RequestType.DesktopGetStatistics, MFSerializer.Serialize(request), true);

            IEnumerator<Server> srvEnum = serverResults.Keys.GetEnumerator();
            srvEnum.MoveNext();
            // The Count check comes first, so Current is read only when MoveNext found a server.
            if (serverResults.Count >= 1 && serverResults[srvEnum.Current] is byte[])
                return GetStatisticsRequest.CreateReplySet((byte[])serverResults[srvEnum.Current], false);
            return null;
        }

        /// <summary>
        /// Same reply handling as the overload above; only the request is built from a user ID and
        /// an age in minutes.
        /// </summary>
        public List<DeviceMonitor.DeviceStatistics> ExecuteGetDeviceStats(long UserID, int AgeInMinutes)
        {
            GetStatisticsRequest request = new GetStatisticsRequest(UserID, AgeInMinutes, false);
            Dictionary<Server, object> serverResults = this.SendServerRequest(8, RequestType.DesktopGetStatistics, MFSerializer.Serialize(request), true);

            IEnumerator<Server> srvEnum = serverResults.Keys.GetEnumerator();
            srvEnum.MoveNext();
            if (serverResults.Count >= 1 && serverResults[srvEnum.Current] is byte[])
                return GetStatisticsRequest.CreateReplySet((byte[])serverResults[srvEnum.Current], false);
            return null;
        }
        
        /// <summary>
        /// Fills the caller's dictionaries from the first reply, overwriting any existing keys, and
        /// leaves them untouched when there is no byte reply.
        /// </summary>
        public void ExecuteGetPendingActionSummary(ref Dictionary<string, int> UserMessages, ref Dictionary<string, DeviceMonitor.ActionType> UserActions, ref Dictionary<string, List<DeviceMonitor.ActionType> > DeviceActions)
        {
            Dictionary<Server, object> serverResults = this.SendServerRequest(8, RequestType.DesktopGetPendingMessageSummary, null, true);
            IEnumerator<Server> srvEnum = serverResults.Keys.GetEnumerator();
            srvEnum.MoveNext();
            if (serverResults.Count >= 1 && serverResults[srvEnum.Current] is byte[])
            {
                MFSerializer deserializer = null;
                try
                {
                    deserializer = new MFSerializer((byte[])serverResults[srvEnum.Current], false);
                    // The leading byte is read and ignored so that the reader sits on the first
                    // count.
                    deserializer.GetByte();

                    // Three sections follow, each starting with an Int32 count. The first maps
                    // strings to Int32, the second maps strings to one action byte, and the third
                    // maps device strings to their own count of action bytes.
                    int userMessageCount = deserializer.GetInt32();
                    for (int i = 0; i < userMessageCount; i++)                                    
                        UserMessages[deserializer.GetString()] = deserializer.GetInt32();

                    int userActionCount = deserializer.GetInt32();
                    for (int i = 0; i < userActionCount; i++)
                        UserActions[deserializer.GetString()] = (DeviceMonitor.ActionType)deserializer.GetByte();

                    int deviceActionCount = deserializer.GetInt32();
                    for (int i = 0; i < deviceActionCount; i++)
                    {
                        string deviceID = deserializer.GetString();
                        List<DeviceMonitor.ActionType> actions = new List<DeviceMonitor.ActionType>();

                        int actionCount = deserializer.GetInt32();
                        for (int j = 0; j < actionCount; j++)
                            actions.Add((DeviceMonitor.ActionType)deserializer.GetByte());
                        DeviceActions[deviceID] = actions;
                    }
                }
                finally
                {
                    if (deserializer != null)
                        deserializer.Close();
                }
            }
        }
        
        /// <summary>
        /// Builds the payload field by field in a fixed order: byte 1, the IsUsers flag, the ID
        /// count and strings, then the type count and one byte per type. Failures at the receiving
        /// servers are ignored.
        /// </summary>
        public void ExecuteClearPendingActions(List<string> Ids, List<DeviceMonitor.ActionType> Types, bool IsUsers)
        {
            MFSerializer serializedRequest = new MFSerializer(false);

            serializedRequest.PushByte(1);
            serializedRequest.PushBoolean(IsUsers); //users or device ids

            serializedRequest.PushInt32(Ids.Count);
            foreach (string id in Ids)
                serializedRequest.PushString(id);

            serializedRequest.PushInt32(Types.Count);
            foreach (DeviceMonitor.ActionType type in Types)
                serializedRequest.PushByte((byte)type);

            byte[] result = serializedRequest.Close();
            this.SendServerRequest(8, RequestType.DesktopClearPendingActions, result, false);
        }

        /// <summary>
        /// Uses the same request type as the method above, but sends the device ID string as the
        /// payload instead of the serialized layout.
        /// </summary>
        public void ExecuteClearPendingActionsForDevice(string DeviceID)
        {
            this.SendServerRequest(8, RequestType.DesktopClearPendingActions, DeviceID, false);
        }

        public void ExecuteClearPendingMessagesForUser(string UserID)
        {
            this.SendServerRequest(8, RequestType.DesktopClearPendingMessagesForUser, UserID, false);
        }

        public void ExecuteSendRemoteAction(DeviceMonitor.MFRemoteAction Action)
        {
            this.SendServerRequest(8, RequestType.ServerSendRemoteAction, MFSerializer.Serialize(Action), true);
        }

        #endregion

        #region thin client commands

        /// <summary>
        /// Online means the statistics for the user include a virtual device that has a non-null
        /// login. A null reply counts as offline.
        /// </summary>
        public bool ExecuteIsWebUserOnline(long UserID)
        {
            List<DeviceMonitor.DeviceStatistics> results = this.ExecuteGetDeviceStats(UserID, 525961);
            if(results != null)
                foreach (DeviceMonitor.DeviceStatistics stat in results)
                    if (stat.IsVirtualDevice && stat.UserLogin != null)
                        return true;
            return false;
        }

        /// <summary>
        /// Sends a logoff to thin client servers other than this one. ServerID -1 targets all of
        /// them; any other ID targets only that server and stops after it. Errors from each server
        /// are ignored.
        /// </summary>
        public void ExecuteWebLogoffUser(string UserLogin, DBConnection CurrentUserConnection, long ServerID)
        {
            long currentServerID = -1;
            if (CurrentServer != null)
                currentServerID = CurrentServer.ServerID;

            foreach (Server registeredServer in this.servers.Values)
            {
                if (registeredServer != this.CurrentServer && registeredServer.ServerID != currentServerID)
                {
                    try
                    {
                        if (registeredServer.IsThinClientServer && (ServerID == -1 || (ServerID != -1 && registeredServer.ServerID == ServerID)))
                        {
                            // The caller's login is appended after a colon when known. For
                            // example, "user1" logged off by "admin" sends "user1:admin".
                            string messageData = UserLogin;
                            if (CurrentUserConnection != null && CurrentUserConnection.UserLogin != null)
                                messageData += ":" + CurrentUserConnection.UserLogin;

                            MFSerializer serializedRequest = new MFSerializer(true);
                            serializedRequest.PushString(messageData);
                            byte[] result = serializedRequest.Close();

                            registeredServer.SendServerRequest(RequestType.WebServerLogoffUser, result, 30);
                            if (ServerID != -1)
                                break;
                        }
                    }
                    catch
                    {}
                }
            }
        }

        /// <summary>
        /// Sends the action to the one thin client server with the given ID and returns the action
        /// rebuilt from its reply. It returns null if there is no reply, no matching server, the
        /// target is the current server, or an error is swallowed.
        /// </summary>
        public DeviceMonitor.MFRemoteAction ExecuteWebProcessRemoteAction(DeviceMonitor.MFRemoteAction Action, long ThinClientServerID, bool ThrowExceptions = false)
        {
            long currentServerID = -1;
            if (CurrentServer != null)
                currentServerID = CurrentServer.ServerID;

            foreach (Server registeredServer in this.servers.Values)
            {
                if (registeredServer != this.CurrentServer && registeredServer.ServerID != currentServerID)
                {
                    try
                    {
                        if (registeredServer.IsThinClientServer && registeredServer.ServerID == ThinClientServerID)
                        {
                            MFSerializer serializedRequest = new MFSerializer(true);
                            Action.Serialize(serializedRequest);
                            byte[] result = serializedRequest.Close();

                            object returnValue = registeredServer.SendServerRequest(RequestType.WebServerRemoteAction, result, 30);
                            // A null reply means no action is returned; the deserializer below
                            // needs a byte array.
                            if (returnValue == null)
                                return null;

                            MFSerializer deserializer = new MFSerializer((byte[])returnValue, true);
                            DeviceMonitor.MFRemoteAction returnAction = new DeviceMonitor.MFRemoteAction(deserializer);
                            deserializer.Close();
                            return returnAction;
                        }
                    }
                    catch
                    {
                        if (ThrowExceptions)
                            throw;
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// A mask of 3 is tested bit by bit against each server's roles through MaskContains.
        /// </summary>
        public void ExecuteResetSyncForUser(long UserID)
        {
            this.SendServerRequest(3, RequestType.ServerResetUserSync, UserID, false);
        }
        
        /// <summary>
        /// A negative mask sends the clean-up to every other registered server, whatever its role,
        /// and failures are ignored.
        /// </summary>
        public void ExecuteCleanPayloadFiles(int DaysToKeepPayloadFiles)
        {
            this.SendServerRequest(-1, RequestType.ServerCleanPayloadFiles, DaysToKeepPayloadFiles, false);
        }

        #region IEnumerable Members

        /// <summary>
        /// Enumerates the list's value collection, so registering or unregistering while
        /// enumerating would invalidate the enumerator.
        /// </summary>
        public IEnumerator<Server> GetEnumerator()
        {
            return this.servers.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.servers.Values.GetEnumerator();
        }
        #endregion

        /// <summary>
        /// After this the list is null, so any member that reads the server list fails with a null
        /// reference. Nothing else is released.
        /// </summary>
        public void Dispose()
        {
            this.servers.Clear();
            this.servers = null;
        }
    }
}
