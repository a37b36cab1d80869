using System;
using System.Collections.Generic;
using TelleRa.DotNet.Workflow;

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

		public PrintOutputInfo()
		{
		}

		/// <summary>
		/// The pages of a print layout (its first view, sized at 96 dots an inch) showing the
		/// running app's values.
		/// </summary>
		internal PrintOutputInfo(MFScreenLayout Layout, WorkflowExecuteInfo Info)
		{
			PageWidth = Layout.PortraitWidth / 96.0;
			PageHeight = Layout.PortraitHeight / 96.0;
			for (uint i = 0; i < Layout.PageCount; i++)
			{
				List<PrintOutputControl> page = new List<PrintOutputControl>();
				AddControls(page, Layout[i][0].Controls, 0, 0, Info);
				pages.Add(page);
			}
		}

		/// <summary>
		/// A group box's elements come before it, so that they print on top of it.
		/// </summary>
		static void AddControls(List<PrintOutputControl> Page, MFControls Controls, int Left, int Top, WorkflowExecuteInfo Info)
		{
			for (uint i = 0; i < Controls.Count; i++)
			{
				MFControl control = Controls.GetControlByIndex(i);
				if (control.ChildControls != null)
					AddControls(Page, control.ChildControls, Left + control.Left, Top + control.Top, Info);
				Page.Add(new PrintOutputControl(control, Left, Top, Info));
			}
		}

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
