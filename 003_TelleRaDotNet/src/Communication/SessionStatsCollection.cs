/*
 * Wraps a list of SessionRequestState records and serializes it as a version byte followed by the
 * list. Each record holds a user id, database and device strings, two flags and a client version
 * string. SessionRequestState is written at version 4, and its reader still accepts lower
 * versions, filling ClientVersion from a flag or a default. SessionStat is a nested record of a
 * state, count, duration, min and max, with its own version byte.
 */
using System.Collections.Generic;
using System.Text;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.Communication
{
    public class SessionStatsCollection : MFISerialize
    {
        public class SessionStat : MFISerialize
        {
            public SessionHistoryState State;
            public int Count;
            public int Duration;
            public int Min;
            public int Max;

            public SessionStat()
            {
            }

            #region MFISerialize Members

            public SessionStat(MFSerializer Serializer)
            {
                byte version = Serializer.GetByte();

                // The state enum travels as a single byte, so its values must fit in 0 to 255 for
                // the round trip to hold.
                State = (SessionHistoryState)Serializer.GetByte();
                Count = Serializer.GetInt32();
                Duration = Serializer.GetInt32();
                Min = Serializer.GetInt32();
                Max = Serializer.GetInt32();
            }

            public void Serialize(MFSerializer Serializer)
            {
                Serializer.PushByte(1);     // version

                Serializer.PushByte((byte)State);
                Serializer.PushInt32(Count);
                Serializer.PushInt32(Duration);
                Serializer.PushInt32(Min);
                Serializer.PushInt32(Max);

            }

            #endregion
        }

        public class SessionRequestState : MFISerialize
        {
            public long UserId;
            public bool LoadThreadAlive;
            public string DBID;
            public string DeviceId;
            public bool Reload;
            /// <summary>
            /// Objects built with the parameterless constructor start with this version string.
            /// </summary>
            public string ClientVersion = "6.1.0.215";

            public SessionRequestState()
            {
            }

            #region MFISerialize Members

            public SessionRequestState(MFSerializer Serializer)
            {
                int version = Serializer.GetByte();
                
                UserId = Serializer.GetInt64();
                DBID = Serializer.GetString();
                DeviceId = Serializer.GetString();
                LoadThreadAlive = Serializer.GetBoolean();
                Reload = Serializer.GetBoolean();
               
                // Version 4 or later streams carry the version string itself. Versions 2 and 3
                // carry only a boolean that selects one of two fixed strings. Version 1 streams
                // carry neither, so the default string is used.
                if (version >= 4)
                {
                    ClientVersion = Serializer.GetString();
                }
                else if (version >= 2)
                {
                    bool phone = Serializer.GetBoolean();
                    if (phone)
                        ClientVersion = "6.2.0.239";
                    else
                        ClientVersion = "6.1.0.215";
                }
                else
                {
                    ClientVersion = "6.1.0.215";
                }
            }

            public void Serialize(MFSerializer Serializer)
            {
                // This always writes version 4, so the boolean branch above only applies to
                // streams carrying a lower version byte.
                Serializer.PushByte(4);     // version

                Serializer.PushInt64(UserId);
                Serializer.PushString(DBID);
                Serializer.PushString(DeviceId);
                Serializer.PushBoolean(LoadThreadAlive);
                Serializer.PushBoolean(Reload);
                Serializer.PushString(ClientVersion);
            }

            #endregion
        }


        private List<SessionRequestState> requestStateList = new List<SessionRequestState>();

        public SessionStatsCollection()
        {
        }

        public List<SessionRequestState> RequestStateList
        {
            get { return requestStateList; }
            // The setter replaces the list reference outright, and Serialize writes whichever list
            // is assigned.
            set { requestStateList = value; }
        }

        #region MFISerialize Members

        public SessionStatsCollection(MFSerializer Serializer)
        {
            byte version = Serializer.GetByte();

            requestStateList = Serializer.GetListSequentially<SessionRequestState>();
        }

        public void Serialize(MFSerializer Serializer)
        {
            Serializer.PushByte(1);          // version

            Serializer.PushListSequentially<SessionRequestState>(requestStateList);
        }

        #endregion
    }
}
