/*
 * Fills the Send Message or Action form from the config and offers the message text only for an
 * instant message. On RealizeChanges it checks the users, any required message and their step
 * references, then writes config and serializes it into the line's Parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.DeviceMonitor;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Send Message or Action line: the target users, the action and, for a
	/// message, its text.
	/// </summary>
	public class frmSendRemoteAction : frmFunctionConfigure
	{
		private SendRemoteActionConfig config;
		private TextBox txtTo;
		private ComboBox cmbAction;
		private TextBox txtBody;

		public frmSendRemoteAction(LibraryWorkflow Workflow, SendRemoteActionConfig Config)
			: base(Workflow, "Send Message or Action")
		{
			config = Config;
			txtTo = AddText("&To (user names, comma separated):", config.To, false);
			cmbAction = AddChoice("&Action:");
			EnumDescription<ActionType>.PopulateEnumToCombo(cmbAction);
			EnumDescription<ActionType>.SelectEnumValueOnCombo(cmbAction, config.ActionType, true);
			cmbAction.SelectedIndexChanged += new EventHandler(cmbAction_SelectedIndexChanged);
			txtBody = AddText("&Message:", config.Body, true);
			// Run once here so the message box starts enabled or disabled to match the loaded
			// action.
			cmbAction_SelectedIndexChanged(null, null);
		}

		private ActionType Action
		{
			get { return ((EnumDescription<ActionType>)cmbAction.SelectedItem).Value; }
		}

		private void cmbAction_SelectedIndexChanged(object sender, EventArgs e)
		{
			txtBody.Enabled = Action == ActionType.InstantMessage;
		}

		protected override void RealizeChanges()
		{
			if (txtTo.Text.Trim().Length == 0) throw new Exception("Please enter the users to send to.");
			// A message is required only while the box is enabled, that is, for an instant
			// message.
			if (txtBody.Enabled && txtBody.Text.Trim().Length == 0) throw new Exception("Please enter the message to send.");
			AuthoringUtility.ConfirmStepReferences(txtTo.Text, workflow.ParentTask, true);
			AuthoringUtility.ConfirmStepReferences(txtBody.Text, workflow.ParentTask, true);
			config.To = txtTo.Text.Trim();
			config.ActionType = Action;
			// Other actions save an empty body, so text left over from an earlier message is
			// dropped.
			config.Body = txtBody.Enabled ? txtBody.Text : "";
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
