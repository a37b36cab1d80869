/*
 * Holds a pointer to a native column definition, stored as the constructor receives it.
 */
namespace TelleRa.DotNet.Database
{
	public unsafe class ColumnDefinition
	{
		internal unsafe TelleRa.Database.ColumnDefinition* columnDef;

		internal unsafe ColumnDefinition(TelleRa.Database.ColumnDefinition* ColumnDefinition) {
			this.columnDef = ColumnDefinition;
        }
	}
}
