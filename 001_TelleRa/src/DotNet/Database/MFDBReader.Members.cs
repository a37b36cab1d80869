/*
 * Wraps a SQLite command and the reader it opens. The constructor runs the query and records the
 * column names once. Read then moves through the rows, and the typed getters convert the current
 * row's value with MFRecord's shared conversions. Values are found by position or by column name,
 * ignoring case. Close disposes both objects and nulls them, so it can be called repeatedly.
 * GetAsRecords copies the remaining rows into memory and always closes the reader.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace TelleRa.DotNet.Database
{
	public partial class MFDBReader
	{
		/// <summary>
		/// The wrapper owns the command and disposes it in Close.
		/// </summary>
		private SqliteCommand command;
		private SqliteDataReader dataReader;
		private List<string> columnNames;

		internal MFDBReader(SqliteCommand Command)
		{
			command = Command;
			// The query runs here, when the wrapper is built, not on the first Read.
			dataReader = Command.ExecuteReader();
			columnNames = new List<string>();
			// The names are copied once, so FieldCount and GetColumnName keep working after Close
			// nulls the reader.
			for (int i = 0; i < dataReader.FieldCount; i++)
				columnNames.Add(dataReader.GetName(i));
		}

		public bool Read()
		{
			// After Close the null reader makes Read return false instead of throwing.
			return dataReader != null && dataReader.Read();
		}

		public void Close()
		{
			if (dataReader != null)
			{
				dataReader.Close();
				dataReader = null;
			}
			if (command != null)
			{
				command.Dispose();
				command = null;
			}
		}

		public int FieldCount
		{
			get { return columnNames.Count; }
		}

		public string GetColumnName(int Index)
		{
			return columnNames[Index];
		}

		private object GetValue(string ColumnName)
		{
			// For duplicate names in a result the first column whose name matches, ignoring case,
			// wins.
			int index = MFRecord.FindIndex(columnNames, ColumnName);
			if (index < 0)
				throw new IndexOutOfRangeException("The column \"" + ColumnName + "\" is not part of this result.");
			return dataReader.GetValue(index);
		}

		public bool IsNull(int Index)
		{
			return dataReader.IsDBNull(Index);
		}

		public bool IsNull(string ColumnName)
		{
			return GetValue(ColumnName) is DBNull;
		}

		public Int64 GetInt64Value(int Index)
		{
			return MFRecord.ToInt64(dataReader.GetValue(Index));
		}

		public Int64 GetInt64Value(string ColumnName)
		{
			return MFRecord.ToInt64(GetValue(ColumnName));
		}

		public int GetInt32Value(int Index)
		{
			return MFRecord.ToInt32(dataReader.GetValue(Index));
		}

		public int GetInt32Value(string ColumnName)
		{
			return MFRecord.ToInt32(GetValue(ColumnName));
		}

		public string GetStringValue(int Index)
		{
			return MFRecord.ToString(dataReader.GetValue(Index));
		}

		public string GetStringValue(string ColumnName)
		{
			return MFRecord.ToString(GetValue(ColumnName));
		}

		public DateTime GetDateTimeValue(int Index)
		{
			return MFRecord.ToDateTime(dataReader.GetValue(Index));
		}

		public DateTime GetDateTimeValue(string ColumnName)
		{
			return MFRecord.ToDateTime(GetValue(ColumnName));
		}

		public byte[] GetByteArrayValue(int Index)
		{
			return MFRecord.ToByteArray(dataReader.GetValue(Index));
		}

		public byte[] GetByteArrayValue(string ColumnName)
		{
			return MFRecord.ToByteArray(GetValue(ColumnName));
		}

		public bool GetBooleanValue(int Index)
		{
			return MFRecord.ToBoolean(dataReader.GetValue(Index));
		}

		public bool GetBooleanValue(string ColumnName)
		{
			return MFRecord.ToBoolean(GetValue(ColumnName));
		}

		/// <summary>
		/// Reads the remaining rows, at most MaxRecords of them (0 for all), and closes the reader.
		/// </summary>
		public MFRecords GetAsRecords(uint MaxRecords)
		{
			MFRecords records = new MFRecords(columnNames);
			try
			{
				// The limit is checked before Read, so with MaxRecords 2 the loop stops after two
				// rows without consuming a third; 0 reads every remaining row.
				while ((MaxRecords == 0 || records.RecordCount < MaxRecords) && Read())
				{
					// A new array per row is needed because MFRecord keeps the array it is given
					// rather than copying it.
					object[] row = new object[columnNames.Count];
					dataReader.GetValues(row);
					records.AddRecord(row);
				}
			}
			finally
			{
				// The reader and command are released even when GetValues or AddRecord throws.
				Close();
			}
			return records;
		}
	}
}
