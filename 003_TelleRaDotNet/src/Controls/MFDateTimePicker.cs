/*
 * Draws a date picker itself while it lacks focus and its BackColor is not the system Window
 * color, and leaves drawing to the native control otherwise. The custom paint uses the BackColor,
 * ForeColor and BorderColor kept in its own fields. It writes the text on the left and, unless
 * up-down mode is on, a square box at the right end. SetUserPaint switches the UserPaint style;
 * the BackColor setter and the focus handlers decide when.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet.UserInterface;
using System.ComponentModel;

namespace TelleRa.DotNet.Controls
{
	public class MFDateTimePicker: System.Windows.Forms.DateTimePicker
	{
		#region "Properties"
		
		private Color backColor = SystemColors.Window;
		[Browsable(true), DefaultValue(typeof(System.Drawing.Color), "Window"), Description("The back color when the control doesn't have focus.  If this is the system Window color no custom drawing is done when the control doesn't have focus.")]
		public override System.Drawing.Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				if (this.backColor != value)
				{
					this.backColor = value;
					// Custom painting is on only for a non-Window color while the control is not
					// both focused and enabled.
					if (this.backColor == SystemColors.Window)
						SetUserPaint(false);
					else if (this.Focused && this.Enabled)
						SetUserPaint(false);
					else
						SetUserPaint(true);

					this.Invalidate();
				}
			}
		}

		private Color foreColor = SystemColors.ControlText;
		[Browsable(true), DefaultValue(typeof(System.Drawing.Color), "ControlText"), Description("The fore color when the control doesn't have focus and the backcolor isn't the system window color.")]
		public override System.Drawing.Color ForeColor
		{
			get
			{
				return this.foreColor;
			}
			set
			{
				if (this.foreColor != value)
				{
					this.foreColor = value;
					this.Invalidate();
				}
			}
		}

		private Color borderColor = SystemColors.ControlDark;
		[Browsable(true), DefaultValue(typeof(System.Drawing.Color), "ControlDark"), Description("The border color when the control doesn't have focus and the backcolor isn't the system window color.")]
		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				if (this.borderColor != value)
				{
					this.borderColor = value;
					this.Invalidate();
				}
			}
		}

		#endregion

		#region "Painting"

		protected override void OnPaint(PaintEventArgs e)
		{
			// Disabled colors are derived from the stored back and fore colors through UI helpers.
			Color BackColor = this.Enabled ? this.backColor : UI.GetDisabledControlBackColor(this.backColor);
			Color ForeColor = this.Enabled ? this.foreColor : UI.GetDisabledControlForeColor(this.backColor, this.foreColor);

			e.Graphics.FillRectangle(GraphicCache.GetBrush(BackColor), this.ClientRectangle);

			// The button is a square as tall as the control at its right end, and the text gets
			// the rest; a 120x22 control gives text width 98 and a button at x=98.
			Rectangle TextRect = new Rectangle(0, 0, this.Width - this.Height, this.Height);
			Rectangle ButtonRect = new Rectangle(this.Width - this.Height, 0, this.Height, this.Height);

			TextRenderer.DrawText(e.Graphics, this.Text, this.Font, TextRect, ForeColor, BackColor, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			if (!this.ShowUpDown)
			{
				// The button is drawn into an off-screen bitmap cleared to the back color, then
				// copied into place.
				using (Bitmap BitmapBuffer = new Bitmap(ButtonRect.Width, ButtonRect.Height))
				{
					using (Graphics BufferGraphics = Graphics.FromImage(BitmapBuffer))
					{
						BufferGraphics.Clear(BackColor);
						this.DrawCalendarButton(BufferGraphics, new Rectangle(0, 0, ButtonRect.Width, ButtonRect.Height), ForeColor);
					}
					e.Graphics.DrawImage(BitmapBuffer, ButtonRect);

				}
			}

			using (Pen BorderPen = new Pen(this.borderColor))
			{
				e.Graphics.DrawRectangle(BorderPen, 0, 0, this.Width - 1, this.Height - 1);
			}
		}

		private void DrawCalendarButton(Graphics Graphics, Rectangle ButtonRect, Color ForeColor)
		{
			// Shrinks the box 3 pixels on each side horizontally and 4 vertically (22x22 becomes
			// 16x14). It is then drawn as a faint fill, an outline and two extra lines under the
			// top edge.
			ButtonRect.Inflate(-3, -4);
			using(Brush TopBrush = new SolidBrush(Color.FromArgb(64, ForeColor)))
			{
				Graphics.FillRectangle(TopBrush, ButtonRect);

				using (Pen DrawPen = new Pen(ForeColor))
				{
					Graphics.DrawRectangle(DrawPen, new Rectangle(ButtonRect.Left, ButtonRect.Top, ButtonRect.Width - 1, ButtonRect.Height - 1));
					Graphics.DrawLine(DrawPen, ButtonRect.Left, ButtonRect.Top + 1, ButtonRect.Right - 1, ButtonRect.Top + 1);
					Graphics.DrawLine(DrawPen, ButtonRect.Left, ButtonRect.Top + 2, ButtonRect.Right - 1, ButtonRect.Top + 2);
				}
			}
		}
		
		protected override void OnGotFocus(EventArgs e)
		{
			// Native painting is restored before the base handler runs, so the focused control
			// draws its own editing visuals.
			SetUserPaint(false);
			base.OnGotFocus(e);
		}
		
		protected override void OnLostFocus(EventArgs e)
		{
			// On losing focus, custom painting resumes only for a non-Window back color.
			if (this.backColor != SystemColors.Window)
				SetUserPaint(true);
			
			base.OnLostFocus(e);
		}
		
		private void SetUserPaint(bool On)
		{
			if (On)
			{
				this.SetStyle(ControlStyles.UserPaint, true);
			}
			else
			{
				this.SetStyle(ControlStyles.UserPaint, false);
				// Only the switch back to native painting reassigns the font; turning custom
				// painting on leaves it alone.
				this.Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size, this.Font.Style);
			}
		}
		
		#endregion
	}
}
