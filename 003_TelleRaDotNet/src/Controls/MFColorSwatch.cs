/*
 * Shows one color as a clickable swatch and lets the user change it through a shared popup picker,
 * a right-click Copy/Paste menu, or Enter while the swatch is highlighted. Every change from the
 * user goes through ColorValue, which adjusts the value to fit AllowColorTransparency and
 * AllowColorEmpty, repaints, and raises ColorChanged. Painting is done by the public static
 * DrawSwatch, which takes everything it needs as parameters. It draws a checkerboard under partly
 * transparent colors and an image for empty ones. The picker, tooltip and context menu are static
 * and shared by every swatch, and the menu's Tag records which swatch opened it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel;

namespace TelleRa.DotNet.Controls
{
	public class MFColorSwatch: System.Windows.Forms.Control
	{
		#region "Properties"
		
		private bool allowTransparent = true;
		[Description("If true, transparent will be selectable as a valid color.  If false, a transparent selection will be converted to white."), DefaultValue(true), Browsable(true)]
		public bool AllowColorTransparency
		{
			get
			{
				return allowTransparent;
			}
			set
			{
				if (allowTransparent != value)
				{
					allowTransparent = value;
					// Turning transparency off fixes the current color at once. Empty (alpha 0)
					// and fully Transparent become White; any other translucent color keeps its
					// RGB at full alpha, so ARGB(128,200,0,0) becomes (255,200,0,0). The field is
					// written directly, so ColorChanged is not raised.
					if (!allowTransparent && this.color.A < 255)
					{
						if (this.color == Color.Transparent || this.color.IsEmpty)
						{
							this.color = Color.White;
						}
						else
						{
							this.color = Color.FromArgb(255, this.color);
						}
						this.Invalidate();
					}
				}
			}
		}
		
		private bool allowEmpty = true;
		[Description("If true, empty will be allowed as a valid color.  If false, an empty color will be converted to white."), DefaultValue(true), Browsable(true)]
		public bool AllowColorEmpty
		{
			get
			{
				return allowEmpty;
			}
			set
			{
				if (allowEmpty != value)
				{
					allowEmpty = value;
					// Like the transparency setter, this writes the field directly and does not
					// raise ColorChanged.
					if (!allowEmpty && this.color.IsEmpty)
					{
						this.color = Color.White;
						this.Invalidate();
					}
				}
			}
		}

		private Color color = Color.Empty;
		[Description("The color value to display."), Browsable(true)]
        public Color ColorValue
		{
			get
			{
				return this.color;
			}
			set
			{
				// Color equality also compares the known-color name, so a named color and the same
				// ARGB value count as a change.
				if (this.color != value)
				{
					this.color = value;
					// && binds tighter than ||, so White is used for exactly Transparent when
					// transparency is off, or for Empty when empty is off. With empty allowed and
					// transparency off, Empty fails both tests (its IsEmpty blocks the else
					// branch) and is kept.
					if (!allowTransparent && (this.color == Color.Transparent)
						|| (!allowEmpty && this.color.IsEmpty))
					{
						this.color = Color.White;
					}
					else if (!allowTransparent && !color.IsEmpty && this.color.A < 255)
					{
						this.color = Color.FromArgb(255, this.color);
					}
					this.Invalidate();
					// Handlers get the adjusted color, not the value passed in; an exception from
					// a handler is discarded, and handlers after it in the list are not called.
					if (fColorChanged != null)
					{
						try
						{
							fColorChanged(this.color);
						}
						catch { }
					}
				}
			}
		}

		private string tooltipText = "";
		[Browsable(true), DefaultValue(""), Description("If specified, this description will be prepended to the color information when the user hovers over the swatch.")]
		public string TooltipText
		{
			get
			{
				return tooltipText;
			}
			set
			{
				tooltipText = value;
			}
		}
		
		/// <summary>
		/// Highlight flag, set by mouse enter or focus, passed to DrawSwatch as its Focused
		/// argument.
		/// </summary>
		private bool isOver;
		private bool autoSize;
		
		#endregion

		#region "Events"
		
		public delegate void ColorChangedEventHandler(Color NewColor);
		private ColorChangedEventHandler fColorChanged;
		
		/// <summary>
		/// Both accessors build a new handler list from the current one and store it only if the
		/// field is still unchanged, retrying otherwise, so concurrent subscriptions are not lost.
		/// </summary>
		public event ColorChangedEventHandler ColorChanged
		{
			add
			{
				ColorChangedEventHandler previous = fColorChanged;
				ColorChangedEventHandler current;
				do
				{
					current = previous;
					ColorChangedEventHandler updated = (ColorChangedEventHandler)Delegate.Combine(current, value);
					previous = System.Threading.Interlocked.CompareExchange(ref fColorChanged, updated, current);
				}
				while (previous != current);
			}
			remove
			{
				ColorChangedEventHandler previous = fColorChanged;
				ColorChangedEventHandler current;
				do
				{
					current = previous;
					ColorChangedEventHandler updated = (ColorChangedEventHandler)Delegate.Remove(current, value);
					previous = System.Threading.Interlocked.CompareExchange(ref fColorChanged, updated, current);
				}
				while (previous != current);
			}
		}
		
		#endregion
		
		#region "Construction/Destruction"
		
		/// <summary>
		/// With Opaque and AllPaintingInWmPaint the background is never erased, so DrawSwatch must
		/// cover the whole client area. Selectable lets the swatch take focus for the Enter key.
		/// </summary>
		public MFColorSwatch()
			: base()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.Opaque, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.Selectable, true);
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
		}
		
		#endregion

		#region "AutoSize"

		[Browsable(true), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override bool AutoSize
		{
			get
			{
				return this.autoSize;
			}
			set
			{
				if (this.autoSize != value)
				{
					this.autoSize = value;
					if (this.autoSize)
					{
						this.Size = this.GetPreferredSize(Size.Empty);
					}
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// While auto-sizing, every resize snaps back to the preferred size and base.OnResize
			// is skipped, so the Resize event is not raised from here.
			if (this.autoSize)
			{
				this.Size = this.GetPreferredSize(Size.Empty);
			}
			else
			{
				base.OnResize(e);
			}
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			if (this.autoSize)
			{
				// A square a quarter of the DPI value plus 2 pixels, e.g. 96 gives 26x26.
				int size = Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Width * 0.25) + 2;
				return new Size(size, size);
			}
			else
			{
				return base.GetPreferredSize(proposedSize);
			}
		}
		
		#endregion
		
		#region "Painting"

		protected override void OnPaint(PaintEventArgs e)
		{
			DrawSwatch(e.Graphics, this.color, this.ClientRectangle, this.isOver);
		}
		
		/// <summary>
		/// Layers are drawn in order: a white base (plus an image for Empty, or a checkerboard for
		/// translucent colors), the color itself, the border, then a focus rectangle. Any drawing
		/// exception is swallowed.
		/// </summary>
		public static void DrawSwatch(Graphics Graphics, Color Color, Rectangle DisplayRectangle, bool Focused)
		{
			try
			{
				if (Color.IsEmpty)
				{
					Graphics.FillRectangle(TelleRa.DotNet.Controls.GraphicCache.GetBrush(Color.White), DisplayRectangle);
					TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(Graphics, GraphicCache.ImageEmpty, DisplayRectangle, StringAlignment.Center, StringAlignment.Center, 1, false);
				}
				else if (Color.A < 255)
				{
					Graphics.FillRectangle(TelleRa.DotNet.Controls.GraphicCache.GetBrush(Color.White), DisplayRectangle);

					// The checkerboard area sits one pixel inside the border.
					Rectangle Tile = new Rectangle(DisplayRectangle.Left + 1, DisplayRectangle.Top + 1, DisplayRectangle.Width - 2, DisplayRectangle.Height - 2);

					// Tiles are an eighth of the DPI value, halved when two rows would not fit. At
					// 96 with a 10-pixel-high area, 12*2 > 10, so 6 is used.
					int TileSize = Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Height * 0.125);
					if ((TileSize * 2) > Tile.Height)
						TileSize = Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Height * 0.0625);

					//have to clip rendering within the tile requirements
					System.Drawing.Region OldClip = Graphics.Clip;
					try
					{
						// Clipping stops partial tiles at the right and bottom edges from spilling
						// onto the border.
						Graphics.Clip = new Region(Tile);

						Rectangle CurrentTile = new Rectangle(Tile.Left, Tile.Top, TileSize, TileSize);
						using (SolidBrush TileBrush = new SolidBrush(Color.Gainsboro))
						{

							int Row = 0;
							// Each row starts at the left edge and fills every other cell, with
							// odd rows shifted by one tile. The loop ends once a row's first tile
							// lies below the area.
							while (Tile.IntersectsWith(CurrentTile))
							{
								if (Row % 2 == 1)
									CurrentTile.Offset(TileSize, 0);

								while (Tile.IntersectsWith(CurrentTile))
								{
									Graphics.FillRectangle(TileBrush, CurrentTile);
									CurrentTile.Offset(TileSize * 2, 0);
								}

								CurrentTile = new Rectangle(Tile.Left, CurrentTile.Top + TileSize, TileSize, TileSize);

								Row++;
							}
						}
					}
					catch
					{
						//issues arise when rendering with the GDI driver
					}
					finally
					{
						// The caller's clip is restored even when filling fails.
						if (OldClip != null)
							Graphics.Clip = OldClip;
					}

				}

				// Drawn over the base, a translucent color blends with the checkerboard; alpha 0
				// draws nothing, leaving the checkerboard visible.
				if (!Color.IsEmpty && Color.A != 0)
					Graphics.FillRectangle(TelleRa.DotNet.Controls.GraphicCache.GetBrush(Color), DisplayRectangle);

				// Focus wins over everything, then very dark colors get DimGray so the border
				// stays visible against the fill, then Empty; all other colors use Black.
				Color BorderColor = Color.Black;
				if (Focused)
					BorderColor = Color.Gainsboro;
				else if (MFHSLColor.GetLuminosity(Color) <= 0.15)
					BorderColor = Color.DimGray;
				else if (Color.IsEmpty)
					BorderColor = Color.Gainsboro;

				// Width and height are reduced by one because DrawRectangle also covers the pixel
				// past its right and bottom edges.
				using (Pen BorderPen = new Pen(BorderColor))
					Graphics.DrawRectangle(BorderPen, new Rectangle(DisplayRectangle.Left, DisplayRectangle.Top, DisplayRectangle.Width - 1, DisplayRectangle.Height - 1));
				if (Focused)
					ControlPaint.DrawFocusRectangle(Graphics, DisplayRectangle);

			}
			catch
			{
	//issue seems to be GDI+ wonkiness after updates.
			}
		}
		#endregion
		
		#region "Mouse Interaction"
		
		private static MFColorPopup colorPicker = null;
		private static ToolTip colorTip = new ToolTip();
		private static ContextMenuStrip copyOptions = null;

		/// <summary>
		/// Examples: Empty gives "(Unset)"; a known color gives its name, prefixed by the label if
		/// one is given; ARGB(128,10,20,30) gives "Custom: 10,20,30 (50%)", since 128/255*100 =
		/// 50.2 rounds to 50.
		/// </summary>
		public static string GetColorName(Color Color, string UserLabel = null)
		{
			string Result = Color.Name;
			if (Color.IsEmpty)
				Result = "(Unset)";
			else if (!Color.IsKnownColor)
			{
				Result = (UserLabel != null ? UserLabel + ": " : "Custom: ")
					+ Color.R.ToString() + "," + Color.G.ToString() + "," + Color.B.ToString();
				if (Color.A < 255)
					Result += " (" + Convert.ToInt32((Convert.ToDouble(Color.A) / 255) * 100).ToString() + "%)";
			}
			else if (UserLabel != null)
				Result = UserLabel + ": " + Result;
			return Result;
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);

			string Tip = GetColorName(this.color, null);
			if (this.tooltipText != null && this.tooltipText.Length > 0)
				Tip = this.tooltipText + "\r\n" + Tip;
			colorTip.SetToolTip(this, Tip);
			// The tip is placed just past the swatch's right edge.
			colorTip.Show(Tip, this, Width + 1, 0);

			if (!this.isOver)
			{
				this.isOver = true;
				this.Invalidate();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);

			// A focused swatch keeps its highlight after the mouse leaves.
			if (this.isOver && !this.Focused)
			{
				this.isOver = false;
				this.Invalidate();
			}

			colorTip.Hide(this);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			// One picker is created on first click and reused by every swatch.
			if (colorPicker == null)
				colorPicker = new MFColorPopup();

			colorTip.Hide(this);

			//show the color picker
			if (e.Button == System.Windows.Forms.MouseButtons.Left)
				colorPicker.ShowColorChooserDropDown(this, Point.Empty, this.color, this, allowTransparent, allowEmpty);
			//copy/paste
			else if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				// The menu is built once, so its handlers are attached once. They read the swatch
				// from Tag rather than using this, so they serve whichever swatch opened the menu.
				if (copyOptions == null)
				{
					copyOptions = new ContextMenuStrip();
					copyOptions.ItemClicked += new ToolStripItemClickedEventHandler(copyOptions_ItemClicked);
					copyOptions.Opening += new System.ComponentModel.CancelEventHandler(copyOptions_Opening);
					copyOptions.Closed += new ToolStripDropDownClosedEventHandler(copyOptions_Closed);
					copyOptions.Items.Add(new ToolStripMenuItem("&Copy"));
					copyOptions.Items.Add(new ToolStripMenuItem("&Paste"));
				}

				copyOptions.Tag = this;
				copyOptions.Show(Cursor.Position);
			}
		}

		private void copyOptions_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Items[1] is Paste by insertion order; it is enabled only when the clipboard holds
			// data under this format name.
			copyOptions.Items[1].Enabled = Clipboard.ContainsData("MFColorSwatch.Color");
		}

		private void copyOptions_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// Clearing Tag means a click arriving with no swatch recorded is ignored.
			copyOptions.Tag = null;
		}

		private void copyOptions_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			try
			{
				MFColorSwatch Swatch = null;
				if (copyOptions.Tag != null && copyOptions.Tag is MFColorSwatch)
					Swatch = (MFColorSwatch)copyOptions.Tag;
				if (Swatch == null)
					return;

				// Paste assigns through ColorValue, so the pasted color is adjusted to the
				// target's allow flags and ColorChanged fires.
				if (e.ClickedItem == copyOptions.Items[0])
					Clipboard.SetData("MFColorSwatch.Color", Swatch.ColorValue);
				else if (e.ClickedItem == copyOptions.Items[1])
				{
					if (Clipboard.ContainsData("MFColorSwatch.Color"))
						Swatch.ColorValue = (System.Drawing.Color)Clipboard.GetData("MFColorSwatch.Color");
				}
			}
			catch
			{
				//difficulty with the copying code could crash the app
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);

			if (!isOver)
			{
				isOver = true;
				this.Invalidate();
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			if (isOver)
			{
				isOver = false;
				this.Invalidate();
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Enter acts as a left click and opens the picker, but only while the swatch is
			// highlighted.
			if (e.KeyChar == '\r' && this.isOver)
			{
				e.Handled = true;
				OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			}
			else
				base.OnKeyPress(e);
		}

		#endregion
	}
}
