using TelleRa.AppRuntime;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// What the user did to a grid: the kind of action, the row and column (counted from 1, 0
	/// for none) and the value it carries.
	/// </summary>
	public partial class GridActionRequest
	{
		private GridActionRequestType requestType;
		private uint row;
		private uint column;
		private ResultValue value;

		public GridActionRequest(GridActionRequestType RequestType, uint Row, uint Column, ResultValue Value)
		{
			requestType = RequestType;
			row = Row;
			column = Column;
			value = Value;
		}

		public GridActionRequestType RequestType { get { return requestType; } }
		public uint Row { get { return row; } }
		public uint Column { get { return column; } }
		public ResultValue Value { get { return value; } }

		private unsafe void DeleteObject()
		{
			if (gridActionRequest != null)
			{
				NativeHeap.Delete(gridActionRequest);
				gridActionRequest = null;
			}
		}
	}
}
