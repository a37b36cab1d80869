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

		private string columnName;
		private ColumnDataType dataType;
		private int dataSize;

		/// <summary>
		/// A column read from its table: the type and size come from the declared SQLite type,
		/// e.g. VARCHAR(255) is a string of 255.
		/// </summary>
		internal ColumnInfo(string ColumnName, string DeclaredType, ObjectInfo ParentObject)
		{
			this.columnName = ColumnName;
			this.parentObject = ParentObject;
			string type = DeclaredType == null ? "" : DeclaredType.ToUpperInvariant();
			if (type.Contains("SMALLINT"))
				dataType = ColumnDataType.MF_SmallInteger;
			else if (type.Contains("INT"))
				dataType = ColumnDataType.MF_Integer;
			else if (type.Contains("BOOL"))
				dataType = ColumnDataType.MF_Boolean;
			else if (type.Contains("DATE") || type.Contains("TIME"))
				dataType = ColumnDataType.MF_DateTime;
			else if (type.Contains("CURRENCY") || type.Contains("MONEY"))
				dataType = ColumnDataType.MF_Currency;
			else if (type.Contains("REAL") || type.Contains("DOUB") || type.Contains("FLOA") || type.Contains("DEC") || type.Contains("NUM"))
				dataType = ColumnDataType.MF_Double;
			else if (type.Contains("CHAR"))
				dataType = ColumnDataType.MF_String;
			else if (type.Contains("TEXT") || type.Contains("CLOB"))
				dataType = ColumnDataType.MF_Text;
			else
				dataType = ColumnDataType.MF_BlobData;
			int open = type.IndexOf('(');
			if (open >= 0 && type.IndexOf(')') > open)
				int.TryParse(type.Substring(open + 1, type.IndexOf(')') - open - 1), out dataSize);
		}

		public string ColumnName
		{
			get { return columnName; }
		}

		public string DisplayName
		{
			get { return columnName; }
		}

		public ColumnDataType DataType
		{
			get { return dataType; }
		}

		public int DataSize
		{
			get { return dataSize; }
		}

		public ObjectInfo ParentObject
		{
			get { return parentObject; }
		}

		/// <summary>
		/// ID and the record columns that DBConnection sets on every insert, update and delete.
		/// </summary>
		public bool IsSystemField
		{
			get
			{
				switch (columnName.ToUpperInvariant())
				{
					case "ID":
					case "CREATE_DATE":
					case "LAST_UPDATE":
					case "CREATED_BY":
					case "LAST_UPDATED_BY":
					case "DELETED_BY":
						return true;
				}
				return false;
			}
		}

		public bool ReadOnly
		{
			get { return IsSystemField; }
		}

		/// <summary>
		/// The list a column takes its values from; the columns of a SQLite table carry none.
		/// </summary>
		public ListDefinition List
		{
			get { return null; }
		}

		/// <summary>
		/// How a value is entered, by the column's type.
		/// </summary>
		public TelleRa.Database.ColumnInputMechanism InputMechanism
		{
			get
			{
				switch (dataType)
				{
					case ColumnDataType.MF_Boolean: return TelleRa.Database.ColumnInputMechanism.CheckBox;
					case ColumnDataType.MF_DateTime: return TelleRa.Database.ColumnInputMechanism.Calendar;
					case ColumnDataType.MF_Text: return TelleRa.Database.ColumnInputMechanism.MultiLineTextBox;
					case ColumnDataType.MF_BlobData: return TelleRa.Database.ColumnInputMechanism.FileAttachment;
				}
				return TelleRa.Database.ColumnInputMechanism.TextBox;
			}
		}

		/// <summary>
		/// Every column but the record stamps is shown; ID stays visible.
		/// </summary>
		public bool Visible
		{
			get { return !IsSystemField || columnName.ToUpperInvariant() == "ID"; }
		}
	}
}
