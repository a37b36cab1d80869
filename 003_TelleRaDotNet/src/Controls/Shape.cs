/*
 * Draws one of several styles (label, rectangle, image, horizontal or vertical line) as a
 * user-painted control, with the background first painted by UI.PaintControlBackground. All
 * drawing goes through the private OnPaint(e, Offset). The normal paint path calls it with
 * Point.Empty, and the public Paint method calls it with a caller-supplied offset so the shape can
 * be rendered into another surface. Line width and corner width are kept in inches and turned into
 * whole pixels with UI.GetFullPixelsFromInches at draw and resize time. Color setters repaint both
 * this control and the transparent controls above it, and line styles force one dimension of the
 * control to the line thickness.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using TelleRa;
using TelleRa.DotNet;
using System.ComponentModel;
using System.Drawing.Design;
using TelleRa.ScreenDesign;
using LabelAlignments = TelleRa.ScreenDesign.LabelAlignments;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Represents a background style shape whose color, style and size can be controlled.
    /// </summary>
    [ToolboxItem(false)]
    public class Shape : Control, MFPaint, IHaveTransparency
    {

        /// <summary>
        /// Can be used by targeted applications to assign a property controller.  Has no meaning internally.
        /// </summary>
        public string PropertyController;

        /// <summary>
        /// Second gradient color, paired with BackColor when painting the background or a rounded
        /// rectangle fill; the parameterless constructor leaves it as Color.Empty.
        /// </summary>
        private Color backgroundColor2;
        private ShapeStyle style;
        /// <summary>
        /// Line thickness in inches; the parameterless constructor starts it at 1/128 inch, and the
        /// LineWidth setter keeps it between 0 and 0.5.
        /// </summary>
        private double lineWidth;
        private Bitmap image;
        private LabelAlignments.LabelAlignment labelAlignment;
		/// <summary>
		/// Corner radius in inches; a value above zero on a Rectangle switches to rounded drawing
		/// and makes HasTransparency return true.
		/// </summary>
		private double cornerWidth;


        /// <summary>
        /// Initializes a new instance of the <see cref="Shape"/> class with no values set.
        /// </summary>
        public Shape() :
            this(ShapeStyle.Label, 1.0 / 128, -1, -1, -1, -1, null, Color.Transparent, Color.Empty, SystemColors.ControlText,
            "New Shape", "", null, true, true, AnchorStyles.Top | AnchorStyles.Left, 0, false, 0, 0, null)
        {
        }

        /// <summary>
        /// A more direct constructor for the Shape class.
        /// </summary>
        public Shape(ShapeStyle Style, double LineWidth, int Left, int Top, int Width, int Height, Font Font, Color BackColor,
            Color BackColorBlend, Color ForeColor, string Text, string StepName, Bitmap Image, bool Visible, bool Enabled,
            AnchorStyles Anchor, int TabIndex, bool TabStop, LabelAlignments.LabelAlignment Alignment, double CornerWidth, string PropertyControllerStep)
        {
            // UserPaint with AllPaintingInWmPaint routes every pixel through OnPaint, and
            // OnPaintBackground is left empty to match.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.DoubleBuffered = true;
			
			// Fields are assigned directly here, so the clamping in the LineWidth and CornerWidth
			// setters and their resize and invalidate steps do not run for constructor values.
			this.lineWidth = LineWidth;
            this.cornerWidth = CornerWidth;

            this.style = Style;
            this.image = Image;
            this.labelAlignment = Alignment;
            base.Font = Font;
            base.BackColor = BackColor;
            base.ForeColor = ForeColor;
            this.backgroundColor2 = BackColorBlend;
            this.Name = StepName;
            this.PropertyController = PropertyControllerStep;

            // A negative width means "no size given": the parameterless constructor passes -1 for
            // all four, so only Location is set, to (-1, -1), and the control keeps its default
            // size.
            if (Width >= 0)
                this.Bounds = new Rectangle(Left, Top, Width, Height);
            else
                this.Location = new Point(Left, Top);

            this.Anchor = Anchor;

            // A TabIndex of -1 leaves the control's default; the parameterless constructor passes
            // 0, which is assigned.
            if (TabIndex != -1)
                this.TabIndex = TabIndex;
            
            this.TabStop = TabStop;
            this.Visible = Visible;
            this.Enabled = Enabled;

            base.Text = Text;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Left empty so the base class does not erase the background; OnPaint paints it through
        /// UI.PaintControlBackground instead.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.OnPaint(e, Point.Empty);
        }
        
        /// <summary>
        /// Offset shifts the client rectangle before anything is drawn, so the same code serves
        /// both on-screen painting and drawing at a position inside another control's paint.
        /// </summary>
        private void OnPaint(PaintEventArgs e, Point Offset)
        {
            // Any exception while drawing is caught and its message is painted in place of the
            // shape, so one bad shape does not abort the rest of the paint.
            try
            {
                //if we have rounded corners, or we are a line whose color isn't solid, we need to pass transparent to the
                //draw background because we will be drawing a transparent layer anyway
                if ((style == ShapeStyle.Rectangle && this.cornerWidth > 0) || ((style == ShapeStyle.VerticalLine || style == ShapeStyle.HorizontalLine) && this.ForeColor.A < 255))
                    UI.PaintControlBackground(this, e, Offset, Color.Transparent, Color.Transparent);
                else
                    UI.PaintControlBackground(this, e, Offset, this.BackColor, this.backgroundColor2);

                //now continue drawing the shape
                Rectangle r = ClientRectangle;
                // Shapes are drawn relative to the shifted rectangle, not to the control's own
                // origin.
                r.Offset(Offset.X, Offset.Y);

                switch (style)
                {
                    case ShapeStyle.Rectangle:
                    case ShapeStyle.Image:
                    case ShapeStyle.Label:
                        StringFormat sf = GraphicCache.LeftTopFormat;
                        // Only Center and Right change the format; Left and any other alignment
                        // keep LeftTopFormat.
                        switch (this.labelAlignment)
                        {
                            case LabelAlignments.LabelAlignment.Center: sf = GraphicCache.CenterTopFormat;
                                break;
                            case LabelAlignments.LabelAlignment.Right: sf = GraphicCache.RightTopFormat;
                                break;
                        }

                        // Pixel line width, reused as the border thickness and as the inset for
                        // the image and the text area.
                        int i = UI.GetFullPixelsFromInches(this.lineWidth);
                      
                        

                        // The image is inset by the border on every side: with r at 100 by 50 and
                        // i of 2, it is zoomed into a 96 by 46 area starting 2 pixels in.
                        if (style == ShapeStyle.Image && image != null)
                            UI.DrawPictureZoomed(e.Graphics, image, new Rectangle(r.Left + i, r.Top + i,
                            r.Width - (i * 2), r.Height - (i * 2)), sf.Alignment, StringAlignment.Center, 0, false);
                        
                        // The rounded rectangle paints its own fill from BackColor and the blend
                        // color, which is why the background above was painted with transparent
                        // colors for this case.
                        if (style == ShapeStyle.Rectangle && this.cornerWidth > 0)
                        {
                            UI.DrawRoundedRectangle(e.Graphics, r, UI.GetFullPixelsFromInches(this.lineWidth), UI.GetFullPixelsFromInches(cornerWidth), this.ForeColor, this.BackColor, this.backgroundColor2);
                        }
                        else if (this.lineWidth > 0) 
                                UI.DrawRectangleBorder(e.Graphics, r, i, this.ForeColor);

                        // Only the Label style draws text; "<BR>" markers become line breaks
                        // before drawing.
                        if (style == ShapeStyle.Label)
                        {
                            string txt = this.Text.Replace("<BR>", "\r\n");
                            Rectangle rTextArea = r;
                            if (this.lineWidth > 0)
                                rTextArea.Inflate(-i, -i);

                            // When the border inset leaves no room, for example a 4-pixel-high
                            // label with a 2-pixel border, the text is skipped.
                            if (rTextArea.Width > 0 && rTextArea.Height > 0)
                                UI.DrawFancyText(e.Graphics, this.Font, this.ForeColor, sf, txt, rTextArea.Location, rTextArea.Width, false);
                        }

                        break;

                    // The line is a filled band starting at the top edge, as tall as the pixel
                    // line width, which OnResize also forces as the control's height.
                    case ShapeStyle.HorizontalLine:
                        if (this.lineWidth > 0)
                        {
                            Rectangle rLine = new Rectangle(r.Left, r.Top, r.Width, UI.GetFullPixelsFromInches(this.lineWidth));
                            e.Graphics.FillRectangle(GraphicCache.GetBrush(this.ForeColor), rLine);
                        }
                        break;
                    // Same as the horizontal case with the axes swapped: the band is as wide as
                    // the pixel line width.
                    case ShapeStyle.VerticalLine:
                        if (this.lineWidth > 0)
                        {
                            Rectangle rLine = new Rectangle(r.Left, r.Top, UI.GetFullPixelsFromInches(this.lineWidth), r.Height);
                            e.Graphics.FillRectangle(GraphicCache.GetBrush(this.ForeColor), rLine);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Falls back to drawing the error text at the top-left corner in the current font
                // and fore color.
                e.Graphics.DrawString("Unable to draw shape: " + ex.Message, this.Font, GraphicCache.GetBrush(this.ForeColor), 0, 0);
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // Nothing happens when the color is unchanged; otherwise transparent controls
                // above are repainted as well, since they show this shape through them.
                if (base.ForeColor != value)
                {
                    base.ForeColor = value;
                    this.Invalidate();
                    UI.InvalidateTransparentControlsAbove(this);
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
                // Same change check and repaint of transparent controls above as ForeColor.
                if (base.BackColor != value)
                {
                    base.BackColor = value;
                    this.Invalidate();
                    UI.InvalidateTransparentControlsAbove(this);
                }
            }
        }

        /// <summary>
        /// The second color to blend the primary back color into to make a gradient.
        /// </summary>
        [Category("Appearance"), Browsable(true), Description("The second color to blend the primary back color into to make a gradient.")]
        public Color BackColorBlend
        {
            get
            {
                return this.backgroundColor2;
            }
            set
            {
                // Changing the blend color repaints this control and any transparent controls
                // above it, like the other color setters.
                if (this.backgroundColor2 != value)
                {
                    this.backgroundColor2 = value;
                    this.Invalidate();
                    UI.InvalidateTransparentControlsAbove(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the anchoring style.
        /// </summary>
        [Editor(typeof(MFAnchoringEdit), typeof(UITypeEditor))]
        [Browsable(true)]
        [DefaultValue(typeof(AnchorStyles), "Left, Top")]
        public override AnchorStyles Anchor
        {
            get
            {
                return base.Anchor;
            }
            set
            {
                base.Anchor = value;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Line styles are locked to their thickness: a horizontal line's height and a vertical
            // line's width are forced to the line width in whole pixels.
            if (this.style == ShapeStyle.HorizontalLine && lineWidth > 0)
            {
                this.Size = new Size(Width, UI.GetFullPixelsFromInches(this.lineWidth));
            }
            if (this.style == ShapeStyle.VerticalLine && lineWidth > 0)
            {
                this.Size = new Size(UI.GetFullPixelsFromInches(this.lineWidth), Height );
            }
            // Runs after the size has been forced, so Resize handlers see the final line
            // dimensions.
            base.OnResize(e);
            Invalidate();
        }

        /// <summary>
        /// The thickness in inches of the line.
        /// </summary>
        [Category("Appearance"), Browsable(false), Description("The thickness in inches of the line."), DefaultValue((byte)0)]
        public double LineWidth
        {
            get { return this.lineWidth; }
            set
            {
                // The change test runs before clamping: setting 0.75 stores 0.5, and setting -1
                // stores 0.
                if (this.lineWidth != value)
                {
                    this.lineWidth = value;
                    if (lineWidth < 0)
                        lineWidth = 0;
                    if (lineWidth > .5)
                        lineWidth = .5;
                    // Calling OnResize directly applies the new thickness to a line-style
                    // control's size straight away, rather than waiting for the next real resize.
                    OnResize(new System.EventArgs());
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// The width of the rounded corners for rectangles in inches.  Has no effect on any other style.
        /// </summary>
        [Editor(typeof(TelleRa.DotNet.ScreenDesign.NumericUpDownTypeEditor), typeof(UITypeEditor))]
        [TelleRa.DotNet.ScreenDesign.MinMax(0, 6, .125, 3)]
        [Category("Appearance")]
        [Description("The width of the rounded corners for rectangles in inches.  Has no effect on any other style.")]
        [TypeConverterAttribute(typeof(TelleRa.DotNet.ScreenDesign.NumericUpDownTypeConverter))]
        [Browsable(true)]
        [DefaultValue(.0000)]
        public double CornerWidth
        {
            get
            {
                return this.cornerWidth;
            }
            set
            {
                // Clamped to 0 through 6 inches; the control's size is never touched, only a
                // repaint is requested.
                if (this.cornerWidth != value)
                {
                    this.cornerWidth = value;
                    if (this.cornerWidth < 0)
                        this.cornerWidth = 0;
                    if (this.cornerWidth > 6)
                        this.cornerWidth = 6;
                    this.Invalidate();
                }
            }
        }


        /// <summary>
        /// Determines the shape style to draw.
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        [Description("Determines the shape style to draw.")]
        public ShapeStyle Style
        {
            get { return this.style; }
            set 
            {
                if (this.style == value)
                    return;
                this.style = value;
                // Switching to a line style calls OnResize so the thin dimension collapses to the
                // line thickness at once.
                if (this.style == ShapeStyle.VerticalLine || this.style == ShapeStyle.HorizontalLine)
                    OnResize(null);
                this.Invalidate(); 
            }
        }

        /// <summary>
        /// Determines the alignment of the label or image.
        /// </summary>
        [Category("Appearance"), Description("Determines the alignment of the label or image."), Browsable(true),
        DefaultValue(typeof(LabelAlignments.LabelAlignment), "Left")]
        public LabelAlignments.LabelAlignment Alignment
        {
            get { return this.labelAlignment; }
            set { this.labelAlignment = value; this.Invalidate(); }
        }

        /// <summary>
        /// If the style is set for image, this is the image to use.
        /// </summary>
        [Category("Appearance"), Description("If the style is set for image, this is the image to use."), Browsable(true)]
        public Bitmap Image
        {
            get { return this.image; }
            set { this.image = value; this.Invalidate(); }
        }

        /// <summary>
        /// Gets or sets the font.
        /// </summary>
        /// <exception cref="Exception">You may not set the Font to units other than Points.</exception>
        [Editor(typeof(MFFontEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        [DefaultValue(typeof(Font), "Arial, 9pt")]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Only point-unit fonts are accepted; a null value passes through to the base
                // control.
                if (value != null && value.Unit != GraphicsUnit.Point)
                    throw new Exception("Font units other than points are not supported.");
                base.Font = value;
            }
        }

        /// <summary>
        /// Gets or sets the text displayed when the style is a label.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; this.Invalidate(); }
        }


        /// <summary>
        /// Entry point for painting the shape at an offset; it draws exactly what OnPaint would,
        /// shifted by Offset.
        /// </summary>
        public void Paint(PaintEventArgs pe, Point Offset, Control Control)
        {
            this.OnPaint(pe, Offset);
        }

        public bool HasTransparency
        {
            get
            {
                // Reports transparency only for rounded rectangles, whose cut-off corners let what
                // lies behind show through.
                if (this.style == ShapeStyle.Rectangle && this.cornerWidth > 0)
                    return true;

                return false;
            }

        }
    }
}
