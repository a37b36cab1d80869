using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet
{
    /// <summary>
    /// A message box that can offer "don't tell me this again" (remembered in the user's
    /// preferences under the warning's id) and a web link below the text.
    /// </summary>
    public class MFMessageBox : Form
    {
        private CheckBox chkDisable;

        private MFMessageBox(string Text, MessageBoxButtons Buttons, MessageBoxIcon Icon, string Title, string DisableWarningMessage, string WebLinkLabel, string WebLinkTargetURL)
        {
            this.Text = Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoScaleMode = AutoScaleMode.Font;
            Font = SystemFonts.MessageBoxFont;

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.AutoSize = true;
            layout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            layout.ColumnCount = 2;
            layout.Padding = new Padding(10);
            layout.Location = new Point(0, 0);

            PictureBox pic = new PictureBox();
            pic.Size = new Size(32, 32);
            pic.Margin = new Padding(0, 0, 10, 0);
            Icon icon = GetSystemIcon(Icon);
            if (icon != null)
                pic.Image = icon.ToBitmap();
            layout.Controls.Add(pic, 0, 0);

            Label lbl = new Label();
            lbl.AutoSize = true;
            // A height of 0 means no height limit, so the text wraps at 420 px and grows downward.
            lbl.MaximumSize = new Size(420, 0);
            lbl.Text = Text;
            lbl.Margin = new Padding(0, 6, 0, 10);
            layout.Controls.Add(lbl, 1, 0);

            if (WebLinkLabel != null && WebLinkLabel.Length > 0)
            {
                LinkLabel link = new LinkLabel();
                link.AutoSize = true;
                link.Text = WebLinkLabel;
                link.Margin = new Padding(0, 0, 0, 10);
                link.LinkClicked += delegate
                {
                    // With no target URL, clicking the link does nothing.
                    if (WebLinkTargetURL != null && WebLinkTargetURL.Length > 0)
                        System.Diagnostics.Process.Start(WebLinkTargetURL);
                };
                layout.Controls.Add(link, 1, layout.RowCount++);
            }

            if (DisableWarningMessage != null)
            {
                chkDisable = new CheckBox();
                chkDisable.AutoSize = true;
                chkDisable.Text = DisableWarningMessage;
                layout.Controls.Add(chkDisable, 1, layout.RowCount++);
            }

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Fill;
            layout.Controls.Add(buttons, 0, layout.RowCount++);
            layout.SetColumnSpan(buttons, 2);

            DialogResult[] results;
            switch (Buttons)
            {
                case MessageBoxButtons.OKCancel: results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
                case MessageBoxButtons.AbortRetryIgnore: results = new DialogResult[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }; break;
                case MessageBoxButtons.YesNoCancel: results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
                case MessageBoxButtons.YesNo: results = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
                case MessageBoxButtons.RetryCancel: results = new DialogResult[] { DialogResult.Retry, DialogResult.Cancel }; break;
                default: results = new DialogResult[] { DialogResult.OK }; break;
            }
            // Added right to left, so the last result is added first.
            for (int i = results.Length - 1; i >= 0; i--)
            {
                Button b = new Button();
                // The button text is the result's name with its first letter as mnemonic, e.g.
                // "&Retry".
                b.Text = "&" + results[i].ToString();
                b.DialogResult = results[i];
                buttons.Controls.Add(b);
                // The first result (OK, Yes, Abort or Retry) answers Enter.
                if (i == 0)
                    AcceptButton = b;
                // The loop runs from last to first, so for YesNoCancel No is assigned after Cancel
                // and Escape answers No. A single button answers both Enter and Escape.
                if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No || results.Length == 1)
                    CancelButton = b;
            }

            Controls.Add(layout);
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
        }

        private static Icon GetSystemIcon(MessageBoxIcon Icon)
        {
            switch (Icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }

        /// <summary>
        /// Shows the message and returns the button chosen. A warning the user has switched off
        /// (DisableWarningID with a UserConnection) is not shown and answers OK; the check box to
        /// switch it off is offered only then.
        /// </summary>
        public static DialogResult ShowDialog(IWin32Window Owner, string Text, MessageBoxButtons Buttons, MessageBoxIcon Icon, string Title, string DisableWarningID, DBConnection UserConnection, string DisableWarningMessage, string WebLinkLabel = null, string WebLinkTargetURL = null)
        {
            bool canDisable = DisableWarningID != null && UserConnection != null;
            // Preference key per warning, e.g. id "SAVE" gives "DISABLEWARNING_SAVE".
            string setting = "DISABLEWARNING_" + DisableWarningID;
            // A switched-off warning answers OK whatever buttons were asked for.
            if (canDisable && UserConnection.UserPreferences.GetSetting<bool>(setting, false))
                return DialogResult.OK;

            // The check box is created exactly when canDisable is true, and a null message gets
            // the default text, so chkDisable exists whenever it is read below.
            using (MFMessageBox box = new MFMessageBox(Text, Buttons, Icon, Title, canDisable ? (DisableWarningMessage != null ? DisableWarningMessage : "&Don't tell me this again") : null, WebLinkLabel, WebLinkTargetURL))
            {
                DialogResult result = (Owner != null ? box.ShowDialog(Owner) : box.ShowDialog());
                // The choice is stored whichever button closed the box.
                if (canDisable && box.chkDisable.Checked)
                    UserConnection.UserPreferences.SetSetting(setting, true);
                return result;
            }
        }
    }
}
