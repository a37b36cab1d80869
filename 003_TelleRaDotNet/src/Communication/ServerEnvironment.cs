using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using System.Drawing;
using System.Threading;

namespace TelleRa.DotNet.Communication
{
	/// <summary>
	/// TelleRa server environment - this class manages the current active
	/// set of servers and handles data persistence.  This class manages all server configuration.
	/// </summary>
	public class ServerEnvironment : MFISerialize
	{
		internal string authorizationKey="";
		internal Bitmap serverLogo;
		internal List<long> syncServers=new List<long>();
		internal List<long> sendResultsServers=new List<long>();
		internal List<long> workflowServers=new List<long>();
		internal List<string> syncInfoTables;
		internal bool autoNotifyUsersOfChanges=true;
		internal bool dontAllowOlderClients=true;
		private bool clientMonitorRetainAuditTrail;
		internal long dbMonitorServer=-1;
		internal long clientMonitorServer=-1;
		private bool workflowServerEnableDiagnosticLogging;
		private bool workflowServerEnableDebugLogging;
		private bool dbMonitorEnableDiagnosticLogging;
		private int clientMonitorIntervalSeconds=10;
		private bool clientMonitorNoGPS;
		private Dictionary<string,int> dbMonitorCleanupOptions;
		private TimeSpan dbMonitorDailyCleanup=new TimeSpan(0,2,30,0);
		private bool syncServerEnableDiagnosticLogging;
		private int syncServerChunkSizeK=40;
		private SyncLoadBalancing loadBalancingConfig;
		private ClientConfig defaultClientConfig;
		private List<ClientConfigPreference> clientConfigs=new List<ClientConfigPreference>();
		private ServerManager parent;
		private ServerEnvironment(ServerManager ParentManager)
		{
			parent=ParentManager;
			loadBalancingConfig=new SyncLoadBalancing(this);
			defaultClientConfig=new ClientConfig(null,Utility.GetVersionAsDouble("6.0.0.0"),10,0,true,null);
			AutoCorrectEnvironment();
			CreateDefaultCleanupOptions();
		}
		/// <summary>
		/// Repairs references after load or a load-balancing change. The default is the first
		/// non-thin-client server in the parent's order, or -1 for the monitors when there is none.
		/// The sync and workflow lists are refilled with that default when emptied, but the
		/// send-results list is only pruned and may stay empty.
		/// </summary>
		private void AutoCorrectEnvironment()
		{
			Server defaultServer=null;
			foreach(Server svr in parent)
			{
				if(svr.IsThinClientServer==false)
				{
					defaultServer=svr;
					break;
				}
			}

			if(dbMonitorServer<0 || parent.GetByServerID(dbMonitorServer)==null)
			{
				dbMonitorServer=(defaultServer==null)?-1:defaultServer.ServerID;
			}
			if(clientMonitorServer<0 || parent.GetByServerID(clientMonitorServer)==null)
			{
				clientMonitorServer=(defaultServer==null)?-1:defaultServer.ServerID;
			}
			for(int i=workflowServers.Count-1;i>=0;i--)
			{
				if(parent.GetByServerID(workflowServers[i])==null)
				{
					workflowServers.RemoveAt(i);
				}
			}
			if(workflowServers.Count==0 && defaultServer!=null) workflowServers.Add(defaultServer.ServerID);

			for(int i=syncServers.Count-1;i>=0;i--)
			{
				if(parent.GetByServerID(syncServers[i])==null)
				{
					syncServers.RemoveAt(i);
				}
			}
			if(syncServers.Count==0 && defaultServer!=null) syncServers.Add(defaultServer.ServerID);

			for(int i=sendResultsServers.Count-1;i>=0;i--)
			{
				if(parent.GetByServerID(sendResultsServers[i])==null)
				{
					sendResultsServers.RemoveAt(i);
				}
			}
			loadBalancingConfig.AutoCorrect();

			if(dbMonitorCleanupOptions==null)
			{
				CreateDefaultCleanupOptions();
			}
		}

