using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Licensing
{
	using TelleRa.DotNet.Database;

	public class LicenseInfo : IDisposable
	{
		private unsafe TelleRa.Licensing.LicenseInfo* licenseInfo;

		// Constructors and Destructors
		unsafe public LicenseInfo(TelleRa.DotNet.Database.DBConnection DBConnection)
		{
			licenseInfo = (TelleRa.Licensing.LicenseInfo*)0;
			// This allocates 184 bytes, then initializes them through createWithConnection using
			// the connection's native pointer.
			licenseInfo = (TelleRa.Licensing.LicenseInfo*)NativeMethods.New(184UL);
			try
			{
				if (licenseInfo != (TelleRa.Licensing.LicenseInfo*)0)
				{
					licenseInfo = NativeMethods.LicenseInfo_createWithConnection(licenseInfo, DBConnection.conn);
				}
				else
				{
					licenseInfo = (TelleRa.Licensing.LicenseInfo*)0;
				}
			}
			catch
			{ 
				// Construction failed, so the raw block is freed with Delete alone and the
				// exception is rethrown.
				if (licenseInfo != (TelleRa.Licensing.LicenseInfo*)0)
				{
					NativeMethods.Delete(licenseInfo);
				}
				throw;
			}
			// DBConnection must stay reachable until the native call that used its pointer has
			// returned.
			GC.KeepAlive(DBConnection);
		}

		/// <summary>
		/// This adopts an existing native pointer. DeleteObject frees it unconditionally, so the
		/// caller must not free it as well.
		/// </summary>
		unsafe internal LicenseInfo(TelleRa.Licensing.LicenseInfo* LicenseInfo)
		{
			licenseInfo = LicenseInfo;
		}

		//Private Functions
		private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (licenseInfo != (TelleRa.Licensing.LicenseInfo*)0)
			{
				TelleRa.Licensing.LicenseInfo* tmp;
				tmp = licenseInfo;
				NativeMethods.LicenseInfo_delete(tmp);
				NativeMethods.Delete(tmp);
				// Zeroing after release makes later Dispose calls no-ops.
				licenseInfo = (TelleRa.Licensing.LicenseInfo*)0;
			}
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
