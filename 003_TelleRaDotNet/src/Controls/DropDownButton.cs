/*
 * Paints a drop-down arrow at the right of a standard button and, when AutoSize is on, sizes the
 * button to fit its text plus that arrow. OnPaint draws the cached arrow image into a square inset
 * by 1/32 inch, at half opacity while the button is disabled. GetAutoSize measures the text, and
 * both GetPreferredSize and SetBoundsCore take their size from it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls {
	public class DropDownButton : Button { 
		/// <summary>
		/// Shared by every instance and created on the first disabled paint. Its color matrix is
		/// the identity except Matrix33, so only the arrow's alpha is scaled, by one half.
		/// </summary>
		private static ImageAttributes attrTransparent;

		#region Overrideen Events

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Bitmap imgArrow = GraphicCache.ImageDropDownArrow;
			Rectangle rctImage = this.ClientRectangle;
			// At 96 DPI the inset is 96 × 0.03125 = 3 pixels on each side.
			rctImage.Inflate(-Convert.ToInt32(UI.CurrentDPI.Width * 0.03125), -Convert.ToInt32(UI.CurrentDPI.Width* 0.03125));
			rctImage = UI.CalculateZoomedRect(rctImage, rctImage.Height, rctImage.Height, StringAlignment.Far, StringAlignment.Center, 1f);
			
			if (!this.Enabled) {
				if (attrTransparent == null) {
					attrTransparent = new ImageAttributes();
					ColorMatrix cmxGray = new ColorMatrix();
					cmxGray.Matrix33 = 0.5f;
					attrTransparent.SetColorMatrix(cmxGray);
				}
				e.Graphics.DrawImage(imgArrow, rctImage, 0, 0, imgArrow.Width, imgArrow.Height, GraphicsUnit.Pixel, attrTransparent);
			} else {
				e.Graphics.DrawImage(imgArrow, rctImage, 0, 0, imgArrow.Width, imgArrow.Height, GraphicsUnit.Pixel, null);
			}
		}

		#endregion

		#region Internal Procedures

		/// <summary>
		/// SetBounds with BoundsSpecified.Size passes through SetBoundsCore below, which replaces
		/// the unchanged width and height with the measured size.
		/// </summary>
		private void ResizeForAutoSize() {
			if (this.AutoSize) {
				this.SetBounds(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.Size);
			}
		}

		/// <summary>
		/// At 96 DPI, text measured as 50 × 13 gives 50 + 3 + 24 = 77 wide and 13 + 8 = 21 high.
		/// Convert.ToInt32 rounds to the nearest integer.
		/// </summary>
		private Size GetAutoSize() {
			Size objSize = new Size();
			using (Graphics grDraw = this.CreateGraphics()) {
				SizeF objFloatSize = grDraw.MeasureString(this.Text, this.Font);

				double dblWidth = objFloatSize.Width;
				// add about .03 inch of white space plus the drop down arrow width (about .25 inch)
				dblWidth = dblWidth + (UI.CurrentDPI.Width * 0.03125d);
				dblWidth = dblWidth + (UI.CurrentDPI.Width * 0.25d);

				objSize = new Size(Convert.ToInt32(dblWidth), Convert.ToInt32(objFloatSize.Height + 8f));
			}
			return objSize;
		}

		#endregion

		#region Overridden Procedures

		/// <summary>
		/// The proposed size is ignored, so layout always gets the text-based size.
		/// </summary>
		public override Size GetPreferredSize(Size ProposedSize) {
			return GetAutoSize();
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified) {
			// The size is replaced only when the call sets the size, so a call that only moves the
			// button keeps the caller's x and y.
			if (this.AutoSize && ((specified & BoundsSpecified.Size) != 0)) {
				Size objSize = GetAutoSize();
				width = objSize.Width;
				height = objSize.Height;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}
		#endregion

	}
}
