using System;
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Database;
using System.Data;

namespace TelleRa.DotNet.Communication
{
    /// <summary>
    /// Utility class that is returned by WebConnection.GetWebSessions() to identify what web sessions connections are currently open.
    /// </summary>
    public class WebSessions : MFISerialize
    {
        private List<WebSessionInfo> sessions = new List<WebSessionInfo>();
        /// <summary>
        /// Defaults to the local clock converted to UTC; the deserializing constructor replaces it
        /// with the value read from the stream.
        /// </summary>
        private DateTime serverTime = DateTime.Now.ToUniversalTime();

        /// <summary>
        /// Return the current time on the server at the time the real time web sessions were queried (in UTC).
        /// </summary>
        public DateTime ServerTime
        {
            get { return serverTime; }
        }

        #region Members & Methods

        public WebSessions()
        {
            // Nothing.
        }

        public void Add(WebSessionInfo WebSessionInfo)
        {
            sessions.Add(WebSessionInfo);
        }

        /// <summary>
        /// The number of <see cref="WebSessionInfo">Web session objects</see> in this object.
        /// </summary>
        public int Count { get { return sessions.Count; } }

        public WebSessionInfo this[int Index] { get { return sessions[Index]; } }
        #endregion

        #region Serialization
        /// <summary>
        /// IMFSerialize required, serialization method.
        /// </summary>
        public void Serialize(MFSerializer Serializer)
        {
            // Version 3 wraps the server time, count and session list in one nested byte block.
            // Readers check for version 3 or higher before unwrapping it.
            Serializer.PushByte(3);
            MFSerializer localSerializer = new MFSerializer(true);
            localSerializer.PushDate(serverTime);
            // The count is written before the sessions so the reader knows how many WebSessionInfo
            // records follow, for example 2 followed by two records.
            localSerializer.PushInt32(sessions.Count);
            foreach (WebSessionInfo session in sessions)
                session.Serialize(localSerializer);
            Serializer.PushBytes(localSerializer.Close());
        }

        /// <summary>
        /// IMFSerialize required, deserialization constructor.
        /// </summary>
        public WebSessions(MFSerializer Serializer)
        {
            byte serializerVersion = Serializer.GetByte();
            if (serializerVersion >= 3)
            {
                // Everything for version 3 and up is read from the nested block, not from the
                // outer serializer.
                var reqSerializer = new MFSerializer(Serializer.GetBytes(), true);
                serverTime = reqSerializer.GetDate();
                int count = reqSerializer.GetInt32();
                for (int i = 0; i < count; i++)
                    sessions.Add(new WebSessionInfo(reqSerializer));
                // Close is reached only when every read succeeds; an exception while reading skips
                // it.
                reqSerializer.Close();
            }
            else
            {
                // Versions below 2 store dates in the older format and read them with
                // OldGetDate(true).
                if (serializerVersion < 2)
                    serverTime = Serializer.OldGetDate(true);
                else
                    serverTime = Serializer.GetDate();
                // Before version 3 the count and sessions follow directly in the outer stream with
                // no wrapper.
                int count = Serializer.GetInt32();
                for (int i = 0; i < count; i++)
                    sessions.Add(new WebSessionInfo(Serializer));
            }
        }
        #endregion

        /// <summary>
        /// Information about a given web session.  The count of these is returned in the WebConnection.GetWebSessions call.
        /// </summary>
        public class WebSessionInfo : MFISerialize
        {
            /// <summary>
            /// The user login (not user code) of the current session.
            /// </summary>
            public string UserLogin;

            /// <summary>
            /// The date/time when the session was last active (in UTC).
            /// </summary>
            public DateTime LastActive;

            /// <summary>
            /// The date/time when the session was first established (in UTC).
            /// </summary>
            public DateTime SessionStarted;

            /// <summary>
            /// The number of active tasks currently associated with this session.
            /// </summary>
            public int TaskCount;

            /// <summary>
            /// The IP address from which the browser/session was first rendered.  This was obtained when the browser first requested the shared.aspx web page
            /// (the first page in our system that was getting loaded for any action).  May be empty if the original browser had no IP address associated with it (SharedIncludes.aspx never got hit?).
            /// </summary>
            public string BrowserIPAddress;

            public WebSessionInfo(string UserLogin, DateTime SessionStart, DateTime LastActive, int TaskCount, string BrowserIPAddress)
            {
                this.UserLogin = UserLogin;
                this.SessionStarted = SessionStart;
                this.LastActive = LastActive;
                this.TaskCount = TaskCount;
                // A null address is replaced with an empty string, so Serialize always has a
                // string to push.
                this.BrowserIPAddress = BrowserIPAddress == null ? "" : BrowserIPAddress;
            }

            #region Serialization
            /// <summary>
            /// IMFSerialize required, serialization method.
            /// </summary>
            public void Serialize(MFSerializer Serializer)
            {
                // Each session carries its own version byte, separate from the one written by the
                // enclosing WebSessions.
                Serializer.PushByte(3);
                Serializer.PushString(UserLogin);
                Serializer.PushDate(SessionStarted);
                Serializer.PushDate(LastActive);
                Serializer.PushInt32(TaskCount);
                Serializer.PushString(BrowserIPAddress);
            }

            /// <summary>
            /// IMFSerialize required, deserialization constructor.
            /// </summary>
            public WebSessionInfo(MFSerializer Serializer)
            {
                byte serializerVersion = Serializer.GetByte();
                UserLogin = Serializer.GetString();
                // Dates from versions below 2 use the older date format.
                if (serializerVersion < 2)
                {
                    SessionStarted = Serializer.OldGetDate(true);
                    LastActive = Serializer.OldGetDate(true);
                }
                else
                {
                    SessionStarted = Serializer.GetDate();
                    LastActive = Serializer.GetDate();
                }
                TaskCount = Serializer.GetInt32();
                // Versions below 3 have no address field, so BrowserIPAddress stays null for them
                // rather than becoming an empty string.
                if (serializerVersion >= 3)
                    BrowserIPAddress = Serializer.GetString();
            }
            #endregion
        }
    }
}
