using System;
using System.Collections.Generic;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// A print job: the controls of each page of a print layout with the values to print, and
	/// how to print them. Sizes are in inches.
	/// </summary>
	public unsafe partial class PrintOutputInfo
	{
		internal List<List<PrintOutputControl>> pages = new List<List<PrintOutputControl>>();

		public bool DoPrint { get; internal set; }
		public bool ShowPrintSettings { get; internal set; }
		public bool ShowPrintPreview { get; internal set; }
		public bool Landscape { get; internal set; }
		public double MarginLeft { get; internal set; }
		public double MarginRight { get; internal set; }
		public double MarginTop { get; internal set; }
		public double MarginBottom { get; internal set; }
		public double PageWidth { get; internal set; }
		public double PageHeight { get; internal set; }
		public byte[] Context { get; internal set; }

		public uint PageCount
		{
			get { return (uint)pages.Count; }
		}

		public uint GetControlCount(uint PageIndex)
		{
			return (uint)pages[(int)PageIndex].Count;
		}

		public PrintOutputControl GetPrintControl(uint PageIndex, uint ControlIndex)
		{
			return pages[(int)PageIndex][(int)ControlIndex];
		}

		/// <summary>
		/// Fits the pages to the printable area: a control that starts below the bottom of the
		/// area moves, with what follows it, onto a sheet of its own.
		/// </summary>
		public void PrepareForPrinting(double AreaWidth, double AreaHeight)
		{
			List<List<PrintOutputControl>> sheets = new List<List<PrintOutputControl>>();
			foreach (List<PrintOutputControl> page in pages)
			{
				int first = sheets.Count;
				sheets.Add(new List<PrintOutputControl>());
				foreach (PrintOutputControl control in page)
				{
					int sheet = AreaHeight > 0 ? (int)Math.Floor(control.Y / AreaHeight) : 0;
					control.Y -= sheet * AreaHeight;
					while (sheets.Count <= first + sheet)
						sheets.Add(new List<PrintOutputControl>());
					sheets[first + sheet].Add(control);
				}
			}
			pages = sheets;
			PageWidth = AreaWidth;
			PageHeight = AreaHeight;
		}
	}
}
