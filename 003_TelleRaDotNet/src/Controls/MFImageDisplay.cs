using System;
using System.Drawing;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.ComponentModel;
using TelleRa.DotNet;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Controls.Dialogs;


namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Displays an image in the control.
	/// </summary>
	public class MFImageDisplay : System.Windows.Forms.Control
	{
		#region Variables
		private Bitmap image = null;
		private double maxRatio = 1.0;
		private bool mouseOver = false;
		private bool showBorder = true;
		private bool allowChanging = true;
		private bool imageDown = false;
		private bool clearDown = false;
		private string dialogTitle = "Change Image";
		private bool showTelleRaLogoIfEmpty = true;
		private Size maxSize = Size.Empty;
		#endregion

		#region Constructors
		public MFImageDisplay()
		{
			this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.UserPaint, true); 
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); 
			this.SetStyle(ControlStyles.ResizeRedraw, true); 
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true); 

		}
		#endregion


		#region Attributes

		[Browsable(true), Description("The image to display.")]
		public Bitmap Image
		{
			get
			{
				return image;
			}
			set
			{
				// Reference comparison only, so setting the same bitmap again does nothing, and
				// assigning a different bitmap never disposes the old one.
				if (this.image != value)
				{
					this.image = value;
					this.Invalidate();
					// Handler exceptions are swallowed so that a failing subscriber cannot break
					// the setter or the caller that changed the image.
					try
					{
						if (eg != null)
						{
							eg(this, new EventArgs());
						}
					}
					catch
					{
					}
				}
			}
		}

		private event EventHandler eg;
		/// <summary>
		/// This event will be called when the image is changed.
		/// </summary>
		[Browsable(true), Description("This event will be called when the image is changed.")]
		public event System.EventHandler ImageChanged
		{
			// Handlers are kept in a private delegate field so the setter can raise them directly;
			// adding the same handler twice makes it run twice.
			add { eg = (EventHandler)System.Delegate.Combine(eg, value); }
			remove { eg = (EventHandler)System.Delegate.Remove(eg, value); }
		}

		/// <summary>
		/// The maximum zoom ratio to upscale.  A ratio of 1.0 indicates to only shrink the image to fit, but leave it at it's original size if it
		/// fits in the area.
		/// </summary>
		[Browsable(true), Description("The maximum zoom ratio to upscale.  A ratio of 1.0 indicates to only shrink the image to fit, but leave it at it's original size if it fits in the area."), DefaultValue(1.0)]
		public double MaxRatio
		{
			get
			{
				return this.maxRatio;
			}
			set
			{
				if (value != this.maxRatio)
				{
					// Values below 1.0 are clamped, so the image is never drawn smaller than
					// needed to fit merely because of this setting.
					if (value < 1.0)
					{
						this.maxRatio = 1.0;
					}
					else
					{
						this.maxRatio = value;
					}
					this.Invalidate();
				}
			}
		}

		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				if (base.BackColor != value)
				{
					base.BackColor = value;
					this.Invalidate();
				}
			}
		}



		/// <summary>
		/// Indicates whether to draw the border or not.  The ForeColor will be used as the border color.
		/// </summary>
		[Browsable(true), Description("Indicates whether to draw the border or not.  The ForeColor will be used as the border color."), DefaultValue(true)]
		public bool ShowBorder
		{
			get
			{
				return showBorder;
			}
			set
			{
				if (this.showBorder != value)
				{
					this.showBorder = value;
					this.Invalidate();
				}
			}
		}

		#endregion


		#region AllowChanging

		/// <summary>
		/// If true, the control will let the user change the image or clear the image.  If false, the control is a read-only display of the image.
		/// </summary>
		[Browsable(true), Description("If true, the control will let the user change the image or clear the image.  If false, the control is a read-only display of the image."), DefaultValue(true)]
		public bool AllowChanging
		{
			get
			{
				return allowChanging;
			}
			set
			{
				allowChanging = value;
			}
		}


		/// <summary>
		/// The title to display on the open image dialog if the user changes the images.
		/// </summary>
		[Browsable(true), Description("The title to display on the open image dialog if the user changes the images."), DefaultValue("Change Image")]
		public string DialogTitle
		{
			get
			{
				return dialogTitle;
			}
			set
			{
				dialogTitle = (value == null) ? "Change Image" : value;
			}
		}


		/// <summary>
		/// If true, the TelleRa Logo will display when no image is set.  When false, only empty space will display.
		/// </summary>
		[Browsable(true), Description("If true, the TelleRa Logo will display when no image is set.  When false, only empty space will display."), DefaultValue(true)]
		public bool ShowTelleRaLogoIfEmpty
		{
			get
			{
				return showTelleRaLogoIfEmpty;
			}
			set
			{
				if (showTelleRaLogoIfEmpty != value)
				{
					showTelleRaLogoIfEmpty = value;
					// The logo only shows while there is no image, so a repaint is needed only
					// then.
					if (image == null)
					{
						this.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Set the maximum size allowed for the image.  If an image is set that is larger than this size, it will be shrunk down to fit in the size. 
		/// May be empty to not limit images to any particular size.
		/// </summary>
		[Browsable(true), Description("Set the maximum size allowed for the image.  If an image is set that is larger than this size, it will be shrunk down to fit in the size.  May be empty to not limit images to any particular size."), DefaultValue(typeof(Size), "0,0")]
		public Size MaxSize
		{
			get
			{
				return maxSize;
			}
			set
			{
				if (maxSize != value)
				{
					maxSize = value;
					// Reassigning the same bitmap is a no-op in the Image setter, so a new MaxSize
					// does not shrink an image that is already set; it only affects images loaded
					// later through the dialog.
					if (!maxSize.IsEmpty && image != null)
					{
						this.Image = this.image;
					}
				}
			}
		}

		#endregion



		#region Events

		protected override void OnPaint(PaintEventArgs e)
		{
			try
			{
				// With a transparent BackColor the parent background shows through via
				// SupportsTransparentBackColor, so clearing here would hide it.
				if (this.BackColor != Color.Transparent)
				{
					e.Graphics.Clear(this.BackColor);
				}
			}
			catch
			{
			}

			Bitmap img = null;
			if(image == null && showTelleRaLogoIfEmpty)
			{
				img = Utility.ImageTelleRaLogoLarge;
			}
			else if (image != null)
			{
				img = image;
			}

			if (img != null)
			{
				// Try to draw the image.
				try
				{
					Rectangle r = this.ClientRectangle;
					if (showBorder)
					{
						// Shrinking by 2 with a border and by 1 without keeps the image clear of
						// the 1-pixel border line and leaves a small margin.
						r.Inflate(-2, -2);					
					}
					else
					{
						r.Inflate(-1, -1);
					}
					// A control 4 pixels wide with a border leaves a zero-width rectangle;
					// returning here also skips the border and clear icon for this paint.
					if (r.Width == 0 || r.Height == 0)
					{
						return;
					}
					UI.DrawPictureZoomed(e.Graphics, img, r, StringAlignment.Center, StringAlignment.Center, maxRatio, false);
				}
				catch
				{
				}
			}

			// Draw the border if desired.
			try
			{
				if (this.showBorder && this.Width > 2 && this.Height > 2)
				{
					e.Graphics.DrawRectangle(GraphicCache.GetPen(this.ForeColor), new Rectangle(0, 0, this.Width - 1, this.Height - 1));
				}
			}
			catch
			{
			}

			// Draw the clear icon and the focus indicator.
			try
			{
				// The hover overlay is drawn last so the clear icon and focus frame sit on top of
				// the image and border.
				if (this.allowChanging && this.mouseOver)
				{
					Rectangle r = this.ClearRectangle;
					if (!r.IsEmpty)
					{
						e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.FromArgb(200, Color.White)), r);
						if (this.clearDown)
						{
							// Shrinking the icon more while pressed gives a pushed-in look.
							r.Inflate(-3, -3);
						}
						else
						{
							r.Inflate(-1, -1);
						}
						UI.DrawPictureZoomed(e.Graphics, GraphicCache.ImageClear, r, StringAlignment.Center, StringAlignment.Center, 0.0, false);
					}
					if (this.imageDown)
					{
						e.Graphics.DrawRectangle(GraphicCache.GetPen(Color.DodgerBlue), new Rectangle(0, 0, this.Width - 1, this.Height - 1));
						ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangle, Color.DodgerBlue, Color.White);
					}
					else
					{
						e.Graphics.DrawRectangle(GraphicCache.GetPen(Color.White), new Rectangle(0, 0, this.Width - 1, this.Height - 1));
						ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangle);
					}
				}
			}
			catch
			{
			}
		}

		#endregion

		#region Clear Rectangle

		private Rectangle ClearRectangle
		{
			get
			{
				// Empty unless the user may edit, the pointer is over the control and an image is
				// set, so there is nothing to clear on an empty control and the logo gets no clear
				// button.
				if (this.allowChanging && this.mouseOver && this.image != null)
				{
					// The icon size scales with screen DPI: 0.1875 inch is 18 pixels at 96 DPI,
					// and the smaller fallback of 0.15625 inch is 15 pixels.
					int w = Convert.ToInt32(UI.CurrentDPI.Width * 0.1875);
					int h = Convert.ToInt32(UI.CurrentDPI.Height * 0.1875);
					// On small controls the icon drops to the smaller size if it would take more
					// than half the width or height.
					if (w > this.ClientRectangle.Width / 2)
					{						
						w = Convert.ToInt32(UI.CurrentDPI.Width * 0.15625);
					}
					if (h > this.ClientRectangle.Height / 2)
					{						
						h = Convert.ToInt32(UI.CurrentDPI.Height * 0.15625);
					}
					Rectangle r = this.ClientRectangle;
					// Anchored to the bottom-right corner of the client area.
					return new Rectangle(r.Right - w, this.ClientRectangle.Bottom - h, w, h);
				}
				return Rectangle.Empty;
			}
		}

		#endregion

		#region Events

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			if (this.allowChanging)
			{
				if (this.mouseOver == false)
				{
					this.mouseOver = true;
					this.Invalidate();
				}
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if (this.allowChanging)
			{
				if (this.mouseOver == true)
				{
					this.mouseOver = false;
					this.imageDown = false;
					this.clearDown = false;
					this.Invalidate();
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			// Press state is tracked only while hovering, and mouseOver is only set when
			// AllowChanging is true.
			if (this.mouseOver)
			{
				if (this.ClearRectangle.Contains(e.Location))
				{
					this.imageDown = false;
					this.clearDown = true;
				}
				else
				{
					this.imageDown = true;
					this.clearDown = false;
				}
				this.Invalidate();
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (this.mouseOver)
			{
				if (this.imageDown)
				{
					this.imageDown = false;
					this.clearDown = false;
					this.Invalidate();
					if (this.allowChanging)
					{
						// The click counts only if the button is released inside the control, so
						// dragging off cancels it.
						if (this.ClientRectangle.Contains(e.Location))
						{
							ChangeImage();
						}
					}
				}
				else if (this.clearDown)
				{
					this.imageDown = false;
					this.clearDown = false;
					this.Invalidate();
					Rectangle r = this.ClearRectangle;
					if (this.allowChanging && !r.IsEmpty)
					{
						// Clearing also requires the release to be inside the clear icon, matching
						// where the press started.
						if (r.Contains(e.Location))
						{
							this.ClearImage();
						}
					}
				}
			}
		}

		#endregion


		#region ChangeImage

		private void ChangeImage()
		{
			// This will change the image using the built-in Windows dialogs.
			try
			{
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
					dlg.Title = this.dialogTitle;
					dlg.Filter = "Image Files (*.png, *.bmp, *.jpg)|*.png;*.bmp;*.jpg";
					if (DialogResult.OK == dlg.ShowDialog(this.TopLevelControl))
					{
						// The loaded file is kept as the image when it already fits, so the
						// control owns the bitmap from then on.
						Bitmap b = new Bitmap(dlg.FileName);
						if (!this.maxSize.IsEmpty)
						{
							if (b.Width > this.maxSize.Width || b.Height > this.maxSize.Height)
							{
								// Oversized images are redrawn into a bitmap exactly MaxSize big,
								// centred with transparent padding, and the original is disposed.
								Bitmap b2 = new Bitmap(this.maxSize.Width, this.maxSize.Height);
								using (Graphics g = Graphics.FromImage(b2))
								{
									g.Clear(Color.Transparent);
									UI.DrawPictureZoomed(g, b, new Rectangle(0, 0, b2.Width, b2.Height), StringAlignment.Center, StringAlignment.Center, 1.0, false);
								}
								b.Dispose();
								this.Image = b2;
							}
							else
							{
								this.Image = b;
							}
						}
						else
						{
							this.Image = b;
						}
					}
				}
			}
			catch(Exception ex)
			{
				Err.ShowError(this, "Unexpected error while loading image: " + ex.Message, MessageBoxIcon.Warning);
			}
		}

		#endregion


		#region ClearImage

		private void ClearImage()
		{
			// This will clear the image after prompting the user.
			try
			{
				Form frm = null;
				if (this.TopLevelControl is System.Windows.Forms.Form)
				{
					frm = (Form)this.TopLevelControl;
				}
				// Passing null when the top-level control is not a Form lets the prompt show
				// without an owner.
				if (Err.AskQuestion(frm, "Are you sure you want to clear this image?", System.Windows.Forms.MessageBoxButtons.YesNo, "TelleRa", null, null) == System.Windows.Forms.DialogResult.Yes)
				{
					this.Image = null;
				}
			}
			catch(Exception ex)
			{
				Err.ShowError(this, "Unexpected error while clearing image: " + ex.Message, MessageBoxIcon.Warning);
			}
		}

		#endregion

	}
}
