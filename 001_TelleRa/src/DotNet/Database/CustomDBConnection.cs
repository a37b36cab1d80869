using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database
{
	public partial class CustomDBConnection : IDisposable
	{
		unsafe internal TelleRa.Database.SQLiteConnection* sqlConn;

		/// <summary>
		/// Releases the connection block; a second call finds it null and does nothing.
		/// </summary>
		unsafe public void Close()
		{
			if (sqlConn != (TelleRa.Database.SQLiteConnection*)0)
			{
				NativeMethods.Delete(sqlConn);
				sqlConn = (TelleRa.Database.SQLiteConnection*)0;
			}
		}

		//Private Functions
		private void CleanUp()
		{
			Close();
		}

		private void DeleteObject()
		{
			Close();
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			// Both branches call Close, so the connection is closed the same way regardless of the
			// flag.
			if (disposing)
			{
				//Dispose of Managed resources
				Close();
			}
			else
			{
				//Finalize Here
				Close();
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
