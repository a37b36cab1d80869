namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// The value of one column of an item.
	/// </summary>
	public unsafe partial class ColumnEntry
	{
		private ColumnInfo columnInfo;
		private object value;

		internal ColumnEntry(ColumnInfo ColumnInfo, object Value, ObjectInfo ObjectInfoWrapper)
		{
			this.columnInfo = ColumnInfo;
			this.value = Value is System.DBNull ? null : Value;
			this.objectInfoWrapper = ObjectInfoWrapper;
		}

		public ColumnInfo ColumnInfo
		{
			get { return columnInfo; }
		}

		public object Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>
		/// The value as shown: "" for none, else its text in the current culture.
		/// </summary>
		public string FormattedValue
		{
			get { return value == null ? "" : System.Convert.ToString(value, System.Globalization.CultureInfo.CurrentCulture); }
		}
	}
}
