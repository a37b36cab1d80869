using System;
using System.Collections.Generic;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// The columns of a grid step, in display order.
	/// </summary>
	public unsafe partial class GridDefinition
	{
		private List<GridColumnDefinition> columns = new List<GridColumnDefinition>();

		public GridDefinition()
		{
		}

		public int Count
		{
			get { return columns.Count; }
		}

		public GridColumnDefinition this[int Index]
		{
			get { return columns[Index]; }
		}

		public GridColumnDefinition this[string ColumnName]
		{
			get
			{
				int index = GetColumnIndex(ColumnName);
				return index > 0 ? columns[index - 1] : null;
			}
		}

		public void AddColumn(GridColumnDefinition Column)
		{
			columns.Add(Column);
		}

		public bool HasColumn(string ColumnName)
		{
			return GetColumnIndex(ColumnName) > 0;
		}

		/// <summary>
		/// The one-based position of the column, or 0 when the grid has no column of that name.
		/// </summary>
		public int GetColumnIndex(string ColumnName)
		{
			for (int i = 0; i < columns.Count; i++)
				if (string.Equals(columns[i].ColumnName, ColumnName, StringComparison.OrdinalIgnoreCase))
					return i + 1;
			return 0;
		}

		/// <summary>
		/// Points the columns that take their values from OldStepName at NewStepName.
		/// </summary>
		public void StepRenamed(string OldStepName, string NewStepName)
		{
			foreach (GridColumnDefinition column in columns)
				if (column.LinkStepName != null && string.Equals(column.LinkStepName, OldStepName, StringComparison.OrdinalIgnoreCase))
					column.LinkStepName = NewStepName;
		}

		public void StepDeleted(string DeletedStepName)
		{
			StepRenamed(DeletedStepName, null);
		}

		public GridDefinition Clone()
		{
			GridDefinition copy = new GridDefinition();
			foreach (GridColumnDefinition column in columns)
				copy.columns.Add(column.Clone());
			return copy;
		}

		/// <summary>
		/// True when both grids hold columns of the same names and types in the same order, so
		/// that values and styles of one fit the other.
		/// </summary>
		public bool IsCompatible(GridDefinition Other)
		{
			if (Other == null || Other.columns.Count != columns.Count)
				return false;
			for (int i = 0; i < columns.Count; i++)
				if (columns[i].ColumnName != Other.columns[i].ColumnName || columns[i].DataType != Other.columns[i].DataType)
					return false;
			return true;
		}

		private bool SameColumns(GridDefinition Other)
		{
			if (Other.columns.Count != columns.Count)
				return false;
			for (int i = 0; i < columns.Count; i++)
				if (!columns[i].SameAs(Other.columns[i]))
					return false;
			return true;
		}

		public override int GetHashCode()
		{
			return columns.Count;
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	//Version
			Serializer.PushListSequentially(columns);
		}

		internal GridDefinition(MFSerializer Serializer)
		{
			byte version = Serializer.GetByte();
			columns = Serializer.GetListSequentially<GridColumnDefinition>();
		}
	}
}
