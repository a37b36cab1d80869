using System.Collections.Generic;
using System.Drawing;
using TelleRa.ScreenDesign;
using TelleRa.ScreenDesign.LabelAlignments;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// One control of a print page: where it goes (in inches), how it looks and what it prints.
	/// </summary>
	public unsafe partial class PrintOutputControl
	{
		/// <summary>
		/// The printed cells of a grid: the header row first, then a row per data row.
		/// </summary>
		internal List<GridDisplayInfo[]> gridRows = new List<GridDisplayInfo[]>();

		public double X { get; internal set; }
		public double Y { get; set; }
		public double Width { get; internal set; }
		public double Height { get; set; }
		public ControlType ControlType { get; internal set; }
		public StepStyle StepStyle { get; internal set; }
		public ShapeStyle ShapeStyle { get; internal set; }
		public LabelAlignment LabelAlignment { get; internal set; }
		public double LineWidth { get; internal set; }
		public double CornerWidth { get; internal set; }
		public Color ForeColor { get; internal set; }
		public Color BackColor { get; internal set; }
		public Color BackColorBlend { get; internal set; }
		public Font Font { get; internal set; }
		public Bitmap Image { get; internal set; }
		public Bitmap ImageDown { get; internal set; }
		public GridStyle GridStyle { get; internal set; }
		public string StringPrintValue { get; internal set; } = "";
		public Bitmap ImagePrintValue { get; internal set; }
		public string BarcodeOptions { get; internal set; }

		public uint GridValueRowCount
		{
			get { return (uint)gridRows.Count; }
		}

		/// <summary>
		/// What a grid cell prints; row 0 is the header, and columns count from 1.
		/// </summary>
		public GridDisplayInfo GetGridPrintValue(uint Row, uint Column)
		{
			return gridRows[(int)Row][(int)Column - 1];
		}
	}
}
