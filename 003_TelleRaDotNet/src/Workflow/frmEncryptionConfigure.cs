/*
 * Edits an Encrypt/Decrypt line. The constructor loads the stored operation, steps and key, and
 * the operation's change handler enables the key field only for Encrypt and Decrypt. OK requires
 * both steps, and a key only while the field is enabled, then writes the settings back as the
 * workflow's parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures an Encrypt/Decrypt line: the operation, the source and target steps and, for
	/// encryption and decryption, the key (typed or from a step).
	/// </summary>
	public class frmEncryptionConfigure : frmFunctionConfigure
	{
		private EncryptionConfig config;
		private ComboBox cmbOperation;
		private CommonStepCombo cmbSource;
		private CommonStepCombo cmbTarget;
		private CommonStepCombo cmbKey;

		public frmEncryptionConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Encrypt/Decrypt")
		{
			config = EncryptionConfig.GetConfig(Workflow.Parameters);
			cmbOperation = AddChoice("&Operation:");
			EnumDescription<EncryptOperation>.PopulateEnumToCombo(cmbOperation);
			// The operation is stored as a byte and is cast back to EncryptOperation to select its
			// entry.
			EnumDescription<EncryptOperation>.SelectEnumValueOnCombo(cmbOperation, (EncryptOperation)config.EncryptionOperation, true);
			cmbOperation.SelectedIndexChanged += new EventHandler(cmbOperation_SelectedIndexChanged);
			cmbSource = AddStep("&Data in:", config.SourceStepName);
			cmbTarget = AddStep("&Put the result into:", config.TargetStepName);
			cmbKey = AddValue("&Key:", config.EncryptionKey);
			// Called once directly so that the key field's enabled state matches the stored
			// operation before the dialog shows.
			cmbOperation_SelectedIndexChanged(null, null);
		}

		private EncryptOperation Operation
		{
			get { return ((EnumDescription<EncryptOperation>)cmbOperation.SelectedItem).Value; }
		}

		private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
		{
			cmbKey.Enabled = Operation == EncryptOperation.Encrypt || Operation == EncryptOperation.Decrypt;
		}

		protected override void RealizeChanges()
		{
			if (cmbSource.StepName == null) throw new Exception("Please choose the step holding the data.");
			if (cmbTarget.StepName == null) throw new Exception("Please choose the step to put the result into.");
			if (cmbKey.Enabled && cmbKey.Value.Length == 0) throw new Exception("Please enter the key or choose the step holding it.");
			config.EncryptionOperation = (byte)Operation;
			config.SourceStepName = cmbSource.StepName;
			config.TargetStepName = cmbTarget.StepName;
			// For operations without a key, an empty key is stored in place of whatever the field
			// holds.
			config.EncryptionKey = cmbKey.Enabled ? cmbKey.Value : "";
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
