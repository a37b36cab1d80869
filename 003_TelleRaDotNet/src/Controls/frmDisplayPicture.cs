/*
 * Shows one bitmap in a resizable window that closes on Escape. The client area is sized to the
 * picture plus a 10-pixel margin on each side, and OnPaint fits the picture inside that margin on
 * every resize.
 */
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls.Dialogs
{
	/// <summary>
	/// Shows a picture fitted to a sizable window, never enlarged past its own size.
	/// </summary>
	public class frmDisplayPicture : Form
	{
		private Bitmap picture;

		public frmDisplayPicture(Bitmap Picture)
		{
			picture = Picture;
			Text = "Picture";
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			MinimizeBox = false;
			KeyPreview = true;
			BackColor = SystemColors.ControlDark;
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);

			// The size is capped at three quarters of the primary working area. On a 1920x1040
			// area, a 400x300 picture gives 420x320, and a 2000x1000 picture gives 1440x780.
			Size screen = Screen.PrimaryScreen.WorkingArea.Size;
			if (picture != null)
				ClientSize = new Size(System.Math.Min(picture.Width + 20, screen.Width * 3 / 4), System.Math.Min(picture.Height + 20, screen.Height * 3 / 4));
			else
				ClientSize = new Size(320, 240);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				Close();
			base.OnKeyDown(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Rectangle area = ClientRectangle;
			area.Inflate(-10, -10);
			UI.DrawPictureZoomed(e.Graphics, picture, area, StringAlignment.Center, StringAlignment.Center, 1.0, true);
		}
	}
}
