using System;
using System.Collections.Generic;
using TelleRa.Database;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Communication
{
	public class DBConnectionCache
	{
		private static int maxConnections = 10;
		private static TelleRa.Database.DBType dbType = TelleRa.Database.DBType.SQLite;
		private static string databaseName = "TelleRa";
		private static string serverLogin = "sa";
		private static string serverPassword = "";
		private static string mfUserLogin = "MFSysAdmin";
		private static string mfUserPassword = "YOUR_MF_USER_PASSWORD";
		private static Dictionary<string, DBConnectionCacheEntry> connections = new Dictionary<string, DBConnectionCacheEntry>();
		private static DateTime lastDBChange = DateTime.Now.ToUniversalTime();

		private static string serverName;

		/// <summary>  Sets the connection check to automatically refresh connections when the connection values change.</summary>
		public static void SetConnectionCredentials(TelleRa.Database.DBType DatabaseType, string ServerName, string DatabaseName,
			string ServerLogin, string ServerPassword, string MFUserLogin, string MFUserPassword)
		{
			// A null server name means credentials have never been set, so the first call always
			// applies them and refreshes.
			if (dbType != DatabaseType ||
					serverName == null || serverName != ServerName ||
					databaseName != DatabaseName ||
					serverLogin != ServerLogin ||
					serverPassword != ServerPassword ||
					mfUserLogin != MFUserLogin ||
					mfUserPassword != MFUserPassword)
			{
				dbType = DatabaseType;
				serverName = ServerName;
				databaseName = DatabaseName;
				serverLogin = ServerLogin;
				serverPassword = ServerPassword;
				mfUserLogin = MFUserLogin;
				mfUserPassword = MFUserPassword;
				RefreshConnections();
			}
		}

		/// <summary>  Close all cached connections not in use.  Indicate all current connections should be closed upon return.</summary>
		public static void RefreshConnections()
		{
			// Taking the timestamp before clearing lets ReleaseConnection close any entry handed
			// out before this change.
			lastDBChange = DateTime.Now.ToUniversalTime();
			lock (connections)
			{
				foreach (DBConnectionCacheEntry Entry in connections.Values)
					if (!Entry.inUse)
						Entry.Close();
				connections.Clear();
			}
		}

		public static int MaxConnections
		{
			get { return maxConnections; }
			// Values below 1 are raised to 1, so the pool can always open at least one connection.
			set { maxConnections = value < 1 ? 1 : value; }
		}

		public static int ConnectionsInUseCount
		{
			get
			{
				int Count = 0;
				lock (connections)
					foreach (DBConnectionCacheEntry Entry in connections.Values)
						if (Entry.inUse)
							Count++;
				return Count;
			}
		}

		public static int FreeConnectionsCount
		{
			get
			{
				int Count = 0;
				lock (connections)
					foreach (DBConnectionCacheEntry Entry in connections.Values)
						if (!Entry.inUse)
							Count++;
				return Count;
			}
		}

		public static int ConnectionsEstablishedCount
		{
			get
			{
				lock (connections)
					return connections.Count;
			}
		}

		/// <summary>  Returns a free database connection for a user.  If no free connection exists a new connection will be
		/// established, unless the maximum number of connections has been reached.</summary>
		public static DBConnectionCacheEntry GetConnection(string ForUserLogin)
		{
			DBConnectionCacheEntry Entry = null;
			lock (connections)
			{ // Attempt to get free (not in use) connection
				foreach (DBConnectionCacheEntry Temp in connections.Values)
					if (!Temp.inUse)
					{
						Entry = Temp;
						break;
					}
				if (Entry == null)
				{ // No free connections to reuse -- create one if max connections hasn't been reached
					// The limit counts every established connection, free or in use.
					if (connections.Count >= maxConnections)
						throw new DBConnectionCacheOutOfConnectionsException(
							"A database connection could not be returned at this time.  All connections are in use and the maximum number of configured connections (" + maxConnections.ToString() + ") has been reached.");
					// Connect to database
					DBConnection Conn = new DBConnection(dbType, serverName, databaseName, serverLogin, serverPassword, mfUserLogin, mfUserPassword);
					Entry = new DBConnectionCacheEntry(Conn);
					connections.Add(Entry.EntryID, Entry);
				}
				// Marked in use while still locked, so two callers can never receive the same
				// entry.
				Entry.SetInUse(ForUserLogin);
			}
			// Reconnecting happens outside the lock so a slow reconnect does not block other
			// callers.
			if (!Entry.Connection.Connected)
				try { Entry.Connection.Reconnect(); }
				catch { ReleaseConnection(Entry); throw; }
			return Entry;
		}

		/// <summary>  Release a database connection to the pool of available connections.  If the pool has become full, the database connection
		/// will be closed.  If a database change has been registered this connection will also be closed.</summary>
		public static void ReleaseConnection(DBConnectionCacheEntry DBConnectionCacheEntry)
		{
			if (DBConnectionCacheEntry == null)
				return;
			lock (connections)
				if (connections.ContainsKey(DBConnectionCacheEntry.EntryID))
				{
					DBConnectionCacheEntry.SetReturned();
					// An entry requested before the last credential change is closed instead of
					// returned to the pool; lowering MaxConnections also shrinks the pool this way
					// as connections are released.
					if (DBConnectionCacheEntry.lastRequested < lastDBChange ||
							connections.Count > maxConnections)
					{ // Invalid connections -- or pool is full
						connections.Remove(DBConnectionCacheEntry.EntryID);
						DBConnectionCacheEntry.Close();
					}
					return;
				}
			// An entry no longer tracked by the cache, such as one dropped by a refresh, is simply
			// closed.
			DBConnectionCacheEntry.Close();
		}

		/// <summary>  Returns all pooled database connections along with their status in a dictionary object.</summary>
		public static Dictionary<string, bool> GetCachedConnectionStatuses()
		{
			Dictionary<string, bool> Results = new Dictionary<string, bool>();
			lock (connections)
				foreach (DBConnectionCacheEntry Entry in connections.Values)
					Results.Add(Entry.EntryID, Entry.inUse);
			return Results;
		}
	}

	/// <summary>  Contains a connection to the MF database server for use by the DBConnectionCache class.</summary>
	public class DBConnectionCacheEntry
	{
		private string entryID;
		private DBConnection conn;
		internal DateTime lastRequested;
		internal string userLogin;
		internal bool inUse;

		internal DBConnectionCacheEntry(DBConnection Connection)
		{
			this.entryID = Utility.CreateGuid(true);
			this.conn = Connection;
			this.inUse = false;
		}

		internal void SetInUse(string UserLogin)
		{
			this.userLogin = UserLogin;
			this.lastRequested = DateTime.Now.ToUniversalTime();
			this.inUse = true;
		}

		internal void SetReturned()
		{
			this.userLogin = null;
			this.inUse = false;
		}

		/// <summary>
		/// Close errors are ignored; afterwards the entry is unusable because Connection throws on
		/// a null connection.
		/// </summary>
		internal void Close()
		{
			this.userLogin = null;
			this.inUse = false;
			try
			{
				if (this.conn != null)
					this.conn.Close();
			}
			catch { }
			this.conn = null;
		}

		/// <summary>  Get the ID of this cache entry.</summary>
		public string EntryID
		{
			get { return this.entryID; }
		}

		/// <summary>  Get the database connection class instance.  Throws if the entry is closed or not in use.</summary>
		public DBConnection Connection
		{
			get
			{
				if (this.conn == null)
					throw new Exception("This database connection entry is no longer valid.");
				// A released entry cannot reach its connection, so holders must obtain a new entry
				// after release.
				if (!this.inUse)
					throw new Exception("This database connection entry is not valid for use as it isn't showing as requested from the connection cache.");
				return conn;
			}
		}

		/// <summary>  Get the last time which this connection was requested.</summary>
		private DateTime LastRequested
		{
			get { return this.lastRequested; }
		}

		/// <summary>  Get the user login to which this connection is associated.</summary>
		private string UserLogin
		{
			get { return this.userLogin; }
		}

		/// <summary>  If true, this instance represents a database connection that is currently in use.  Otherwise,
		/// this connection is free to use for another system login.</summary>
		private bool InUse
		{
			get { return this.inUse; }
		}
	}

	public class DBConnectionCacheOutOfConnectionsException : Exception
	{
		public DBConnectionCacheOutOfConnectionsException(string Message) : base(Message) { }
	}
}
