using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet
{
    /// <summary>
    /// This object maintains a history of external database connections
    /// for authoring convenience.
    /// </summary>
    public class ExternalDBConnectionHistory : MFISerialize, IEnumerable<Database.ExternalDBConnectionInfo>
    {
        private List<Database.ExternalDBConnectionInfo> conns = new List<Database.ExternalDBConnectionInfo>();
        /// <summary>
        /// Upper bound on entries; AddHistory trims from the end before inserting, so Count never
        /// exceeds this through AddHistory.
        /// </summary>
        private int maxHistory = 10;
        /// <summary>
        /// This constructor creates an empty connection history.
        /// </summary>
        public ExternalDBConnectionHistory()
        {
        }
        /// <summary>
        /// This places a database connection at the top of history provided it is not already there.  If it
        /// is there it moves it to the top of history.
        /// </summary>
        /// <param name="Connection">This is the connection to put at the top of the history.</param>
        public void AddHistory(Database.ExternalDBConnectionInfo Connection)
        {
            lock (conns)
            {
                // A matching entry is removed first so the connection appears once, and it cannot
                // be counted in the trim below.
                Database.ExternalDBConnectionInfo similar = FindSimilar(Connection);
                //Determine if there is a similar connection on the list.
                if (similar != null)
                {
                    conns.Remove(similar);
                }
                //Drop the oldest entries so the history stays below its maximum size.
                while (conns.Count >= maxHistory)
                {
                    conns.RemoveAt(conns.Count - 1);
                }
                // Index 0 is the most recent connection.
                conns.Insert(0, Connection);
            }
        }
        /// <summary>
        /// This removes an entry at the appropriate index.
        /// </summary>
        /// <param name="Index">This is the index of the entry to remove.</param>
        public void RemoveAt(int Index)
        {
            lock (conns)
            {
                // An index outside 0..Count-1 throws ArgumentOutOfRangeException from the list.
                conns.RemoveAt(Index);
            }
        }
        /// <summary>
        /// This retrieves the number of entries in the history.
        /// </summary>
        public int Count
        {
            // Count, the indexer and enumeration do not take the lock that AddHistory and RemoveAt
            // use.
            get { return conns.Count; }
        }
        /// <summary>
        /// This retrieves a database connection at a designated index in the history.
        /// </summary>
        /// <param name="Index">This is the index of the entry in the history to retrieve.</param>
        /// <returns>The specified external database info object is returned.</returns>
        public Database.ExternalDBConnectionInfo this[int Index]
        {
            get { return conns[Index]; }
        }
        /// <summary>
        /// This searches through the list to see if it finds an entry that would likely represent the same connection.
        /// </summary>
        /// <param name="Connection">This is the connection to search for.</param>
        /// <returns>If a similar connection is found, it is returned, else null is returned.</returns>
        private Database.ExternalDBConnectionInfo FindSimilar(Database.ExternalDBConnectionInfo Connection)
        {
            //Determine if there's a connection in the list which looks the same as the one we are trying to insert.
            foreach (Database.ExternalDBConnectionInfo c in conns)
            {
                // Same reference counts as a match regardless of the field comparisons.
                if (Connection == c)
                {
                    return c;
                }
                //Connection strings must match perfectly should the connections use custom connection strings.  There is not logic which
                //can determine if two connections are similar enough using custom connection strings.
                if (Connection.Type == TelleRa.DotNet.Database.ExternalDBType.ExternalCustom)
                {
                    // Case-insensitive comparison, so strings that differ only in letter case are
                    // treated as the same connection.
                    if (String.Compare(Connection.CustomConnectionString, c.CustomConnectionString, true) == 0)
                    {
                        return c;
                    }
                }
                //Server names must be same as well as the database names.
                else if ((String.Compare(Connection.ServerName, c.ServerName, true) == 0) && (String.Compare(Connection.DatabaseName, c.DatabaseName, true) == 0))
                {
                    return c;
                }
            }
            return null;
        }
        #region IEnumerable IMPLEMENTATION
        public IEnumerator<Database.ExternalDBConnectionInfo> GetEnumerator()
        {
            return conns.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return conns.GetEnumerator();
        }
        #endregion
        #region SERIALIZATION
        #region INTERFACE - MFISerialize
        /// <summary>
        /// This method serializes the connection history to the serializer passed in the argument.
        /// </summary>
        /// <param name="Serializer">The TelleRa.DotNet.Serialization.MFSerializer class instance which the history should be serialized to.</param>
        public void Serialize(MFSerializer Serializer)
        {
            // Version byte written ahead of the list; the deserializing constructor reads and
            // discards it.
            Serializer.PushByte(1);
            Serializer.PushListSequentially(conns);
        }
        #endregion
        /// <summary>
        /// This constructor deserializes the object given the serializer class which has loaded the history.
        /// </summary>
        /// <param name="Serializer">This is the instance of the Serializer used to serialize the object.</param>
        public ExternalDBConnectionHistory(MFSerializer Serializer)
        {
            Serializer.GetByte();
            // Entries are taken as stored; maxHistory is not applied to a loaded list.
            conns = Serializer.GetListSequentially<Database.ExternalDBConnectionInfo>();
        }
        #endregion
    }
}
