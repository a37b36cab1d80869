/*
 * Pairs a pointer to a native column entry with the ObjectInfo wrapper passed in alongside it.
 */
namespace TelleRa.DotNet.Database
{
	public unsafe partial class ColumnEntry
	{
		internal unsafe TelleRa.Database.ColumnEntry* columnEntry;
		internal ObjectInfo objectInfoWrapper;

		internal unsafe ColumnEntry(TelleRa.Database.ColumnEntry* ColumnEntry, ObjectInfo ObjectInfoWrapper) {
			this.columnEntry = ColumnEntry;
			this.objectInfoWrapper = ObjectInfoWrapper;
        }
	}
}
