/*
 * Wraps a native database reader whose pointer the internal constructor stores as given; records
 * are read through GetAsRecords, and every disposal path, explicit or finalizer, goes through
 * Close.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database
{
	public partial class MFDBReader : IDisposable
	{
		unsafe private TelleRa.Database.MFDBReaderBase* reader;
		internal unsafe MFDBReader(TelleRa.Database.MFDBReaderBase* Reader)
		{
			reader = Reader;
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

		public MFRecords GetAsRecords()
		{
			// The parameterless form forwards 0u to the overload that takes a uint.
			return GetAsRecords(0u);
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
