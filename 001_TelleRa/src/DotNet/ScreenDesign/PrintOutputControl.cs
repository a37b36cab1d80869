using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Workflow;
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

		public PrintOutputControl()
		{
		}

		/// <summary>
		/// A layout element placed inside a group box at (Left, Top), printing what it shows in
		/// the running app: a label or group box its text, a step its value, a grid its rows.
		/// </summary>
		internal PrintOutputControl(MFControl Control, int Left, int Top, WorkflowExecuteInfo Info)
		{
			X = (Left + Control.Left) / 96.0;
			Y = (Top + Control.Top) / 96.0;
			Width = Control.Width / 96.0;
			Height = Control.Height / 96.0;
			ControlType = Control.ControlType;
			StepStyle = Control.StepStyle;
			ShapeStyle = Control.ShapeStyle;
			LabelAlignment = Control.Alignment;
			LineWidth = Control.LineWidth;
			CornerWidth = Control.CornerWidth;
			ForeColor = Control.ForeColor;
			BackColor = Control.BackColor;
			BackColorBlend = Control.BackColorBlend;
			Font = Control.Font;
			Image = Control.Image;
			ImageDown = Control.ImageDown;
			GridStyle = Control.GridStyle;
			if (ControlType != ControlType.Step && ControlType != ControlType.Grid)
			{
				StringPrintValue = Info.ConvertStepReferencesOnText(Control.Text ?? "", true);
				return;
			}
			ResultValue value = Info.GetResultValue(Control.Name);
			object data = value == null ? null : value.GetValueAsObject();
			ResultGrid grid = data as ResultGrid;
			ResultBlobValue blob = data as ResultBlobValue;
			if (grid != null && GridStyle != null)
			{
				for (uint row = 0; row <= grid.Count; row++)
				{
					GridDisplayInfo[] cells = new GridDisplayInfo[GridStyle.ColumnCount];
					for (uint column = 1; column <= cells.Length; column++)
						cells[column - 1] = GridStyle.GetDisplayInfo(grid, row, column);
					gridRows.Add(cells);
				}
			}
			else if (blob != null && blob.IsPictureType)
				ImagePrintValue = blob.GetAsBitmap();
			else
				StringPrintValue = Convert.ToString(data, CultureInfo.CurrentCulture);
		}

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
