/*
 * Configures one of three printing actions, chosen by combo index. Index 0 prints a layout, 1 lets
 * the user pick printer settings and 2 changes the page setup. The index is mapped to and from two
 * stored flags. The page-setup controls are enabled only for index 2, and all values are written
 * back on save whatever the action.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.ScreenDesign;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Printing line: print a printer layout, let the user choose the printer
	/// settings, or change the page setup (orientation and margins in inches).
	/// </summary>
	public class frmPrintingConfigure : frmFunctionConfigure
	{
		private PrintingConfig config;
		private ComboBox cmbAction;
		private ComboBox cmbLayout;
		private CheckBox chkLandscape;
		private NumericUpDown udLeft, udRight, udTop, udBottom;

		public frmPrintingConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Printing")
		{
			config = PrintingConfig.GetConfig(Workflow.Parameters);
			cmbAction = AddChoice("&Action:");
			cmbAction.Items.AddRange(new object[] { "Print the layout", "Let the user choose the printer settings", "Change the page setup" });
			// DoPrint takes precedence over ShowPrintSettings. For example, DoPrint false with
			// ShowPrintSettings true selects index 1, and both false select index 2.
			cmbAction.SelectedIndex = config.DoPrint ? 0 : config.ShowPrintSettings ? 1 : 2;
			cmbAction.SelectedIndexChanged += new EventHandler(cmbAction_SelectedIndexChanged);
			cmbLayout = AddChoice("Printer &layout:");
			cmbLayout.Items.AddRange(PrinterLayoutNames(Workflow).ToArray());
			cmbLayout.SelectedItem = config.PrintLayoutName;
			chkLandscape = AddCheck("Lan&dscape", config.Landscape);
			// Margins are decimals from 0 to 10 with two places. They are converted between the
			// config's double and the control's decimal in both directions.
			udLeft = AddNumber("Left margin:", (decimal)config.MarginLeft, 0, 10, 2);
			udRight = AddNumber("Right margin:", (decimal)config.MarginRight, 0, 10, 2);
			udTop = AddNumber("Top margin:", (decimal)config.MarginTop, 0, 10, 2);
			udBottom = AddNumber("Bottom margin:", (decimal)config.MarginBottom, 0, 10, 2);
			// Run once so the page-setup controls start enabled only when the loaded action is
			// index 2.
			cmbAction_SelectedIndexChanged(null, null);
		}

		/// <summary>
		/// The names of the app's layouts that target the printer.
		/// </summary>
		internal static List<string> PrinterLayoutNames(LibraryWorkflow Workflow)
		{
			List<string> names = new List<string>();
			// With no screen layout, the list is empty, so printing can't be saved until a printer
			// layout exists.
			if (Workflow.ParentTask.ScreenLayout == null)
				return names;
			MFScreenLayoutCollection layouts = MFScreenLayoutCollection.LoadFromBytes(Workflow.ParentTask.ScreenLayout);
			// Only layouts whose TargetDevice is Print are listed, in collection order.
			for (uint i = 0; i < layouts.Count; i++)
				if (layouts[i].TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Print)
					names.Add(layouts[i].Name);
			return names;
		}

		private void cmbAction_SelectedIndexChanged(object sender, EventArgs e)
		{
			chkLandscape.Enabled = udLeft.Enabled = udRight.Enabled = udTop.Enabled = udBottom.Enabled = cmbAction.SelectedIndex == 2;
		}

		protected override void RealizeChanges()
		{
			// A layout is required only for printing. The other two actions save with no layout
			// selected.
			if (cmbAction.SelectedIndex == 0 && cmbLayout.SelectedItem == null) throw new Exception("Please choose the printer layout to print.");
			config.DoPrint = cmbAction.SelectedIndex == 0;
			config.ShowPrintSettings = cmbAction.SelectedIndex == 1;
			// The layout name is saved for every action, and is "" when none is selected.
			config.PrintLayoutName = cmbLayout.SelectedItem == null ? "" : cmbLayout.SelectedItem.ToString();
			// Orientation and margins are stored even when the controls are disabled, so they keep
			// their loaded or edited values.
			config.Landscape = chkLandscape.Checked;
			config.MarginLeft = (double)udLeft.Value;
			config.MarginRight = (double)udRight.Value;
			config.MarginTop = (double)udTop.Value;
			config.MarginBottom = (double)udBottom.Value;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
