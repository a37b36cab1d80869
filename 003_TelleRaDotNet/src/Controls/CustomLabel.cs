using System;
using System.Threading;
using System.Reflection;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// A custom UI that supports background transparency and a waiting animation.
	/// </summary>
	/// <remarks>This isn't optimized for lots of labels and will get very slow if there are lots of animating labels
	/// at the same time.</remarks>
	public class CustomLabel : Control
	{
        /// <summary>
        /// The image for the animation displayed.
        /// </summary>
        private static Bitmap animationImage = null;
        /// <summary>
        /// The spin angle is static, so all labels share it and each running animation thread adds
        /// 2 degrees per tick. With two labels animating, the spinner turns 4 degrees every 12 ms.
        /// </summary>
        private static int currentAnimationSegment = 0;
        private static int animationSegmentsWidth = 0;

        /// <summary>
        /// The tooltip object
        /// </summary>
        private ToolTip tooltip = new ToolTip();

        /// <summary>
        /// The last thing drawn.
        /// </summary>
        private Size lastSize = Size.Empty;

        /// <summary>
        /// The width of the rounded corner in inches.
        /// </summary>
        private double cornerWidth = 0;

        /// <summary>
        /// Indicates if the text should be top center aligned.  If false, the text will be center left aligned.
        /// </summary>
        private bool alignTopCenter = false;

        /// <summary>
        /// Indicates if the text should be center center aligned.  If false, the text will be center left aligned.
        /// </summary>
        private bool alignCenterCenter = false;

        /// <summary>
        /// Whether or not the text should be drawn on a single line or not.
        /// </summary>
        private bool singleLine = true;

        /// <summary>
        /// Alpha to apply to the fore color.
        /// </summary>
        private byte alpha = 255;

        /// <summary>
        /// Whether or not to display the border around the label.
        /// </summary>
        private bool showBorder = true;

        /// <summary>
        /// The optional image to draw.
        /// </summary>
        private Bitmap image = null;

        /// <summary>
        /// The width of the waiting animation.
        /// </summary>
        private int animationWidth = Convert.ToInt32(UI.CurrentDPI.Width * 0.375F);

        /// <summary>
        /// The thread the executing the animation
        /// </summary>
        private Thread animationThread;

        /// <summary>
        /// The handle to signal the animation thread to begin.
        /// </summary>
        private AutoResetEvent waitAnimate;

        /// <summary>
        /// True when the animation is to be animated on the next impulse.
        /// </summary>
        private bool animating;

        /// <summary>
        /// Set to true to tell the animation thread to shutdown.
        /// </summary>
        private bool shutdown;

        /// <summary>
        /// The text to display.
        /// </summary>
        private string txt = "";

		/// <summary>
        /// Constructor.
        /// </summary>
        public CustomLabel()
		{
            // Set up the control styles
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true); // Must be supported or background color transparency will not work.
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true); // Reduces flicker.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true); // Ignores the system painting the background and ensures no flicker.
            this.SetStyle(ControlStyles.UserPaint, true);

            // If the static animation hasn't been set yet...
            if (CustomLabel.animationImage == null)
            {
                // The animation image is loaded once from the embedded resource and shared by
                // every label. The constructor throws if the resource name does not match the
                // manifest name.
                CustomLabel.animationImage = new Bitmap(
                    Assembly.GetExecutingAssembly().GetManifestResourceStream(
                    "TelleRa.DotNet.Controls.Pictures.WaitingAnimation.png"));
                // This is the wrap limit for the rotation angle in degrees, not a pixel width. The
                // angle steps 0, 2, …, 360 and then resets to 0.
                CustomLabel.animationSegmentsWidth = 360;
            }
            this.animating = false;

            this.BackColor = Color.Transparent;
            this.ForeColor = SystemColors.ControlText;
		}

        /// <summary>
        /// Overridden to stop controlling the background painting.
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {           
        }

        /// <summary>
        /// Painting transparent background
        /// </summary>
        /// <param name="graphics">The graphics object to draw to.</param>
        /// <param name="clipRect">The area that needs to be painted.</param>
        private void PaintTransparentBackground(Graphics graphics, Rectangle clipRect)
        {
            // Clear first so nothing stale remains where the parent does not paint, or when there
            // is no parent.
            graphics.Clear(Color.Transparent);
            if (this.Parent != null)
            {
                // Convert the clip rectangle to parent coordinates, because the parent paints in
                // its own coordinate space.
                clipRect.Offset(this.Location);

                PaintEventArgs pe = new PaintEventArgs(graphics, clipRect);
                GraphicsState state = graphics.Save();
                graphics.SmoothingMode = SmoothingMode.HighSpeed;
                try
                {
                    // Shift the origin by the negated location so the parent draws at its own
                    // coordinates and the part under this control lands at (0,0).
                    graphics.TranslateTransform((float)-this.Location.X, (float)-this.Location.Y);
                    // The parent's background and its own OnPaint output are both drawn into this
                    // control's surface, which is what makes it look transparent. Sibling controls
                    // are not painted here, so they will not show through.
                    this.InvokePaintBackground(this.Parent, pe);
                    this.InvokePaint(this.Parent, pe);
                }
                finally
                {
                    // Restore the transform and smoothing mode so the label's own drawing uses
                    // client coordinates again.
                    graphics.Restore(state);

                    clipRect.Offset(-this.Location.X, -this.Location.Y);
                }
            }
        }

        /// <summary>
        /// The draw function.
        /// </summary>
        /// <param name="e">The paint event.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                // Paint the main rectangle
                Rectangle rect = this.ClientRectangle;

                // Create a paint buffer for the backgound
                try
                {
                    if (this.cornerWidth > 0d)
                    {
                        // Paint the parent first so the area outside the rounded corners shows
                        // through, then fill the rounded shape with BackColor.
                        PaintTransparentBackground(e.Graphics, e.ClipRectangle);
                        SizeF dpi = UI.CurrentDPI;
                        // The corner width is in inches and is scaled by DPI. For example, 96 DPI
                        // × 0.1 in gives a 10 px radius.
                        int cornerRadius = Convert.ToInt32(dpi.Width * this.cornerWidth);
                        UI.DrawRoundedRectangle(e.Graphics, rect, 0, cornerRadius, Color.Empty, this.BackColor, Color.Empty);
                    }
                    else if (this.BackColor == Color.Transparent)
                    {
                        PaintTransparentBackground(e.Graphics, e.ClipRectangle);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(GraphicCache.GetBrush(this.BackColor), rect);
                    }
                    if (this.animating)
                    {
                        Bitmap rotateImage = new Bitmap(animationImage.Width, animationImage.Height);
                        Graphics rotateGraphics = Graphics.FromImage(rotateImage);
                        // Move to the image centre, rotate, and move back, so the spinner turns
                        // about its centre rather than its top-left corner.
                        rotateGraphics.TranslateTransform((float)rotateImage.Width / 2.0F, (float)rotateImage.Height / 2.0F);
                        rotateGraphics.RotateTransform((float)CustomLabel.currentAnimationSegment);
                        rotateGraphics.TranslateTransform(-(float)rotateImage.Width / 2.0F, -(float)rotateImage.Height / 2.0F);
                        rotateGraphics.DrawImage(animationImage, new Rectangle(0, 0, rotateImage.Width, rotateImage.Height),
                            0, 0, rotateImage.Width, rotateImage.Height, GraphicsUnit.Pixel);
                        rotateGraphics.Dispose();

                        // The spinner is a square sized from the client height at the right edge.
                        // For example, with height 20 and width 200, the square is 17×17 at x =
                        // 177, y = 1.
                        Rectangle animationRect = new Rectangle(
                            this.ClientRectangle.Right - this.ClientRectangle.Height - 3,
                            this.ClientRectangle.Top + 1,
                            this.ClientRectangle.Height - 3,
                            this.ClientRectangle.Height - 3);

                        // These modes stay set on e.Graphics and also apply to the border and text
                        // drawn afterwards.
                        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        e.Graphics.DrawImage(rotateImage, animationRect, 0, 0,
                            rotateImage.Width, rotateImage.Height, GraphicsUnit.Pixel);
                        rotateImage.Dispose();
                    }
                }
                catch { }

                // DrawRectangle covers width+1 by height+1 pixels, so the rectangle is shrunk to
                // keep the border inside the client area.
                rect.Size = new Size(rect.Width - 2, rect.Height - 1);

                // Paint the border
                if (this.showBorder)
                {
                    if (this.cornerWidth > 0d)
                    {
                        rect = this.ClientRectangle;
                        SizeF dpi = UI.CurrentDPI;
                        int cornerRadius = Convert.ToInt32(dpi.Width * this.cornerWidth);
                        // A 1 px rounded outline with no fill, drawn over the fill painted
                        // earlier.
                        UI.DrawRoundedRectangle(e.Graphics, rect, 1, cornerRadius, SystemColors.ControlDark, Color.Empty, Color.Empty);
                        rect.Size = new Size(rect.Width - 2, rect.Height - 1);
                    }
                    else
                    {
                        e.Graphics.DrawRectangle(SystemPens.ControlDark, rect);
                    }

                    // Keeps the text area clear of the border horizontally. The vertical bounds
                    // are replaced just below.
                    rect.Inflate(-2, -1);
                }
                else
                {
                    // With no border the text is moved down 1 px. The next statement then sets the
                    // vertical bounds from the client area again.
                    rect = new Rectangle(rect.Left, rect.Top + 1, rect.Width, rect.Height);
                }

                // Vertical bounds always come from the client rectangle: 1 px inset top and bottom
                // with a border, and the full height without one. Only the horizontal extent from
                // the steps above is kept.
                rect = new Rectangle(rect.Left, this.ClientRectangle.Top + (this.showBorder ? 1 : 0), rect.Width, this.ClientRectangle.Height - (this.showBorder ? 2 : 0));

                // If there is an image available, draw it
                if (image != null)
                {
                    // The image is scaled to fit the text height, aligned left and centred
                    // vertically, and placed 3 px in from the left.
                    Rectangle drawnImageRect = UI.DrawPictureZoomed(e.Graphics, this.image, 
                        new Rectangle(rect.Left + 3, rect.Top, rect.Width, rect.Height),
                        StringAlignment.Near, StringAlignment.Center, 1d, false);
                    // Text starts 2 px after the drawn image, and the width shrinks by the same
                    // amount.
                    rect = new Rectangle(rect.Left + drawnImageRect.Left + drawnImageRect.Width + 2, rect.Top, rect.Width - (drawnImageRect.Width + 2), rect.Height);
                }

                // Get the brush color
                Color color = this.ForeColor;
                // ForeColorAlpha replaces whatever alpha ForeColor already carries. With the
                // default of 255, any transparency in ForeColor is made opaque.
                if (alpha != color.A)
                {
                    color = Color.FromArgb(alpha, color);
                }

                // Padding is applied last, inside the border and image offsets.
                Rectangle drawRect = new Rectangle(rect.Left + this.Padding.Left, rect.Top + this.Padding.Top,
                    rect.Width - this.Padding.Horizontal, rect.Height - this.Padding.Vertical);
                // Top-centre is checked first. The property setters keep the two alignment flags
                // from both being true.
                if (this.alignTopCenter)
                {
                    // Center align the text
                    e.Graphics.DrawString(txt, this.Font, GraphicCache.GetBrush(color), drawRect, GraphicCache.CenterTopFormat);
                }
                else if (this.alignCenterCenter)
                {
                    e.Graphics.DrawString(txt, this.Font, GraphicCache.GetBrush(color), drawRect, GraphicCache.CenterCenterFormat);
                }
                else
                {
                    // Left align the text
                    if (this.singleLine)
                    {
                        // Single-line format: the text does not wrap and ends with an ellipsis
                        // when it is too long. The wrapping format below is used only when
                        // SingleLineText is false.
                        e.Graphics.DrawString(txt, this.Font, GraphicCache.GetBrush(color), drawRect, GraphicCache.LeftCenterSingleLineFormat);
                    }
                    else
                    {
                        e.Graphics.DrawString(txt, this.Font, GraphicCache.GetBrush(color), drawRect, GraphicCache.LeftCenterFormat);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Get or sets whether the control sizes to the text or not.
        /// </summary>
        /// <remarks>When this is true, this control will size to its text taking into account 
        /// the three-pixel padding on the left and the one pixel border.</remarks>
        [DefaultValue(false)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        /// <summary>
        /// Resizes to the preferred size.
        /// </summary>
        private void ResizeForAutoSize()
        {
            if (this.AutoSize)
            {
                this.SetBoundsCore(this.Left, this.Top, this.Width, this.Height, BoundsSpecified.Size);
            }
        }

        /// <summary>
        /// The auto size.
        /// </summary>
        /// <returns>The size.</returns>
        private Size GetAutoSize()
        {
            Size defaultSize = new Size(100, 20);
            using (Graphics graphics = this.CreateGraphics())
            {
                // Measured at the current width, so wrapped text grows in height. Only vertical
                // padding is added, and the measured width is used as returned.
                defaultSize = graphics.MeasureString(this.Text, this.Font, this.Width, GraphicCache.LeftCenterFormat).ToSize();
                defaultSize.Height += this.Padding.Vertical;
            }

            return defaultSize;
        }

        /// <summary>
        /// Gets the preferred size.
        /// </summary>
        /// <param name="proposedSize">The proposed size.</param>
        /// <returns>The preferred size.</returns>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // The proposed size is ignored, and the preferred size always comes from the measured
            // text.
            return this.GetAutoSize();
        }

        /// <summary>
        /// Sets the bounds.
        /// </summary>
        /// <param name="x">The x value.</param>
        /// <param name="y">The y value.</param>
        /// <param name="width">The width value.</param>
        /// <param name="height">the height value.</param>
        /// <param name="specified">The bounds that are specified.</param>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // Only calls that set the size are replaced with the measured size. Moves keep the
            // caller's values.
            if (this.AutoSize && ((specified & BoundsSpecified.Size) != BoundsSpecified.None))
            {
                Size newsize = this.GetAutoSize();
                width = newsize.Width;
                height = newsize.Height;
            }

            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Used to clean up resources.
        /// </summary>
        /// <param name="disposing">Truen when disposing.</param>
        protected override void Dispose(bool disposing)
        {
            // The animation thread clears animationThread when its loop ends, and the wait below
            // polls for that.
            base.Dispose(disposing);

            if (this.animationThread != null)
            {
                // Set for shutdown
                this.shutdown = true;
                // Wake the thread so it sees shutdown without waiting out an infinite WaitOne.
                this.waitAnimate.Set();

                // Wait for thread to shut down
                int count = 20;
                // Wait up to 20 × 50 ms = 1 s for the thread to exit.
                for (; this.animationThread != null && count > 0; count--)
                {
                    System.Threading.Thread.Sleep(50);
                }

                if (count == 0)
                {
                    // Timed out waiting
                    this.animationThread.Abort();
                    this.animationThread = null;
                }

                this.waitAnimate = null;
            }
        }

        /// <summary>
        /// Set the tooltip for the background thread control.
        /// </summary>
        /// <param name="ToolTip">The tooltip.</param>
        public void SetToolTip(string ToolTip)
        {
            // Initialize the tooltip
            tooltip.SetToolTip(this, ToolTip);
            // These settings are reapplied on every call, so repeated calls only change the text.
            tooltip.IsBalloon = true;
            tooltip.Active = true;
            tooltip.InitialDelay = 150;
            tooltip.AutoPopDelay = 15000; // Show tooltip for 15 seconds.
            tooltip.ReshowDelay = 50;
            tooltip.UseFading = true;
        }

		/// <summary>
		/// Gets or sets an overlay image.
		/// </summary>
		/// <value>The image.</value>
		public Bitmap Image
		{
			get
			{
				return this.image;
			}
			set
			{
                image = value;
                Invalidate();
			}
		}

		/// <summary>
        /// Gets or sets the text to display.
        /// </summary>
        /// <value>The text.</value>
		[EditorAttribute(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		public override string Text
        {
            get
            {
                return this.txt;
            }
            set
            {
                if (this.txt != value)
                {
					// A null value is stored as an empty string, so painting and measuring never
					// see null.
					if (value == null)
					{
						this.txt = "";
					}
					else
					{
						this.txt = value;
					}

                    this.ResizeForAutoSize();
                    this.OnTextChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the border around the label shows.
        /// </summary>
        [Browsable(true), Description("Set to true to display the border around the label.")]
        public bool ShowBorder
        {
            get
            {
                return this.showBorder;
            }
            set
            {
                this.showBorder = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the background color.
        /// </summary>
        [Browsable(true), DefaultValue(typeof(Color), "Transparent")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the fore color.
        /// </summary>
        [Browsable(true), DefaultValue(typeof(Color), "ControlText")]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Sets the fore color alpha.
        /// </summary>
        [Browsable(true), DefaultValue((byte)255), Description("The alpha value to apply to the fore color.  This allows for semi-transparent text.")]
        public byte ForeColorAlpha
        {
            get
            {
                return  this.alpha;
            }
            set
            {
                if (this.alpha != value)
                {
                    this.alpha = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Starts the animation (if not already started)
        /// </summary>
        public void StartAnimation()
        {
            // The lock ensures that only one animation thread and event are created per label,
            // even with concurrent callers.
            lock (this)
            {
                if (!this.shutdown && this.animationThread == null)
                {
                    // Create the waiting handle
                    this.waitAnimate = new AutoResetEvent(false);

                    // Create the thread
                    this.animationThread = new Thread(new ThreadStart(this.runAnimation));
                    this.animationThread.IsBackground = true;
                    this.animationThread.Priority = ThreadPriority.BelowNormal;
                    this.animationThread.Name = "Custom Label Animation Thread";

                    // Start the thread
                    this.animationThread.Start();
                }

                this.animating = true;
                // Wakes a thread blocked in WaitOne() so it enters the 12 ms timed loop.
                this.waitAnimate.Set();
            }
        }

        /// <summary>
        /// Stops the ongoing animation
        /// </summary>
        public void StopAnimation()
        {
            lock (this)
            {
                if (this.animationThread != null)
                {
                    this.animating = false;
                    // Wakes the thread so it sees animating false and blocks indefinitely instead
                    // of ticking.
                    this.waitAnimate.Set();
                }
            }

            // Repaints the spinner area so the last frame is erased. animationWidth is 0.375 in of
            // DPI, for example 36 px at 96 DPI, plus 5 px for the border.
            this.Invalidate(new Rectangle(this.ClientRectangle.Width - this.animationWidth - (this.showBorder ? 5 : 0), 0, this.animationWidth, this.ClientRectangle.Height));
        }

        /// <summary>
        /// Read only property indicating if an animation is ongoing.
        /// </summary>
        public bool IsAnimating
        {
            get
            {
                return this.animating;
            }
        }

        /// <summary>
        /// Performs the animation
        /// </summary>
        private void runAnimation()
        {
            // Each pass waits up to 12 ms. A Set() from start, stop or Dispose cuts the wait
            // short.
            while (!this.shutdown)
            {
                try
                {
                    if (this.animating)
                    {
                        // Wait for the next impulse - 12ms interval
                        this.waitAnimate.WaitOne(12, false);
                    }
                    else
                    {
                        // Wait indefinatly
                        this.waitAnimate.WaitOne();
                    }

                    // Re-checked after waking, because stop or shutdown may have been signalled
                    // during the wait.
                    if (this.animating && !shutdown)
                    {
                        // Increment the animation - 2 degrees per impulse
                        currentAnimationSegment += 2;

                        // If passed the animation width...
                        if (currentAnimationSegment > animationSegmentsWidth)
                        {
                            // Reset to 0
                            currentAnimationSegment = 0;
                        }

                        // Only the spinner strip at the right edge is invalidated, not the whole
                        // label.
                        this.Invalidate(new Rectangle(this.ClientRectangle.Width - this.animationWidth - (this.showBorder ? 5 : 0), 0, this.animationWidth, this.ClientRectangle.Height));
                    }
                }
                catch
                {
                    // Any exception, for example from a disposed control, ends the thread.
                    return;
                }
            }
            this.animationThread = null;
        }

        /// <summary>
        /// Gets or sets the width of the corner.
        /// </summary>
        public double CornerWidthInches
        {
            get
            {
                return this.cornerWidth;
            }
            set
            {
                if (this.cornerWidth != value)
                {
                    // Negative values are clamped to 0, and 0 means square corners with no rounded
                    // background.
                    this.cornerWidth = (value < 0d ? 0d : value);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the alignment is top center or not.
        /// </summary>
        public bool AlignmentTopCenter
        {
            get
            {
                return this.alignTopCenter;
            }
            set
            {
                if (this.alignTopCenter != value)
                {
                    // Setting one alignment clears the other, so at most one is active. Setting
                    // both to false gives left-centre alignment.
                    this.alignCenterCenter = false;
                    this.alignTopCenter = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the alignment is center center or not.
        /// </summary>
        public bool AlignmentCenterCenter
        {
            get
            {
                return this.alignCenterCenter;
            }
            set
            {
                if (this.alignCenterCenter != value)
                {
                    this.alignTopCenter = false;
                    this.alignCenterCenter = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not to only display single line text.
        /// </summary>
        /// <remarks>If this is set to true, the text will not word wrap but will end with ellipses if longer 
        /// than the area.  If this is false, the text will word wrap if longer than the area.</remarks>
        [DefaultValue(true), Browsable(true), Description("If true the text will not word wrap but will end with ellipses if longer than the area.  If false, the text will word wrap.")]
        public bool SingleLineText
        {
            get
            {
                return this.singleLine;
            }
            set
            {
                if (this.singleLine != value)
                {
                    this.singleLine = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Overridden to force an update when something changes.
        /// </summary>
        /// <param name="e">Not used.</param>
        protected override void OnResize(EventArgs e)
        {
            // Repaint only when the size actually changed, so moves do not force a full redraw.
            if (this.lastSize != this.Size)
            {
                Invalidate();
                this.lastSize = this.Size;
            }

            base.OnResize(e);
        }

        /// <summary>
        /// Sizes the control to fit the text in the control.
        /// </summary>
        public void SizeToFit()
        {
            if (this.InvokeRequired)
            {
                // Measuring and resizing must run on the UI thread, so calls from other threads
                // are marshalled there.
                this.Invoke(new GenericHandler(this.SizeToFit));
            }
            else
            {
                using (Graphics graphics = this.CreateGraphics())
                {
                    SizeF size = graphics.MeasureString(this.txt, this.Font);
                    // Only the width changes, with 10 px of slack for the border and left inset.
                    // The height is left as is.
                    this.Width = Convert.ToInt32(size.Width) + 10;
                }
            }
        }
	}
}
