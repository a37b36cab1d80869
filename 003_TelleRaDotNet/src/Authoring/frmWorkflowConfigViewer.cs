/*
 * Shows one shared, always-on-top tool window that displays either a workflow configuration
 * snapshot image or, when no image is given, a text summary painted by WorkflowGrid. Callers go
 * through the static ShowWorkflowConfig, which reuses the window or rebuilds it once disposed,
 * then sizes, places and shows it; HideWorkflowConfig hides it without disposing it. When a user
 * login is set, window settings are loaded on load and saved on closing for that login.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Authoring
{
	public partial class frmWorkflowConfigViewer : Form
	{
		/// <summary>
		/// Shared by every call; replaced only when null or disposed.
		/// </summary>
		private static frmWorkflowConfigViewer singleInstance;

		private string userLogin;
		/// <summary>
		/// Summary text painted by lblInformation_Paint, used instead of the label's own Text.
		/// </summary>
		private string labelText;

		private frmWorkflowConfigViewer(string UserLogin)
		{
			this.InitializeComponent();

			this.userLogin = UserLogin;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// A null login skips loading settings here and saving them on closing.
			if (this.userLogin != null)
				FormUI.RetrieveFormSettings(this.userLogin, this);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this.userLogin != null)
				FormUI.SaveFormSettings(this.userLogin, this);

			base.OnFormClosing(e);
		}

		#region External Interface

		/// <summary>
		/// ShowWorkflowConfig
		/// </summary>
		public static void ShowWorkflowConfig(
			Bitmap ConfigurationSnapshot,
			string ConfigurationDescription,
			string Title,
			string UserLogin,
			Point Location)
		{
			if (frmWorkflowConfigViewer.singleInstance == null || frmWorkflowConfigViewer.singleInstance.IsDisposed)
			{
				frmWorkflowConfigViewer.singleInstance = new frmWorkflowConfigViewer(UserLogin);

				// Reading Handle creates the native window before any properties are set.
				IntPtr handle = frmWorkflowConfigViewer.singleInstance.Handle;
				// Clears the designer text so the label draws none of its own text beneath the
				// custom-painted summary.
				frmWorkflowConfigViewer.singleInstance.lblInformation.Text = "";
			}

			if (ConfigurationSnapshot == null)
			{
				frmWorkflowConfigViewer.singleInstance.lblInformation.Visible = true;
				frmWorkflowConfigViewer.singleInstance.labelText = ConfigurationDescription == null
					? "Quick peek is unavailable for this workflow line."
					: ConfigurationDescription;
				// labelText is a plain field, so the label is repainted explicitly to show the new
				// text.
				frmWorkflowConfigViewer.singleInstance.lblInformation.Invalidate();

				frmWorkflowConfigViewer.singleInstance.picSnapshot.Image = null;
				frmWorkflowConfigViewer.singleInstance.picSnapshot.Visible = false;

				// Text mode uses 3.5 by 2 DPI units; at 96 DPI that is 336 by 192 pixels.
				frmWorkflowConfigViewer.singleInstance.Size = new Size(
					Convert.ToInt32(UI.CurrentDPI.Width * 3.5),
					Convert.ToInt32(UI.CurrentDPI.Height * 2));
			}
			else
			{
				frmWorkflowConfigViewer.singleInstance.picSnapshot.Image = ConfigurationSnapshot;
				frmWorkflowConfigViewer.singleInstance.picSnapshot.Visible = true;
				frmWorkflowConfigViewer.singleInstance.lblInformation.Visible = false;
				// Fits the image plus the 3-pixel padding on each side, so a 400×300 snapshot
				// gives a 406×306 client area.
				frmWorkflowConfigViewer.singleInstance.ClientSize = new Size(
					frmWorkflowConfigViewer.singleInstance.Padding.Horizontal + ConfigurationSnapshot.Width,
					frmWorkflowConfigViewer.singleInstance.Padding.Vertical + ConfigurationSnapshot.Height);
			}

			frmWorkflowConfigViewer.singleInstance.Text = Title;
			// The latest login replaces the one used to save settings on closing.
			frmWorkflowConfigViewer.singleInstance.userLogin = UserLogin;

			// Center the window vertically on the given location, then
			// keep it within the bounds of the virtual screen.

			if (!Location.IsEmpty)
			{
				// An empty Location (0,0) skips placement. For a form 200 high at Y 500, the top
				// lands at 400.
				Point origin = new Point(Location.X, Location.Y - frmWorkflowConfigViewer.singleInstance.Height / 2);
				frmWorkflowConfigViewer.singleInstance.Location = origin;

				Rectangle virtualScreen = SystemInformation.VirtualScreen;
				// A form past the bottom edge is moved up by exactly its overflow.
				if (frmWorkflowConfigViewer.singleInstance.Top < 0)
					frmWorkflowConfigViewer.singleInstance.Top = 0;
				else if (frmWorkflowConfigViewer.singleInstance.Bottom > virtualScreen.Bottom)
					frmWorkflowConfigViewer.singleInstance.Top -= frmWorkflowConfigViewer.singleInstance.Bottom - virtualScreen.Bottom;

				if (frmWorkflowConfigViewer.singleInstance.Right > virtualScreen.Right)
				{
					// Shrink the width to the screen's right edge, but keep
					// a minimum of two DPI units.
					int clampedWidth = frmWorkflowConfigViewer.singleInstance.Width;
					clampedWidth -= frmWorkflowConfigViewer.singleInstance.Right - virtualScreen.Right;
					// Width never drops below two DPI units, 192 pixels at 96 DPI.
					if (clampedWidth < UI.CurrentDPI.Width * 2.0f)
						clampedWidth = Convert.ToInt32(UI.CurrentDPI.Width * 2);

					frmWorkflowConfigViewer.singleInstance.Width = clampedWidth;
				}
			}

			frmWorkflowConfigViewer.singleInstance.TopMost = true;
			frmWorkflowConfigViewer.singleInstance.Show();
			frmWorkflowConfigViewer.singleInstance.BringToFront();
		}

		/// <summary>
		/// HideWorkflowConfig
		/// </summary>
		public static void HideWorkflowConfig()
		{
			// The instance is only hidden, so the next ShowWorkflowConfig reuses it.
			if (frmWorkflowConfigViewer.singleInstance != null)
				frmWorkflowConfigViewer.singleInstance.Hide();
		}

		#endregion

		private void lblInformation_Paint(object sender, PaintEventArgs e)
		{
			WorkflowGrid.DrawWorkflowConfigurationSummary(
				e.Graphics,
				this.lblInformation.Font,
				this.lblInformation.ClientRectangle,
				this.labelText,
				this.lblInformation.ForeColor,
				this.lblInformation.BackColor,
				false,
				true);
		}
	}
}
