using System;

namespace TelleRa.DotNet
{
	/// <summary>
	/// The database wrappers keep their state as managed members; the native objects they point
	/// at are opaque blocks from NativeHeap (or null), so releasing one frees the block only.
	/// </summary>
	internal static unsafe partial class NativeMethods
	{
		/// <summary>
		/// The managed core opens SQLite database files only.
		/// </summary>
		public static TelleRa.Database.DBType DBConnection_getDatabaseType(TelleRa.Database.DBConnection* Connection)
		{
			return TelleRa.Database.DBType.SQLite;
		}

		public static void ObjectInfo_delete(TelleRa.Database.ObjectInfo* ObjectInfo)
		{
		}

		public static TelleRa.Licensing.LicenseInfo* LicenseInfo_createWithConnection(TelleRa.Licensing.LicenseInfo* LicenseInfo, TelleRa.Database.DBConnection* Connection)
		{
			return LicenseInfo;
		}

		public static void LicenseInfo_delete(TelleRa.Licensing.LicenseInfo* LicenseInfo)
		{
		}
	}
}