		/// <summary>
		/// Retrieves the current TelleRa server environment from a database
		/// </summary>
		/// <param name="ParentManager">The parent manager instance - all environments must have one</param>
		/// <param name="Connection">The database to read from</param>
		/// <returns>An active and valid TelleRa Server Environment instance</returns>
		public static ServerEnvironment GetEnvironmentFromDatabase(ServerManager ParentManager,DBConnection Connection)
		{
			// Up to three retries 500 ms apart, so at most four attempts, covering both the
			// database read and deserialization; after that the last error is rethrown or wrapped.
			int tries=0;
			byte[] serializedData=null;
			while(true)
			{
				try
				{
					serializedData=(byte[])Connection.GetConfigValue("MF_SERVER_ENVIRONMENT",new byte[0],true);
				}
				catch
				{
					if(tries<3)
					{
						Thread.Sleep(500);
						tries++;
						continue;
					}
					else
					{
						throw;
					}
				}
				// An empty or missing value means no environment has been saved yet; a fresh
				// default one is built and the server info date is stamped.
				if(serializedData==null || serializedData.Length==0)
				{
					Connection.SetConfigValue("MF_SERVERINFODATE",DateTime.Now.ToUniversalTime().ToString(),true,false);
					return new ServerEnvironment(ParentManager);
				}
				else
				{
					MFSerializer deserializer=null;
					try
					{
							// The parent manager must be in the serializer context before
							// construction, because the deserializing constructor reads it from
							// there.
							deserializer=new MFSerializer(serializedData,true);
							deserializer.AddContext("PARENT",ParentManager);
							ServerEnvironment returnVal=new ServerEnvironment(deserializer);
							deserializer.Close();
							deserializer=null;
							return returnVal;
					}
					catch(Exception thrown)
					{
						if(tries<3)
						{
							if(deserializer!=null) {deserializer.Close();deserializer=null;}
							Thread.Sleep(500);
							tries++;
							continue;
						}
						else
						{
							throw new Exception("Unable to retrieve server environment configuration because of unexpected error: "+thrown.Message+"\r\n\r\nThe number of bytes returned for the environment was "+serializedData.Length+".");
						}
					}
					finally
					{
						// Also runs after a successful return, when deserializer is already null,
						// so Close is never called twice.
						if(deserializer!=null) {deserializer.Close();deserializer=null;}
					}
				}
			}
		}

		/// <summary>
		/// Destroys the synchronization/server configuration data from a TelleRa database
		/// </summary>
		/// <param name="Connection">The database to clear</param>
		public static void ClearEnvironmentFromDatabase(DBConnection Connection)
		{
			Connection.ExecuteNonQuery("DELETE FROM MF_SYSTEM_CONFIGURATION WHERE NAME='MF_SERVER_ENVIRONMENT'",null,true);
			Connection.SetConfigValue("MF_SERVERINFODATE",DateTime.Now.ToUniversalTime().ToString(),true,false);
		}

		/// <summary>
		/// Saves the current environment to a database.
		/// </summary>
		/// <param name="Connection">The database to save to.</param>
		public void SaveEnvironment(DBConnection Connection)
		{
			// Validation runs before anything is written, so an invalid environment throws and the
			// stored configuration is left unchanged.
			ValidateEnvironment(Connection);
			MFSerializer serializer=new MFSerializer(true);
			Serialize(serializer);
			// Both date stamps are written after the environment value; they are set to the
			// current UTC time on each save.
			byte[] serializedData=serializer.Close();
			Connection.SetConfigValue("MF_SERVER_ENVIRONMENT",serializedData,false,false);
			Connection.SetConfigValue("MF_SERVERINFODATE",DateTime.Now.ToUniversalTime().ToString(),true,false);
			Connection.SetConfigValue("MF_CLIENTCONFIGDATE",DateTime.Now.ToUniversalTime().ToString(),true,false);
			parent.NotifySystemConfigurationUpdated();
		}

		#region General configuration properties
		/// <summary>
		/// Identifying bitmap that can be displayed in clients to indicate which data center they're connecting to.
		/// </summary>
		public Bitmap ServerLogo
		{
			get
			{
				return serverLogo;
			}
			set
			{
				serverLogo=value;
			}
		}

		/// <summary>
		/// User-entered code for identifying the environment.  If servers are not generating this
		/// exact value and sending it in the handshake, access will be barred.
		/// </summary>
		public string AuthorizationKey
		{
			get
			{
				return authorizationKey;
			}
			set
			{
				// Null is stored as an empty string and surrounding whitespace is removed.
				authorizationKey=(value==null)?"":value.Trim();
			}
		}
		
		/// <summary>
		/// If true, the client monitoring web service will run a thread that
		/// sends chats, messages, and broadcasts to users pending delivery.
		/// </summary>
		public bool AutoNotifyUsersOfChanges
		{
			get
			{
				return autoNotifyUsersOfChanges;
			}
			set
			{
				autoNotifyUsersOfChanges=value;
			}
		}

		/// <summary>
		/// If set, the client monitor will not allow a client with an older version than
		/// itself to log in.
		/// </summary>
		public bool DontAllowOldClients
		{
			get
			{
				return dontAllowOlderClients;
			}
			set
			{
				dontAllowOlderClients=value;
			}
		}

