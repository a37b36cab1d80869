/*
 * Edits the text of a Log Message line and its fail flag. The settings object is supplied by the
 * caller and updated in place, and RealizeChanges serialises it into the workflow's Parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Log Message line: the message and whether it fails the workflow.
	/// </summary>
	public class frmLogMessage : frmFunctionConfigure
	{
		private LogMessageConfig config;
		private TextBox txtMessage;
		private CheckBox chkFail;

		public frmLogMessage(LibraryWorkflow Workflow, LogMessageConfig Config)
			: base(Workflow, "Log Message")
		{
			config = Config;
			txtMessage = AddText("&Message:", config.Message, true);
			chkFail = AddCheck("&Fail the workflow with this message", config.Fail);
		}

		protected override void RealizeChanges()
		{
			// A whitespace-only message is rejected. An accepted message is stored untrimmed,
			// spaces included.
			if (txtMessage.Text.Trim().Length == 0) throw new Exception("Please enter the message to log.");
			AuthoringUtility.ConfirmStepReferences(txtMessage.Text, workflow.ParentTask, true);
			config.Message = txtMessage.Text;
			config.Fail = chkFail.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
