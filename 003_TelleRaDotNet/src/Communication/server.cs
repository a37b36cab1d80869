/*
 * Describes one registered server: its identity, notification and client request addresses,
 * database credentials, and options that depend on its type. Thin client servers carry web
 * options, while other servers carry sync and workflow options. Save stores the whole object as a
 * serialized blob in the MF_SERVER table, and the Server(MFSerializer) constructor rebuilds it,
 * choosing the nested layout for stream version 11 and later or OldDeserialize for versions 9 and
 * 10. Requests go out through ServerRequest, using one of the URLs built by CreateURL, and
 * database connections are built from the stored credentials by CreateDBConnection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;
using TelleRa.Database;
using TelleRa.Communication;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Each field written by Serialize must be read back at the same position by the
    /// Server(MFSerializer) constructor, because the stream carries values in order with no names.
    /// </summary>
    public class Server : MFISerialize
    {
        // Server Identity
        internal long serverId;
        private string displayName;
        private string description = "";
        private string notificationServer;
        private string notificationService;
        private bool https;
        /// <summary>
        /// Decides which option objects exist. The public constructor gives a thin client server
        /// only webConfig, and gives any other server syncConfig and workflowConfig. Serialize and
        /// GetConfigBytes branch on this flag and dereference the matching objects.
        /// </summary>
        private bool isThinClient;

        // Database
        private DBType databaseType;
        private string databaseServerName;
        private string databaseName;
        private string connectionString = ""; 
        private string serverLogin;
        private string serverPassword;
        private string userLogin;
        private string userPassword;
        private bool useWindowsAuthentication;
        /// <summary>
        /// When true, CreateDBConnection builds from connectionString and ignores the server name,
        /// database name and server login. The constructor sets it only when a non-empty connection
        /// string is passed in.
        /// </summary>
        private bool useConnectionString;

        // Internal Server Address
        private SyncServerConfiguration syncConfig;
        /// <summary>
        /// Null for servers that are not thin client servers, so WebServerOptions returns null for
        /// them. ValidateLogins reads WebServerOptions only after checking IsThinClientServer.
        /// </summary>
        private WebServerConfiguration webConfig;
        private WorkflowServerConfiguration workflowConfig;
        /// <summary>
        /// These start as empty strings and are blanked again by Save. After deserialization they
        /// can be null when the stored presence byte is not 1. Serialize writes a presence byte for
        /// each one, so null survives a round trip.
        /// </summary>
        internal string machineUserName = "";
        internal string machineUserPassword = "";
        internal string machineDomain = "";

        // External Server Address
        private bool clientRequestHTTPS;
        /// <summary>
        /// Read by ClientRequestURL and ClientMessageURL. The property setters turn null into "",
        /// and the NotificationService setter copies its value here while this field is empty.
        /// </summary>
        private string clientRequestServer;
        private string clientRequestService;

        // Server Status
        private string serverVersion;

        /// <summary>
        /// serverId starts at -1, meaning not yet stored, so the first Save inserts a new row.
        /// Description stays "". The client request values are stored as given, without the
        /// null-to-empty conversion that their setters apply.
        /// </summary>
        public Server(bool ThinClientServer, string DisplayName, string NotificationServer, string NotificationService, bool HTTPS,
            DBType DatabaseType, string DatabaseServerName, string DatabaseName, string DatabaseServerLogin, string DatabaseServerPassword, string UserLogin, string UserPassword, bool UseWindowsAuthentication, string ConnectionString,
            bool ClientRequestHTTPS, string ClientRequestServer, string ClientRequestService)
        {
            serverId = -1;
            displayName = DisplayName;
            notificationServer = NotificationServer;
            notificationService = NotificationService;
            https = HTTPS;
            databaseType = DatabaseType;
            databaseServerName = DatabaseServerName;
            databaseName = DatabaseName;
            serverLogin = DatabaseServerLogin;
            serverPassword  = DatabaseServerPassword;
            userLogin = UserLogin;
            userPassword = UserPassword;
            useWindowsAuthentication = UseWindowsAuthentication;
            clientRequestHTTPS = ClientRequestHTTPS;
            clientRequestServer = ClientRequestServer;
            clientRequestService = ClientRequestService;

            // A null or empty ConnectionString leaves connectionString at "" and
            // useConnectionString false. Connections are then built from the server, database and
            // login values.
            if (ConnectionString != null && ConnectionString.Length > 0)
            {
                connectionString = ConnectionString;
                useConnectionString = true;
            }
                
            if (ThinClientServer)
            {
                isThinClient = true;
                webConfig = new WebServerConfiguration();
            }
            else
            {
                isThinClient = false;
                syncConfig = new SyncServerConfiguration();
                workflowConfig = new WorkflowServerConfiguration();
            }
        }

        /// <summary>
        /// Writes NAME, URL (the InternalRequestURL) and the serialized configuration into
        /// MF_SERVER. While serverId is negative the row is inserted and the returned id is kept,
        /// so later calls update that same row.
        /// </summary>
        public long Save(DBConnection DBConnection)
        {
            // The machine account values are blanked before Serialize runs. The stored blob
            // therefore carries presence byte 1 and an empty string for each of the three.
            machineDomain = "";
            machineUserName = "";
            machineUserPassword = "";

            MFDBValues vals = new MFDBValues();
            vals.AddString(displayName, "NAME", false);
            vals.AddString(this.InternalRequestURL, "URL", false);

            // Serialize writes the version number and the nested block into this serializer. Close
            // returns the bytes that are stored in the CONFIGURATION column.
            MFSerializer s = new MFSerializer(true);
            this.Serialize(s);
            byte[] sBuffer = s.Close();
            vals.AddByteArray(sBuffer, "CONFIGURATION");

            if (serverId < 0)
            {
                serverId = DBConnection.Insert("MF_SERVER", vals);
            }
            else
            {
                DBConnection.Update("MF_SERVER", vals, serverId);
            }

            return serverId;
        }

        /// <summary>
        /// Does nothing for a server that was never saved. serverId keeps its value after the row
        /// is deleted.
        /// </summary>
        public void Remove(DBConnection DBConnection)
        {
            if (serverId >= 0)
            {
                DBConnection.Delete("MF_SERVER", serverId);
            }
        }

        /// <summary>
        /// Sends a request to the server, using the URL that matches the request type
        /// </summary>
        /// <param name="RequestType">The request type to submit</param>
        /// <param name="Parameters">The parameters for the request</param>
        /// <param name="TimeoutSeconds">The number of seconds to wait before timing out the request</param>
        /// <returns></returns>
        public object SendServerRequest(RequestType RequestType, object Parameters, int TimeoutSeconds = 30)
        {
            string Url;
            // Message subscription, delivery and loading requests go to msg.req at the
            // notification address. GetSingleValue goes to the external client.req address. Every
            // other type goes to the internal client.req address. If clientRequestServer or
            // clientRequestService is empty, ClientRequestURL is "", and that empty URL is what
            // GetSingleValue passes to ServerRequest.
            switch (RequestType)
            {
                case RequestType.ClientSubscribeMessage:
                case RequestType.ClientUnsubscribeMessage:
                case RequestType.SendMessage:
                case RequestType.DeleteMessages:
                case RequestType.LoadClientMessages:
                case RequestType.LoadClientNotifications:
                    Url = this.InternalMessageURL;
                    break;

                // These commands must go through the External Client Request URL - 
                // because they are expected by TelleRa to be going through a proxy
                case RequestType.GetSingleValue:
                    Url = this.ClientRequestURL;
                    break;

                // For all others use the internal server URL for efficiency
                default:
                    Url = this.InternalRequestURL;
                    break;
            }

            // TimeoutSeconds defaults to 30 and is passed through unchanged. The returned object
            // comes straight from ServerRequest; callers such as GetStatus cast it to a byte
            // array.
            return ServerRequest.SendServerRequest(RequestType, Url, Parameters, TimeoutSeconds);
        }

        public long ServerID
        {
            get { return serverId; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string NotificationServer
        {
            get { return notificationServer; }
            set { notificationServer = value; }
        }

        public string NotificationService
        {
            get { return notificationService; }
            set 
            { 
                notificationService = value;
                // Keeps the client request service in step with the notification service until a
                // client service is set. Once clientRequestService holds text, later changes here
                // no longer affect it.
                if (clientRequestService == null || clientRequestService.Length == 0)
                {
                    clientRequestService = notificationService;
                }
            }
        }

        public bool UseHTTPS
        {
            get { return https; }
            set { https = value; }
        }

        public bool ClientRequestUseHTTPS
        {
            get { return clientRequestHTTPS; }
            set { clientRequestHTTPS = value; }
        }

        public string ClientRequestServer
        {
            get { return clientRequestServer; }
            // Null is stored as "", so VerifyConnectivity and ClientRequestURL can read Length
            // without a null check.
            set { clientRequestServer = (value == null ? "" : value); }
        }

        public string ClientRequestService
        {
            get { return clientRequestService; }
            set { clientRequestService = (value == null ? "" : value); }
        }

        public string StatusRequestURL
        {
            // The three internal URLs share https, notificationServer and notificationService.
            // They differ only by file name: status.html, client.req and msg.req.
            get { return CreateURL(https, notificationServer, notificationService, "status.html"); }
        }

        public string InternalRequestURL
        {
            get { return CreateURL(https, notificationServer, notificationService, "client.req"); }
        }

        public string InternalMessageURL
        {
            get { return CreateURL(https, notificationServer, notificationService, "msg.req"); }
        }

        public string ClientRequestURL
        {
            get 
            {
                // Returns "" rather than a partial URL when either part is missing; GetStatus
                // passes that value on unchanged. ClientMessageURL has no such check and builds a
                // URL from whatever values are held.
                if (clientRequestServer == null || clientRequestServer.Length == 0
                    || clientRequestService == null || clientRequestService.Length == 0)
                {
                    return "";
                }

                return CreateURL(clientRequestHTTPS, clientRequestServer, clientRequestService, "client.req"); 
            }
        }

        public string ClientMessageURL
        {
            get { return CreateURL(clientRequestHTTPS, clientRequestServer, clientRequestService, "msg.req");}
        }

        public static string CreateURL(bool HTTPS, string Server, string Service, string FileName)
        {
            return (HTTPS ? "HTTPS://" : "HTTP://") + Server
                + (Service == null || Service.Length == 0 ? "" : "/") + Service
                + "/" + FileName;
        }

        public SyncServerConfiguration SyncServerOptions
        {
            get { return syncConfig; }
        }

        public WebServerConfiguration WebServerOptions
        {
            get { return webConfig; }
        }

        public WorkflowServerConfiguration WorkflowServerOptions
        {
            get { return workflowConfig; }
        }

        public bool IsThinClientServer
        {
            get { return isThinClient; }
        }

        public string ServerVersion
        {
            get
            {
                // Caches the version from the first status call that returns one. While the cache
                // is null, every read asks the server again. Any exception yields null rather than
                // reaching the caller.
                try
                {
                    if (serverVersion == null)
                    {
                        // Uses the internal URLs and asks for no details. GetStatus already
                        // returns null on failure, because ThrowExceptions defaults to false.
                        ServerStatus s = this.GetStatus(false, false);
                        if (s != null)
                        {
                            serverVersion = s.ServerVersion;
                        }
                    }

                    return serverVersion;
                }
                catch
                {
                    return null;
                }
            }
        }

        public DBType DatabaseType
        {
            get { return databaseType; }
        }

        public string DatabaseServerName
        {
            get { return databaseServerName; }
        }

        public string DatabaseName
        {
            get { return databaseName; }
        }

        public string ServerLogin
        {
            get { return serverLogin; }
        }

        public string ServerPassword
        {
            get { return serverPassword; }
        }

        public string UserLogin
        {
            get { return userLogin; }
        }

        public string UserPassword
        {
            get { return userPassword; }
        }

        public bool UseWindowsAuthentication
        {
            get { return useWindowsAuthentication; }
        }

        public bool UseConnectionString
        {
            get { return useConnectionString; }
        }

        public string ConnectionString
        {
            get { return connectionString; }
        }

        public void ChangeDatabase(DBType DatabaseType, string DatabaseServerName, string DatabaseName, string ServerLogin, string ServerPassword, string UserLogin, string UserPassword, bool UseWindowsAuthentication)
        {
            // A DBConnection is opened with the new values first, and the fields are overwritten
            // only after it is created. If construction throws, the fields keep their old values
            // and the error is rethrown with a prefix. The test connection is disposed in finally
            // either way.
            DBConnection dbConn = null;
            try
            {
                if (UseWindowsAuthentication)
                {
                    // With Windows authentication, the server login and password are not passed to
                    // the connection, but they are still stored below.
                    dbConn = new DBConnection(DatabaseType, DatabaseServerName, DatabaseName, "", "", UserLogin, UserPassword);
                }
                else
                {
                    dbConn = new DBConnection(DatabaseType, DatabaseServerName, DatabaseName, ServerLogin, ServerPassword, UserLogin, UserPassword);
                }

                this.databaseType = DatabaseType;
                this.databaseServerName = DatabaseServerName;
                this.databaseName = DatabaseName;
                this.serverLogin = ServerLogin;
                this.serverPassword = ServerPassword;
                this.userLogin = UserLogin;
                this.userPassword = UserPassword;
                this.useWindowsAuthentication = UseWindowsAuthentication;
                // Switching to explicit server values turns off connection-string mode, so
                // CreateDBConnection takes a different branch afterwards. connectionString itself
                // is kept as it was.
                this.useConnectionString = false;
            }
            catch (Exception ex)
            {
                throw new Exception("The database information cannot be set because it is invalid.  " + ex.Message);
            }
            finally
            {
                if (dbConn != null)
                {
                    dbConn.Dispose();
                }
                dbConn = null;
            }
        }

        public void ChangeDatabase(DBType DatabaseType, string ConnectionString, string UserLogin, string UserPassword)
        {
            DBConnection dbConn = null;
            try
            {
                // The connection string takes the database server name position, with an empty
                // database name and empty server credentials. This is the same argument layout
                // CreateDBConnection uses. The stored server name, database name and server login
                // are left unchanged.
                dbConn = new DBConnection(DatabaseType, ConnectionString, "", "", "", UserLogin, UserPassword);

                this.databaseType = DatabaseType;
                this.useConnectionString = true;
                this.connectionString = ConnectionString;
                this.userLogin = UserLogin;
                this.userPassword = UserPassword;
                this.useWindowsAuthentication = false;
            }
            catch (Exception ex)
            {
                throw new Exception("The database information cannot be set because it is invalid.  " + ex.Message);
            }
            finally
            {
                if (dbConn != null)
                {
                    dbConn.Dispose();
                }
                dbConn = null;
            }
        }

        public string MachineUserName
        {
            get { return machineUserName; }
        }

        public string MachineUserPassword
        {
            get { return machineUserPassword; }
        }

        public string MachineDomain
        {
            get { return machineDomain; }
        }

        /// <summary>
        /// Gets the status information from the remote server
        /// </summary>
        /// <param name="ShowDetails">true to include the ServerVerbose status with each thread status, 
        /// false to exclude this detailed information and just return summary status</param>
        /// <param name="UseClientURLs">true to use the external client urls, 
        /// false to use the internall backend urls</param>
        /// <param name="ThrowExceptions">false to return null for any exception, 
        /// true to throw the exception to the caller</param>
        /// <returns></returns>
        public ServerStatus GetStatus(bool ShowDetails, bool UseClientURLs, bool ThrowExceptions = false)
        {
            try
            {
                // Both paths send CommonGetServerStatus with ShowDetails as the parameters and
                // expect a byte array holding a serialized ServerStatus. Any failure, including a
                // failed cast or deserialization, returns null unless ThrowExceptions is true.
                if (UseClientURLs)
                {
                    // Everything types other than status messages need client request urls because they go through a load balancer
                    byte[] imgData = (byte[])ServerRequest.SendServerRequest(RequestType.CommonGetServerStatus, this.ClientRequestURL, ShowDetails);
                    // ServerRequest is called directly here, because SendServerRequest would send
                    // CommonGetServerStatus to the internal URL through its default case.
                    return MFSerializer.Deserialize<ServerStatus>(imgData);
                }
                else
                {
                    // Status message used internal urls - because it will be used to verify internal connectivity
                    return MFSerializer.Deserialize<ServerStatus>((byte[])this.SendServerRequest(RequestType.CommonGetServerStatus, ShowDetails));
                }
            }
            catch (Exception ex)
            {
                if (ThrowExceptions)
                {
                    throw ex;
                }
                return null;
            }
        }

        /// <summary>
        /// Verifies connectivity with the server using either internal urls or external client urls
        /// </summary>
        /// <param name="UseClientURLs">true to verify connectivity using the external client urls, 
        /// false to verify using the internal backend urls</param>
        /// <param name="VerifyRunning">Set to true if you require that the MF server is running, otherwise false</param>
        /// <returns></returns>
        public bool VerifyConnectivity(bool UseClientURLs, bool VerifyRunning)
        {
            ServerStatus s = null;

            // Make sure needed properties are specified
            if (UseClientURLs)
            {
                // These checks read Length directly, so the fields are expected to be non-null.
                // The client fields get "" through their setters, and the notification fields come
                // from the constructor or from deserialization.
                if (clientRequestServer.Length == 0)
                {
                    throw new Exception("The server at which clients should connect for communication is not specified.  Go to the Server Manager and configure these settings.");
                }
                else if (clientRequestService.Length == 0)
                {
                    throw new Exception("The service name of the TelleRa server is not specified.  Go to the Server Manager and configure these settings.");
                }
            }
            else
            {
                if (this.notificationServer.Length == 0)
                {
                    throw new Exception("The server at which internal backend services should connect for communication is not specified.  Go to the Server Manager and configure these settings.");
                }
                else if (notificationService.Length == 0)
                {
                    throw new Exception("The service name of the TelleRa server is not specified.  Go to the Server Manager and configure these settings.");
                }
            }

            // Get status information 
            // - Use clientRequest URL because it goes through the server proxy - which is what users will experience
            // - Use clientRequest URL because if it's Rackspace the notification URL will not be publicly visible (e.g. 192.168.1.301)
            try
            {
                // GetStatus is called without ThrowExceptions, so request failures come back as
                // null and are reported by the null check below.
                s = this.GetStatus(false, UseClientURLs);
            }
            catch (Exception ex)
            {
                if (UseClientURLs)
                {
                    throw new Exception("Connectivity using the client communication URLs could not be confirmed because of an unexpected error: " + ex.Message);
                }
                else
                {
                    throw new Exception("Connectivity using the internal communication URLs coult not be confirmed because of an unexpected error: " + ex.Message);
                }
            }

            if (s == null)
            {
                if (UseClientURLs)
                {
                    throw new Exception("Connectivity to the server \"" + this.DisplayName + "\" using the client communication URLs could not be established.  Please review the settings for this server and confirm that it is registered.");
                }
                else
                {
                    throw new Exception("Connectivity to the server \"" + this.DisplayName + "\" using the internal communication URLs could not be established.  Please review the settings for this server and confirm that it is registered.");
                }
            }

            // Reached only with a non-null status. When VerifyRunning is false, reaching the
            // server is enough. Every failure is reported by an exception, so the method never
            // returns false.
            if (VerifyRunning)
            {
                if (!s.IsRunning)
                {
                    if (UseClientURLs)
                    {
                        throw new Exception("The server \"" + this.DisplayName + "\" was successfully contacted using the client communication URLs but it is currently not running.");
                    }
                    else
                    {
                        throw new Exception("The server \"" + this.DisplayName + "\" was successfully contacted using the internal communication URLs but it is currently not running.");
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Any exception, including a timeout or an error reply, is discarded. Callers cannot tell
        /// a restart apart from a failed request.
        /// </summary>
        public void RestartServer()
        {
            try
            {
                // If the restart command is sent, the web server won't respond to the command.
                // So a success operation is defined as the web server restarting and not sending any reply.
                this.SendServerRequest(RequestType.CommonRestartServer, null);
            }
            catch
            {
                // Swallow all errors
            }
        }

        /// <summary>
        /// Send a command to the server to apply its system updates from the package expander
        /// </summary>
        public void ApplySystemUpdates(string UserName, string Password, string Domain)
        {
            try
            {
                // The credentials are wrapped in an ApplyUpdatesRequest and serialized to bytes
                // before sending. The request goes to the internal client.req URL through the
                // default routing case.
                this.SendServerRequest(RequestType.CommonApplySystemUpdates, 
                    MFSerializer.Serialize(new ApplyUpdatesRequest(UserName, Password, Domain)));
            }
            catch(Exception ex)
            {
                MFException mfex = ex as MFException;

                // Because the command may have triggered a server restart we will get a communication
                // error and we ignore it assuming it has actually restarted
                if (mfex != null && mfex.ErrorID == MFErrors.ServerCommunicationError)
                {
                    return;
                }
                else
                {
                    // Any other error, including an exception that is not an MFException, reaches
                    // the caller unchanged.
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends the server a notification to check for updates immediately
        /// Rather than wait for the next time the user pings the webserver _statusinfo URL
        /// </summary>
        public void NotifyCheckForUpdates()
        {
            // Goes to the internal client.req URL. Unlike RestartServer, it lets errors reach the
            // caller.
            this.SendServerRequest(RequestType.CommonCheckForUpdates, null);
        }

        public DBConnection CreateDBConnection()
        {
            // Precedence is the connection string first, then Windows authentication with empty
            // server login and password, then explicit server credentials. Each call returns a new
            // connection that the caller disposes, as ChangeDatabase does with its own.
            if (this.useConnectionString)
            {
                return new DBConnection(databaseType, this.ConnectionString, "", "", "", userLogin, userPassword);
            }
            else if (this.useWindowsAuthentication)
            {
                return new DBConnection(databaseType, databaseServerName, databaseName, "", "", userLogin, userPassword);
            }
            else
            {
                return new DBConnection(databaseType, databaseServerName, databaseName, serverLogin, serverPassword, userLogin, userPassword);
            }
        }

        public override string ToString()
        {
            // Falls back to a fixed label so list displays never show an empty entry for a null
            // name.
            if (displayName == null)
            {
                return "(No Display Name)";
            }

            return displayName;
        }

        public void Serialize(MFSerializer Serializer)
        {
            // Note - because we need to support backward compatibility and sometimes things have to be inserted in in 
            // Serializer command sequences, every Serializer command is itself serialized and pushed to the serializer
            // as a byte array.  This allows us to deserialize either 'every serailizer command with a size' or 'the entire group'

            // Server version
            Serializer.PushInt32(12);

            // Every field goes into this separate serializer and reaches the outer stream as one
            // byte array after the version number 12. A reader can therefore take the whole block
            // with a single GetBytes.
            MFSerializer ss = new MFSerializer(true);

            // Name Details
            ss.PushInt64(serverId);
            // The order from here on must match the Server(MFSerializer) constructor exactly.
            ss.PushBoolean(isThinClient);
            ss.PushString(notificationServer);
            ss.PushString(notificationService);
            ss.PushBoolean(https);
            ss.PushString(displayName);
            ss.PushString(description);

            // Database Details
            ss.PushInt32((int)databaseType);
            ss.PushString(databaseServerName);
            ss.PushString(databaseName);
            ss.PushString(serverLogin);
            ss.PushString(userLogin);
            ss.PushBoolean(useWindowsAuthentication);

            // added in version 9
            ss.PushBoolean(useConnectionString);

            // added in version 10
            ss.PushBoolean(clientRequestHTTPS);
            ss.PushString(clientRequestServer);
            ss.PushString(clientRequestService);

            // Credentials
            ss.PushString(serverPassword);
            ss.PushString(connectionString);
            ss.PushString(userPassword);

            // Internal Server Address
            if (machineUserPassword == null)
            {
                // Each machine value is written as a presence byte: 0 for null, or 1 followed by
                // the string. The order is password, user name, domain.
                ss.PushByte(0);
            }
            else
            {
                ss.PushByte(1);
                ss.PushString(machineUserPassword);
            }
            if (machineUserName == null)
            {
                ss.PushByte(0);
            }
            else
            {
                ss.PushByte(1);
                ss.PushString(machineUserName);
            }
            if (machineDomain == null)
            {
                ss.PushByte(0);
            }
            else
            {
                ss.PushByte(1);
                ss.PushString(machineDomain);
            }

            // Serializer custom server type options
            if (!this.IsThinClientServer)
            {
                // A server that is not a thin client writes sync options and then workflow
                // options; a thin client writes only web options. The constructor reads them back
                // in the same order, choosing by the isThinClient value it has already read.
                this.syncConfig.Serialize(ss);
                this.workflowConfig.Serialize(ss);
            }
            else
            {
                this.webConfig.Serialize(ss);
            }

            byte[] sBuffer = ss.Close();
            Serializer.PushBytes(sBuffer);
        }

        public Server(MFSerializer Serializer)
        {
            int serverVersion = Serializer.GetInt32();
            // Accepts stream versions 9 through 25, and anything else throws
            // BackwardCompatibilityNotSupported. Versions 9 and 10 use the flat layout handled by
            // OldDeserialize, read directly from the outer stream. Versions 11 and later read the
            // nested byte array written by Serialize.
            if (serverVersion < 9 || serverVersion > 25)
            {
                throw new MFException(MFErrors.BackwardCompatibilityNotSupported,
                        "This server configuration was created with a version of TelleRa prior to version 6.  Please re-register these servers.");
            }

            if (serverVersion < 11)
            {
                // backward compatibility 
                this.OldDeserialize(Serializer, serverVersion);
            }
            else
            {
                // The whole block is loaded into its own serializer, so the reads below consume
                // only that buffer and leave the outer stream just past it.
                MFSerializer ds = new MFSerializer(Serializer.GetBytes(), true);

                serverId = ds.GetInt64();
                isThinClient = ds.GetBoolean();
                notificationServer = ds.GetString();
                notificationService = ds.GetString();
                https = ds.GetBoolean();
                displayName = ds.GetString();
                description = ds.GetString();

                // Database Details
                databaseType = (DBType)(byte)ds.GetInt32();
                // The database type above was narrowed from Int32 to byte before the enum
                // conversion, so only its low eight bits take effect.
                databaseServerName = ds.GetString();
                databaseName = ds.GetString();
                serverLogin = ds.GetString();
                userLogin = ds.GetString();
                useWindowsAuthentication = ds.GetBoolean();

                // Added in version 9
                useConnectionString = ds.GetBoolean();

                // Added in version 10
                clientRequestHTTPS = ds.GetBoolean();
                clientRequestServer = ds.GetString();
                clientRequestService = ds.GetString();

                // Credentials
                serverPassword = ds.GetString();
                connectionString = ds.GetString();
                userPassword = ds.GetString();

                // Internal Server Address
                if (ds.GetByte() == 1)
                {
                    machineUserPassword = ds.GetString();
                }
                else
                {
                    // Any presence byte other than 1 leaves the value null. The next Save
                    // overwrites it with "".
                    machineUserPassword = null;
                }
                if (ds.GetByte() == 1)
                {
                    machineUserName = ds.GetString();
                }
                else
                {
                    machineUserName = null;
                }
                if (ds.GetByte() == 1)
                {
                    machineDomain = ds.GetString();
                }
                else
                {
                    machineDomain = null;
                }

                if (!this.IsThinClientServer)
                {
                    syncConfig = new SyncServerConfiguration(ds);
                    // Version 11 blobs end after the sync options, so the workflow options take
                    // defaults. From version 12 on, they are read from the stream.
                    if (serverVersion >= 12)
                    {
                        workflowConfig = new WorkflowServerConfiguration(ds);
                    }
                    else
                    {
                        workflowConfig = new WorkflowServerConfiguration();
                    }
                }
                else
                {
                    // Thin client servers also get default workflow options here, although
                    // Serialize never writes them for this type.
                    webConfig = new WebServerConfiguration(ds);
                    workflowConfig = new WorkflowServerConfiguration();
                }

                ds.Close();
                ds = null;
            }
        }

        private void OldDeserialize(MFSerializer Serializer, int Version)
        {
            // Name Details
            this.serverId = Serializer.GetInt64();
            // Reads the flat layout of versions 9 and 10 in stream order, directly from the outer
            // serializer.
            this.notificationServer = Serializer.GetString();
            this.notificationService = Serializer.GetString();
            this.https = Serializer.GetBoolean();
            this.displayName = Serializer.GetString();
            this.description = Serializer.GetString();

            // Database Details
            this.databaseType = (DBType)(byte)Serializer.GetInt32();
            this.databaseServerName = Serializer.GetString();
            this.databaseName = Serializer.GetString();
            this.serverLogin = Serializer.GetString();
            this.userLogin = Serializer.GetString();
            this.useWindowsAuthentication = Serializer.GetBoolean();
            this.useConnectionString = Serializer.GetBoolean();
            // Because the constructor rejects versions below 9, this branch runs only for version
            // 9. The extra integer is read only to keep the stream aligned.
            if (Version < 10)
            {
                // Ignore the old maintenance window
                Serializer.GetInt32();
            }

            if (Version >= 10)
            {
                this.clientRequestHTTPS = Serializer.GetBoolean();
                this.clientRequestServer = Serializer.GetString();
                this.clientRequestService = Serializer.GetString();
            }
            else
            {
                // For older versions set the new client request url values to be the same as the notification url values
                this.clientRequestHTTPS = false;
                this.clientRequestServer = this.notificationServer;
                this.clientRequestService = this.notificationService;
            }

            // Credentials
            byte[] encrypted = Serializer.GetBytes();
            // The credentials and machine values sit in their own byte array. They are read
            // through a second serializer, which is closed before reading continues on the outer
            // stream.
            MFSerializer crypt = new MFSerializer(encrypted, true);
            this.serverPassword = crypt.GetString();
            this.connectionString = crypt.GetString();
            this.userPassword = crypt.GetString();

            // Internal Server Address
            if (crypt.GetByte() == 1)
            {
                machineUserPassword = crypt.GetString();
            }
            else
            {
                machineUserPassword = null;
            }
            if (crypt.GetByte() == 1)
            {
                machineUserName = crypt.GetString();
            }
            else
            {
                machineUserName = null;
            }
            if (crypt.GetByte() == 1)
            {
                machineDomain = crypt.GetString();
            }
            else
            {
                machineDomain = null;
            }

            crypt.Close();

            if (!this.IsThinClientServer)
            {
                // Serializer custom server type options
                syncConfig = new SyncServerConfiguration(Serializer);
                workflowConfig = new WorkflowServerConfiguration(); // For backward compatibility there's nothing to load

                // For version 9, a block of older settings follows the sync options. Each value is
                // read to advance past that block. A sub-version byte below 2 before the second
                // obsolete part throws BackwardCompatibilityNotSupported.
                if (Version < 10)
                {
                    byte Version2 = Serializer.GetByte();
                    if (Version < 5)
                    {
                        // We don't need to support these version old server configurations
                        throw new MFException(MFErrors.BackwardCompatibilityNotSupported);
                    }
                    Serializer.GetBoolean();
                    Serializer.GetInt32();
                    TimeSpan ts = new TimeSpan(0, Serializer.GetInt32(), Serializer.GetInt32(), 0);
                    // numItems pairs of string key and integer value follow. A repeated key would
                    // make Dictionary.Add throw ArgumentException.
                    int numItems = Serializer.GetInt32();
                    Dictionary<string, int> items = new Dictionary<string, int>();
                    for (int i = 0; i < numItems; i++)
                    {
                        string key = Serializer.GetString();
                        int value = Serializer.GetInt32();
                        items.Add(key, value);
                    }

                    // Obsolete
                    Version2 = Serializer.GetByte();
                    Serializer.GetBoolean();
                    Serializer.GetBoolean();
                    Serializer.GetInt32();

                    // Receive threads
                    Version2 = Serializer.GetByte();
                    Serializer.GetBoolean();

                    // Obsolete
                    if (Version2 < 2)
                    {
                        throw new MFException(MFErrors.BackwardCompatibilityNotSupported);
                    }
                    Serializer.GetBoolean();
                    // Two optional strings follow, each preceded by a presence byte, as with the
                    // machine values.
                    if (Serializer.GetByte() == 1)
                    {
                        Serializer.GetString();
                    }
                    if (Serializer.GetByte() == 1)
                    {
                        Serializer.GetString();
                    }
                }
            }
            else
            {
                webConfig = new WebServerConfiguration(Serializer);
            }
        }

        /// <summary>
        /// Serializes the configuration, with logins, passwords and the connection string hashed,
        /// as an MFSerializer command string to be exported
        /// </summary>
        /// <returns></returns>
        public byte[] GetConfigBytes()
        {
            // Unlike Serialize, this layout has no version number, no nested block and no machine
            // account values. Logins, passwords and the connection string appear only as
            // Base64-encoded SHA-256 hashes of 44 characters each.
            MFSerializer s = new MFSerializer(false, false);
            
            // Obfuscate the server's login id and password for security
            string loginId = Convert.ToBase64String(SHA256.Create().ComputeHash(UTF8Encoding.UTF8.GetBytes(serverLogin)));
            string password = Convert.ToBase64String(SHA256.Create().ComputeHash(UTF8Encoding.UTF8.GetBytes(serverPassword)));
            
            // Obfuscate the user's login id and password for security
            string userLoginName = Convert.ToBase64String(SHA256.Create().ComputeHash(UTF8Encoding.UTF8.GetBytes(userLogin)));
            string userPasswordHash = Convert.ToBase64String(SHA256.Create().ComputeHash(UTF8Encoding.UTF8.GetBytes(userPassword)));
            
            // Obfuscate the connection string as well because it can contain special svr manager logins/passwords
            string connString = Convert.ToBase64String(SHA256.Create().ComputeHash(UTF8Encoding.UTF8.GetBytes(connectionString)));
            
            // The layout starts with the Int64 server id instead of an Int32 version. It also adds
            // the hashed server password and connection string to the main list, so the
            // Server(MFSerializer) constructor cannot read these bytes.
            s.PushInt64(serverId);
            s.PushBoolean(isThinClient);
            s.PushString(notificationServer);
            s.PushString(notificationService);
            s.PushBoolean(https);
            s.PushString(displayName);
            s.PushString(description);

            s.PushInt32((int)databaseType);
            s.PushString(databaseServerName);
            s.PushString(databaseName);
            s.PushString(loginId);
            s.PushString(password);
            s.PushString(userLoginName);
            s.PushString(userPasswordHash);
            s.PushBoolean(useWindowsAuthentication);
            s.PushBoolean(useConnectionString);
            s.PushString(connString);

            s.PushBoolean(clientRequestHTTPS);
            s.PushString(clientRequestServer);
            s.PushString(clientRequestService);

            // Serializer custom server type options
            if (!this.IsThinClientServer)
            {
                // As in Serialize, the type flag chooses between sync plus workflow options and
                // web options, each written with its own version byte.
                this.syncConfig.Serialize(s);
                this.workflowConfig.Serialize(s);
            }
            else
            {
                this.webConfig.Serialize(s);
            }

            return s.Close();
        }
    }
}
