using System;
using System.Collections.Generic;

namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// The values of one statement, in the order of its ? parameters. A column name is given
	/// where DBConnection.Insert and Update build the column list from the values.
	/// </summary>
	public unsafe partial class MFDBValues
	{
		internal List<string> columnNames = new List<string>();
		internal List<object> values = new List<object>();
		internal List<ColumnDataType> dataTypes = new List<ColumnDataType>();

		public MFDBValues()
		{
		}

		internal void Add(object Value, ColumnDataType DataType, string ColumnName)
		{
			columnNames.Add(ColumnName);
			values.Add(Value == null ? DBNull.Value : Value);
			dataTypes.Add(DataType);
		}

		public void AddString(string StringVal, string ColumnName, bool IsText)
		{
			Add(StringVal, IsText ? ColumnDataType.MF_Text : ColumnDataType.MF_String, ColumnName);
		}

		public void AddInt32(int Int32Val, string ColumnName)
		{
			Add(Int32Val, ColumnDataType.MF_SmallInteger, ColumnName);
		}

		public void AddInt64(Int64 Int64Val, string ColumnName)
		{
			Add(Int64Val, ColumnDataType.MF_Integer, ColumnName);
		}

		public void AddDateTime(DateTime DateTimeVal, string ColumnName)
		{
			Add(DateTimeVal, ColumnDataType.MF_DateTime, ColumnName);
		}

		public void AddDouble(double DoubleVal, string ColumnName, bool IsCurrency)
		{
			Add(DoubleVal, IsCurrency ? ColumnDataType.MF_Currency : ColumnDataType.MF_Double, ColumnName);
		}

		public void AddByteArray(byte[] ByteArrayVal, string ColumnName)
		{
			Add(ByteArrayVal, ColumnDataType.MF_BlobData, ColumnName);
		}

		public void AddBoolean(bool BooleanVal, string ColumnName)
		{
			Add(BooleanVal, ColumnDataType.MF_Boolean, ColumnName);
		}

		public void AddNull(ColumnDataType ColumnDataType, string ColumnName)
		{
			Add(null, ColumnDataType, ColumnName);
		}

		/// <summary>
		/// True when a value was added under this column name (case is ignored).
		/// </summary>
		internal bool HasColumn(string ColumnName)
		{
			foreach (string name in columnNames)
				if (name != null && string.Compare(name, ColumnName, true) == 0)
					return true;
			return false;
		}
	}
}
