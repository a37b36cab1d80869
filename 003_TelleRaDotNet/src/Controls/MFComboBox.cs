/*
 * Paints its own one-pixel border and drop-down button over a standard combo box unless both
 * UseSystemBorder and UseSystemButton are true. Painting runs in WndProc after the system paint
 * has drawn, and mouse hover messages are consumed so the system button does not redraw itself.
 * When disabled, the box switches to an owner-drawn drop-down list so OnDrawItem can draw the edit
 * area in disabled colors; the original style, draw mode and free text are saved and restored when
 * it is enabled again. Property setters and resizes only invalidate, leaving the actual drawing to
 * the paint path.
 */
#pragma warning disable 1591

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	public class MFComboBox : ComboBox
	{
		private Color borderColor = SystemColors.ControlDark;
		private Color buttonColor = SystemColors.Control;
		private Color arrowColor = SystemColors.ControlText;
		private bool systemBorder = false;
		private bool showFocus = false;
		private bool systemButton = false;

		/// <summary>
		/// Width of the custom button area, taken from the system scroll arrow width when the
		/// control is created.
		/// </summary>
		private int buttonWidth = SystemInformation.HorizontalScrollBarArrowWidth;
		/// <summary>
		/// Last width that caused a frame invalidation in OnResize, so only width changes trigger
		/// one.
		/// </summary>
		private int lastWidth = 0;

		/// <summary>
		/// Saved by OnEnabledChanged when the control is disabled and restored when it is enabled
		/// again.
		/// </summary>
		private DrawMode origDrawMode;
		private ComboBoxStyle origComboStyle;
		private string origText;

		#region Properties

		[
		Description("The border color of the combo box.  If ControlDark system color, the default system coloring is left in place."),
		DefaultValue(typeof(Color), "ControlDark"),
		Browsable(true)
		]
		public Color BorderColor
		{
			get
			{
				return borderColor;
			}
			set
			{
				if (borderColor != value)
				{
					borderColor = value;
					this.Invalidate();
				}
			}
		}

		[
		Description("If true, the standard focus border is drawn inside the combo when the control has focus or is disabled.  If false, the ugly focus border isn't drawn."),
		DefaultValue(false),
		Browsable(true)
		]
		public bool ShowFocus
		{
			get
			{
				return this.showFocus;
			}
			set
			{
				showFocus = value;
				if (showFocus == true)
					this.Invalidate();
			}
		}

		[
		Description("If true, the system button isn't drawn over.  If false, the button area is drawn over using the button and arrow colors."),
		DefaultValue(false),
		Browsable(true)
		]
		public bool UseSystemButton
		{
			get
			{
				return systemButton;
			}
			set
			{
				if (systemButton != value)
				{
					systemButton = value;
					this.Invalidate();
				}
			}
		}

		[
		Description("If true, the system borders aren't drawn over.  If false, the border areas are drawn over using the border color and show focus settings."),
		DefaultValue(false),
		Browsable(true)
		]
		public  bool UseSystemBorder
		{
			get
			{
				return systemBorder;
			}
			set
			{
				if (systemBorder != value)
				{
					systemBorder = value;
					this.Invalidate();
				}
			}
		}

		[
		Description("The button color to use if UseSystemButton is false."),
		DefaultValue(typeof(Color), "Control"),
		Browsable(true)]
		public Color ButtonColor
		{
			get
			{
				return buttonColor;
			}
			set
			{
				if (buttonColor != value)
				{
					buttonColor = value;
                    if (systemButton == false)
						this.Invalidate();
				}
			}
		}

		[
		Description("The arrow color to use if UseSystemButton if false."),
		DefaultValue(typeof(Color), "ControlText"),
		Browsable(true)]
		public Color ArrowColor
		{
			get
			{
				return arrowColor;
			}
			set
			{
				if (arrowColor != value)
				{
					arrowColor = value;
                    if (systemButton == false)
						this.Invalidate();
				}
			}
		}

		#endregion

		#region IMPLEMENTATION

		/// <summary>
		/// The flag is true whenever either the border or the button is custom drawn, and every
		/// custom branch below depends on it; with both system settings on, all messages go
		/// straight to the base handler.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			bool requiresRedraw = false;
			if (this.systemBorder == false || this.systemButton == false)
				requiresRedraw = true;

			if (requiresRedraw == true && m.Msg == 0xF) // WM_PAINT
			{
				using (Graphics g = Graphics.FromHwnd(this.Handle))
				{
					// The interior ring uses the back color, or its disabled variant, so it blends
					// the system 3D edge into the background; with ShowFocus on and focus inside,
					// it takes the border color instead.
					Color decorationColor = (this.Enabled == true) ? this.BackColor : UI.GetDisabledControlBackColor(this.BackColor);
					if (this.ShowFocus == true && this.ContainsFocus == true)
						decorationColor = borderColor;

					if (this.systemBorder == false)
					{
						using (Pen borderPen = new Pen(this.borderColor, 1))
						using (Pen interiorPen = new Pen(decorationColor, 2))
						{
							// The base paint runs first so the border and ring are drawn over the
							// system rendering rather than under it.
							base.WndProc(ref m);
							g.DrawRectangle(borderPen, 0, 0, this.Width-1, this.Height-1);
							// The two-pixel ring stops buttonWidth short of the right edge, so it
							// does not overlap the button area drawn next.
							g.DrawRectangle(interiorPen, 2, 2, this.Width-buttonWidth - 4, this.Height - 4);
						}
					}

					if (this.systemButton == false)
					{
						// The base handler runs here only while m.Result is still zero, before the
						// button is drawn over the right edge inside the border.
						if (m.Result == System.IntPtr.Zero)
							base.WndProc(ref m);

						this.DrawComboButton(g, buttonColor, arrowColor, new Rectangle(this.Width-buttonWidth - 1, 1, buttonWidth, this.Height - 2));
					}
				}
			}
			else if (requiresRedraw == true && (m.Msg == 0x200 || m.Msg == 0x2A3 || m.Msg == 0x2A1)) // WM_MOUSEMOVE, WM_MOUSELEAVE, WM_MOUSEHOVER
			{
				// Don't do anything to prevent the glyph from changing...
				m.Result = (System.IntPtr)1;
				return;
			}
			else if (requiresRedraw == true && m.Msg == 0x210 && (m.WParam == (System.IntPtr)0x200 || m.WParam == (System.IntPtr)0x2A3 || m.WParam == (System.IntPtr)0x2A1))
			{
				// Don't do anything to prevent the glyph from changing...
				m.Result = (System.IntPtr)1;
				return;
			}
			else
			{
				base.WndProc(ref m);
			}
		}

		/// <summary>
		/// Fills the button rectangle and draws a centered down arrow. Disabled state uses the
		/// disabled variant of the button color and the arrow color at half alpha (128).
		/// </summary>
		private void DrawComboButton(Graphics Graphics, Color ButtonColor, Color ArrowColor, Rectangle ComboButtonRect)
		{
			Color glyphColor = ArrowColor;
			Color bkColor = ButtonColor;

			if (this.Enabled == false)
			{
				bkColor = UI.GetDisabledControlBackColor(ButtonColor);
				glyphColor = Color.FromArgb(128, glyphColor);
			}

			Graphics.FillRectangle(GraphicCache.GetBrush(bkColor), ComboButtonRect);

			int glyphWidth = 7;
			int glyphHeight = 4;
			// Centers a 7 by 4 glyph; for a 17 by 20 button at left 0 and top 1 the glyph starts
			// at x 0 + (8 - 3) = 5 and y 1 + 10 - 2 = 9.
			Rectangle glyphRect = new Rectangle(ComboButtonRect.Left + (ComboButtonRect.Width / 2 - glyphWidth / 2),
												ComboButtonRect.Top + ComboButtonRect.Height / 2 - glyphHeight / 2,
												glyphWidth, glyphHeight);
			using (Bitmap glyph = new Bitmap(glyphRect.Width, glyphRect.Height))
			{
				using (Graphics g = Graphics.FromImage(glyph))
				{
					g.Clear(bkColor);
					Rectangle rect = new Rectangle(0,0,glyphRect.Width, 1);
					using (SolidBrush glyphBrush = new SolidBrush(glyphColor))
					{
						// Each row is one pixel lower and one pixel narrower on each side, giving
						// rows 7, 5, 3 and 1 pixels wide, which form a downward triangle.
						for (int glyphCount=0; glyphCount < glyphHeight; glyphCount++)
						{
							g.FillRectangle(glyphBrush, rect);
							rect.Inflate(-1,0);
							rect.Offset(0,1);
						}
					}
				}
				Graphics.DrawImage(glyph, glyphRect);
			}
		}

		protected override void OnEnabledChanged(System.EventArgs e)
		{
			base.OnEnabledChanged(e);
			if (this.Enabled == false)
			{
				// Free text is kept only when nothing is selected; with a selection the item text
				// is redrawn from the selection, so an empty string is stored.
				this.origText = (this.SelectedIndex != -1) ? "" : this.Text;
				this.origDrawMode = this.DrawMode;
				this.origComboStyle = this.DropDownStyle;

				// Owner drawing with a drop-down list style routes the edit area through
				// OnDrawItem, where the disabled colors are applied.
				this.DrawMode = DrawMode.OwnerDrawFixed;
				this.DropDownStyle = ComboBoxStyle.DropDownList;
			}
			else
			{
				this.DropDownStyle = this.origComboStyle;
				this.DrawMode = this.origDrawMode;
				// Typed text is put back only when there is still no selection after the style is
				// restored.
				if (this.SelectedIndex == -1)
					this.Text = origText;
			}

			MFTextBox.InvalidateFrame(this);
			this.Invalidate(true);
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// Custom disabled drawing applies only to the edit portion, only while disabled, and
			// only when the box was originally in normal draw mode; other cases go to the base
			// handler.
			if ((e.State.HasFlag(DrawItemState.ComboBoxEdit) == true) && (this.origDrawMode == DrawMode.Normal) && (this.Enabled == false))
			{
				Color foreColor = UI.GetDisabledControlForeColor(this.BackColor, this.ForeColor);
				Color backColor = UI.GetDisabledControlBackColor(this.BackColor);
				TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;
				if (this.RightToLeft == RightToLeft.Yes)
					flags = flags | TextFormatFlags.RightToLeft;

				e.Graphics.Clear(backColor);
				// Shows the selected item's text or, with no selection, the free text saved when
				// the control was disabled.
				string text = (this.SelectedIndex != -1) ? this.Text : this.origText;
				TextRenderer.DrawText(e.Graphics, text, this.Font, e.Bounds, foreColor, backColor, flags);
			}
			else
				base.OnDrawItem(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			bool requiresRedraw = false;
			if (this.systemBorder == false || this.systemButton == false)
				requiresRedraw = true;

			// The frame is invalidated only when custom drawing is active and the width actually
			// changed, because the border and button positions depend on the width.
			if (requiresRedraw == true && this.lastWidth != this.Width)
			{
				this.lastWidth = this.Width;
				MFTextBox.InvalidateFrame(this);
			}
		}

		#endregion

	}
}
