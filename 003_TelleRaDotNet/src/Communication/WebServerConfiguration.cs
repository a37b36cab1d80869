using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;
using TelleRa.Database;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Options for a thin client server. In PublicWebSite mode it also keeps a pool of shared
    /// concurrent logins, which must not be shared with another PublicWebSite server.
    /// </summary>
    public class WebServerConfiguration : MFISerialize
    {
        public enum WebServerMode : byte
        {
            MobileWorkerClient,
            PublicWebSite,
        }

        /// <summary>
        /// A read-only view over the live login list; it enumerates the list it was given, not a
        /// copy.
        /// </summary>
        public class LoginPoolCollection : System.Collections.Generic.IEnumerable<string>
        {
            private List<string> list;

            internal LoginPoolCollection(List<string> List)
            {
                list = List;
            }

            public int Count
            {
                get { return list.Count; }
            }

            public System.Collections.Generic.IEnumerator<string> GetEnumerator()
            {
                return list.GetEnumerator();
            }

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return list.GetEnumerator();
            }

            #endregion
        }

        private WebServerMode serverMode;
        private int maximumSessions;
        private int sessionTimeout = 20;  // DEFAULT SERVER SETTING - 20 MINUTES
        private string redirectToURL;
        private bool captureGPS = true;
        private bool forceHTTPS;
        private bool saveCheckpoints = true;
        private List<string> concurrentLogins = new List<string>();
        private LoginPoolCollection loginPoolCollection;

        public WebServerConfiguration()
        {
        }

        public WebServerMode ServerMode
        {
            get { return serverMode; }
            set { serverMode = value; }
        }

        public int MaximumSessions
        {
            get { return maximumSessions; }
            set 
            {
                // Negative values are stored as 0.
                if (value < 0)
                {
                    maximumSessions = 0;
                }
                else
                {
                    maximumSessions = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the default session timeout value in minutes 
        /// that any user can override with the session timeout setting on their user record
        /// </summary>
        public int SessionTimeout
        {
            get { return sessionTimeout; }
            set
            {
                // Clamped to 1..525960 minutes. For example, 0 becomes 1 and 600000 becomes
                // 525960.
                if (value < 1)
                {
                    sessionTimeout = 1;
                }
                else if (value > 525960)
                {
                    // 1 year max
                    sessionTimeout = 525960;
                }
                else
                {
                    sessionTimeout = value;
                }
            }
        }

        /// <summary>
        /// If this is set, the http login request to MF7 will redirect to this URL if sucessful
        /// </summary>
        public string RedirectToURL
        {
            get { return redirectToURL; }
            set
            {
                // Blank or whitespace-only input is stored as null.
                if (value == null || value.Trim().Length == 0)
                {
                    redirectToURL = null;
                }
                else
                {
                    redirectToURL = value;
                }
            }
        }

        /// <summary>
        /// When in PublicWebSite mode, these are the logins used for concurrent login requests
        /// </summary>
        public void SetConcurrentLoginPool(List<string> Logins, ServerManager Servers, DBConnection Connection, long CurrentServerID)
        {
            Dictionary<string, string> reference = new Dictionary<string, string>();

            // Remove duplicates provided our LoginPool collection
            foreach (string s in Logins)
            {
                if (!reference.ContainsKey(s))
                {
                    reference.Add(s, s);
                }
            }

            List<string> uniqueList = new List<string>();
            // Dictionary.Values is not in a guaranteed order, so the resulting pool order may
            // differ from the order given.
            foreach (string s in reference.Values)
            {
                uniqueList.Add(s);
            }

            // We swap in a new array in case there are errors due to overlap
            // across multiple servers (as per validation below)
            List<string> oldArray = this.concurrentLogins;
            // Cleared so that LoginPool rebuilds its view over whichever list ends up current.
            this.loginPoolCollection = null;
            try
            {
                this.concurrentLogins = uniqueList;

                // this will throw an exception if there are any validation errors with the data
                ValidateLogins(Servers, Connection, CurrentServerID);
            }
            catch
            {
                this.concurrentLogins = oldArray;
                throw;
            }
        }

        /// <summary>
        /// Checks for overlap between multiple thin client server configurations and removes any logins
        /// that are not in the database
        /// </summary>
        /// <param name="Servers"></param>
        /// <param name="DBConnection"></param>
        /// <param name="CurrentServerID">The current thin client server id (or -1 if not registered yet)</param>
        public void ValidateLogins(ServerManager Servers, DBConnection DBConnection, long CurrentServerID)
        {
            if (this.serverMode == WebServerMode.MobileWorkerClient)
            {
                return;
            }

            // Make sure the login pool doesn't share users from another server configuration
            foreach (Server s in Servers)
            {
                WebServerConfiguration serverConfiguration = s.WebServerOptions;
                // Skips the server being edited, by id, so that re-saving it does not conflict
                // with its own stored pool.
                if (s.IsThinClientServer && s.ServerID != CurrentServerID &&
                    serverConfiguration.ServerMode == WebServerConfiguration.WebServerMode.PublicWebSite)
                {
                    foreach (string p in this.concurrentLogins)
                    {
                        if (serverConfiguration.concurrentLogins.Contains(p))
                        {
                            throw new Exception("This Thin Client Server configuration is invalid because one of the logins has been used already in a different Thin Client server configuration.  The login \"" + p + "\" is part of the Thin Client Server configuration for the server \"" + s.DisplayName + "\".  Please ensure this login id is only used once across all thin client servers.");
                        }
                    }
                }
            }

            // Remove any that don't exist in the database
            string logins = "SELECT ID FROM MF_USER WHERE LOGINNAME=? AND DELETED_BY<0 AND MFROLE=" + Convert.ToInt32(UserRoleType.ConcurrentLogin).ToString();
            // The loop runs backwards so RemoveAt does not shift the items still to be checked.
            for (int i = this.concurrentLogins.Count - 1; i >= 0; i--)
            {
                MFDBValues vals = new MFDBValues();
                vals.AddString(this.concurrentLogins[i], "LOGINNAME", false);
                // -1 is the default returned when no matching user row exists.
                long userId = DBConnection.SelectSingleInt64(logins, vals, -1);
                if (userId == -1)
                {
                    this.concurrentLogins.RemoveAt(i);
                }
            }

            this.loginPoolCollection = null;
        }

        public LoginPoolCollection LoginPool
        {
            get
            {
                if (loginPoolCollection == null)
                {
                    loginPoolCollection = new LoginPoolCollection(this.concurrentLogins);
                }
                return loginPoolCollection;
            }
        }

        /// <summary>
        /// If true, GPS coordinates will be captured when a user logs in through the Public Web site
        /// </summary>
        public bool CaptureGPS
        {
            get { return captureGPS; }
            set { captureGPS = value; }
        }

        /// <summary>
        /// If true, the user will be forced to log in through an HTTPS secured port
        /// </summary>
        public bool ForceHTTPSLogin
        {
            get { return forceHTTPS; }
            set { forceHTTPS = value; }
        }

        /// <summary>
        /// If true, checkpoints will be saved when a user logs off from the system.  If false,
        /// there are no checkpoints saved.
        /// There are no checkpoints saved in the public login pool server mode
        /// </summary>
        public bool SaveCheckpointsOnLogoff
        {
            get 
            {
                // Always false in PublicWebSite mode, whatever value was stored.
                return (this.serverMode != WebServerMode.PublicWebSite && saveCheckpoints);
            }
            set { saveCheckpoints = value; }
        }

        /// <summary>
        /// Version 4 layout. New fields go at the end behind a higher version byte so older data
        /// stays readable.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(4);

            Serializer.PushByte((byte)serverMode);
            Serializer.PushInt32(maximumSessions);
            Serializer.PushInt32(sessionTimeout);

            if (redirectToURL == null)
            {
                // Null is written as "" and the reader turns "" back into null.
                Serializer.PushString("");
            }
            else
            {
                Serializer.PushString(redirectToURL);
            }

            Serializer.PushListSequentially(concurrentLogins);

            Serializer.PushBoolean(captureGPS);

            // Version 3
            Serializer.PushBoolean(forceHTTPS);

            // version 4
            Serializer.PushBoolean(this.saveCheckpoints);
        }

        public WebServerConfiguration(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            serverMode = (WebServerMode)Serializer.GetByte();
            maximumSessions = Serializer.GetInt32();
            sessionTimeout = Serializer.GetInt32();

            redirectToURL = Serializer.GetString();
            if (redirectToURL.Length == 0)
            {
                redirectToURL = null;
            }

            concurrentLogins = Serializer.GetListSequentially<string>();

            // Fields missing from older versions keep their initial values: captureGPS true,
            // forceHTTPS false, saveCheckpoints true.
            if (version >= 2)
            {
                captureGPS = Serializer.GetBoolean();
            }

            if (version >= 3)
            {
                forceHTTPS = Serializer.GetBoolean();
            }

            if (version >= 4)
            {
                saveCheckpoints = Serializer.GetBoolean();
            }
        }
    }
}
