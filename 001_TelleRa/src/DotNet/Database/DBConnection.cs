/*
 * Wraps a native database connection with managed helpers. The private constructor takes the
 * native pointer, reads its database type once and starts two empty ObjectInfo dictionaries keyed
 * by id. SelectSingleInt64 reduces a single-value query to a number with a fallback, and disposal
 * in either branch goes through Close.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database
{
	public partial class DBConnection : IDisposable
	{
		private string serverName;
		private string databaseName;
		private string serverLogin;
		private string serverPassword;
		private string userLogin;
		private string userPassword;
		private TelleRa.Database.DBType databaseType;
		private Dictionary<long, ObjectInfo> cacheObjects;
		private Dictionary<long, ObjectInfo> cacheObjectsNoColumns;
		private long lastMetaDataLoaded;

		internal unsafe TelleRa.Database.DBConnection* conn;

		private unsafe DBConnection(TelleRa.Database.DBConnection* Connection)
		{
			conn = Connection;
			databaseType = NativeMethods.DBConnection_getDatabaseType(Connection);
			cacheObjects = new Dictionary<long, ObjectInfo>();
			cacheObjectsNoColumns = new Dictionary<long, ObjectInfo>();
		}

		//Private Functions
		private void CleanUp()
		{
			Close();
		}

		//ADO Functions
		public Int64 SelectSingleInt64(string SQL, MFDBValues Parameters, Int64 DefaultValue)
		{
			object val;
			val = ExecuteSingleValue(SQL, Parameters, true);
			// Keeps Parameters reachable until the query has returned, so it cannot be collected
			// while the call may still be using it.
			GC.KeepAlive(Parameters);
			// Null gives DefaultValue, and so does any value Convert.ToInt64 rejects: a stored
			// "42" yields 42, while "abc" throws FormatException and yields DefaultValue.
			try
			{
				if (val == null)
				{
					return DefaultValue;
				}
				return Convert.ToInt64(val);
			}
			catch (Exception)
			{
				return DefaultValue;
			}
		}

		public  Int64 LogMessage(
			string Message,
			TelleRa.Database.MessageSource MessageSource,
			TelleRa.Database.MessageSeverity Severity,
			string SessionID)
		{
			// Forwards to the fuller overload with -1 as the final argument.
			return LogMessage(Message, MessageSource, Severity, SessionID, -1L);
		}

		private void DeleteObject()
		{
			Close();
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				CleanUp();
			}
			else
			{
				//Finalize Here
				DeleteObject();
			}
		}

		//Public Functions
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
