using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.UserInterface
{
    /// <summary>
    /// Helpers for dialogs: the themed background, the form icon and the per-user window placement.
    /// </summary>
    public static class FormUI
    {
        private const string SettingsKey = @"Software\TelleRa\FormSettings";

        /// <summary>
        /// Paints the dialog background of the current desktop theme over the form's client area.
        /// </summary>
        public static void DrawBackground(Form Form, Graphics Graphics)
        {
            DesktopUI ui = DesktopUI.Current;
            UI.DrawVerticalGradient(Graphics, Form.ClientRectangle, ui.DialogBackStartColor, ui.DialogBackEndColor);
        }

        /// <summary>
        /// Paints, in Control's coordinates, what its parent shows behind it: the themed dialog
        /// background for a form, else the parent's own colour.
        /// </summary>
        public static void DrawBackgroundOfParent(Control Control, Graphics Graphics)
        {
            Control parent = Control.Parent;
            if (parent == null)
                return;
            if (parent is Form)
            {
                GraphicsState state = Graphics.Save();
                Graphics.TranslateTransform(-Control.Left, -Control.Top);
                DrawBackground((Form)parent, Graphics);
                Graphics.Restore(state);
            }
            else if (parent.BackColor.A == 255 || parent.Parent == null)
                Graphics.FillRectangle(GraphicCache.GetBrush(parent.BackColor.A == 255 ? parent.BackColor : SystemColors.Control), Control.ClientRectangle);
            else
            {
                GraphicsState state = Graphics.Save();
                Graphics.TranslateTransform(-Control.Left, -Control.Top);
                DrawBackgroundOfParent(parent, Graphics);
                Graphics.Restore(state);
                Graphics.FillRectangle(GraphicCache.GetBrush(parent.BackColor), Control.ClientRectangle);
            }
        }

        public static void SetFormIcon(Form Form, Bitmap Image)
        {
            using (Bitmap b = new Bitmap(Image, new Size(32, 32)))
            {
                Form.Icon = Icon.FromHandle(b.GetHicon());
            }
        }

        /// <summary>
        /// Stores the form's position, size and state for the user, under the form's name.
        /// </summary>
        public static void SaveFormSettings(string UserLogin, Form Form)
        {
            Rectangle bounds = (Form.WindowState == FormWindowState.Normal ? Form.Bounds : Form.RestoreBounds);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey + "\\" + UserLogin))
            {
                key.SetValue(Form.Name, bounds.Left + "," + bounds.Top + "," + bounds.Width + "," + bounds.Height + "," + (int)Form.WindowState);
            }
        }

        /// <summary>
        /// Puts the form where SaveFormSettings left it, as long as that place is on a screen; the
        /// size is kept for fixed-size forms.
        /// </summary>
        public static void RetrieveFormSettings(string UserLogin, Form Form)
        {
            string value;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SettingsKey + "\\" + UserLogin))
            {
                if (key == null)
                    return;
                value = key.GetValue(Form.Name) as string;
            }
            if (value == null)
                return;

            string[] parts = value.Split(',');
            if (parts.Length != 5)
                return;
            Rectangle bounds = new Rectangle(Convert.ToInt32(parts[0]), Convert.ToInt32(parts[1]), Convert.ToInt32(parts[2]), Convert.ToInt32(parts[3]));
            if (Form.FormBorderStyle != FormBorderStyle.Sizable && Form.FormBorderStyle != FormBorderStyle.SizableToolWindow)
                bounds.Size = Form.Size;
            if (!Screen.GetWorkingArea(bounds).IntersectsWith(bounds))
                return;

            // Windows holds the bounds within the form's MaximumSize, Mono does not: without this a
            // form collapsed in its Load (the step editor) took the stored expanded height.
            if (Form.MaximumSize.Width > 0)
                bounds.Width = Math.Min(bounds.Width, Form.MaximumSize.Width);
            if (Form.MaximumSize.Height > 0)
                bounds.Height = Math.Min(bounds.Height, Form.MaximumSize.Height);

            Form.StartPosition = FormStartPosition.Manual;
            Form.Bounds = bounds;
            if ((FormWindowState)Convert.ToInt32(parts[4]) == FormWindowState.Maximized)
                Form.WindowState = FormWindowState.Maximized;
        }
    }
}
