/*
 * A button that shows help for HelpID when clicked, or when F1 is pressed anywhere in its
 * top-level window. Outside design mode it registers itself as an application-wide message filter
 * and removes the filter on dispose. PreFilterMessage looks for an F1 key message aimed at the
 * top-level window or one of its descendants and runs the same OnClick path.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace TelleRa.Help
{
	public class MFHelpButton : Button, IMessageFilter, IDisposable
	{
		[DllImport("user32", EntryPoint = "IsChild")]
		private static extern bool IsChild(IntPtr ParentHWND, IntPtr HWND);

		public MFHelpButton()
			: base()
		{
			this.Text = "&Help";
			this.UseCompatibleTextRendering = false;
			this.UseVisualStyleBackColor = false;
			base.BackColor = System.Drawing.SystemColors.Control;
			if (!DesignMode)
				Application.AddMessageFilter(this);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			try
			{
				// The owning form is passed only when the top-level control is a Form; help errors
				// are swallowed.
				if (this.TopLevelControl is System.Windows.Forms.Form)
					MFHelp.ShowHelp(helpID, (System.Windows.Forms.Form)TopLevelControl);
				else
					MFHelp.ShowHelp(helpID, null);
			}
			catch
			{
			}
		}

		private string helpID;
		public string HelpID
		{
			get
			{
				return helpID;
			}
			set
			{
				helpID = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Application.RemoveMessageFilter(this);
			base.Dispose(disposing);
		}

		public bool PreFilterMessage(ref Message m)
		{
			try
			{
				// Only this message code is examined; its WParam is compared with the F1 key code.
				// A hidden button, or one with no top-level control, lets the message pass.
				if (m.Msg == 257)
				{
					//user just pressed a key
					if (m.WParam.ToInt64() != System.Convert.ToInt64(Keys.F1)
						|| !this.Visible || this.TopLevelControl == null)
						return false;
					
					// IsChild matches any descendant window, so nested controls count. Returning
					// true consumes the key so it is not dispatched further.
					if (m.HWnd == this.TopLevelControl.Handle || IsChild(this.TopLevelControl.Handle, m.HWnd))
					{
						this.OnClick(null);
						return true;
					}
				}
			}
			catch
			{
			}
			return false;
		}
	}
}
