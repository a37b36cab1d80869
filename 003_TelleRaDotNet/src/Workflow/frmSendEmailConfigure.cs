/*
 * Builds the Send Email form from the given SendEmailConfig using the base form's helpers, and
 * enables the server fields only while the system settings' server is not used. On RealizeChanges
 * it checks the recipient and, where needed, the server, then checks the step references of every
 * text. It then copies all fields into config and stores config's serialized bytes as the line's
 * Parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Send Email line: the message and, unless the system settings' email server is
	/// used, the SMTP server to send it through. Every text may hold step references.
	/// </summary>
	public class frmSendEmailConfigure : frmFunctionConfigure
	{
		private SendEmailConfig config;
		private TextBox txtFrom, txtTo, txtCC, txtBCC, txtSubject, txtBody;
		private CheckBox chkHtml;
		private CheckBox chkSystemDefaults;
		private TextBox txtServer;
		private NumericUpDown udPort;
		private TextBox txtUserName;
		private TextBox txtPassword;
		private CheckBox chkRelay;
		private CheckBox chkSSL;

		public frmSendEmailConfigure(LibraryWorkflow Workflow, SendEmailConfig Config)
			: base(Workflow, "Send Email")
		{
			config = Config;
			txtFrom = AddText("&From:", config.From, false);
			txtTo = AddText("&To:", config.To, false);
			txtCC = AddText("&CC:", config.CC, false);
			txtBCC = AddText("&BCC:", config.BCC, false);
			txtSubject = AddText("&Subject:", config.Subject, false);
			txtBody = AddText("Bod&y:", config.Body, true);
			chkHtml = AddCheck("The body is &HTML", config.UseHtml);
			chkSystemDefaults = AddCheck("Use the email server of the system settings", config.UseSystemDefaults);
			// Hooked after AddCheck has set the loaded value, and called once at the end of the
			// constructor, so the server fields start enabled or disabled to match config.
			chkSystemDefaults.CheckedChanged += new EventHandler(chkSystemDefaults_CheckedChanged);
			txtServer = AddText("SMTP s&erver:", config.SMTPServer, false);
			udPort = AddNumber("&Port:", config.Port, 1, 65535, 0);
			txtUserName = AddText("&User name:", config.UserName, false);
			txtPassword = AddText("Pass&word:", config.UserPassword, false);
			txtPassword.UseSystemPasswordChar = true;
			chkRelay = AddCheck("&Relay through the server", config.UseRelay);
			chkSSL = AddCheck("Use SS&L", config.UseSSL);
			chkSystemDefaults_CheckedChanged(null, null);
		}

		private void chkSystemDefaults_CheckedChanged(object sender, EventArgs e)
		{
			// Disabled fields keep their text, and RealizeChanges still saves the server, port,
			// user, password, relay and SSL values when the system settings are used.
			txtServer.Enabled = udPort.Enabled = txtUserName.Enabled = txtPassword.Enabled = chkRelay.Enabled = chkSSL.Enabled = !chkSystemDefaults.Checked;
		}

		protected override void RealizeChanges()
		{
			if (txtTo.Text.Trim().Length == 0) throw new Exception("Please enter who the email is sent to.");
			// Both checks throw before any config field is written, so a rejected form leaves
			// config unchanged; the server is required only when the system settings are not used.
			if (!chkSystemDefaults.Checked && txtServer.Text.Trim().Length == 0) throw new Exception("Please enter the SMTP server to send through.");
			// Every text has its step references checked, including a disabled server field.
			foreach (TextBox text in new TextBox[] { txtFrom, txtTo, txtCC, txtBCC, txtSubject, txtBody, txtServer, txtUserName, txtPassword })
				AuthoringUtility.ConfirmStepReferences(text.Text, workflow.ParentTask, true);
			config.From = txtFrom.Text;
			config.To = txtTo.Text;
			config.CC = txtCC.Text;
			config.BCC = txtBCC.Text;
			config.Subject = txtSubject.Text;
			config.Body = txtBody.Text;
			config.UseHtml = chkHtml.Checked;
			config.UseSystemDefaults = chkSystemDefaults.Checked;
			// Only the server name is trimmed; the other texts are stored exactly as typed.
			config.SMTPServer = txtServer.Text.Trim();
			config.Port = (int)udPort.Value;
			config.UserName = txtUserName.Text;
			config.UserPassword = txtPassword.Text;
			config.UseRelay = chkRelay.Checked;
			config.UseSSL = chkSSL.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
