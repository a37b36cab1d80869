namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// Which part of a grid changed: all of its data, a whole row, or one cell (rows and columns
	/// counted from 1).
	/// </summary>
	public unsafe partial class GridChangeInfo
	{
		private bool allData;
		private bool entireRow;
		private uint row;
		private uint column;

		internal GridChangeInfo(bool AllData, bool EntireRow, uint Row, uint Column)
		{
			allData = AllData;
			entireRow = EntireRow;
			row = Row;
			column = Column;
		}

		public bool AllData { get { return allData; } }
		public bool EntireRow { get { return entireRow; } }
		public uint Row { get { return row; } }
		public uint Column { get { return column; } }
	}
}
