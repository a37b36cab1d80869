/*
 * Keeps result rows in memory. MFRecords owns the list, and every MFRecord it adds shares one
 * column-name list instance. A record finds a column by position or by name, ignoring case under
 * the invariant culture. Its typed getters go through static conversions that MFDBReader also
 * uses. Conversions use the invariant culture. Null or DBNull becomes null for strings and byte
 * arrays and Utility.NullDate for dates.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TelleRa.DotNet.Database
{
	/// <summary>
	/// Rows read into memory, all with the same columns.
	/// </summary>
	public class MFRecords : IDisposable
	{
		/// <summary>
		/// The caller's list is kept by reference and shared with every record added.
		/// </summary>
		private List<string> columnNames;
		private List<MFRecord> records = new List<MFRecord>();

		public MFRecords(List<string> ColumnNames)
		{
			columnNames = ColumnNames;
		}

		public void AddRecord(object[] Values)
		{
			// The array is stored as given; its length is not checked against the column count.
			records.Add(new MFRecord(columnNames, Values));
		}

		public int RecordCount
		{
			get { return records.Count; }
		}

		public MFRecord this[int Index]
		{
			get { return records[Index]; }
		}

		public void Dispose()
		{
			records.Clear();
		}
	}

	/// <summary>
	/// One row; columns are found by name ignoring case, or by position.
	/// </summary>
	public class MFRecord
	{
		private List<string> columnNames;
		private object[] values;

		internal MFRecord(List<string> ColumnNames, object[] Values)
		{
			columnNames = ColumnNames;
			values = Values;
		}

		public int ColumnCount
		{
			// Counts the values array, which can differ from the number of column names if a
			// caller passes a different-sized row.
			get { return values.Length; }
		}

		public object this[int Index]
		{
			get { return values[Index]; }
		}

		public object this[string ColumnName]
		{
			get { return values[GetIndex(ColumnName)]; }
		}

		public bool HasColumn(string ColumnName)
		{
			return FindIndex(columnNames, ColumnName) >= 0;
		}

		public bool IsNull(string ColumnName)
		{
			// Both DBNull and null count as null; an unknown column name throws from the indexer.
			return this[ColumnName] is DBNull || this[ColumnName] == null;
		}

		public Int64 GetInt64(string ColumnName)
		{
			return ToInt64(this[ColumnName]);
		}

		public int GetInt32(string ColumnName)
		{
			return ToInt32(this[ColumnName]);
		}

		public string GetString(string ColumnName)
		{
			return ToString(this[ColumnName]);
		}

		public DateTime GetDateTime(string ColumnName)
		{
			return ToDateTime(this[ColumnName]);
		}

		public byte[] GetByteArray(string ColumnName)
		{
			return ToByteArray(this[ColumnName]);
		}

		public bool GetBoolean(string ColumnName)
		{
			return ToBoolean(this[ColumnName]);
		}

		public double GetDouble(string ColumnName)
		{
			// Invariant culture means a text value "1.5" converts to 1.5 under any current
			// culture.
			return Convert.ToDouble(this[ColumnName], CultureInfo.InvariantCulture);
		}

		private int GetIndex(string ColumnName)
		{
			int index = FindIndex(columnNames, ColumnName);
			if (index < 0)
				throw new IndexOutOfRangeException("The column \"" + ColumnName + "\" is not part of this record.");
			return index;
		}

		/// <summary>
		/// "id" matches "ID"; the first match is returned, and -1 means no column has the name.
		/// </summary>
		internal static int FindIndex(List<string> ColumnNames, string ColumnName)
		{
			for (int i = 0; i < ColumnNames.Count; i++)
				if (string.Compare(ColumnNames[i], ColumnName, true, CultureInfo.InvariantCulture) == 0)
					return i;
			return -1;
		}

		// Conversions shared with MFDBReader. SQLite hands back INTEGER columns as Int64 and
		// computed dates (MAX, strftime) as text.
		internal static Int64 ToInt64(object Value)
		{
			// There is no null mapping here: Convert.ToInt64 gives 0 for null and throws
			// InvalidCastException for DBNull.
			return Convert.ToInt64(Value, CultureInfo.InvariantCulture);
		}

		internal static int ToInt32(object Value)
		{
			// SQLite integers arrive as Int64, so a value beyond the Int32 range throws
			// OverflowException here.
			return Convert.ToInt32(Value, CultureInfo.InvariantCulture);
		}

		internal static string ToString(object Value)
		{
			if (Value == null || Value is DBNull)
				return null;
			return Convert.ToString(Value, CultureInfo.InvariantCulture);
		}

		internal static DateTime ToDateTime(object Value)
		{
			if (Value == null || Value is DBNull)
				return Utility.NullDate;
			if (Value is string)
				return DateTime.Parse((string)Value, CultureInfo.InvariantCulture);
			return Convert.ToDateTime(Value, CultureInfo.InvariantCulture);
		}

		internal static byte[] ToByteArray(object Value)
		{
			if (Value == null || Value is DBNull)
				return null;
			// A value that is not a byte array, such as text, fails this cast with
			// InvalidCastException.
			return (byte[])Value;
		}

		internal static bool ToBoolean(object Value)
		{
			// An Int64 0 gives false and any other number gives true; a text must be "True" or
			// "False", ignoring case.
			return Convert.ToBoolean(Value, CultureInfo.InvariantCulture);
		}
	}
}
