namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// Wraps a native column pointer and keeps the owning ObjectInfo wrapper alongside it.
	/// </summary>
	public unsafe class ColumnInfo
	{
		/// <summary>
		/// Raw pointer into the native column; the wrapper only stores it and never frees it here.
		/// </summary>
		private unsafe TelleRa.Database.ColumnInfo* columnInfo;
		private ObjectInfo parentObject;

		internal unsafe ColumnInfo(TelleRa.Database.ColumnInfo* ColumnInfo, ObjectInfo ParentObject)
		{
			this.columnInfo = ColumnInfo;
			this.parentObject = ParentObject;
		}
	}
}
