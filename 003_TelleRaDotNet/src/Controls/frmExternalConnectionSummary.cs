/*
 * A dialog that builds its controls in code, stacks captioned rows down the form, and edits an
 * ExternalDBConnectionInfo. ShowConnection copies a connection into the controls, both at start
 * and when a history entry is picked. UpdateEnabled then enables only the fields that
 * ExternalDBConnectionInfo's static rules allow for the chosen type and options, and runs again on
 * every type or checkbox change. On OK, btnOK_Click builds a new connection from the enabled
 * fields, saving disabled ones empty, and keeps the dialog open when data is missing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Edits an external database connection: type, server (or file), database, sign-in, ODBC
	/// and, when allowed, a direct connection from the device. A connection used before can be
	/// taken from the history. ExternalConnection holds the result after OK.
	/// </summary>
	public class frmExternalConnectionSummary : Form
	{
		private ComboBox cmbType, cmbHistory;
		private TextBox txtServer, txtDatabase, txtLogin, txtPassword;
		private CheckBox chkWindowsAuth, chkODBC, chkDirect;
		private Button btnBrowse;
		private ExternalDBConnectionInfo result;
		private bool allowDirect;

		public frmExternalConnectionSummary(ExternalDBConnectionInfo Connection, bool AllowDirect, ExternalDBConnectionHistory History)
		{
			allowDirect = AllowDirect;
			// The field starts as the given connection, so after Cancel, ExternalConnection
			// returns it unchanged, null included.
			result = Connection;

			Text = "External Connection";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 330);

			// y is the top of the next row; AddCombo and AddText advance it by 30 and AddCheck by
			// 24.
			int y = 12;
			cmbHistory = AddCombo("Recent:", ref y);
			if (History != null)
				foreach (ExternalDBConnectionInfo past in History)
					cmbHistory.Items.Add(new ListEntry<ExternalDBConnectionInfo>(past.DisplayName, past));
			// With no history, the Recent box stays disabled.
			cmbHistory.Enabled = cmbHistory.Items.Count > 0;
			cmbHistory.SelectedIndexChanged += delegate
			{
				if (cmbHistory.SelectedItem is ListEntry<ExternalDBConnectionInfo>)
					ShowConnection(((ListEntry<ExternalDBConnectionInfo>)cmbHistory.SelectedItem).Value);
			};

			cmbType = AddCombo("Type:", ref y);
			// Custom and None are not offered. None is also what SelectedType reports when nothing
			// is selected.
			foreach (ExternalDBType type in Enum.GetValues(typeof(ExternalDBType)))
				if (type != ExternalDBType.ExternalCustom && type != ExternalDBType.ExternalNone)
					cmbType.Items.Add(new ListEntry<ExternalDBType>(EnumDescription<ExternalDBType>.GetDisplayName(type), type));
			cmbType.SelectedIndexChanged += delegate { UpdateEnabled(); };

			txtServer = AddText("Server:", ref y);
			btnBrowse = new Button();
			btnBrowse.Text = "...";
			// The browse button sits at the right end of the server row. The server box is
			// narrowed by 34 pixels to make room, from 298 to 264 wide, so it ends at 374.
			btnBrowse.Bounds = new Rectangle(380, txtServer.Top, 28, 23);
			txtServer.Width -= 34;
			btnBrowse.Click += delegate
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.FileName = txtServer.Text;
					if (dlg.ShowDialog(this) == DialogResult.OK)
						txtServer.Text = dlg.FileName;
				}
			};
			Controls.Add(btnBrowse);
			txtDatabase = AddText("Database:", ref y);
			txtLogin = AddText("Login:", ref y);
			txtPassword = AddText("Password:", ref y);
			txtPassword.UseSystemPasswordChar = true;

			chkWindowsAuth = AddCheck("Use &Windows authentication", ref y);
			chkWindowsAuth.CheckedChanged += delegate { UpdateEnabled(); };
			chkODBC = AddCheck("Connect through &ODBC", ref y);
			chkODBC.CheckedChanged += delegate { UpdateEnabled(); };
			chkDirect = AddCheck("Connect &directly from the device", ref y);
			// The checkbox is hidden when direct connections are not allowed, and ShowConnection
			// and OK then treat it as off.
			chkDirect.Visible = allowDirect;
			chkDirect.CheckedChanged += delegate { UpdateEnabled(); };

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.Bounds = new Rectangle(252, 292, 75, 26);
			btnOK.Click += btnOK_Click;
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Bounds = new Rectangle(333, 292, 75, 26);
			Controls.Add(btnOK);
			Controls.Add(btnCancel);
			AcceptButton = btnOK;
			CancelButton = btnCancel;

			// A given connection fills the form; otherwise the first type is preselected so
			// SelectedType is not None.
			if (Connection != null)
				ShowConnection(Connection);
			else if (cmbType.Items.Count > 0)
				cmbType.SelectedIndex = 0;
			UpdateEnabled();
		}

		public ExternalDBConnectionInfo ExternalConnection
		{
			get { return result; }
		}

		private ComboBox AddCombo(string Caption, ref int Y)
		{
			AddLabel(Caption, Y);
			ComboBox c = new ComboBox();
			c.DropDownStyle = ComboBoxStyle.DropDownList;
			c.Bounds = new Rectangle(110, Y, 298, 23);
			Controls.Add(c);
			Y += 30;
			return c;
		}

		private TextBox AddText(string Caption, ref int Y)
		{
			AddLabel(Caption, Y);
			TextBox t = new TextBox();
			t.Bounds = new Rectangle(110, Y, 298, 23);
			Controls.Add(t);
			Y += 30;
			return t;
		}

		private CheckBox AddCheck(string Caption, ref int Y)
		{
			CheckBox c = new CheckBox();
			c.Text = Caption;
			c.Bounds = new Rectangle(110, Y, 298, 22);
			Controls.Add(c);
			Y += 24;
			return c;
		}

		private void AddLabel(string Caption, int Y)
		{
			Label l = new Label();
			l.Text = Caption;
			l.Bounds = new Rectangle(12, Y + 3, 96, 20);
			Controls.Add(l);
		}

		private ExternalDBType SelectedType
		{
			// No selection yields ExternalNone.
			get { return (cmbType.SelectedItem is ListEntry<ExternalDBType>) ? ((ListEntry<ExternalDBType>)cmbType.SelectedItem).Value : ExternalDBType.ExternalNone; }
		}

		private void ShowConnection(ExternalDBConnectionInfo Connection)
		{
			// The loop casts each item to ListEntry<ExternalDBType>, which every cmbType item is.
			// A type missing from the list, such as Custom, leaves the previous selection in
			// place.
			foreach (ListEntry<ExternalDBType> entry in cmbType.Items)
				if (entry.Value == Connection.Type)
					cmbType.SelectedItem = entry;
			txtServer.Text = Connection.ServerName;
			txtDatabase.Text = Connection.DatabaseName;
			txtLogin.Text = Connection.ServerLogin;
			txtPassword.Text = Connection.ServerPassword;
			chkWindowsAuth.Checked = Connection.UseWindowsAuthentication;
			chkODBC.Checked = Connection.UseODBC;
			chkDirect.Checked = allowDirect && Connection.UseDirect;
			UpdateEnabled();
		}

		/// <summary>
		/// Offers only what the chosen type and options allow.
		/// </summary>
		private void UpdateEnabled()
		{
			ExternalDBType type = SelectedType;
			// Order matters: ODBC depends on the direct option, server and database depend on
			// ODBC, and login depends on Windows authentication. Each flag counts only when its
			// box is both enabled and checked, so a checked but disabled box counts as off.
			chkODBC.Enabled = ExternalDBConnectionInfo.AllowODBC(type, chkDirect.Checked);
			bool odbc = chkODBC.Enabled && chkODBC.Checked;
			txtServer.Enabled = ExternalDBConnectionInfo.AllowServer(type, odbc);
			// The browse button appears only for file-based types.
			btnBrowse.Visible = ExternalDBConnectionInfo.FileBasedDatabase(type);
			// An ODBC data source is named (its DSN) in the database box.
			txtDatabase.Enabled = ExternalDBConnectionInfo.AllowDatabase(type, odbc) || type == ExternalDBType.ExternalODBC;
			chkWindowsAuth.Enabled = ExternalDBConnectionInfo.AllowWindowsAuthentication(type, odbc);
			bool windowsAuth = chkWindowsAuth.Enabled && chkWindowsAuth.Checked;
			txtLogin.Enabled = !windowsAuth;
			txtPassword.Enabled = !windowsAuth;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			ExternalDBType type = SelectedType;
			// The same enabled-and-checked rule as UpdateEnabled means a stale check on a disabled
			// box is never saved.
			bool odbc = chkODBC.Enabled && chkODBC.Checked;
			bool windowsAuth = chkWindowsAuth.Enabled && chkWindowsAuth.Checked;
			// Disabled fields are saved empty. Server and database are trimmed, while login and
			// password are kept exactly as typed.
			ExternalDBConnectionInfo connection = new ExternalDBConnectionInfo(type,
				txtServer.Enabled ? txtServer.Text.Trim() : "",
				txtDatabase.Enabled ? txtDatabase.Text.Trim() : "",
				windowsAuth ? "" : txtLogin.Text,
				windowsAuth ? "" : txtPassword.Text,
				windowsAuth, odbc, allowDirect && chkDirect.Checked);
			if (connection.IsMissingData)
			{
				// The message names the server when its box is enabled and blank, otherwise the
				// database. Returning here leaves the dialog open and result unchanged, because
				// btnOK has no DialogResult of its own.
				Err.ShowError(this, "Please enter the " + (txtServer.Enabled && connection.ServerName.Length == 0 ? "server" : "database") + " to connect to.", MessageBoxIcon.Exclamation);
				return;
			}
			result = connection;
			// Setting DialogResult closes the modal dialog with OK.
			DialogResult = DialogResult.OK;
		}
	}
}