		/// <summary>
		/// Needed to run IIS properly, replaces the server manager object that is normally populated by
		/// binding to the database.  This is used by web services, web forms, and other IIS-type
		/// objects.
		/// </summary>
		public ClientConfig GetClientConfigForUser(ItemEntry User)
		{
			string clientVersion=parent.ClientMonitorServerVersion;
			if(clientVersion==null) clientVersion="6.0.0.0";
			//Find the first preference that is matched for the user specified
			foreach(ClientConfigPreference pref in this.clientConfigs)
			{
				if(pref.IsMatched(User))
				{
					return new ClientConfig(parent.ClientMonitorExternalURL,Utility.GetVersionAsDouble(clientVersion),pref.ClientConfig.ClientMonitoringInterval,
								pref.ClientConfig.AutoLogoffInterval,pref.ClientConfig.IncludeGPS,pref.ClientConfig.DisabledCommands);
				}
			}
			//Return the default if none was found
			return new ClientConfig(parent.ClientMonitorExternalURL,Utility.GetVersionAsDouble(clientVersion),defaultClientConfig.ClientMonitoringInterval,
				defaultClientConfig.AutoLogoffInterval,defaultClientConfig.IncludeGPS,defaultClientConfig.DisabledCommands);
		}
		#endregion

		#region Sync load-balancing and configuration
		/// <summary>
		/// Gets or sets the sync load balancing configuration.
		/// </summary>
		public SyncLoadBalancing LoadBalancingConfiguration
		{
			get
			{
				return this.loadBalancingConfig;
			}
			set
			{
				// The environment is re-corrected only when a different instance is assigned;
				// setting the same instance again does nothing.
				if(value!=this.loadBalancingConfig)
				{
					this.loadBalancingConfig=value;
					AutoCorrectEnvironment();
				}
			}
		}

		/// <summary>
		/// Convenience method for retrieving a server by its ID
		/// </summary>
		/// <param name="ServerID">ID to retrieve</param>
		/// <returns>The server configuration, null if not found</returns>
		public Server GetServerByID(long ServerID)
		{
			return parent.GetByServerID(ServerID);
		}

		/// <summary>
		/// Gets or sets the list of sync servers.
		/// All Server IDs that do not correspond to an existing server configuration will be dropped.
		/// Thin client servers cannot be added to the list.
		/// Add must happen through method or property so the list is updated.
		/// </summary>
		public List<long> SyncServers
		{
			get
			{
				return this.syncServers;
			}
			// The incoming list is copied, keeping only registered servers that are not thin
			// client servers and dropping duplicates. Example: {5,5,99} with 99 unknown becomes
			// {5}. Adding directly to the list returned by the getter skips these checks.
			set
			{
				List<long> List=new List<long>();
				lock(this.parent)
				{
					foreach(long id in value)
					{
						Server port=parent.GetByServerID(id);
						if(port!=null && port.IsThinClientServer==false && List.Contains(id)==false) List.Add(id);
					}
				}
				this.syncServers=List;
			}
		}
		/// <summary>
		/// Gets or sets the list of sync servers only used to send results.
		/// All Server IDs that do not correspond to an existing server configuration will be dropped.
		/// Thin client servers cannot be added to the list.
		/// Add must happen through method or property so the list is updated.
		/// </summary>
		public List<long> SendResultsServers
		{
			get
			{
				return this.sendResultsServers;
			}
			set
			{
				List<long> List=new List<long>();
				lock(this.parent)
				{
					foreach(long id in value)
					{
						Server port=parent.GetByServerID(id);
						if(port!=null && port.IsThinClientServer==false && List.Contains(id)==false) List.Add(id);
					}
				}
				this.sendResultsServers=List;
			}
		}

