using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Mono.Data.Sqlite;

namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// The repository database: a SQLite file, created from the shipped schema when it does not
	/// exist yet, opened for one TelleRa user checked against MF_USER.
	/// </summary>
	public partial class DBConnection
	{
		private SqliteConnection sqlConnection;
		private SqliteTransaction transaction;
		private long userID = -1;
		private int commandTimeout = 30;
		private TelleRa.DotNet.Licensing.LicenseInfo licenseInfo;
		private static bool isServerDBConnectionContext;
		private TelleRa.DotNet.Serialization.SettingsCollection userPreferences;
		private TelleRa.DotNet.Serialization.SettingsCollection systemPreferences;

		/// <summary>
		/// Opens the database and logs the user in. For SQLite, ServerName is the database file
		/// (or the folder holding DatabaseName, or a connection string with a Data Source). A new
		/// file is created from the schema with UserLogin as its first user, a system administrator.
		/// </summary>
		public unsafe DBConnection(TelleRa.Database.DBType DatabaseType, string ServerName, string DatabaseName,
			string ServerLogin, string ServerPassword, string UserLogin, string UserPassword)
			: this((TelleRa.Database.DBConnection*)0)
		{
			if (DatabaseType != TelleRa.Database.DBType.SQLite)
				throw new NotSupportedException("Only SQLite databases can be opened.");
			databaseType = DatabaseType;
			serverName = ServerName == null ? "" : ServerName;
			databaseName = DatabaseName == null ? "" : DatabaseName;
			serverLogin = ServerLogin;
			serverPassword = ServerPassword;
			userLogin = UserLogin == null ? "" : UserLogin;
			userPassword = UserPassword == null ? "" : UserPassword;
			Open();
		}

		private string DatabaseFile
		{
			get
			{
				if (serverName.Contains("="))
					return new SqliteConnectionStringBuilder(serverName).DataSource;
				if (databaseName.Length == 0)
					return serverName;
				return Path.Combine(serverName, databaseName);
			}
		}

		private void Open()
		{
			string file = DatabaseFile;
			bool isNew = !File.Exists(file);
			SqliteConnection connection = new SqliteConnection("Data Source=" + file + ";Version=3;");
			connection.Open();
			try
			{
				sqlConnection = connection;
				if (isNew)
				{
					BeginTransaction();
					using (Stream schema = typeof(DBConnection).Assembly.GetManifestResourceStream("TelleRa.Database.Schema.sql"))
					using (StreamReader reader = new StreamReader(schema))
						ExecuteNonQuery(reader.ReadToEnd(), null, false);
					MFDBValues user = new MFDBValues();
					user.AddString(userLogin, "NAME", false);
					user.AddString(userLogin, "LOGINNAME", false);
					user.AddString(HashPassword(userPassword), "PASSWORD", false);
					user.AddInt32((int)TelleRa.Database.UserRoleType.SystemAdministrator, "MFROLE");
					Insert("MF_USER", user);
					CommitTransaction();
				}

				MFDBValues login = new MFDBValues();
				login.AddString(userLogin, "LOGINNAME", false);
				MFRecords found = ExecuteReader("SELECT ID,PASSWORD FROM MF_USER WHERE DELETED_BY<0 AND LOGINNAME=?", login).GetAsRecords();
				if (found.RecordCount != 1 || !CheckPassword(userPassword, found[0].GetString("PASSWORD")))
					throw new MFInvalidDBCredentialsException("Invalid user credentials.");
				userID = found[0].GetInt64("ID");
			}
			catch
			{
				transaction = null;
				sqlConnection = null;
				connection.Dispose();
				throw;
			}
		}

		/// <summary>
		/// A salted PBKDF2 hash of the password, stored in MF_USER.PASSWORD as salt:hash (base64).
		/// </summary>
		internal static string HashPassword(string Password)
		{
			byte[] salt = new byte[16];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				random.GetBytes(salt);
			using (Rfc2898DeriveBytes hash = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(Password), salt, 10000))
				return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(hash.GetBytes(32));
		}

		internal static bool CheckPassword(string Password, string Stored)
		{
			if (Stored == null || Stored.IndexOf(':') < 0)
				return false;
			string[] parts = Stored.Split(':');
			using (Rfc2898DeriveBytes hash = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(Password), Convert.FromBase64String(parts[0]), 10000))
				return Convert.ToBase64String(hash.GetBytes(32)) == parts[1];
		}

		public bool Connected
		{
			get { return sqlConnection != null && sqlConnection.State == System.Data.ConnectionState.Open; }
		}

		public void Reconnect()
		{
			Close();
			Open();
		}

		public void Close()
		{
			if (sqlConnection != null)
			{
				if (transaction != null)
				{
					transaction.Rollback();
					transaction = null;
				}
				SavePreferences(userPreferences, "MF_USER_PREFERENCES", false);
				SavePreferences(systemPreferences, "MF_SYSTEM_PREFERENCES", true);
				userPreferences = null;
				systemPreferences = null;
				sqlConnection.Dispose();
				sqlConnection = null;
			}
			if (licenseInfo != null)
			{
				licenseInfo.Dispose();
				licenseInfo = null;
			}
		}

		public long UserID
		{
			get { return userID; }
		}

		public string UserLogin
		{
			get { return userLogin; }
		}

		public string ServerName
		{
			get { return serverName; }
		}

		public string DatabaseName
		{
			get { return databaseName; }
		}

		public TelleRa.Database.DBType DatabaseType
		{
			get { return databaseType; }
		}

		/// <summary>
		/// The identity the schema gives each new database (MF_DBID).
		/// </summary>
		public string DBID
		{
			get { return (string)GetConfigValue("MF_DBID", "", true); }
		}

		/// <summary>
		/// The repository is its own master database; client databases live on the devices.
		/// </summary>
		public string MasterDBID
		{
			get { return DBID; }
		}

		public bool IsClientDatabase
		{
			get { return false; }
		}

		public int DatabaseVersion
		{
			get { return Convert.ToInt32(GetConfigValue("MF_DATABASE_VERSION", 0, true)); }
		}

		public int CommandTimeout
		{
			get { return commandTimeout; }
			set { commandTimeout = value; }
		}

		public static bool IsServerDBConnectionContext
		{
			get { return isServerDBConnectionContext; }
			set { isServerDBConnectionContext = value; }
		}

		public TelleRa.DotNet.Licensing.LicenseInfo LicenseInfo
		{
			get
			{
				if (licenseInfo == null)
					licenseInfo = new TelleRa.DotNet.Licensing.LicenseInfo(this);
				return licenseInfo;
			}
		}

		//ADO Functions
		private SqliteCommand CreateCommand(string SQL, MFDBValues Parameters)
		{
			if (!Connected)
				throw new InvalidOperationException("The database connection is closed.");
			SqliteCommand command = sqlConnection.CreateCommand();
			command.CommandText = SQL;
			command.CommandTimeout = commandTimeout;
			command.Transaction = transaction;
			if (Parameters != null)
				foreach (object value in Parameters.values)
					command.Parameters.Add(new SqliteParameter { Value = value });
			return command;
		}

		public MFDBReader ExecuteReader(string SQL)
		{
			return ExecuteReader(SQL, null);
		}

		public MFDBReader ExecuteReader(string SQL, MFDBValues Parameters)
		{
			SqliteCommand command = CreateCommand(SQL, Parameters);
			try
			{
				return new MFDBReader(command);
			}
			catch
			{
				command.Dispose();
				throw;
			}
		}

		/// <summary>
		/// Runs a statement and returns the number of rows changed. The last argument is taken for
		/// the callers' signature; SQLite runs every statement the same way.
		/// </summary>
		public int ExecuteNonQuery(string SQL, MFDBValues Parameters, bool Unused)
		{
			using (SqliteCommand command = CreateCommand(SQL, Parameters))
				return command.ExecuteNonQuery();
		}

		/// <summary>
		/// The first column of the first row, or null when there is no row. With DBNullAsNull a
		/// NULL value is returned as null as well.
		/// </summary>
		public object ExecuteSingleValue(string SQL, MFDBValues Parameters, bool DBNullAsNull)
		{
			using (SqliteCommand command = CreateCommand(SQL, Parameters))
			{
				object value = command.ExecuteScalar();
				if (DBNullAsNull && value is DBNull)
					return null;
				return value;
			}
		}

		/// <summary>
		/// Inserts a row built from the named values, stamping the record columns that the values
		/// do not give, and returns its ID.
		/// </summary>
		public long Insert(string Table, MFDBValues Values)
		{
			MFDBValues all = new MFDBValues();
			StringBuilder columns = new StringBuilder();
			StringBuilder marks = new StringBuilder();
			for (int i = 0; i < Values.values.Count; i++)
			{
				all.Add(Values.values[i], Values.dataTypes[i], Values.columnNames[i]);
			}
			DateTime now = DateTime.Now.ToUniversalTime();
			if (!Values.HasColumn("CREATE_DATE")) all.AddDateTime(now, "CREATE_DATE");
			if (!Values.HasColumn("LAST_UPDATE")) all.AddDateTime(now, "LAST_UPDATE");
			if (!Values.HasColumn("CREATED_BY")) all.AddInt64(userID, "CREATED_BY");
			if (!Values.HasColumn("LAST_UPDATED_BY")) all.AddInt64(userID, "LAST_UPDATED_BY");
			if (!Values.HasColumn("DELETED_BY")) all.AddInt64(-1, "DELETED_BY");
			for (int i = 0; i < all.columnNames.Count; i++)
			{
				columns.Append(i == 0 ? "" : ",").Append(all.columnNames[i]);
				marks.Append(i == 0 ? "?" : ",?");
			}
			ExecuteNonQuery("INSERT INTO " + Table + " (" + columns + ") VALUES (" + marks + ")", all, false);
			return (long)ExecuteSingleValue("SELECT last_insert_rowid()", null, false);
		}

		public void Update(string Table, MFDBValues Values, long ID)
		{
			MFDBValues all = new MFDBValues();
			StringBuilder sets = new StringBuilder();
			for (int i = 0; i < Values.values.Count; i++)
			{
				all.Add(Values.values[i], Values.dataTypes[i], Values.columnNames[i]);
			}
			if (!Values.HasColumn("LAST_UPDATE")) all.AddDateTime(DateTime.Now.ToUniversalTime(), "LAST_UPDATE");
			if (!Values.HasColumn("LAST_UPDATED_BY")) all.AddInt64(userID, "LAST_UPDATED_BY");
			for (int i = 0; i < all.columnNames.Count; i++)
				sets.Append(i == 0 ? "" : ",").Append(all.columnNames[i]).Append("=?");
			all.AddInt64(ID, null);
			ExecuteNonQuery("UPDATE " + Table + " SET " + sets + " WHERE ID=?", all, false);
		}

		/// <summary>
		/// Marks the row deleted by this user; the row stays in the table.
		/// </summary>
		public void Delete(string Table, long ID)
		{
			MFDBValues values = new MFDBValues();
			values.AddInt64(userID, "DELETED_BY");
			Update(Table, values, ID);
		}

		/// <summary>
		/// True when a row with this ID exists, deleted or not.
		/// </summary>
		public bool IsRecordInDatabase(string Table, long ID)
		{
			MFDBValues values = new MFDBValues();
			values.AddInt64(ID, "ID");
			return ExecuteSingleValue("SELECT ID FROM " + Table + " WHERE ID=?", values, true) != null;
		}

		/// <summary>
		/// Starts a transaction; false when one is already open (it then goes on as the only one).
		/// </summary>
		public bool BeginTransaction()
		{
			if (transaction != null)
				return false;
			if (!Connected)
				throw new InvalidOperationException("The database connection is closed.");
			transaction = sqlConnection.BeginTransaction();
			return true;
		}

		public void CommitTransaction()
		{
			if (transaction != null)
			{
				SqliteTransaction open = transaction;
				transaction = null;
				open.Commit();
			}
		}

		public void RollbackTransaction()
		{
			if (transaction != null)
			{
				SqliteTransaction open = transaction;
				transaction = null;
				open.Rollback();
			}
		}

		public Int64 LogMessage(
			string Message,
			TelleRa.Database.MessageSource MessageSource,
			TelleRa.Database.MessageSeverity Severity,
			string SessionID,
			Int64 UserID)
		{
			MFDBValues values = new MFDBValues();
			values.AddString(Message, "MESSAGE", true);
			values.AddInt32((int)MessageSource, "MESSAGESOURCE");
			values.AddInt32((int)Severity, "SEVERITY");
			values.AddString(SessionID, "SESSIONID", false);
			values.AddInt64(UserID, "USERID");
			return Insert("MF_LOG", values);
		}

		public Int64 LogMessage(string Message, TelleRa.Database.MessageSource MessageSource, TelleRa.Database.MessageSeverity Severity)
		{
			return LogMessage(Message, MessageSource, Severity, "");
		}

		/// <summary>
		/// This user's preferences, kept in MF_SYSTEM_CONFIGURATION; changes are saved when the
		/// connection closes.
		/// </summary>
		public TelleRa.DotNet.Serialization.SettingsCollection UserPreferences
		{
			get
			{
				if (userPreferences == null)
					userPreferences = LoadPreferences("MF_USER_PREFERENCES", false);
				return userPreferences;
			}
		}

		/// <summary>
		/// The system-wide preferences, kept in MF_SYSTEM_CONFIGURATION; changes are saved when
		/// the connection closes.
		/// </summary>
		public TelleRa.DotNet.Serialization.SettingsCollection SystemPreferences
		{
			get
			{
				if (systemPreferences == null)
					systemPreferences = LoadPreferences("MF_SYSTEM_PREFERENCES", true);
				return systemPreferences;
			}
		}

		private TelleRa.DotNet.Serialization.SettingsCollection LoadPreferences(string Name, bool SystemSetting)
		{
			byte[] data = GetConfigValue(Name, null, SystemSetting) as byte[];
			if (data == null)
				return new TelleRa.DotNet.Serialization.SettingsCollection();
			return new TelleRa.DotNet.Serialization.SettingsCollection(new TelleRa.DotNet.Serialization.MFSerializer(data, false));
		}

		private void SavePreferences(TelleRa.DotNet.Serialization.SettingsCollection Settings, string Name, bool SystemSetting)
		{
			if (Settings == null || !Settings.HasChanges)
				return;
			TelleRa.DotNet.Serialization.MFSerializer serializer = new TelleRa.DotNet.Serialization.MFSerializer(false);
			Settings.Serialize(serializer);
			SetConfigValue(Name, serializer.Close(), false, !SystemSetting);
			Settings.ClearChanges();
		}

		/// <summary>
		/// A value stored in MF_SYSTEM_CONFIGURATION, or DefaultValue when there is none. With
		/// SystemSetting the system-wide value is read, else this user's own.
		/// </summary>
		public object GetConfigValue(string Name, object DefaultValue, bool SystemSetting)
		{
			MFDBValues values = new MFDBValues();
			values.AddString(Name, "NAME", false);
			values.AddInt64(SystemSetting ? -1 : userID, "USERID");
			object value = ExecuteSingleValue("SELECT VALUE FROM MF_SYSTEM_CONFIGURATION WHERE DELETED_BY<0 AND NAME=? AND USERID=? ORDER BY ID DESC", values, true);
			return value == null ? DefaultValue : value;
		}

		/// <summary>
		/// Stores a value in MF_SYSTEM_CONFIGURATION, as text with StoreAsText; with UserSetting it
		/// is this user's own value, else the system-wide one.
		/// </summary>
		public void SetConfigValue(string Name, object Value, bool StoreAsText, bool UserSetting)
		{
			long forUser = UserSetting ? userID : -1;
			MFDBValues key = new MFDBValues();
			key.AddString(Name, "NAME", false);
			key.AddInt64(forUser, "USERID");
			object id = ExecuteSingleValue("SELECT ID FROM MF_SYSTEM_CONFIGURATION WHERE DELETED_BY<0 AND NAME=? AND USERID=? ORDER BY ID DESC", key, true);

			MFDBValues values = new MFDBValues();
			values.AddString(Name, "NAME", false);
			values.AddInt64(forUser, "USERID");
			if (StoreAsText)
				values.AddString(Value == null ? null : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture), "VALUE", true);
			else
				values.Add(Value, ColumnDataType.MF_BlobData, "VALUE");
			if (id == null)
				Insert("MF_SYSTEM_CONFIGURATION", values);
			else
				Update("MF_SYSTEM_CONFIGURATION", values, (long)id);
		}

		//Meta Data Functions
		/// <summary>
		/// The data objects: the tables of the database but the repository's own MF_ tables,
		/// with MF_USER, by name.
		/// </summary>
		private MFRecords ObjectList()
		{
			return ExecuteReader("SELECT rowid AS ID, name AS NAME FROM sqlite_master WHERE type='table' AND (name='MF_USER' OR (name NOT LIKE 'MF\\_%' ESCAPE '\\' AND name NOT LIKE 'sqlite\\_%' ESCAPE '\\')) ORDER BY name").GetAsRecords();
		}

		private ObjectInfo GetObjectInfo(MFRecord Entry)
		{
			long id = Entry.GetInt64("ID");
			ObjectInfo info;
			if (!cacheObjects.TryGetValue(id, out info))
			{
				info = new ObjectInfo(this, id, Entry.GetString("NAME"));
				cacheObjects[id] = info;
			}
			return info;
		}

		private MFRecord FindObject(string ObjectName)
		{
			MFRecords objects = ObjectList();
			for (int i = 0; i < objects.RecordCount; i++)
				if (string.Compare(objects[i].GetString("NAME"), ObjectName, true) == 0)
					return objects[i];
			return null;
		}

		/// <summary>
		/// The object with its columns (they are always read; IncludeColumns is taken for the
		/// callers' signature).
		/// </summary>
		public ObjectInfo GetObjectInfo(string ObjectName, bool IncludeColumns)
		{
			MFRecord entry = FindObject(ObjectName);
			if (entry == null)
				throw new Exception("The object \"" + ObjectName + "\" does not exist in the database.");
			return GetObjectInfo(entry);
		}

		public bool HasObject(string ObjectName)
		{
			return FindObject(ObjectName) != null;
		}

		public bool HasColumn(string ObjectName, string ColumnName)
		{
			return HasObject(ObjectName) && GetObjectInfo(ObjectName, true).HasColumn(ColumnName);
		}

		public int ObjectCount
		{
			get { return ObjectList().RecordCount; }
		}

		public ObjectInfo GetObjectByIndex(int Index, bool IncludeColumns)
		{
			return GetObjectInfo(ObjectList()[Index]);
		}

		public string GetObjectName(long ObjectID)
		{
			MFRecords objects = ObjectList();
			for (int i = 0; i < objects.RecordCount; i++)
				if (objects[i].GetInt64("ID") == ObjectID)
					return objects[i].GetString("NAME");
			throw new Exception("The object id " + ObjectID.ToString() + " does not exist in the database.");
		}

		public void RefreshCaches()
		{
			cacheObjects.Clear();
			cacheObjectsNoColumns.Clear();
		}
	}
}
