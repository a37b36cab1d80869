using System.Collections.Generic;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// The rows reordered as a user sorts or drags them in a running app.
	/// </summary>
	public unsafe partial class ResultGrid
	{
		/// <summary>
		/// Sorts the rows by the column (counted from 1); empty values come first.
		/// </summary>
		internal void SortRows(int Column, bool Descending)
		{
			List<ResultValue[]> sorted = new List<ResultValue[]>(rows);
			sorted.Sort((a, b) => (Descending ? -1 : 1) * Comparer<object>.Default.Compare(a[Column - 1].GetValueAsObject(), b[Column - 1].GetValueAsObject()));
			rows = sorted;
		}

		/// <summary>
		/// Moves a row to another position (both counted from 1).
		/// </summary>
		internal void MoveRow(int Row, int NewPosition)
		{
			ResultValue[] row = rows[Row - 1];
			rows.RemoveAt(Row - 1);
			rows.Insert(System.Math.Min(System.Math.Max(NewPosition, 1), rows.Count + 1) - 1, row);
		}
	}
}
