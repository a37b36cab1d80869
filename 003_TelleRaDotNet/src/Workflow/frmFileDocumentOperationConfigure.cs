/*
 * Edits a File/Document Operation line with three operations: opening the document held in a step,
 * importing from a file path into a step, or exporting from a step to a file path. The change
 * handler enables the document step for the first operation and the path and step fields for the
 * other two. OK checks and stores only the enabled fields before writing the settings back as the
 * workflow's parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a File/Document Operation line: import a file into a step, export a step to a
	/// file, or open the document held in a step. The retired operations are not offered.
	/// </summary>
	public class frmFileDocumentOperationConfigure : frmFunctionConfigure
	{
		private FileOperationConfig config;
		private ComboBox cmbOperation;
		private CommonStepCombo cmbDocumentStep;
		private TextBox txtFilePath;
		private CommonStepCombo cmbImportExportStep;

		public frmFileDocumentOperationConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "File/Document Operation")
		{
			config = FileOperationConfig.GetConfig(Workflow.Parameters);
			cmbOperation = AddChoice("&Operation:");
			// Only these three operation types are listed.
			cmbOperation.Items.Add(new EnumDescription<FileOperationType>(FileOperationType.OpenDocumentInStep, "Open the document in a step"));
			cmbOperation.Items.Add(new EnumDescription<FileOperationType>(FileOperationType.Import, "Import a file into a step"));
			cmbOperation.Items.Add(new EnumDescription<FileOperationType>(FileOperationType.Export, "Export a step out to a file"));
			EnumDescription<FileOperationType>.SelectEnumValueOnCombo(cmbOperation, config.OperationType, true);
			cmbOperation.SelectedIndexChanged += new EventHandler(cmbOperation_SelectedIndexChanged);
			cmbDocumentStep = AddStep("&Document step:", config.DocumentStep);
			txtFilePath = AddText("&File path:", config.ImportExportFilePath, false);
			cmbImportExportStep = AddStep("&Step:", config.ImportExportStep);
			// Called directly once so that the fields' enabled state matches the stored operation.
			cmbOperation_SelectedIndexChanged(null, null);
		}

		private FileOperationType Operation
		{
			get { return ((EnumDescription<FileOperationType>)cmbOperation.SelectedItem).Value; }
		}

		private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
		{
			cmbDocumentStep.Enabled = Operation == FileOperationType.OpenDocumentInStep;
			// The path and step fields are enabled exactly when the document step is not.
			txtFilePath.Enabled = cmbImportExportStep.Enabled = !cmbDocumentStep.Enabled;
		}

		protected override void RealizeChanges()
		{
			// The operation is stored even when a check below throws, though the parameters are
			// then not written.
			config.OperationType = Operation;
			if (Operation == FileOperationType.OpenDocumentInStep)
			{
				if (cmbDocumentStep.StepName == null) throw new Exception("Please choose the step holding the document to open.");
				config.DocumentStep = cmbDocumentStep.StepName;
			}
			else
			{
				if (cmbImportExportStep.StepName == null) throw new Exception("Please choose the step to import into or export from.");
				// The typed path is checked for step references against the parent task, then
				// checked against the workflow's type, and is then stored as typed, untrimmed.
				AuthoringUtility.ConfirmStepReferences(txtFilePath.Text, workflow.ParentTask, true);
				FileOperationConfig.ValidateImportExportPath(txtFilePath.Text, workflow.WorkflowType);
				config.ImportExportFilePath = txtFilePath.Text;
				config.ImportExportStep = cmbImportExportStep.StepName;
			}
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
