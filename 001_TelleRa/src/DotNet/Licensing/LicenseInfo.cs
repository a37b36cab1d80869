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
			licenseKey = Convert.ToString(DBConnection.GetConfigValue("MF_LICENSE_KEY", "", true));
		}

		/// <summary>
		/// The licence key stored in the database ("" when none is stored). This build knows no
		/// key format, so a key grants no feature: unlicensed, every gate below refuses.
		/// </summary>
		private string licenseKey = "";

		public string LicenseKey
		{
			get { return licenseKey; }
		}

		public bool IsFeatureAvailable(string SKU)
		{
			return GetSKUInstanceCount(SKU) > 0;
		}

		public int GetSKUInstanceCount(string SKU)
		{
			return 0;
		}

		public bool IsSubscriptionLicense
		{
			get { return false; }
		}

		/// <summary>
		/// Checks the subscription held by the licence; there is none, so it does not validate.
		/// </summary>
		public bool ValidateSubscription(TelleRa.Licensing.SubscriptionValidationReason Reason, DBConnection Connection,
			ref bool IsLicenseDataLoaded, bool AllowGracePeriod, bool IsServer)
		{
			IsLicenseDataLoaded = true;
			return IsSubscriptionLicense;
		}

		/// <summary>
		/// The number of unique apps the licence allows deployed across the active projects.
		/// </summary>
		public long DeployedAppLimitCount
		{
			get { return GetSKUInstanceCount(SKUS.DeployedApps); }
		}

		/// <summary>
		/// True when the apps of the other active projects and LibraryTaskIDs stay within the
		/// deployed app limit.
		/// </summary>
		public bool CanSaveProject(DBConnection Connection, long ProjectID, System.Collections.Generic.List<long> LibraryTaskIDs)
		{
			System.Collections.Generic.List<long> apps = GetActiveProjectApps(Connection, ProjectID);
			foreach (long app in LibraryTaskIDs)
				if (!apps.Contains(app))
					apps.Add(app);
			return apps.Count <= DeployedAppLimitCount;
		}

		/// <summary>
		/// True when activating the project keeps the unique apps of all active projects within
		/// the deployed app limit.
		/// </summary>
		public bool CanActivateProject(DBConnection Connection, long ProjectID)
		{
			System.Collections.Generic.List<long> apps = GetActiveProjectApps(Connection, ProjectID);
			MFDBValues values = new MFDBValues();
			values.AddInt64(ProjectID, "PROJECTID");
			MFRecords records = Connection.ExecuteReader("SELECT DISTINCT LIBRARYTASKID FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND PROJECTID=?", values).GetAsRecords();
			for (int i = 0; i < records.RecordCount; i++)
				if (!apps.Contains(records[i].GetInt64("LIBRARYTASKID")))
					apps.Add(records[i].GetInt64("LIBRARYTASKID"));
			return apps.Count <= DeployedAppLimitCount;
		}

		private static System.Collections.Generic.List<long> GetActiveProjectApps(DBConnection Connection, long ExceptProjectID)
		{
			System.Collections.Generic.List<long> apps = new System.Collections.Generic.List<long>();
			MFDBValues values = new MFDBValues();
			values.AddInt64(ExceptProjectID, "ID");
			MFRecords records = Connection.ExecuteReader("SELECT DISTINCT LIBRARYTASKID FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND PROJECTID IN " +
				"(SELECT ID FROM MF_SCHEDULED_PROJECT WHERE DELETED_BY<0 AND STATUS=1 AND ID<>?)", values).GetAsRecords();
			for (int i = 0; i < records.RecordCount; i++)
				apps.Add(records[i].GetInt64("LIBRARYTASKID"));
			return apps;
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