		/// <summary>
		/// Gets or sets the database monitor - this has to run on a max 1 of the servers in any environment
		/// </summary>
		public long DatabaseMonitor
		{
			get
			{
				return this.dbMonitorServer;
			}
			// An unknown or thin-client ID is ignored without error, so the previous value stays
			// in place.
			set
			{
				Server svr=parent.GetByServerID(value);
				if(svr!=null && svr.IsThinClientServer==false)
				{
					this.dbMonitorServer=value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the client monitor - this has to run on max 1 of the servers in any environment
		/// </summary>
		public long ClientMonitor
		{
			get
			{
				return this.clientMonitorServer;
			}
			set
			{
				Server svr=parent.GetByServerID(value);
				if(svr!=null && svr.IsThinClientServer==false)
				{
					this.clientMonitorServer=value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the list of servers to run the workflow engine.  At least one, usually more, must be a workflow server.
		/// All Server IDs that do not correspond to an existing server configuration will be dropped.
		/// Thin client servers cannot be added to the list.
		/// Add must happen through method or property so the list is updated.
		/// </summary>
		public List<long> WorkflowServers
		{
			get
			{
				return this.workflowServers;
			}
			set
			{
				List<long> List=new List<long>();
				lock(this.parent)
				{
					foreach(long id in value)
					{
						Server port=parent.GetByServerID(id);
						if(port!=null && port.IsThinClientServer==false && List.Contains(id)==false) List.Add(id);
					}
				}
				this.workflowServers=List;
			}
		}
		
		/// <summary>
		/// Returns those servers that are thin client servers
		/// </summary>
		public List<Server> ThinClientServers
		{
			get{return parent.GetServersOfType(MFServerComponentType.ThinClientServer);}
		}
		#endregion

		#region Persistent web session storage configuration

		/// <summary>
		/// Gets a read-only list of persistent web session storage tables
		/// </summary>
		public ReadOnlyCollection<string> SyncInfoTables
		{
			get
			{
				// Defaults lazily to the single table MF_SYNC_INFO.
				if(syncInfoTables==null)
				{
					syncInfoTables=new List<string>();
					syncInfoTables.Add("MF_SYNC_INFO");
				}
				return syncInfoTables.AsReadOnly();
			}
		}
		/// <summary>
		/// Adds a persistent web session storage table.
		/// </summary>
		/// <param name="Connection">The database to make the table in.</param>
		/// <param name="TableName">The name of the table.</param>
		public void AddSyncInfoTable(DBConnection Connection,string TableName)
		{
			// The table is created in the database before it is listed; a name that is already
			// listed is still passed to CreateSyncInfoTable.
			lock(Connection)
			{
				DBUtility.CreateSyncInfoTable(Connection,TableName);
			}
			if(syncInfoTables==null) {ReadOnlyCollection<string> tempList=this.SyncInfoTables;}
			if(syncInfoTables.Contains(TableName)) return;
			syncInfoTables.Add(TableName);
		}
		/// <summary>
		/// Removes a table from the list of persistent web session storage tables.
		/// This does not touch the database - that would be dangerous.
		/// </summary>
		/// <param name="TableName">The name of the table.</param>
		public void RemoveSyncInfoTable(string TableName)
		{
			// The check against the default table ignores case, but the removal itself matches
			// case exactly.
			if(TableName.ToUpper()=="MF_SYNC_INFO") throw new Exception("The default TelleRa sync information table cannot be removed.");
			if(syncInfoTables==null || !syncInfoTables.Contains(TableName)) return;
			syncInfoTables.Remove(TableName);
		}

		#endregion

		#region environment validation logic and management
		/// <summary>
		/// Validates the entire environment to ensure that it has all the necessary
		/// components to be run.
		/// </summary>
		/// <param name="Connection"></param>
		public void ValidateEnvironment(DBConnection Connection)
		{
			// Checks run in this order and the first failure throws, so the message reflects the
			// earliest missing piece.
			if(parent.Count==0)
				throw new Exception("You have no servers.  Press Register Server to register your server(s).");
			if(dbMonitorServer==-1)
				throw new Exception("This TelleRa Server environment is invalid because there is no server specified as the database monitor.  This is required backend services functionality.");
			if(clientMonitorServer==-1)
				throw new Exception("This TelleRa Server environment is invalid because there is no server specified as the client monitor.  This is required backend services functionality.");
			if(workflowServers.Count==0)
				throw new Exception("This TelleRa Server environment is invalid because there are no workflow server(s) specified.  Background jobs and app results cannot be processed without at least one workflow server.");
			else if(workflowServers.Count==1)
				GetServerByID(workflowServers[0]).WorkflowServerOptions.ProcessingType=WorkflowServerConfiguration.WorkflowProcessingType.Both;
			else
			{
				bool hasResultsOnlyServer=false;
				bool hasJobsOnlyServer=false;
				foreach(long id in workflowServers)
				{
					Server temp=GetServerByID(id);
					if(temp.WorkflowServerOptions.ProcessingType==WorkflowServerConfiguration.WorkflowProcessingType.BackgroundJobsOnly)
						hasJobsOnlyServer=true;
					else if(temp.WorkflowServerOptions.ProcessingType==WorkflowServerConfiguration.WorkflowProcessingType.ResultsOnly)
						hasResultsOnlyServer=true;
					else
					{
						hasJobsOnlyServer=true;
						hasResultsOnlyServer=true;
					}
				}
				if(hasResultsOnlyServer==false)
					throw new Exception("This TelleRa Server environment is invalid because there are no workflow server(s) assigned to process results.  At least one workflow server must be configured to process results.");
				if(hasJobsOnlyServer==false)
					throw new Exception("This TelleRa Server environment is invalid because there are no workflow server(s) assigned to process background jobs.  At least one workflow server must be configured to process background jobs.");
			}
			this.loadBalancingConfig.ValidateConfiguration(Connection);
		}
		internal void NotifyServerUnregistered(long ServerID)
		{
			for(int i=syncServers.Count-1;i>=0;i--)
			{
				if(syncServers[i]==ServerID)
					syncServers.RemoveAt(i);
			}
			for(int i=sendResultsServers.Count-1;i>=0;i--)
			{
				if(sendResultsServers[i]==ServerID)
					sendResultsServers.RemoveAt(i);
			}
			for(int i=workflowServers.Count-1;i>=0;i--)
			{
				if(workflowServers[i]==ServerID)
					workflowServers.RemoveAt(i);
			}
			if(dbMonitorServer==ServerID) dbMonitorServer=-1;
			if(clientMonitorServer==ServerID) clientMonitorServer=-1;
		}

		/// <summary>
		/// A new non-thin-client server fills only the roles that are empty and never replaces an
		/// existing assignment.
		/// </summary>
		internal void NotifyServerRegistered(long ServerID)
		{
			Server serverNew=parent.GetByServerID(ServerID);
			if(!serverNew.IsThinClientServer)
			{
				if(syncServers.Count==0) syncServers.Add(ServerID);
				if(workflowServers.Count==0) workflowServers.Add(ServerID);
				if(dbMonitorServer==-1) dbMonitorServer=ServerID;
				if(clientMonitorServer==-1) clientMonitorServer=ServerID;
			}
		}
		#endregion

		#region Data accessor convenience methods
		/// <summary>
		/// Determines whether or not the specified server is a syncServer
		/// </summary>
		/// <param name="Server">The server to find</param>
		public bool IsSyncServer(Server Server)
		{
			// A server counts as a sync server if it is on either the sync list or the
			// send-results list.
			return (Server==null || Server.IsThinClientServer)?false:(syncServers.Contains(Server.serverId) || sendResultsServers.Contains(Server.serverId));
		}

		/// <summary>
		/// Determines whether or not the specified server host is a workflow server
		/// </summary>
		/// <param name="Server">The server to find</param>
		public bool IsWorkflowServer(Server Server)
		{
			return (Server==null || Server.IsThinClientServer)?false:workflowServers.Contains(Server.serverId);
		}

		/// <summary>
		/// Determines whether or not the specified server is a database monitor
		/// </summary>
		/// <param name="Server">The server to find</param>
		public bool IsDBMonitor(Server Server)
		{
			return (Server==null || Server.IsThinClientServer)?false:(dbMonitorServer==Server.serverId);
		}

		/// <summary>
		/// Determines whether or not the specified server is a client monitor
		/// </summary>
		/// <param name="Server">The server to find</param>
		public bool IsClientMonitor(Server Server)
		{
			return (Server==null || Server.IsThinClientServer)?false:(clientMonitorServer==Server.serverId);
		}
		#endregion

		#region Methods and properties that are used in IIS-hosted web services

		/// <summary>
		/// Needed to run IIS properly, replaces the server manager object that is normally populated by
		/// binding to the database.  This is used by web services, web forms, and other IIS-type
		/// objects.
		/// </summary>
		public SyncConfig GetSyncConfigForUser(ItemEntry User)
		{
			List<long> servers=loadBalancingConfig.GetSyncServersForUser(User);
			List<string> urlList=new List<string>();
			// When no send-results servers are configured, the sync URLs are also used for sending
			// results.
			bool canAcceptResult=sendResultsServers.Count>0;
			string currentVersion=null;
			foreach(long id in servers)
			{
				Server svr=parent.GetByServerID(id);
				string url=(svr==null)?"":svr.ClientRequestURL;
				if(url.Length>0) urlList.Add(url);
				if(svr!=null && svr.ServerVersion!=null && (currentVersion==null || Utility.GetVersionAsDouble(svr.ServerVersion)<Utility.GetVersionAsDouble(currentVersion)))
				{
					currentVersion=svr.ServerVersion;
				}
			}
			bool enableLargeArchives=false;
			if(currentVersion!=null)
			{
				enableLargeArchives=Utility.GetVersionAsDouble(currentVersion)>=Utility.GetVersionAsDouble("6.2.0.0");
			}
			if(!canAcceptResult) return new SyncConfig(urlList,urlList,enableLargeArchives,(currentVersion==null)?"6.1.0.215":currentVersion);
			long[] sendServers=sendResultsServers.ToArray();
			List<string> sendURLList=new List<string>();
			foreach(long id in sendServers)
			{
				Server svr=parent.GetByServerID(id);
				string url=(svr==null)?"":svr.ClientRequestURL;
				if(url.Length>0) sendURLList.Add(url);
				if(svr!=null && svr.ServerVersion!=null && (currentVersion==null || Utility.GetVersionAsDouble(svr.ServerVersion)<Utility.GetVersionAsDouble(currentVersion)))
				{
					currentVersion=svr.ServerVersion;
				}
			}
			// Recomputed because the send-results servers may lower the minimum version.
			if(currentVersion!=null)
			{
				enableLargeArchives=Utility.GetVersionAsDouble(currentVersion)>=Utility.GetVersionAsDouble("6.2.0.0");
			}
			return new SyncConfig(urlList,sendURLList,enableLargeArchives,(currentVersion==null)?"6.1.0.215":currentVersion);
		}
		#endregion

		/// <summary>
		/// If true, log diagnostic sync server messages.
		/// </summary>
		public bool SyncServerLogDiagnosticMessages
		{
			get{return syncServerEnableDiagnosticLogging;}
			set{syncServerEnableDiagnosticLogging=value;}
		}

		/// <summary>
		/// Size in kilobytes of the minimum message archive to accomodate.
		/// If an app server's message log size is greater than this value, a chunked upload is performed.
		/// Default is 40K.  Can be no smaller than 1.
		/// </summary>
		public int SyncServerChunkSizeK
		{
			get
			{
				return syncServerChunkSizeK;
			}
			set
			{
				// Values below 1 are clamped to 1; for example, 0 becomes 1.
				syncServerChunkSizeK=(value<1)?1:value;
			}
		}

		/// <summary>
		/// If true, retain an audit trail of messages and chats sent between users.
		/// </summary>
		public bool ClientMonitorRetainAuditTrail
		{
			get{return clientMonitorRetainAuditTrail;}
			set{clientMonitorRetainAuditTrail=value;}
		}

		/// <summary>
		/// Service monitoring interval in seconds.  Cannot go below 3 seconds or above 300 seconds.
		/// Default value is 10 seconds.
		/// </summary>
		public uint ClientMonitoringInterval
		{
			get
			{
				return defaultClientConfig.ClientMonitoringInterval;
			}
			set
			{
				// Clamped to the range 3 to 300; for example, 1 becomes 3 and 500 becomes 300.
				if(value<3)
				{
					defaultClientConfig.ClientMonitoringInterval=3;
				}
				else if(value>300)
				{
					defaultClientConfig.ClientMonitoringInterval=300;
				}
				else
				{
					defaultClientConfig.ClientMonitoringInterval=value;
				}
			}
		}

		/// <summary>
		/// If true, prevent clients from sending GPS data back to the server.
		/// </summary>
		public bool ClientMonitorNoGPS
		{
			get{return !defaultClientConfig.IncludeGPS;}
			set{defaultClientConfig.IncludeGPS=!value;}
		}

		/// <summary>
		/// The default client config to use when none is able to be matched.
		/// </summary>
		public ClientConfig DefaultClientConfig
		{
			get
			{
				return this.defaultClientConfig;
			}
			set
			{
				// Only the interval, auto-logoff, GPS and disabled-command settings are copied;
				// the URL and version are reset to null and 6.0.0.0.
				defaultClientConfig=new ClientConfig(null,Utility.GetVersionAsDouble("6.0.0.0"),value.ClientMonitoringInterval,value.AutoLogoffInterval,value.IncludeGPS,value.DisabledCommands);
			}
		}

		/// <summary>
		/// Get the complete list of client configs
		/// </summary>
		public List<ClientConfigPreference> ClientConfigs
		{
			get
			{
				// The getter and setter both work on copies, so editing a returned list or its
				// items does not change this environment until it is assigned back.
				List<ClientConfigPreference> copy=new List<ClientConfigPreference>();
				foreach(ClientConfigPreference pref in this.clientConfigs)
				{
					copy.Add(new ClientConfigPreference(pref));
				}
				return copy;
			}
			set
			{
				List<ClientConfigPreference> copy=new List<ClientConfigPreference>();
				foreach(ClientConfigPreference pref in value)
				{
					copy.Add(new ClientConfigPreference(pref));
				}
				this.clientConfigs=copy;
			}
		}
		/// <summary>
		/// If true, log diagnostic workflow server activity.
		/// </summary>
		public bool WorkflowServerLogDiagnosticMessage
		{
			get{return workflowServerEnableDiagnosticLogging;}
			set{workflowServerEnableDiagnosticLogging=value;}
		}

		/// <summary>
		/// If true, log debug workflow server activity.
		/// </summary>
		public bool WorkflowServerLogDebugMessages
		{
			get{return workflowServerEnableDebugLogging;}
			set{workflowServerEnableDebugLogging=value;}
		}
		/// <summary>
		/// Obtains the collection of database monitor cleanup options.
		/// Maximum age keys are for keeping a table older than N number of days.
		/// Maximum record count keys are for keeping a number of the most recent
		/// records in the table indicated.
		/// </summary>
		private void CreateDefaultCleanupOptions()
		{
			if(dbMonitorCleanupOptions==null) dbMonitorCleanupOptions=new Dictionary<string,int>();
			if(dbMonitorCleanupOptions.Count==0)
			{
				dbMonitorCleanupOptions["MF_RESULTSET"]=30;
				dbMonitorCleanupOptions["MF_LOG"]=30;
				dbMonitorCleanupOptions["MF_MESSAGE_LOG"]=30;
				dbMonitorCleanupOptions["MF_MESSAGE_FILES"]=30;
				dbMonitorCleanupOptions["MF_SCHEDULED_PROJECT"]=30;
				dbMonitorCleanupOptions["MF_SCHEDULED_TASK"]=30;
				dbMonitorCleanupOptions["MF_LIBRARY_TASK"]=30;
				dbMonitorCleanupOptions["MF_SYSTEM_FILE"]=30;
				dbMonitorCleanupOptions["MF_LIBRARY_TASK_HISTORY"]=30;
				dbMonitorCleanupOptions["MF_EVENT_QUEUE"]=30;
				dbMonitorCleanupOptions["MF_WEB_SESSION"]=30;
				dbMonitorCleanupOptions["MF_SYNC_INFO"]=30;
			}
		}
		/// <summary>
		/// Gets the custom list of database monitor cleanup options.
		/// This collection isn't null - but can be empty to prevent database cleanup
		/// from taking place altogether.  Maximum age keys are for keeping a table older
		/// than N number of days.  Maximum record count keys are for keeping a number of
		/// the most recent records in the table indicated.
		/// </summary>
		public Dictionary<string,int> DBMonitorCleanupOptions
		{
			get
			{
				// An empty dictionary is refilled with the defaults here, so an empty collection
				// read through this property does not stay empty.
				if(dbMonitorCleanupOptions==null || dbMonitorCleanupOptions.Count==0)
				{
					CreateDefaultCleanupOptions();
				}
				return this.dbMonitorCleanupOptions;
			}
			set
			{
				this.dbMonitorCleanupOptions=value;
			}
		}
		/// <summary>
		/// Specifies the time of day that database cleanup should run.
		/// The days and seconds parameters are ignored.
		/// </summary>
		public TimeSpan DBMonitorTimeToRunDailyCleanup
		{
			get{return dbMonitorDailyCleanup;}
			set
			{
				// Seconds and days are dropped; for example, 1.03:15:45 is stored as 03:15.
				dbMonitorDailyCleanup=new TimeSpan(0,value.Hours,value.Minutes,0);
			}
		}
		/// <summary>
		/// If true, log database monitor diagnostic messages.
		/// </summary>
		public bool DBMonitorLogDiagnosticMessages
		{
			get{return dbMonitorEnableDiagnosticLogging;}
			set{dbMonitorEnableDiagnosticLogging=value;}
		}
		#region MFISerialize Members

		/// <summary>
		/// Persists the service environment to an MFSerializer object
		/// </summary>
		public void Serialize(MFSerializer Serializer)
		{
			// Format version written at the head of the stream; the deserializing constructor
			// branches on it, so any new field must be appended at the end and this number raised.
			Serializer.PushByte(7);
			Serializer.PushString(authorizationKey);
			Serializer.PushImage(serverLogo);
			Serializer.PushListSequentially<long>(syncServers);
			Serializer.PushListSequentially<long>(sendResultsServers);
			Serializer.PushListSequentially<long>(workflowServers);
			Serializer.PushInt64(dbMonitorServer);
			Serializer.PushInt64(clientMonitorServer);
			loadBalancingConfig.Serialize(Serializer);
			Serializer.PushBoolean(autoNotifyUsersOfChanges);
			Serializer.PushBoolean(dontAllowOlderClients);
			Serializer.PushBoolean(clientMonitorRetainAuditTrail);
			Serializer.PushBoolean(workflowServerEnableDiagnosticLogging);
			Serializer.PushBoolean(workflowServerEnableDebugLogging);
			Serializer.PushBoolean(dbMonitorEnableDiagnosticLogging);
			Serializer.PushInt32(dbMonitorDailyCleanup.Hours);
			Serializer.PushInt32(dbMonitorDailyCleanup.Minutes);
			// dbMonitorCleanupOptions is assumed non-null here; the property setter accepts null,
			// so a null assignment would throw at save time.
			Serializer.PushInt32(dbMonitorCleanupOptions.Count);
			foreach(string key in dbMonitorCleanupOptions.Keys)
			{
				Serializer.PushString(key);
				Serializer.PushInt32(dbMonitorCleanupOptions[key]);
			}
			Serializer.PushBoolean(syncServerEnableDiagnosticLogging);
			Serializer.PushInt32(syncServerChunkSizeK);
			Serializer.PushInt32(clientMonitorIntervalSeconds);
			Serializer.PushBoolean(clientMonitorNoGPS);
			this.defaultClientConfig.Serialize(Serializer);
			Serializer.PushInt32(this.clientConfigs.Count);
			foreach(ClientConfigPreference clientConfig in this.clientConfigs)
			{
				clientConfig.Serialize(Serializer);
			}
			// Reading the property fills syncInfoTables with the default table when it is null, so
			// the count below never dereferences null.
			if(syncInfoTables==null) {ReadOnlyCollection<string> tempList=this.SyncInfoTables;}
			Serializer.PushInt32(syncInfoTables.Count);
			foreach(string table in syncInfoTables)
			{
				Serializer.PushString(table);
			}
		}

		/// <summary>
		/// Deserializes the service environment
		/// </summary>
		public ServerEnvironment(MFSerializer Serializer)
		{
			parent=(ServerManager)Serializer.GetContext("PARENT");
			// Fields are read in the exact order Serialize writes them, gated by the leading
			// format byte; a reordering on either side corrupts every later field. The setters
			// used for the server lists drop IDs whose server is no longer registered or is a thin
			// client server.
			byte version=Serializer.GetByte();
			authorizationKey=Serializer.GetString();
			serverLogo=Serializer.GetImage();
			SyncServers=Serializer.GetListSequentially<long>();
			SendResultsServers=Serializer.GetListSequentially<long>();
			WorkflowServers=Serializer.GetListSequentially<long>();
			DatabaseMonitor=Serializer.GetInt64();
			ClientMonitor=Serializer.GetInt64();
			// The nested load-balancing reader gets this environment through the serializer
			// context, so the context must be added before SyncLoadBalancing is constructed.
			Serializer.AddContext("PARENTENVIRONMENT",this);
			loadBalancingConfig=new SyncLoadBalancing(Serializer);
			// Format versions below 5 carry a block of per-server web configurations that is read
			// only to advance the stream and is then discarded.
			if(version<5) //no longer used in 6.2+
			{
				int count=Serializer.GetInt32();
				for(int i=0;i<count;i++)
				{
					Serializer.GetInt64();
					new WebServerConfiguration(Serializer);
				}
			}
			if(version>=2)
			{
				autoNotifyUsersOfChanges=Serializer.GetBoolean();
				if(version>=6)
					dontAllowOlderClients=Serializer.GetBoolean();
				else
					dontAllowOlderClients=true;
				clientMonitorRetainAuditTrail=Serializer.GetBoolean();
				workflowServerEnableDiagnosticLogging=Serializer.GetBoolean();
				workflowServerEnableDebugLogging=Serializer.GetBoolean();
				dbMonitorEnableDiagnosticLogging=Serializer.GetBoolean();
				this.dbMonitorDailyCleanup=new TimeSpan(0,Serializer.GetInt32(),Serializer.GetInt32(),0);
				int optionCount=Serializer.GetInt32();
				// Defaults are filled first and the stored entries are written over them, so a
				// stored count of zero still leaves the twelve default tables at 30 each.
				CreateDefaultCleanupOptions();
				for(int i=0;i<optionCount;i++)
				{
					string key=Serializer.GetString();
					int value=Serializer.GetInt32();
					dbMonitorCleanupOptions[key]=value;
				}
				syncServerEnableDiagnosticLogging=Serializer.GetBoolean();
				syncServerChunkSizeK=Serializer.GetInt32();
			}
			if(version>=3)
			{
				this.clientMonitorIntervalSeconds=Serializer.GetInt32();
				this.clientMonitorNoGPS=Serializer.GetBoolean();
			}
			if(version>=4)
			{
				this.defaultClientConfig=new ClientConfig(Serializer);
				int count=Serializer.GetInt32();
				for(int i=0;i<count;i++)
				{
					this.clientConfigs.Add(new ClientConfigPreference(Serializer));
				}
			}
			else
			{
				this.defaultClientConfig=new ClientConfig(null,Utility.GetVersionAsDouble("6.0.0.0"),10,0,true,null);
			}
			if(version>=7)
			{
				this.syncInfoTables=new List<string>();
				int count=Serializer.GetInt32();
				for(int i=0;i<count;i++)
				{
					this.syncInfoTables.Add(Serializer.GetString());
				}
			}
			else
			{
				this.syncInfoTables=new List<string>();
				this.syncInfoTables.Add("MF_SYNC_INFO");
			}
			// Runs after every field is read so that monitor and list references to servers that
			// no longer exist are replaced with the first non-thin-client server.
			this.AutoCorrectEnvironment();
		}

		#endregion
	}
}
