/*
 * Shows a small fixed-size modal dialog with a prompt, one text box (masked when Password is
 * true), and OK and Cancel buttons; Ask shows it and returns the text typed or null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TelleRa.Client
{
	/// <summary>
	/// Asks for one line of text (a name, a message, a password).
	/// </summary>
	public class frmInput : Form
	{
		private Label lblPrompt = new Label();
		private TextBox txtValue = new TextBox();
		private Button btnOK = new Button();
		private Button btnCancel = new Button();

		public frmInput(string Title, string Prompt, bool Password)
		{
			this.Text = Title;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(360, 100);
			this.lblPrompt.Text = Prompt;
			this.lblPrompt.SetBounds(10, 8, 340, 20);
			this.txtValue.Name = "txtValue";
			this.txtValue.UseSystemPasswordChar = Password;
			this.txtValue.SetBounds(10, 32, 340, 22);
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			// The buttons' DialogResult values close the modal dialog without click handlers, and
			// AcceptButton and CancelButton map Enter and Esc to them.
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.SetBounds(194, 66, 75, 25);
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.SetBounds(275, 66, 75, 25);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.Controls.AddRange(new Control[] { this.lblPrompt, this.txtValue, this.btnOK, this.btnCancel });
		}

		/// <summary>
		/// The text typed, or null when cancelled.
		/// </summary>
		public static string Ask(IWin32Window Owner, string Title, string Prompt, bool Password)
		{
			// The text is read before the using block disposes the form. Pressing OK with an empty
			// box returns an empty string, distinct from the null of Cancel.
			using (frmInput form = new frmInput(Title, Prompt, Password))
				return form.ShowDialog(Owner) == DialogResult.OK ? form.txtValue.Text : null;
		}
	}
}
