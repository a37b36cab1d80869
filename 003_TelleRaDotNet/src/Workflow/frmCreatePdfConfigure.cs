/*
 * Edits a Create PDF line. The constructor fills the layout list from the workflow's printer
 * layouts and fills the other fields from the stored settings. OK requires a layout and a file
 * step before writing every field back as the workflow's parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Create PDF line: the printer layout, the file attachment step receiving the
	/// PDF, its file name and optional passwords, and whether the document is kept open for
	/// later lines to continue.
	/// </summary>
	public class frmCreatePdfConfigure : frmFunctionConfigure
	{
		private CreatePdfConfig config;
		private ComboBox cmbLayout;
		private CommonStepCombo cmbStep;
		private CommonStepCombo cmbFileName;
		private CommonStepCombo cmbUserPassword;
		private CommonStepCombo cmbOwnerPassword;
		private CheckBox chkKeepOpen;

		public frmCreatePdfConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Create PDF")
		{
			config = CreatePdfConfig.GetConfig(Workflow.Parameters);
			cmbLayout = AddChoice("Printer &layout:");
			cmbLayout.Items.AddRange(frmPrintingConfigure.PrinterLayoutNames(Workflow).ToArray());
			// A stored layout name that is not among the listed layouts leaves nothing selected,
			// so OK then asks for a layout.
			cmbLayout.SelectedItem = config.PrintLayoutName;
			cmbStep = AddStep("Put the PDF into the &file step:", config.StepName, ResultType.File);
			// The file name and both passwords may be typed or be step references; they are stored
			// as entered, empty ones included.
			cmbFileName = AddValue("File &name:", config.FileName);
			cmbUserPassword = AddValue("&User password:", config.UserPassword);
			cmbOwnerPassword = AddValue("&Owner password:", config.OwnerPassword);
			chkKeepOpen = AddCheck("&Keep the PDF open for the next Create PDF line to continue", config.KeepOpen);
		}

		protected override void RealizeChanges()
		{
			if (cmbLayout.SelectedItem == null) throw new Exception("Please choose the printer layout to make the PDF from.");
			if (cmbStep.StepName == null) throw new Exception("Please choose the file step to put the PDF into.");
			// The selected layout is stored by its display text.
			config.PrintLayoutName = cmbLayout.SelectedItem.ToString();
			config.StepName = cmbStep.StepName;
			config.FileName = cmbFileName.Value;
			config.UserPassword = cmbUserPassword.Value;
			config.OwnerPassword = cmbOwnerPassword.Value;
			config.KeepOpen = chkKeepOpen.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
