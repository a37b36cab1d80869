using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Process Dynamic Data line: the project and its on-demand dynamic data entry,
	/// each named or taken from a step, and whether to wait for the processing. Typed names are
	/// turned into the ids of the database when saved.
	/// </summary>
	public class frmProcessNowConfigure : frmFunctionConfigure
	{
		private ProcessNowConfig config;
		private CommonStepCombo cmbProject;
		private CommonStepCombo cmbEntry;
		private CheckBox chkWait;
		private NumericUpDown udTimeout;

		public frmProcessNowConfigure(LibraryWorkflow Workflow, ProcessNowConfig Config)
			: base(Workflow, "Process Dynamic Data")
		{
			config = Config;
			cmbProject = AddValue("&Project name:", config.ProjectID >= 0L ? NameOf("MF_SCHEDULED_PROJECT", config.ProjectID) : config.ProjectNameStep);
			cmbEntry = AddValue("&Dynamic data entry name:", config.DynamicDataEntryID >= 0L ? NameOf("MF_SCHEDULED_PROJECT_DYNDATA", config.DynamicDataEntryID) : config.DynamicDataEntryNameStep);
			chkWait = AddCheck("&Wait until the processing has finished", config.WaitUntilFinished);
			chkWait.CheckedChanged += new EventHandler(chkWait_CheckedChanged);
			udTimeout = AddNumber("Wait at &most (minutes):", config.WaitTimeoutMinutes, 1, 480, 0);
			chkWait_CheckedChanged(null, null);
		}

		/// <summary>
		/// The name stored in the table for the id.
		/// </summary>
		private string NameOf(string Table, long ID)
		{
			MFDBValues dbValues = new MFDBValues();
			dbValues.AddInt64(ID, "ID");
			lock (workflow.DBConnection)
				return Convert.ToString(workflow.DBConnection.ExecuteSingleValue("SELECT NAME FROM " + Table + " WHERE ID=?", dbValues, true));
		}

		private void chkWait_CheckedChanged(object sender, EventArgs e)
		{
			udTimeout.Enabled = chkWait.Checked;
		}

		protected override void RealizeChanges()
		{
			if (cmbProject.Value.Trim().Length == 0) throw new Exception("Please enter the project or choose the step holding its name.");
			if (cmbEntry.Value.Trim().Length == 0) throw new Exception("Please enter the dynamic data entry or choose the step holding its name.");
			config.Option = ProcessNowOption.DynamicDataEntry;
			config.ProjectNameStep = cmbProject.Value.Trim();
			config.DynamicDataEntryNameStep = cmbEntry.Value.Trim();
			config.NormalizeReferences(workflow.DBConnection, null);
			config.WaitUntilFinished = chkWait.Checked;
			config.WaitTimeoutMinutes = (int)udTimeout.Value;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
