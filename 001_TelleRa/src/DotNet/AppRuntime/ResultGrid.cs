using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// The rows of a grid step. Rows and columns are counted from 1; a current row of 0 means
	/// none is selected.
	/// </summary>
	public unsafe partial class ResultGrid
	{
		private GridDefinition definition;
		private List<ResultValue[]> rows = new List<ResultValue[]>();
		private int currentRow;

		public ResultGrid(GridDefinition Definition)
		{
			definition = Definition.Clone();
		}

		public GridDefinition GridDefinition
		{
			get { return definition; }
		}

		public int Count
		{
			get { return rows.Count; }
		}

		public int CurrentRow
		{
			get { return currentRow; }
			set { currentRow = value; }
		}

		/// <summary>
		/// Adds a row; a missing value leaves a null of its column's type.
		/// </summary>
		public void AddRow(ResultValue[] Values)
		{
			ResultValue[] row = new ResultValue[definition.Count];
			for (int i = 0; i < row.Length; i++)
				row[i] = (Values != null && i < Values.Length && Values[i] != null) ? Values[i] : new ResultValue(null, definition[i].DataType);
			rows.Add(row);
		}

		public ResultValue GetRowValue(int Row, int Column)
		{
			return rows[Row - 1][Column - 1];
		}

		public void SetRowValue(int Row, int Column, ResultValue Value)
		{
			rows[Row - 1][Column - 1] = Value;
		}

		/// <summary>
		/// The plain values of a row, one per column.
		/// </summary>
		public object[] GetRowValues(int Row)
		{
			ResultValue[] row = rows[Row - 1];
			object[] values = new object[row.Length];
			for (int i = 0; i < row.Length; i++)
				values[i] = row[i].GetValueAsObject();
			return values;
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	//Version
			Serializer.PushObject(definition);
			Serializer.PushInt32(currentRow);
			Serializer.PushInt32(rows.Count);
			foreach (ResultValue[] row in rows)
				foreach (ResultValue value in row)
					Serializer.PushObject(value);
		}

		internal ResultGrid(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();
			definition = Serializer.GetObject<GridDefinition>();
			currentRow = Serializer.GetInt32();
			int count = Serializer.GetInt32();
			for (int r = 0; r < count; r++)
			{
				ResultValue[] row = new ResultValue[definition.Count];
				for (int i = 0; i < row.Length; i++)
					row[i] = Serializer.GetObject<ResultValue>();
				rows.Add(row);
			}
		}
	}
}
