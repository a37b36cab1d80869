/*
 * Runs a registered server inside ASP.NET hosting and keeps its state in static fields shared by
 * every caller. StartServer reads the saved registration from app settings, connects to the
 * registered database, loads the server list and picks out this server's own entry. Registering
 * writes the settings and restarts the application by touching web.config, and unregistering
 * clears them the same way. Log messages go to the database first, then to a file, then to the
 * Windows event log, and database errors are also counted in an in-memory list of recent error
 * times. Software update downloads run on at most one background thread that this class starts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Security.Principal;
using System.Web;
using System.Web.Hosting;
using MFDatabase = TelleRa.Database;
using MFDotNetDatabase = TelleRa.DotNet.Database;
using MFDotNet = TelleRa.DotNet;
using MFUtility = TelleRa.DotNet.Utility;
using System.Diagnostics;
using System.Threading;
using System.Security.AccessControl;
using WinReg = Microsoft.Win32.Registry;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Contains methods for administrating the server application
    /// </summary>
    public class ServerCommon
    {


        /// <summary>
        /// Shared connection that the DBConnection getter creates on first use and replaces when it
        /// drops. StopServer disposes and clears it. StartServer declares a local of the same name,
        /// so its startup connection is a separate one that it disposes itself.
        /// </summary>
        private static MFDotNetDatabase.DBConnection dbConnection;
        /// <summary>
        /// Set by StartServer once the database is reached. It is null before startup, after
        /// StopServer, or when this server's entry was not found, and the DBConnection getter
        /// throws while it is null.
        /// </summary>
        private static ServerManager servers;
        /// <summary>
        /// IsRunning is true exactly when this is non-null. It is set only by StartServer and
        /// NotifyRegisteredServerChanges, and is cleared by StopServer.
        /// </summary>
        private static Server currentServer;
        /// <summary>
        /// Set to true as soon as SERVER_CONFIG is found. It stays true even when startup then
        /// stops because the settings were moved and have been cleared.
        /// </summary>
        private static bool hasConfig;
        /// <summary>
        /// Set to true for licenses that are not subscriptions. For subscription licenses it holds
        /// the validation result, and it is false if validation threw.
        /// </summary>
        private static bool subscriptionValid;

        /// <summary>
        /// Lock object that guards recentErrors. ErrorList, ResetErrorList, AddRecentError and
        /// GetRecentErrorsCount all take it.
        /// </summary>
        private static string errorLock = "error";
        /// <summary>
        /// Error times, newest first, held at no more than MaxRecentErrors entries. Null means not
        /// loaded yet, and ErrorList loads it from the log table on the next access.
        /// </summary>
        private static List<DateTime> recentErrors = null;
        private static int MaxRecentErrors = 100;
        private static int ErrorsTimeLimitHours = 72;


        /// <summary>
        /// Non-null while the background download thread runs. CheckForSoftwareUpdates refuses to
        /// start a second thread while it is set.
        /// </summary>
        private static Thread downloadingUpdates = null;


        #region Start/Stop

        /// <summary>
        /// Follows one linear path: set the documents path, read the registration, reject settings
        /// copied from another directory, then connect with retries and load this server's entry.
        /// IsThinClient only picks which reason is passed to subscription validation.
        /// </summary>
        public static void StartServer(bool IsThinClient = false)
        {
            // This must come first because settings, logs and test directories are all resolved
            // against DocumentsPath. Outside ASP.NET hosting the physical path is null, so the
            // process's current directory is used instead.
            MFUtility.ChangeDocumentsPath(HostingEnvironment.ApplicationPhysicalPath == null ? System.Environment.CurrentDirectory : HostingEnvironment.ApplicationPhysicalPath);

            ServerRequest.InitializeDotNetNetworking();
            MFDotNetDatabase.DBConnection.IsServerDBConnectionContext = true;
            // A null result means no registration exists. The method logs this and returns,
            // leaving IsRunning false.
            Server serverConfig = MFUtility.AppSettings.GetSetting<Server>("SERVER_CONFIG", null);
            if (serverConfig == null)  //server has not been registered
            {
                hasConfig = false;
                LogMessage("This server has never been registered to any TelleRa database.  Please use the TelleRa Desktop to register this server to a database.", MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Information);
                return;
            }
            hasConfig = true;

            //if the directory that the server has been configured from and the current directory are not the same then
            //this configuration is invalid.  This will happen if the configuration files have been copied from one
            //directory to another.
            string oldPath = MFUtility.AppSettings.GetSetting<string>("SERVER_PHYSICAL_PATH", null);
            // A null oldPath skips this check. Any other mismatch means the settings file no
            // longer belongs to this directory.
            if (oldPath != null && oldPath != MFUtility.DocumentsPath)
            {
                LogMessage("The registration information for this server seems to have been moved or copied from a different server and is no longer valid.  Please use the TelleRa Desktop to register this server to a database.", MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Warning);
                // Every setting is dropped and saved, so the next start sees an unregistered
                // server. A failed save is only logged, and startup still returns without
                // connecting.
                MFUtility.AppSettings.RemoveAllSettings();
                try
                {
                    MFUtility.SaveAppSettings(true);
                }
                catch (Exception ex)
                {
                    LogMessage("Unexpected error while attempting to clear invalid settings file: " + ex.Message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Warning);
                    //do not throw error
                }
                return;
            }


            //Connect to database
            Server internalServerConfig = serverConfig;
            MFDotNetDatabase.DBConnection dbConnection = null;
            // The same start time is used for the elapsed seconds in the success message and for
            // the five-minute retry window.
            DateTime outerStart = DateTime.Now;
            // The loop repeats only through the continue below, which happens when creating the
            // connection itself failed within five minutes. Success, a missing entry and every
            // other failure leave through a break.
            while (true)
            {
                try
                {
                    dbConnection = internalServerConfig.CreateDBConnection();
                    LogMessage("Connection to server \"" + dbConnection.ServerName + "\", database \"" + dbConnection.DatabaseName + "\" established in " + DateTime.Now.Subtract(outerStart).TotalSeconds + " seconds.", MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Information);

                    // ServerManager is given the ServerID from the settings. Its CurrentServer is
                    // the matching entry, or null when no registered server has that id.
                    servers = new ServerManager(dbConnection, internalServerConfig.ServerID);  //load all the servers

                    currentServer = servers.CurrentServer;
                    // Registration exists but no database entry matches it. The loaded list is
                    // disposed and servers is set to null, so IsRunning stays false and
                    // DBConnection throws.
                    if (currentServer == null)
                    {
                        string message = "This server was able to connect successfully to the registered database but the system was unable to load a valid entry for this server.  This can occur if the server was unregistered incorrectly or the number of server licenses has been reduced.";
                        message += "There are currently " + servers.Count + " server(s) listed in the database as registered.";
                        if (servers.Count > 0)
                        {
                            message += "  They have the id's ";
                            foreach (Server server in servers)
                            {
                                message += server.ServerID + ",";
                            }
                            // Removes the comma left after the last id, so ids 3 and 7 produce
                            // "They have the id's 3,7."
                            if (message.EndsWith(","))
                                message = message.Substring(0, message.Length - 1);
                            message += ".";
                        }
                        message += "  The id of this server, according to the registered information in the settings file is " + internalServerConfig.ServerID + ".";
                        LogMessage(message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Warning);
                        servers.Dispose();
                        servers = null;
                    }
                    else
                    {
                        string OsMachineInfo = "Server Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString() + ", IIS Version " + GetIISVersion() + ", Directory: \"" + MFUtility.DocumentsPath + "\", User: " + (String.IsNullOrEmpty(System.Environment.UserDomainName) ? "(No Domain)" : System.Environment.UserDomainName) + @"\" + (String.IsNullOrEmpty(System.Environment.UserName) ? "(No User)" : System.Environment.UserName);
                        // currentServer is already set here, so IsRunning is true. This log entry
                        // goes through the DBConnection getter, which creates the shared static
                        // connection.
                        LogMessage(null, "*** Server \"" + ServerName + "\" started.\r\n" + OsMachineInfo, ServerMessageSource, MFDatabase.MessageSeverity.Information, null, -1); //log start of server  

                        // The result is discarded here. GetServerStatus calls the same method and
                        // reports its answer.
                        ClientSoftwareUpdater.HasUpdatesPending(ServerSoftwareComponent);
                        
                        TelleRa.DotNet.Licensing.LicenseInfo license = dbConnection.LicenseInfo;
                        // Only subscription licenses are validated. A null license, or any other
                        // license type, counts as valid.
                        if (license != null && license.IsSubscriptionLicense)
                        {
                            try
                            {
                                bool isLicenseDataLoaded = false;
                                TelleRa.Licensing.SubscriptionValidationReason reason = IsThinClient ? TelleRa.Licensing.SubscriptionValidationReason.ThinClientServerStartup : TelleRa.Licensing.SubscriptionValidationReason.ServerStartup;
                                subscriptionValid = license.ValidateSubscription(reason, dbConnection, ref isLicenseDataLoaded, false, true);
                            }
                            catch (Exception ex)
                            {
                                LogMessage(null, "Could not validate subscription license for server \"" + ServerName + "\".  Error: " + ex.Message, ServerMessageSource, MFDatabase.MessageSeverity.Error, null, -1);
                                subscriptionValid = false;
                            }
                        }
                        else
                        {
                            subscriptionValid = true;
                        }

                    }
                    // Reached after a successful start and also after the missing-entry case.
                    // Neither of them retries.
                    break;
                }
                catch (Exception ex)
                {
                    // A null connection means CreateDBConnection threw. Only that case is retried;
                    // a failure after the connection exists is logged once.
                    if (dbConnection == null)
                    {
                        DateTime outerEnd = DateTime.Now;
                        TimeSpan innerInt = outerEnd.Subtract(outerStart);
                        // Attempts are 15 seconds apart and stop once five minutes have passed
                        // since the first try, which gives roughly twenty attempts. After that the
                        // server stays stopped until the next start.
                        if (innerInt.TotalMinutes < 5)
                        {
                            LogMessage("The server was unable to log into the registered database (Database Server \"" + internalServerConfig.DatabaseServerName + "\", Database Name \"" + internalServerConfig.DatabaseName + "\").  The database may be offline or unavailable or the registration information is no longer correct.  Will attempt reconnection in 15 seconds.", MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Error);
                            Thread.Sleep(15000);
                            continue;
                        }
                        else
                        {
                            LogMessage("All attempts to connect to the registered database have been exhausted.  The server was unable to log into the registered database (Database Server \"" + internalServerConfig.DatabaseServerName + "\", Database Name \"" + internalServerConfig.DatabaseName + "\") in the last 5 minutes.  The database may be off line or unavailable or the registration information is no longer correct.  Please ensure the database information is correct and if you're still having problems, re-register the server to the database.", MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Error);
                        }
                    }
                    else
                    {
                        LogMessage("An unexpected error has occurred while attempting to start this server: " + ex.Message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Error);
                    }
                }
                finally
                {
                    // Disposes the startup connection on every path. Database work after startup
                    // goes through the DBConnection property, which builds its own connection from
                    // the current server entry.
                    if (dbConnection != null)
                    {
                        dbConnection.Dispose();
                    }
                }
                // Reached only from the catch block when no retry was chosen, so the loop ends
                // with the failure already logged.
                break;
            }

           
        }

        public static void StopServer()
        {
            // Logged before any state is cleared, so ServerName and the database connection are
            // still available for this message.
            LogMessage(null, "Server \"" + ServerName + "\" stopped.", ServerMessageSource, MFDatabase.MessageSeverity.Information, null, -1);  //Log stop of server

            if (dbConnection != null)
            {
                // Taking the connection's lock first makes disposal wait for any caller that holds
                // the connection, such as LogMessage or MetaDataChanged.
                lock (dbConnection)
                {
                    dbConnection.Dispose();
                }
                dbConnection = null;
            }

            if (currentServer != null)
            {
                lock (currentServer)
                {
                    // Clearing this sets IsRunning to false. LogMessage then stops writing to the
                    // database and falls back to the file.
                    currentServer = null;
                }
            }

            if (servers != null)
            {
                lock (servers)
                {
                    lock (servers)
                    {
                        servers.Dispose();
                        servers = null;
                    }
                }
            }

        }

        /// <summary>
        /// Returns false only when web.config could not be read or rewritten. In that case the
        /// server is stopped but the application is not recycled.
        /// </summary>
        public static bool RestartServer()
        {
            LogMessage(null, "Server \"" + ServerName + "\" being restarted by administrator.", ServerMessageSource, MFDatabase.MessageSeverity.Information, null, -1); //Log restart of server

            //force the server to be restarted on next request by rewriting the web.config
            StopServer();
            // ASP.NET recycles the application when web.config changes. The next request then runs
            // startup again, which rereads the registration.
            return RewriteWebConfigFile();

        }

        /// <summary>
        /// Thin-client servers log under their own source so ErrorList can tell their entries
        /// apart. A null or other server uses Unknown.
        /// </summary>
        private static MFDatabase.MessageSource ServerMessageSource
        {
            get
            {
                if (CurrentServer == null || !CurrentServer.IsThinClientServer)
                    return MFDatabase.MessageSource.Unknown;
                else
                    return MFDatabase.MessageSource.ThinClientServer;
            }
        }

        /// <summary>
        /// Always returns some text, so log messages can name the server before registration or
        /// when the display name is blank.
        /// </summary>
        private static string ServerName
        {
            get
            {

                if (CurrentServer == null)
                {
                    return "(Unregistered)";
                }
                else if (!String.IsNullOrEmpty(CurrentServer.DisplayName))
                {
                    return CurrentServer.DisplayName;
                }
                else
                {
                    return "(No Name)";
                }
            }
        }



        /// <summary>
        /// Toggles one trailing space, so the file content changes on every call while only ever
        /// switching between two forms. For example, a file ending in "&lt;/configuration&gt;"
        /// gains a space, and the next restart removes it. If the read fails, nothing is written
        /// and the method returns false.
        /// </summary>
        private static bool RewriteWebConfigFile()
        {
            // DocumentsPath is joined directly to file names here and elsewhere in this class, so
            // it must already end with a path separator.
            string webConfigFile = MFUtility.DocumentsPath + "web.config";

            StreamReader reader = null;
            string content = null;
            try
            {
                // Passing true lets the reader detect the encoding from the byte order mark.
                reader = new StreamReader(webConfigFile, true);
                content = reader.ReadToEnd();
            }
            catch { }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            if (content == null)
                return false;

            if (content.EndsWith(" "))
                content = content.Substring(0, content.Length - 1);
            else
                content = content + " ";

            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(webConfigFile, false);
                writer.Write(content);
            }
            catch
            {
                return false;
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
            return true;
        }

        public static bool IsRunning
        {
            get
            {
                return (currentServer != null);
            }
        }

        public static bool IsRegistered
        {
            get
            {
                return hasConfig;
            }
        }

        /// <summary>
        /// False until StartServer has run its license check.
        /// </summary>
        public static bool IsSubscriptionValid
        {
            get
            {
                return subscriptionValid;
            }
        }


        #endregion

        #region Database Connection

        /// <summary>
        /// Returns the current database connection object if it exists
        /// </summary>
        public static MFDotNetDatabase.DBConnection DBConnection
        {
            get
            {
                // Servers is null before a successful start and after a stop, so this getter can
                // only be used while the server is running.
                if (servers == null)
                {
                    throw new Exception("The server has not been registered.  Please use the TelleRa Desktop to register this server.");
                }

                if (dbConnection == null)
                {
                    // The connection is created on first use from the server entry held by
                    // servers. It stays cached in the static field for every later caller.
                    dbConnection = servers.CurrentServer.CreateDBConnection();  //we only want to create the connection at this point in time.
                }
                else
                {
                    // A dropped connection first gets an in-place reconnect under its own lock.
                    // Only if that fails is it replaced.
                    if (!dbConnection.Connected)
                    {
                        lock (dbConnection)
                        {
                            try
                            {
                                dbConnection.Reconnect();
                            }
                            catch (Exception ex)
                            {
                                // The [MF_RECONNECT] prefix makes LogMessage use the static field
                                // directly instead of this getter. Without it, logging from here
                                // would re-enter the reconnect logic.
                                LogMessage("[MF_RECONNECT]:Server \"" + ServerName + "\" database connection no longer connected.  Reconnection attempt has failed.  Will attempt to discard and remake new connection to database.  Reconnection error: " + ex.Message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Warning);
                                try
                                {
                                    MFDotNetDatabase.DBConnection oldConnect = dbConnection;
                                    // The field is pointed at the new connection before the old
                                    // one is disposed. If creating the new one throws, the field
                                    // keeps the old, unconnected object.
                                    dbConnection = servers.CurrentServer.CreateDBConnection();//try to create a new connection to the database
                                    oldConnect.Dispose();
                                    oldConnect = null;
                                }
                                catch (Exception ex2) //although the logic is not complex here, the result is that the Desktop Log will be unable to communicate with the server and it also has the potential for being able to crash the server as well so is flagged
                                {
                                    LogMessage("[MF_RECONNECT]:Server \"" + ServerName + "\" database connection no longer valid.  All reconnection attempts exhausted.  Error: " + ex2.Message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Warning);
                                    // The error reaches the caller, so any operation that needs
                                    // the database fails while the database cannot be reached.
                                    throw ex2;
                                }
                            }
                        }
                    }
                }
                return dbConnection;
            }
        }

        public static ServerManager Servers
        {
            get
            {
                // Null when the server is not running. Callers must check for that before using
                // the list.
                return servers;
            }
        }

        public static Server CurrentServer
        {
            get
            {
                return currentServer;
            }
        }



        #endregion

        #region Register/Unregister


        /// <summary>
        /// Checks directory permissions only when a machine user is supplied. It then connects to
        /// the target database and refuses to switch databases while registered to a different one.
        /// After that it saves the server record, writes the registration to the settings file and
        /// restarts. The returned object is the Server that was passed in.
        /// </summary>
        public static Server RegisterServer(Server Server, string[] ExtraDirectories)
        {
            if (Server.MachineUserName != null)
            {
                ValidateDirectoryPermissions(Server.MachineUserName, Server.MachineUserPassword, Server.MachineDomain, ExtraDirectories);
            }

            MFDotNetDatabase.DBConnection dbConnection = null;
            try
            {
                //connect to the database
                dbConnection = Server.CreateDBConnection();

                if (servers != null)
                {
                    // Lock order is servers, then the current connection, which matches
                    // NotifyRegisteredServerChanges taking the connection before servers.
                    lock (servers)
                    {
                        MFDotNetDatabase.DBConnection oldDB = DBConnection;
                        lock (oldDB)
                        {
                            // Re-registering to the same database, with a matching DBID, is
                            // allowed and simply saves the record again.
                            if (dbConnection.DBID != oldDB.DBID)
                            {
                                throw new Exception("This server is already registered to a different TelleRa database (Server \"" + oldDB.ServerName + "\", Database \"" + oldDB.DatabaseName + "\").  This server cannot be registered to a new database until it has been unregistered from its current database.  Log into the database for which this server is currently registered and use the Server Manager to unregister it.");
                            }
                        }
                    }
                }

                // Written before the settings file. If saving the settings fails below, the
                // database record has already been stored.
                Server.Save(dbConnection);

                MFUtility.AppSettings.SetSetting("SERVER_CONFIG", Server);
                // StartServer compares this path with the current documents path to detect
                // settings copied from another directory.
                MFUtility.AppSettings.SetSetting("SERVER_PHYSICAL_PATH", MFUtility.DocumentsPath);

                try
                {
                    MFUtility.SaveAppSettings(true);
                }
                catch (Exception ex)
                {
                    string err = "Unexpected error in attempting to save registered server information to server's settings file at \"" + MFUtility.AppSettingsFilePath + "\": " + ex.Message;
                    LogMessage(err, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Error);
                    // The error is rethrown so the caller sees the failure, and the restart below
                    // is skipped.
                    throw new Exception(err);
                }

                dbConnection.LogMessage("Successfully registered info of server " + Server.DisplayName, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Information, "");

                // The restart's return value is ignored, so registration counts as successful even
                // if web.config could not be rewritten.
                RestartServer();

                return Server;
            }
            finally
            {
                if (dbConnection != null)
                {
                    dbConnection.Dispose();
                }
            }
        }

        /// <summary>
        /// Tests the directories first without changing anything and returns at once if they pass.
        /// Otherwise it impersonates the given admin and grants the process identity full control
        /// of the documents path. It then retests each directory, granting permissions to each one
        /// as it goes. Any failure is logged and rethrown as one message, and the impersonation is
        /// always ended.
        /// </summary>
        public static void ValidateDirectoryPermissions(string AdminLogin, string Password, string Domain, string[] ExtraDirectories)
        {
            // An empty or null domain means a local account, so the machine name is used as the
            // domain.
            if (Domain == null || Domain == "")
                Domain = Environment.MachineName;


            //first see if the server is configured properly, we only want to mess with permissions if the directories are not already set up so protect the directories
            if (AreDirectoriesReady(ExtraDirectories, false, null))
                return;

            Impersonation impersonater = null;

            //get the cuurent user
            string currUser = System.Security.Principal.WindowsIdentity.GetCurrent().Name;

            try
            {
                //impersonate the user
                impersonater = new Impersonation(AdminLogin, Password, Domain);
                impersonater.BeginImpersonation();  //this will only be hit if the impersonation is successful

                
                    // Permission is granted on the documents path first. The extra directories are
                    // then handled inside the retest below.
                    string docPath = MFUtility.DocumentsPath;
                    //try to set directory permissions using the impersonated user, this will work on computers that do not have the replace process token permission (WindowsXP/2000/2003/Vista/Workstation)                   
                    SetDirectoryPermissions(docPath, currUser);

                    
                   


                //done trying to set the permissions
                //throw any errors that are left

                    AreDirectoriesReady(ExtraDirectories, true, currUser);

              
              
            }
            catch (Exception ex)
            {
                string logMsg = "Failed to validate and/or correct directory permissions by impersonating \"" + AdminLogin + "\".  Make sure that the " + currUser + " user has write permissions for application directory and subdirectories of this server.  In some cases security policies may be set to disallow impersonation in which case the permissions will need to be set manually.  Error: " + ex.Message;
                LogMessage(logMsg, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Error);
                throw new Exception(logMsg);

            }
            finally
            {
                //always end impersonate
                if (impersonater != null)
                    impersonater.EndImpersonation();
            }
        }

        /// <summary>
        /// Checks that the settings file can be saved and that Updates, Plugins and each extra
        /// directory can be created, written, read and cleaned up. With SetPermissions false it
        /// returns false on the first failure. With SetPermissions true it logs the error and
        /// rethrows it.
        /// </summary>
        private static bool AreDirectoriesReady(string[] ExtraDirectories, bool SetPermissions, string IISUser)
        {
            try
            {
                // Reading DeviceID inside the try means any exception it raises counts as a failed
                // check.
                string guid = MFUtility.DeviceID; //use the device id library to force a test of the app settings write capability

                //verify we can write to the web.config file
                MFUtility.AppSettings.SetSetting("TEMP_TESTING", true);
                MFUtility.SaveAppSettings(false);
                // If the settings still have unsaved changes after the save, the write did not
                // take, and that is treated as failure.
                if (MFUtility.AppSettings.HasChanges)
                    throw new Exception("The server was unable to write to the TelleRa settings file successfully.");

                //app settings seem ok, lets test a few directories
                IsDirectoryReady(MFUtility.DocumentsPath + "Updates", SetPermissions, IISUser);
                IsDirectoryReady(MFUtility.DocumentsPath + "Plugins", SetPermissions, IISUser);
                // A null ExtraDirectories array is allowed, and then only Updates and Plugins are
                // tested. Each entry is appended directly to the documents path.
                if (ExtraDirectories != null)
                {
                    foreach (string extraDir in ExtraDirectories)
                    {
                        IsDirectoryReady(MFUtility.DocumentsPath + extraDir, SetPermissions, IISUser);
                    }
                }

                
            }
            catch (Exception ex)
            {
                if (SetPermissions)
                {
                    LogMessage(ex.Message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Error);
                    throw;
                }
                else
                    return false;
            }
            finally
            {
                // Removes the test setting on every path, pass or fail.
                MFUtility.AppSettings.RemoveSetting("TEMP_TESTING");
            }
            return true;
        }

        /// <summary>
        /// Determines whether the required directories are ready for use by the server
        /// </summary>
        private static void IsDirectoryReady(string Directory, bool SetPermissions, string IISUser)
        {
            //make sure the Directory exists first
            try
            {
                // Creates a missing directory first, so a fresh install passes this check. A
                // failure to create it is reported with the directory name.
                if (!System.IO.Directory.Exists(Directory))
                {
                    System.IO.Directory.CreateDirectory(Directory);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Could not create directory \"" + Directory + "\".  Error returned: " + ex.Message);
            }

            

            // Permissions are granted before the write test, so the test checks the access that
            // was just granted.
            if (SetPermissions)
            {
                //try to set directory permissions using the impersonated user, this will work on computers that do not have the replace process token permission (WindowsXP/2000/2003/Vista/Workstation)                   
                SetDirectoryPermissions(Directory, IISUser);
            }
            //make sure we can create a file and read a file in the Directory
            string tempFileName = Directory + "\\" + Guid.NewGuid() + ".tmp";
            // The file name is a new GUID each time, so the test cannot collide with existing
            // files or with another test.
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(tempFileName);
                writer.WriteLine("Testing Server Configuration");
            }
            catch (Exception ex)
            {
                // Closes and deletes any partial temp file, swallowing errors from that cleanup.
                // The exception raised is always the original write error.
                if (writer != null)
                    writer.Close();
                writer = null;
                try
                {
                    if (System.IO.File.Exists(tempFileName))
                        File.Delete(tempFileName);
                }
                catch { }
                throw new Exception("Could not write to directory \"" + Directory + "\".  Error returned: " + ex.Message);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }


            StreamReader reader = null;
            try
            {
                reader = new StreamReader(tempFileName);
                // Only one line is read back. Opening the file for reading is what proves read
                // access.
                reader.ReadLine();
            }
            catch (Exception ex)
            {
                if (reader != null)
                    reader.Close();
                reader = null;
                try
                {
                    if (System.IO.File.Exists(tempFileName))
                        File.Delete(tempFileName);
                }
                catch { }
                throw new Exception("Could not read from temp file \"" + tempFileName + "\" in directory \"" + Directory + "\".  Error returned: " + ex.Message);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }

            //clean up file
            try
            {
                // The file is deleted at the end, and failing to delete it also counts as the
                // directory not being ready.
                if (System.IO.File.Exists(tempFileName))
                    System.IO.File.Delete(tempFileName);
            }
            catch (Exception ex)
            {
                throw new Exception("Could not delete temp file from directory \"" + Directory + "\".  Error returned: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds two allow rules for User: one on the directory itself, and one inherit-only rule
        /// with container and object inheritance that covers subfolders and files but not the
        /// directory. Returns true or throws; it never returns false.
        /// </summary>
        private static bool SetDirectoryPermissions(string Directory, string User)
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(Directory);
                DirectorySecurity sec = info.GetAccessControl();

                FileSystemAccessRule dirrule = new FileSystemAccessRule(User, FileSystemRights.FullControl, AccessControlType.Allow);
                FileSystemAccessRule fileRule = new FileSystemAccessRule(User, FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);

                sec.AddAccessRule(dirrule);
                sec.AddAccessRule(fileRule);

                // Nothing changes on disk until the updated security descriptor is written back
                // here.
                info.SetAccessControl(sec);


                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to set permission for user: " + User + ", on directory \"" + Directory + "\".  Error returned: " + ex.Message);
            }
        }

        /// <summary>
        /// Does nothing when the server is not running. It refuses a request for any other
        /// ServerID. It then deletes the record under the connection lock, clears and saves every
        /// setting, and restarts so the next start sees no registration.
        /// </summary>
        public static void UnregisterServer(Server Server)
        {
            if (!IsRunning)
                return;
            if (servers.CurrentServer.ServerID != Server.ServerID)
                throw new Exception("The request to unregister this server was denied because this is not the server requested.");

            // Logged before the record and the settings are removed, while the server name and
            // connection still work.
            LogMessage(null, "Server \"" + ServerName + "\" being unregistered by administrator.", ServerMessageSource, MFDatabase.MessageSeverity.Information, null, -1); //Log unregistration of server
            MFDotNetDatabase.DBConnection dbConnection = DBConnection;
            lock (dbConnection)
            {
                Server.Remove(dbConnection);
            }
            MFUtility.AppSettings.RemoveAllSettings();
            MFUtility.SaveAppSettings(false);
            RestartServer();  //force re-read of registration information
        }


        #endregion

        #region Logging

        /// <summary>
        /// Logs a message to the server log
        /// </summary>
        public static long LogMessage(TelleRa.DotNet.Database.DBConnection Connection, string Message, MFDatabase.MessageSource Source, Exception Exception)
        {
            // Builds one text that contains the message, the exception message, the inner
            // exception message and the stack trace. For example, "Save failed" with exception
            // "Timeout" and inner exception "Socket closed" becomes "Save failed\r\nError:
            // Timeout\r\nInner Ex: Socket closed\r\nSTACK: ...".
            string exMessage = Message;

            if (Exception != null)
            {
                exMessage += "\r\nError: " + Exception.Message;
                if (Exception.InnerException != null)
                {
                    exMessage += "\r\nInner Ex: " + Exception.InnerException.Message;
                }

                if (Exception.StackTrace != null)
                {
                    exMessage += "\r\nSTACK: " + Exception.StackTrace;
                }
            }
            // A ThreadAbortException is logged as a Warning and everything else as an Error. The
            // empty session id means a file fallback goes to SERVER.LOG.
            return LogMessage(Connection, exMessage, Source, Exception is ThreadAbortException ? MFDatabase.MessageSeverity.Warning : MFDatabase.MessageSeverity.Error, "", -1);
        }

        public static void LogMessage(string Message, MFDatabase.MessageSource Source, MFDatabase.MessageSeverity Severity)
        {
            // Uses no caller connection, an empty session id and user id -1, so it is stored under
            // no session or user.
            LogMessage(null, Message, Source, Severity, "", -1);
        }

        /// <summary>
        /// Logs a message to the server log
        /// </summary>
        public static long LogMessage(TelleRa.DotNet.Database.DBConnection Connection, string Message, MFDatabase.MessageSource Source, MFDatabase.MessageSeverity Severity, string SessionID, long UserID)
        {
            // Tries three targets in order: the database while running, then a file, then the
            // Windows event log. Returns the database's result, or -1 when the message was not
            // stored in the database. Message must not be null, because its length is read before
            // any try block.
            bool reconnect = false;
            // "[MF_RECONNECT]:" is 15 characters long and is removed before logging. A message
            // made up of only the prefix is not stripped, because its length is not greater than
            // 15.
            if (Message.Length > 15 && Message.StartsWith("[MF_RECONNECT]:"))
            {
                reconnect = true;
                Message = Message.Substring(15, Message.Length - 15);
            }

            try
            {
                if (IsRunning)
                {
                    // Uses the caller's connection when it is given and connected. Otherwise a
                    // reconnect message reads the static field directly, skipping the getter's
                    // reconnect logic, and may find it null. Any other message uses the
                    // DBConnection getter.
                    MFDotNetDatabase.DBConnection dbConn = Connection == null || !Connection.Connected ? (reconnect ? dbConnection : DBConnection) : Connection;
                    if (dbConn != null)
                    {
                        long ret;
                        lock (dbConn)
                        {
                            ret = dbConn.LogMessage(Message, Source, Severity, SessionID == null ? "" : SessionID, UserID);
                        }
                        // Only errors that reach the database are counted as recent errors.
                        // Errors that fall through to the file or the event log are not
                        // counted. The count is kept outside the connection lock, as ErrorList
                        // takes errorLock before the connection.
                        if (Severity == MFDatabase.MessageSeverity.Error)
                        {
                            AddRecentError();
                        }
                        return ret;
                    }
                }
            }
            catch
            {
                //no log to log the error
                //go to the next level of error saving
            }

            StreamWriter writer = null;
            try
            {
                // With a session id, only the first message is kept: the per-session file is
                // written only if it does not exist yet. Later messages for that session still
                // return -1 without being written.
                if (SessionID != null && SessionID.Length > 0)
                {
                    string resultFile = MakeFailedResultSetFileName(SessionID);
                    if (!File.Exists(resultFile))
                    {
                        writer = new StreamWriter(resultFile, true);
                        writer.WriteLine("## " + DateTime.Now.ToString() + ": " + Source.ToString() + "\r\n" + Message);
                    }
                }
                else
                {
                    // Messages without a session id are appended to SERVER.LOG in the documents
                    // path, each one under a "## time: source" header line.
                    writer = new StreamWriter(MFUtility.DocumentsPath + "SERVER.LOG", true);
                    writer.WriteLine("## " + DateTime.Now.ToString() + ": " + Source.ToString() + "\r\n" + Message);
                }
                return -1;
            }
            catch
            {
                //next level of failure, could not save file
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }

            //now try the event log of the server machine
            try
            {
                string eventSource = null;
                // The event text names this server and the message source. Before registration a
                // fixed name is used instead.
                if (currentServer != null)
                {
                    lock (currentServer)
                    {
                        eventSource = currentServer.DisplayName + " (" + Source.ToString() + ")";
                    }
                }
                else
                    eventSource = "Unregistered TelleRa Server";
                // Only Error and Warning map to their own event types. Every other severity is
                // written as Information.
                EventLogEntryType eventType = EventLogEntryType.Information;
                if (Severity == MFDatabase.MessageSeverity.Error)
                    eventType = EventLogEntryType.Error;
                else if (Severity == MFDatabase.MessageSeverity.Warning)
                    eventType = EventLogEntryType.Warning;
                System.Diagnostics.EventLog.WriteEntry("TelleRa Server", eventSource + ": " + Message, eventType);
            }
            catch
            {
                //no more error haneling so stop here
            }
            return -1;
        }

        /// <summary>
        /// Moves the session's failed-result file into the database log as one Error entry, with
        /// prefix added in front, and then deletes the file. Returns true when there is no file or
        /// the move succeeded. If logging or deleting fails it returns false, and the file may
        /// still be on disk.
        /// </summary>
        public static bool CleanFailedResultSetFile(MFDotNetDatabase.DBConnection Connection, string prefix, string SessionID)
        {
            //see if it has content
            StreamReader reader = null;
            try
            {
                string resultFile = MakeFailedResultSetFileName(SessionID);
                if (!File.Exists(resultFile))
                {
                    return true;  //nothing to do-- successful
                }
                reader = File.OpenText(resultFile);
                string content = reader.ReadToEnd();
                // The reader is closed and set to null before File.Delete, so the file is not held
                // open while it is deleted.
                reader.Close();
                reader = null;
                try
                {
                    Connection.LogMessage(prefix + content, MFDatabase.MessageSource.Server, MFDatabase.MessageSeverity.Error, "");
                    File.Delete(resultFile);
                }
                catch
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
            return true;
        }

        public static string MakeFailedResultSetFileName(string SessionID)
        {
            // For session "abc" this gives DocumentsPath + "data\FailedRS_abc". The session id
            // goes into the path as it is, and the data directory must already exist.
            return MFUtility.DocumentsPath + "data\\FailedRS_" + SessionID;
        }
        #endregion

        #region Software Update

        /// <summary>
        /// Maps the server kind and bitness to one of four component types, for example a 64-bit
        /// thin-client server gives ThinClientServer64. Throws until StartServer has found this
        /// server's entry.
        /// </summary>
        public static MFDotNet.SoftwareComponentType ServerSoftwareComponent
        {
            get
            {
                if (CurrentServer == null)
                    throw new Exception("The server software can not be identified until the server is registered and started.");

                bool isThin = CurrentServer.IsThinClientServer;
                MFDotNet.SoftwareComponentType ret = isThin ? MFDotNet.SoftwareComponentType.ThinClientServer : MFDotNet.SoftwareComponentType.Server;
                if (MFUtility.Is64Bit)
                    ret = isThin ? MFDotNet.SoftwareComponentType.ThinClientServer64 : MFDotNet.SoftwareComponentType.Server64;

                return ret;
            }
        }

        /// <summary>
        /// Begins the process of checking for software updates in the background
        /// </summary>
        public static void CheckForSoftwareUpdates()
        {
            // Only one download may run at a time. The field is cleared by the thread's finally
            // block, or below if the thread fails to start.
            if (downloadingUpdates != null)
                throw new Exception("This server component is already downloading software updates.");

            try
            {
                downloadingUpdates = new Thread(BackgroundDownloadUpdates);
                // Making it a background thread keeps a running download from holding the process
                // open at shutdown.
                downloadingUpdates.IsBackground = true;
                downloadingUpdates.Name = "Software Updates Background Download Thread";
                downloadingUpdates.Priority = ThreadPriority.BelowNormal;
                downloadingUpdates.Start();
            }
            catch (Exception ex)
            {
                LogMessage("Unable to begin downloading software updates due to unexpected error: " + ex.Message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Error);
                downloadingUpdates = null;
            }
        }

        /// <summary>
        /// The thread that runs the code that checks for software updates
        /// </summary>
        private static void BackgroundDownloadUpdates()
        {
            // Read inside the try block, so a getter failure (the server not running) is logged
            // and the finally block clears downloadingUpdates.
            try
            {
                MFDotNetDatabase.DBConnection db = DBConnection;
                ClientSoftwareUpdater.DownloadUpdates(ServerSoftwareComponent, db, null);
            }
            catch (Exception ex)
            {
                // A failure is logged as a Warning and never reaches the caller, because nothing
                // waits on this thread.
                LogMessage("Unexpected error in downloading system updates for server \"" + (IsRunning ? CurrentServer.DisplayName : "(Unknown- not started)") + "\".  Make sure your server has connectivity to updates.example or download the system updates manually.  Error: " + ex.Message, MFDatabase.MessageSource.Unknown, MFDatabase.MessageSeverity.Warning);
            }
            finally
            {
                // Clearing the field lets CheckForSoftwareUpdates start a new download and makes
                // GetServerStatus stop reporting one as in progress.
                downloadingUpdates = null;  //processing is complete
            }

        }

        /// <summary>
        /// applies all pending updates for this server.  Does not return.
        /// </summary>
        public static void ApplySoftwareUpdates(ApplyUpdatesRequest ApplyUpdatesRequest)
        {
            Impersonation impersonation = null;
            try
            {
                //impersonate an user with rights to update.
                string domain = ApplyUpdatesRequest.Domain;
                // As in ValidateDirectoryPermissions, an empty domain means a local account on
                // this machine.
                if (domain == null || domain.Length == 0)
                    domain = Environment.MachineName;
                impersonation = new Impersonation(ApplyUpdatesRequest.User, ApplyUpdatesRequest.Password, domain);
                try
                {
                    impersonation.BeginImpersonation();
                }
                catch (Exception ex)
                {
                    // An impersonation failure is rethrown with instructions for applying the
                    // updates by hand, and the update step below is skipped.
                    throw new Exception("Failed to apply updates on server \"" + (IsRunning ? CurrentServer.DisplayName : "(Unknown- not started)") + "\" because user could not be impersonated.  " + ex.Message + "\r\n\r\nPlease apply the updates manually by signing on the machine as a privileged user and running the software updater from the TelleRa Updates directory.");
                }
                // Runs while the admin account is impersonated, so the updater has that account's
                // rights.
                ClientSoftwareUpdater.DoQuitAndApplyLocalUpdates(ServerSoftwareComponent, null, false);
            }
            finally
            {
                //end impersonate (this may not execute if the process quits successfully)
                if (impersonation != null)
                    impersonation.EndImpersonation();
            }
        }


        #endregion

        #region Misc

        /// <summary>
        /// Does nothing when not running. Otherwise it refreshes the shared connection's caches
        /// under its lock, so it waits for any in-progress database call.
        /// </summary>
        public static void MetaDataChanged()
        {
            if (IsRunning)
            {
                MFDotNetDatabase.DBConnection db = DBConnection;
                lock (db)
                {
                    db.RefreshCaches();
                }
            }

        }

        /// <summary>
        /// Locks the connection, then servers, then currentServer, before reloading the server list
        /// from the database.
        /// </summary>
        public static void NotifyRegisteredServerChanges()
        {
            if (IsRunning)
            {
                MFDotNetDatabase.DBConnection db = DBConnection;
                lock (db)
                {
                    lock (servers)
                    {
                        lock (currentServer)
                        {
                            servers.Refresh(db);
                            //make sure that the current server still exists
                            currentServer = servers.CurrentServer;
                            // The refreshed entry, or null, is written back to the settings, so
                            // the next StartServer sees the same registration.
                            MFUtility.AppSettings.SetSetting("SERVER_CONFIG", currentServer);
                            MFUtility.SaveAppSettings(false);

                            if (currentServer == null)
                            {
                                // Stops this server when its entry is gone. The locks already held
                                // here are re-entrant for the same thread, so StopServer's own
                                // locks on these objects do not block.
                                StopServer();
                            }
                        }
                    }
                }
            }
        }







        /// <summary>
        /// With ShowDetails it asks every other registered server for its status and lists the ids
        /// that answered. It also adds the machine name and install path. Errors from other servers
        /// are gathered into AdditionalInformation instead of being thrown.
        /// </summary>
        public static ServerStatus GetServerStatus(bool ShowDetails)
        {
            List<long> secondaryServers = new List<long>();
            string secondaryInfo = "";
            if (IsRunning)
            {
                if (ShowDetails)
                {
                    // load the status for the secondary servers
                    lock (servers)
                    {
                        foreach (Server server in servers)
                        {
                            try
                            {
                                // Reference comparison skips this server's own entry in the list,
                                // so it does not query itself.
                                if (server == currentServer)
                                    continue;
                                ServerStatus status = server.GetStatus(false, false, true);
                                if (status != null)
                                    secondaryServers.Add(server.ServerID);
                            }
                            catch (Exception ex)
                            {
                                // Each failing server adds one line. Two failures give two lines
                                // separated by "\r\n".
                                secondaryInfo += (secondaryInfo.Length > 0 ? "\r\n" : "") + "Error retrieving status from \"" + server.DisplayName + "\": " + ex.Message;
                            }
                        }
                    }
                }
            }
            string status2 = "";
            if (ShowDetails)
            {
                try
                {
                    status2 = "[" + Environment.MachineName + "]  " + (HostingEnvironment.ApplicationPhysicalPath == null ? System.Environment.CurrentDirectory : HostingEnvironment.ApplicationPhysicalPath);
                }
                catch (Exception ex)
                {
                    status2 = "Error retrieving install location: " + ex.Message;
                }
            }
            bool updatesPending = false;
            // Update checks need ServerSoftwareComponent, which throws when not running, so a
            // stopped server reports no pending updates.
            if (IsRunning)
            {
                updatesPending = ClientSoftwareUpdater.HasUpdatesPending(ServerSoftwareComponent);
            }
            // Reading GetRecentErrorsCount here also prunes entries older than 72 hours from the
            // cached list.
            ServerStatus ret = new ServerStatus(IsRunning, MFUtility.CurrentVersion, secondaryServers, updatesPending, downloadingUpdates != null, GetRecentErrorsCount, status2);
            if (secondaryInfo != null && secondaryInfo.Length > 0)
            {
                // Keeps any text the constructor already put into AdditionalInformation and adds
                // the secondary-server errors after it.
                if (ret.AdditionalInformation == null || ret.AdditionalInformation.Length == 0)
                    ret.AdditionalInformation = secondaryInfo;
                else if (ret.AdditionalInformation.Length > 0)
                    ret.AdditionalInformation = ret.AdditionalInformation + "\r\n" + secondaryInfo;
            }
            return ret;
        }

        #region IIS Version Retrieval Method

        /// <summary>
        /// Retrieves the version of IIS that the server is running.  Arguably this may be the same as
        /// ServerManager.OsVersion, but not always-- for example ServerManager.OsVersion is "Windows XP"
        /// but the running IIS is still 5.1
        /// </summary>
        /// <returns></returns>
        public static string GetIISVersion()
        {
            // Reads MajorVersion and MinorVersion from the IIS setup key, so 7 and 5 give "7.5". A
            // missing key, a missing value or a failed cast all give the fixed fallback text.
            try
            {
                using (Microsoft.Win32.RegistryKey reg = WinReg.LocalMachine.OpenSubKey(@"Software\Microsoft\InetStp", false))
                {
                    if (reg != null)
                    {
                        int majorVersion = (int)reg.GetValue("MajorVersion", -1);
                        int minorVersion = (int)reg.GetValue("MinorVersion", -1);
                        // -1 is the default passed to GetValue, so it marks a value that was not
                        // found.
                        if (majorVersion != -1 && minorVersion != -1)
                        {
                            return majorVersion + "." + minorVersion;
                        }
                    }
                }
            }
            catch
            {
                return "6.0 or older";
            }

            return "6.0 or older";
        }

        #endregion

        #endregion

        #region Misc.


        /// <summary>
        /// Returns all of the errors that occurred in the last 72 hrs
        /// </summary>
        public static List<DateTime> ErrorList
        {
            // Returns null when the server is not running. On first access it loads the error
            // times of this server kind from the last ErrorsTimeLimitHours hours, newest first,
            // and keeps at most MaxRecentErrors of them. If the query fails the list stays empty
            // but cached, and it is not loaded again until ResetErrorList.
            get
            {
                try
                {
                    if (!IsRunning)
                        return null;

                    lock (errorLock)
                    {
                        if (recentErrors == null)
                        {
                            recentErrors = new List<DateTime>();
                            // The database lock is taken inside errorLock; LogMessage counts an
                            // error only after releasing the connection, so no path takes the two
                            // the other way round.
                            lock (DBConnection)
                            {
                                DateTime now = DateTime.Now;
                                // The cutoff is in UTC, the same as the times AddRecentError
                                // stores. With the default of 72 hours, entries more than three
                                // days old are excluded.
                                DateTime compare = now.ToUniversalTime().AddHours(ErrorsTimeLimitHours * -1);

                                MFDotNetDatabase.MFDBReader reader = null;
                                try
                                {
                                    //load all the error times
                                    string whereClause = ((CurrentServer.IsThinClientServer) ? @"MessageSource=" + ((int)MFDatabase.MessageSource.ThinClientServer).ToString() : @"MessageSource<>" + ((int)MFDatabase.MessageSource.ThinClientServer).ToString());
                                    MFDotNetDatabase.MFDBValues values = new MFDotNetDatabase.MFDBValues();
                                    values.AddDateTime(compare);
                                    reader = DBConnection.ExecuteReader(@"SELECT LAST_UPDATE FROM MF_LOG WHERE DELETED_BY<0 AND SEVERITY=" + (int)MFDatabase.MessageSeverity.Error + " AND " + whereClause + " AND LAST_UPDATE>=? ORDER BY LAST_UPDATE DESC", values);
                                    // Stops after MaxRecentErrors rows. Because rows are sorted
                                    // newest first, this keeps the 100 most recent errors.
                                    while (reader.Read() && recentErrors.Count < MaxRecentErrors)
                                    {
                                        recentErrors.Add(reader.GetDateTimeValue(0));
                                    }
                                }
                                catch { }//not quite sure what to do here
                                finally
                                {
                                    if (reader != null)
                                        reader.Close();
                                }

                            }
                        }
                    }
                }
                catch { } //just bury it
                return recentErrors;
            }
        }

        /// <summary>
        /// The next ErrorList access reloads the list from the database.
        /// </summary>
        public static void ResetErrorList()
        {
            lock (errorLock)
            {
                recentErrors = null;
            }
        }

        /// <summary>
        /// Takes errorLock first, and ErrorList takes it again on the same thread, which works
        /// because the lock is re-entrant. This keeps the load and the insert from interleaving
        /// with another thread.
        /// </summary>
        private static void AddRecentError()
        {
            lock (errorLock)
            {
                List<DateTime> list = ErrorList;
                // Null means the server is not running, so no error is counted.
                if (list == null)
                    return;

                // Inserting at index 0 keeps the list newest first, so the trim below always
                // removes the oldest entries.
                list.Insert(0, DateTime.Now.ToUniversalTime()); ;
                //the result may be bigger than the max, so move it off
                if (list.Count > MaxRecentErrors)
                {
                    // With the default cap, 101 entries become 100 by removing the entry at index
                    // 100.
                    list.RemoveRange(MaxRecentErrors, list.Count - MaxRecentErrors);
                }
            }
        }

        /// <summary>
        /// Removes expired entries from the cached list itself, so reading this property changes
        /// the list as well as counting it. With the default window, an entry 73 hours old is
        /// removed and one 71 hours old stays.
        /// </summary>
        public static int GetRecentErrorsCount
        {
            get
            {
                DateTime now = DateTime.Now.ToUniversalTime();
                DateTime compare = now.AddHours(ErrorsTimeLimitHours * -1);

                lock (errorLock)
                {
                    List<DateTime> list = ErrorList;
                    if (list == null || list.Count == 0)
                        return 0;

                    // Walks backwards so that RemoveAt only shifts entries that have already been
                    // checked.
                    for (int index = list.Count - 1; index >= 0; index--)
                    {
                        if (list[index] < compare)
                            list.RemoveAt(index);
                    }
                    return list.Count;
                }
            }
        }
        #endregion
    }
}
