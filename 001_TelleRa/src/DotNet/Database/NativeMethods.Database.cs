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

namespace TelleRa.DotNet
{
	internal static unsafe partial class NativeMethods
	{
		public static void ListDefinition_delete(TelleRa.Database.ListDefinition* ListDefinition)
		{
		}

		public static void ItemEntryPointer_delete(TelleRa.Database.ItemEntryPointer* ItemEntryPointer)
		{
		}
	}

	/// <summary>
	/// Destroy_ and Deallocate_ end the native object's life (it holds nothing further); Dispose_
	/// frees its block.
	/// </summary>
	internal static unsafe partial class NativeHelper
	{
		public static void Destroy_ItemEntry(TelleRa.Database.ItemEntry* Item)
		{
		}

		public static void Dispose_ItemEntry(TelleRa.Database.ItemEntry* Item)
		{
			NativeHeap.Delete(Item);
		}

		public static void Destroy_ObjectDefinition(TelleRa.Database.ObjectDefinition* Definition)
		{
		}

		public static void Dispose_ObjectDefinition(TelleRa.Database.ObjectDefinition* Definition)
		{
			NativeHeap.Delete(Definition);
		}

		public static void Destroy_MFCriteria(TelleRa.Database.MFCriteria* Criteria)
		{
		}

		public static void Dispose_MFCriteria(TelleRa.Database.MFCriteria* Criteria)
		{
			NativeHeap.Delete(Criteria);
		}

		public static void Destroy_MetaData(TelleRa.Database.MetaData* MetaData)
		{
		}

		public static void Dispose_MetaData(TelleRa.Database.MetaData* MetaData)
		{
			NativeHeap.Delete(MetaData);
		}

		public static void Deallocate_ExternalDBConnectionInfo(TelleRa.Database.ExternalDBConnectionInfo* Info)
		{
		}

		public static void Dispose_ExternalDBConnectionInfo(TelleRa.Database.ExternalDBConnectionInfo* Info)
		{
			NativeHeap.Delete(Info);
		}

		public static void Destroy_LicenseRequest(TelleRa.Licensing.LicenseRequest* Request, int Flags)
		{
			NativeHeap.Delete(Request);
		}
	}
}
