using System.Runtime.CompilerServices;
using TelleRa.DotNet.Database;
using TelleRa.ServerUtility;

namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// The DBUtility class contains methods to help in various database related tasks.  This class
	/// should not be instatiated.  All methods within the class are static and should
	/// be called explicitedly.
	/// </summary>
	public class DBUtility
	{
		/// <summary>
		/// Constructor.
		/// Don't use, Class is static.
		/// </summary>
		public DBUtility()
		{
        }

		/// <summary>
		/// The SQL expression for the current date and time, in UTC or local time, in the form
		/// the database stores its dates.
		/// </summary>
		public static string GetCurrentDateSyntax(TelleRa.Database.DBType DatabaseType, bool UTC)
		{
			if (DatabaseType != TelleRa.Database.DBType.SQLite)
				throw new System.NotSupportedException("Only SQLite databases are supported.");
			return UTC ? "strftime('%Y-%m-%d %H:%M:%f','now')" : "strftime('%Y-%m-%d %H:%M:%f','now','localtime')";
		}

		/// <summary>
		/// Makes a table for persistent web session storage, shaped like MF_SYNC_INFO, unless it
		/// exists.
		/// </summary>
		public static void CreateSyncInfoTable(DBConnection Connection, string TableName)
		{
			Connection.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS " + TableName + " (ID INTEGER PRIMARY KEY AUTOINCREMENT, SESSIONID VARCHAR(64), DATA BLOB, " +
				"CREATE_DATE DATETIME, LAST_UPDATE DATETIME, CREATED_BY INTEGER NOT NULL DEFAULT -1, LAST_UPDATED_BY INTEGER NOT NULL DEFAULT -1, DELETED_BY INTEGER NOT NULL DEFAULT -1)", null, false);
		}
    }
}
