using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace TelleRa.DotNet.UserInterface
{
    /// <summary>
    /// The colours and replacement images of the desktop theme. Current is the theme in use;
    /// setting it gives a new UniqueID, which tells each DesktopUIColorizer to recolour its form.
    /// The default theme follows the system colours.
    /// </summary>
    public class DesktopUI
    {
        private static DesktopUI current = new DesktopUI();

        private string uniqueID = Guid.NewGuid().ToString();
        private Dictionary<string, Bitmap> images = new Dictionary<string, Bitmap>();

        /// <summary>
        /// An image a theme may replace: the name shown for it and the built-in bitmap.
        /// </summary>
        public class ToolImage
        {
            private string displayName;
            private Bitmap image;

            public ToolImage(string DisplayName, Bitmap Image)
            {
                displayName = DisplayName;
                image = Image;
            }

            public string DisplayName
            {
                get { return displayName; }
            }

            public Bitmap Image
            {
                get { return image; }
            }

            public override string ToString()
            {
                return displayName;
            }
        }

        public static DesktopUI Current
        {
            get { return current; }
            set
            {
                current = (value != null ? value : new DesktopUI());
                current.uniqueID = Guid.NewGuid().ToString();
            }
        }

        public string UniqueID
        {
            get { return uniqueID; }
        }

        #region Colours

        public Color DesktopBackStartColor = SystemColors.AppWorkspace;
        public Color DesktopBackEndColor = Color.Empty;
        public Color DialogBackStartColor = SystemColors.Control;
        public Color DialogBackEndColor = Color.Empty;
        public Color DialogTextColor = SystemColors.ControlText;
        public Color AlertTextColor = SystemColors.InfoText;
        public Color AlertBackgroundColor = SystemColors.Info;
        public Color MenuBackColor = SystemColors.MenuBar;
        public Color ToolbarBackColor = SystemColors.Control;

        public Color ButtonBackStartColor = SystemColors.Control;
        public Color ButtonBackEndColor = Color.Empty;
        public Color ButtonTextColor = SystemColors.ControlText;
        public bool ButtonFlatStyle = false;
        public Color ButtonFlatBorderColor = SystemColors.ControlDark;

        public Color TabActiveBackColor = SystemColors.Window;
        public Color TabActiveTextColor = SystemColors.ControlText;
        public Color TabActiveBorderColor = SystemColors.ControlDark;
        public Color TabInactiveBackColor = SystemColors.Control;
        public Color TabInactiveTextColor = SystemColors.ControlText;

        public Color TextEditBackColor = SystemColors.Window;
        public Color TextEditForeColor = SystemColors.WindowText;
        public Color TextEditBorderColor = SystemColors.ControlDark;
        public bool TextEditFlatStyle = false;

        public Color GridBackColor = SystemColors.Window;
        public Color GridTextColor = SystemColors.WindowText;
        public Color GridTextColorSecondary = SystemColors.GrayText;
        public Color GridTextColorTertiary = Color.DarkGray;
        public Color GridFixedBackColorStart = SystemColors.Control;
        public Color GridFixedBackColorEnd = Color.Empty;
        public Color GridFixedTextColor = SystemColors.ControlText;
        public Color GridLineColor = SystemColors.ControlLight;
        public Color GridFixedLineColor = SystemColors.ControlDark;
        public Color GridUnusedAreaColor = SystemColors.Window;
        public Color GridBorderColor = SystemColors.ControlDark;

        #endregion

        /// <summary>
        /// Replacement images of this theme, by the key the image is asked for under.
        /// </summary>
        public Dictionary<string, Bitmap> Images
        {
            get { return images; }
        }

        /// <summary>
        /// Fills the control's client area with the desktop background.
        /// </summary>
        public void DrawBackground(Control Control, Graphics Graphics)
        {
            UI.DrawVerticalGradient(Graphics, Control.ClientRectangle, DesktopBackStartColor, DesktopBackEndColor);
        }

        /// <summary>
        /// The theme's image for Key, or DefaultImage when the theme does not replace it.
        /// </summary>
        public Bitmap GetDisplayImage(string Key, Bitmap DefaultImage)
        {
            Bitmap image;
            if (Key != null && images.TryGetValue(Key, out image) && image != null)
                return image;
            return DefaultImage;
        }

        /// <summary>
        /// A control's image is looked up under "FormName.ControlName" (a form under its own name).
        /// </summary>
        public Bitmap GetDisplayImage(Control Control, Bitmap DefaultImage)
        {
            if (Control == null)
                return DefaultImage;
            Form form = Control.FindForm();
            string key = (form == null || form == Control) ? Control.Name : form.Name + "." + Control.Name;
            return GetDisplayImage(key, DefaultImage);
        }
    }
}
