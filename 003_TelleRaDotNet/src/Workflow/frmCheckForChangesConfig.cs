using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Check For Database Changes line: the tables (object names or step references,
	/// comma separated) changed from outside, and whether to wait for the servers to finish.
	/// </summary>
	public class frmCheckForChangesConfig : frmFunctionConfigure
	{
		private CheckForChangesConfig config;
		private TextBox txtTables;
		private CheckBox chkWait;
		private NumericUpDown udTimeout;

		public frmCheckForChangesConfig(LibraryWorkflow Workflow, CheckForChangesConfig Config)
			: base(Workflow, "Check For Database Changes")
		{
			config = Config;
			txtTables = AddText("&Tables (comma separated):", config.TableNames, false);
			chkWait = AddCheck("&Wait until the changes are processed", config.WaitUntilFinished);
			chkWait.CheckedChanged += new EventHandler(chkWait_CheckedChanged);
			udTimeout = AddNumber("Wait at &most (minutes):", config.WaitTimeoutMinutes, 1, 480, 0);
			chkWait_CheckedChanged(null, null);
		}

		private void chkWait_CheckedChanged(object sender, EventArgs e)
		{
			udTimeout.Enabled = chkWait.Checked;
		}

		protected override void RealizeChanges()
		{
			string tables = txtTables.Text.Trim();
			if (tables.Length == 0) throw new Exception("Please enter the tables that have changed.");
			AuthoringUtility.ConfirmStepReferences(tables, workflow.ParentTask, true);
			config.TableNames = tables;
			config.WaitUntilFinished = chkWait.Checked;
			config.WaitTimeoutMinutes = (int)udTimeout.Value;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
