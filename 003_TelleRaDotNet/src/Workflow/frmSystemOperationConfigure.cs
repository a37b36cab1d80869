using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a System Operation line: which operation to perform.
	/// </summary>
	public class frmSystemOperationConfigure : frmFunctionConfigure
	{
		private SystemOperationConfig config;
		private ComboBox cmbOperation;

		public frmSystemOperationConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "System Operation")
		{
			config = SystemOperationConfig.GetConfig(Workflow.Parameters);
			cmbOperation = AddChoice("&Operation:");
			// The retired sync operations are not offered; a line holding one shows the first entry.
			EnumDescription<SystemOperationType>.PopulateEnumToCombo(cmbOperation, new SystemOperationType[] { SystemOperationType.SyncResults, SystemOperationType.SyncApplyUpdates });
			EnumDescription<SystemOperationType>.SelectEnumValueOnCombo(cmbOperation, config.OperationType, true);
		}

		protected override void RealizeChanges()
		{
			config.OperationType = ((EnumDescription<SystemOperationType>)cmbOperation.SelectedItem).Value;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
