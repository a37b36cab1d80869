// Stand-in for the TelleRa server, the ASP.NET application that IIS hosts and that is not in the
// repository. It listens on 127.0.0.1 and answers the requests that ServerRequest posts to
// {service}/client.req by calling the library's own server side (ServerCommon) and its database.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using TelleRa.Communication;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;

namespace TelleRaServer
{
    public class StandInServer
    {
        private HttpListener listener;
        private string folder;
        private string webConfig;
        private DateTime webConfigTime;
        private Dictionary<int, SyncChannelState> channels = new Dictionary<int, SyncChannelState>();

        public StandInServer(int Port, string Service, string Folder)
        {
            Prefix = "http://127.0.0.1:" + Port + "/" + (Service.Length == 0 ? "" : Service + "/");
            folder = Path.GetFullPath(Folder);
            webConfig = Path.Combine(folder, "web.config");
        }

        /// <summary>
        /// The address the server answers at, ending with a slash.
        /// </summary>
        public string Prefix { get; private set; }

        /// <summary>
        /// The folder plays the application directory: it holds web.config, the settings file and
        /// the server's log, and it is the current directory of the process.
        /// </summary>
        public void Start()
        {
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            if (!File.Exists(webConfig))
            {
                File.WriteAllText(webConfig, "<configuration />");
            }
            StartApplication();

            listener = new HttpListener();
            listener.Prefixes.Add(Prefix);
            listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            ServerCommon.StopServer();
        }

        private void StartApplication()
        {
            webConfigTime = File.GetLastWriteTimeUtc(webConfig);
            ServerCommon.StartServer();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(Answer, context);
            }
        }

        private void Answer(object State)
        {
            HttpListenerContext context = (HttpListenerContext)State;
            byte[] reply;
            int channel = -1;
            try
            {
                // As under IIS, a changed web.config (ServerCommon.RestartServer rewrites it)
                // restarts the application before the next request is served.
                lock (this)
                {
                    if (File.GetLastWriteTimeUtc(webConfig) != webConfigTime)
                    {
                        StartApplication();
                    }
                }

                byte[] body;
                using (MemoryStream buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                object parameter;
                RequestType type = ServerRequest.ReadRequest(body, out parameter);
                lock (channels)
                {
                    channel = 0;
                    while (channels.ContainsKey(channel))
                    {
                        channel++;
                    }
                    channels[channel] = new SyncChannelState(ChannelState.BeginTransaction, DateTime.Now.ToUniversalTime(),
                        ChannelOperation.ProcessingRemoteRequest, context.Request.RemoteEndPoint.ToString(), false, type.ToString());
                }
                reply = ServerRequest.CreateReply(Execute(type, parameter));
            }
            catch (Exception ex)
            {
                reply = ServerRequest.CreateErrorReply(ex.Message);
            }
            finally
            {
                lock (channels)
                {
                    channels.Remove(channel);
                }
            }

            try
            {
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
            catch
            {
                // The caller has gone away.
            }
        }

        private object Execute(RequestType Type, object Parameter)
        {
            switch (Type)
            {
                case RequestType.CommonGetServerStatus:
                    return MFSerializer.Serialize(ServerCommon.GetServerStatus((bool)Parameter));
                case RequestType.CommonGetFullServerState:
                    return GetMonitorState().SaveToBytes();
                case RequestType.CommonRegisterServer:
                    return MFSerializer.Serialize(ServerCommon.RegisterServer(MFSerializer.Deserialize<Server>((byte[])Parameter), null));
                case RequestType.CommonUnregisterServer:
                    ServerCommon.UnregisterServer(MFSerializer.Deserialize<Server>((byte[])Parameter));
                    return null;
                case RequestType.CommonRestartServer:
                    return ServerCommon.RestartServer();
                case RequestType.CommonNotifyRegisteredServersChanges:
                    ServerCommon.NotifyRegisteredServerChanges();
                    return null;
                case RequestType.CommonNotifyMetaDataUpdate:
                    ServerCommon.MetaDataChanged();
                    return null;
                case RequestType.CommonNotifySystemConfigurationUpdate:
                    if (ServerCommon.IsRunning)
                    {
                        ServerCommon.Servers.RefreshEnvironment(ServerCommon.DBConnection);
                    }
                    return null;
                case RequestType.CommonCheckForUpdates:
                    ServerCommon.CheckForSoftwareUpdates();
                    return null;
                case RequestType.CommonApplySystemUpdates:
                    ServerCommon.ApplySoftwareUpdates(MFSerializer.Deserialize<ApplyUpdatesRequest>((byte[])Parameter));
                    return null;
                case RequestType.ServerExecuteDatabaseCleanup:
                    CleanDatabase(MFSerializer.Deserialize<DBCleanupRequest>((byte[])Parameter));
                    return null;
                default:
                    throw new Exception("The request " + Type + " is not answered by this server.");
            }
        }

        /// <summary>
        /// As the database monitor: removes the rows of each named table last changed more than the
        /// given number of days ago.
        /// </summary>
        private void CleanDatabase(DBCleanupRequest Request)
        {
            DBConnection connection = ServerCommon.DBConnection;
            lock (connection)
            {
                foreach (string table in Request.ItemsToClean.Keys)
                {
                    if (!connection.HasObject(table))
                    {
                        throw new Exception("The table \"" + table + "\" does not exist in the database.");
                    }
                    MFDBValues values = new MFDBValues();
                    values.AddDateTime(DateTime.Now.ToUniversalTime().AddDays(-Request.ItemsToClean[table]));
                    connection.ExecuteNonQuery("DELETE FROM " + table + " WHERE LAST_UPDATE<?", values, true);
                }
            }
        }

        /// <summary>
        /// The requests being answered stand as the busy channels.
        /// </summary>
        private ServerMonitorState GetMonitorState()
        {
            Server server = ServerCommon.CurrentServer;
            if (server != null && server.IsThinClientServer)
            {
                return new ServerMonitorState(server.WebServerOptions.MaximumSessions, new WebSessions());
            }
            SyncServerConfiguration options = server == null ? new SyncServerConfiguration() : server.SyncServerOptions;
            lock (channels)
            {
                return new ServerMonitorState(options.MaxChannelsGetChanges, options.MaxDBConnectionsGetChanges,
                    options.MaxChannelsReceiveResults, options.MaxDBConnectionsSendResults, new Dictionary<int, SyncChannelState>(channels), null);
            }
        }
    }
}
