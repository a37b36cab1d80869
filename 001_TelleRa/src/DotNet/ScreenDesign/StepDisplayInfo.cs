/*
 * Carries what a step displays: either plain text, or a grid described by its definition, row
 * count, selected row and data revision. The public constructor sets only the text, with null
 * turned into an empty string. The grid constructor chains to it with an empty text, so IsGrid
 * alone tells the two kinds apart. Disposal frees a native display object when one is held.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.ScreenDesign
{
	public class StepDisplayInfo : IDisposable
	{
		//Private Functions
		unsafe private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (stepDisplayInfo != (TelleRa.ScreenDesign.StepDisplayInfo*)0)
			{
				TelleRa.ScreenDesign.StepDisplayInfo* tmp;
				tmp = stepDisplayInfo;
				NativeMethods.StepDisplayInfo_delete(tmp);
				NativeMethods.Delete(tmp);
				stepDisplayInfo = (TelleRa.ScreenDesign.StepDisplayInfo*)0;
			}
		}

		//members
		internal unsafe TelleRa.ScreenDesign.StepDisplayInfo* stepDisplayInfo;
		private string displayText;
		private TelleRa.DotNet.AppRuntime.GridDefinition gridDefinition;
		private uint gridRowCount;
		private uint gridCurrentSelectedRow;
		private int gridDataRevision;

		public StepDisplayInfo(string DisplayText)
		{
			// Turning null into "" here keeps DisplayText and ToString from returning null.
			displayText = DisplayText ?? "";
		}

		/// <summary>
		/// The display of a grid step: its definition, its row count, the selected row and the
		/// revision of its data.
		/// </summary>
		internal StepDisplayInfo(TelleRa.DotNet.AppRuntime.GridDefinition GridDefinition, uint GridRowCount, uint GridCurrentSelectedRow, int GridDataRevision)
			: this("")
		{
			gridDefinition = GridDefinition;
			gridRowCount = GridRowCount;
			gridCurrentSelectedRow = GridCurrentSelectedRow;
			gridDataRevision = GridDataRevision;
		}

		public string DisplayText { get { return displayText; } }
		/// <summary>
		/// True only for instances made by the grid constructor with a non-null definition; a grid
		/// constructed with null reports false.
		/// </summary>
		public bool IsGrid { get { return gridDefinition != null; } }
		public TelleRa.DotNet.AppRuntime.GridDefinition GridDefinition { get { return gridDefinition; } }
		public uint GridRowCount { get { return gridRowCount; } }
		public uint GridCurrentSelectedRow { get { return gridCurrentSelectedRow; } }
		public int GridDataRevision { get { return gridDataRevision; } }

		public override string ToString()
		{
			// Grid steps return the empty text set by the chained constructor.
			return displayText;
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				CleanUp();
			}
			else
			{
				//Finalize Here
				DeleteObject();
			}
		}

		//Public Functions
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
