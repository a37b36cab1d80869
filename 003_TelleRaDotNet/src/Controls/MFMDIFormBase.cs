/*
 * Turns a form into an MDI container that, on load, finds its MdiClient child, clears that
 * client's sunken edge through user32 calls and hooks its Paint event. Each client repaint can
 * apply the desktop colorizer and background, then draws an optional centered image over it. The
 * CenterImage and UseDesktopStyling setters invalidate the client so changes show at once. Closing
 * the form drops the image and client references, after which setters and resizes no longer
 * trigger repaints.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    public class MFMDIFormBase : Form
    {
        #region Native methods

        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read and write the extended window
        /// style.
        /// </summary>
        const int GWL_EXSTYLE = -20;
        const int WS_EX_CLIENTEDGE = 0x00000200;
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_NOZORDER = 0x0004;
        const uint SWP_NOACTIVATE = 0x0010;
        const uint SWP_FRAMECHANGED = 0x0020; /* The frame changed: send WM_NCCALCSIZE */
        const uint SWP_NOOWNERZORDER = 0x0200; /* Don't do owner Z ordering */

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", ExactSpelling = true)]
        static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy,
                                        uint uFlags);
        #endregion

        /// <summary>
        /// Null until OnLoad finds the MdiClient and null again after the form closes, so members
        /// check it before use.
        /// </summary>
        MdiClient client;
        Bitmap centerImage = null;
        bool useDesktopStyle = true;

        public MFMDIFormBase()
        {
            InitializeComponent();
        }
        
        protected override void OnLoad(EventArgs e)
        {
            // The MdiClient exists because InitializeComponent sets IsMdiContainer; the loop stops
            // at the first one found.
            foreach (Control c in Controls)
            {
                if (c is MdiClient)
                {
                    client = (MdiClient)c;

                    client.Paint += new PaintEventHandler(client_Paint);

                    // Runtimes without these user32 entry points (Mono) keep the client's own border.
                    try
                    {
                    // Set the appropriate border according to style.
                    int style = GetWindowLong(client.Handle, GWL_EXSTYLE);
                    // With edge false, the else branch runs and the WS_EX_CLIENTEDGE bit is
                    // cleared.
                    bool edge = false;
                    if (edge)
                        style |= WS_EX_CLIENTEDGE;
                    else
                        style &= ~WS_EX_CLIENTEDGE;
                    
                    // Set the new style.
                    SetWindowLong(client.Handle, GWL_EXSTYLE, style);

                    // Refresh the window borders
                    SetWindowPos(client.Handle, IntPtr.Zero, 0, 0, 0, 0,
                        SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER
                        | SWP_NOOWNERZORDER | SWP_FRAMECHANGED);
                    }
                    catch (EntryPointNotFoundException)
                    {
                    }
                    break;
                }
            }

            // Runs before base.OnLoad raises the Load event, so Load handlers see controls already
            // colorized.
            DesktopUIColorizer.GetColorizer(this).ColorizeControls();

            base.OnLoad(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The base call comes first, so FormClosed handlers still see the image and client.
            base.OnFormClosed(e);
            centerImage = null;
            client = null;
        }

        void client_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                if (useDesktopStyle)
                {
                    DesktopUIColorizer.GetColorizer(this).ColorizeControls();
                    DesktopUI.Current.DrawBackground(client, e.Graphics);
                }
                // Drawn after the background so the image sits on top, centered on both axes
                // within the client rectangle.
                if (centerImage != null)
                {
                    UI.DrawPictureZoomed(e.Graphics, centerImage, client.ClientRectangle, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                }
            }
            catch
            {
                // Eat exceptions because this is not critical but can cause 
                // an infinite loop in the MDI class.
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize forces a client repaint only when an image is set and the client was found.
            if (centerImage != null && client != null)
                client.Invalidate();
        }

        public MdiClient MDIClient
        {
            get { return client; }
        }

        public Bitmap CenterImage
        {
            get { return centerImage; }
            set
            {
                centerImage = value;
                if (client != null)
                    client.Invalidate();
            }
        }

        public bool UseDesktopStyling
        {
            get { return useDesktopStyle; }
            set
            {
                // Skipping equal values avoids an unneeded client repaint.
                if (useDesktopStyle != value)
                {
                    useDesktopStyle = value;
                    if (client != null)
                        client.Invalidate();
                }
            }
        }
        #region Designer code

		protected override void Dispose(bool disposing) {
			// components is never assigned by InitializeComponent, so this guard normally skips
			// the call.
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		System.ComponentModel.IContainer components;

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // MFMDIFormBase
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(481, 368);
            this.IsMdiContainer = true;
            this.Name = "MFMDIFormBase";
            this.Text = "MFMDIFormBase";
            this.ResumeLayout(false);

        }
        #endregion

    }
}
