/*
 * Acts as the design-time surface for one screen layout page. SetPropertiesFromLayoutPageView
 * copies a layout's colors, image, pagination flag and separate portrait and landscape sizes into
 * fields, and RealizeLayoutProperties writes the editable ones back. Size, the two page sizes,
 * their minimums and the Sizable lock are coupled: setting Size raises OnResize, which feeds the
 * new size into PortraitSize or LandscapeSize, and those setters clamp it and may set Size again.
 * Painting is done entirely in OnPaint, which can also be driven at an offset through Paint. The
 * step event handler members do nothing or return null, except GetStepDisplayValue, which supplies
 * sample data for signature capture steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// ToolboxItem(false) keeps this control out of the designer toolbox.
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class baseForm : System.Windows.Forms.UserControl,
        TelleRa.DotNet.Controls.MFPaint,
        TelleRa.DotNet.Controls.IClientStepEventHandler
    {
        /// <summary>
        /// While false, OnResize puts the control back to lockedSize instead of accepting the new
        /// size.
        /// </summary>
        private bool sizable = true;
        private bool shownavbar = true;
        private bool automaticPagination;
        /// <summary>
        /// Held as a Bitmap; the BackgroundImage setter copies any other Image type into a new
        /// Bitmap.
        /// </summary>
        private System.Drawing.Bitmap backgroundImage;
        /// <summary>
        /// Portrait and landscape sizes are kept separately, and only the one matching isLandscape
        /// is mirrored into Size.
        /// </summary>
        private System.Drawing.Size portraitSize;
        private System.Drawing.Size landscapeSize;
        private System.Drawing.Size minPortraitSize;
        private System.Drawing.Size minLandscapeSize;
        private bool isLandscape = false;
        /// <summary>
        /// Set when there is no layout or page view; OnPaint then draws only a placeholder message,
        /// and IsNoPageView exposes the flag.
        /// </summary>
        private bool noPageView = false;
        private bool supportsLandscape;
        private System.Drawing.Color backgroundColorBlend = System.Drawing.Color.Empty;
        private TelleRa.ScreenDesign.ScreenLayoutType deviceType;

        public baseForm()
        {
            this.shownavbar = true;

            InitializeComponent();

            // Matches the 20-pixel floor that the PortraitSize and LandscapeSize setters apply.
            this.MinimumSize = new System.Drawing.Size(20, 20);
            // Stays hidden until SetPropertiesFromLayoutPageView receives a real layout and page
            // view.
            this.Visible = false;
        }

        /// <summary>
        /// Fields are filled before Size is assigned, because the assignment raises OnResize, which
        /// writes the size back through PortraitSize or LandscapeSize; since the field already
        /// holds that value, the setter returns early instead of clamping.
        /// </summary>
        public void SetPropertiesFromLayoutPageView(MFScreenLayout Layout, MFPageView PageView)
        {
            if (Layout == null || PageView == null)
            {
                // noPageView allows us to check for this condition and not allow save.
                this.noPageView = true;
                // Sizing is switched on while the fixed 500 by 300 placeholder size is applied,
                // because OnResize would otherwise reset Size to lockedSize.
                this.sizable = true;
                this.MinimumSize = new System.Drawing.Size(500, 300);
                this.Size = new System.Drawing.Size(500, 300);
                this.sizable = false;
            }
            else
            {
                this.sizable = true;
                // Clearing the old minimum first lets Size shrink below it before the new minimum
                // is applied.
                this.MinimumSize = System.Drawing.Size.Empty;  // clear it to avoid problems
                noPageView = false;

                isLandscape = PageView.IsLandscape;
                this.automaticPagination = Layout.AllowAutomaticPagination;
                // Assigning base.BackColor skips this class's BackColor override, so a layout
                // color that is empty or not fully opaque is kept rather than turned into White.
                base.BackColor = Layout.BackColor;
                this.backgroundColorBlend = Layout.BackColorBlend;
                this.backgroundImage = Layout.BackgroundImage;
                this.portraitSize = new System.Drawing.Size(Layout.PortraitWidth, Layout.PortraitHeight);
                this.landscapeSize = new System.Drawing.Size(Layout.LandscapeWidth, Layout.LandscapeHeight);
                this.minPortraitSize = new System.Drawing.Size(Layout.MinimumPortraitWidth, Layout.MinimumPortraitHeight);
                this.minLandscapeSize = new System.Drawing.Size(Layout.MinimumLandscapeWidth, Layout.MinimumLandscapeHeight);
                this.deviceType = Layout.TargetDevice;
                this.supportsLandscape = Layout.SupportsMultipleViews;

                // Size is set before MinimumSize, so the page takes its stored size first and only
                // then gets its lower bound.
                if (isLandscape)
                {
                    this.Size = this.landscapeSize;
                    this.MinimumSize = this.minLandscapeSize;
                }
                else
                {
                    this.Size = this.portraitSize;
                    this.MinimumSize = this.minPortraitSize;
                }


                // Layout.Sizable is applied last, so the Size assignments above are not undone;
                // when the layout is fixed, the size just applied is captured as the locked size.
                this.sizable = Layout.Sizable;
                if (!this.sizable)
                    this.lockedSize = this.Size;
                this.Visible = true;

            }
        }

        /// <summary>
        /// Copies the editable state back into the layout, the reverse of
        /// SetPropertiesFromLayoutPageView; orientation, target device and SupportsMultipleViews
        /// are only read from the layout, never written back.
        /// </summary>
        public void RealizeLayoutProperties(MFScreenLayout Layout)
        {
            Layout.AllowAutomaticPagination = this.automaticPagination;
            Layout.BackColor = this.BackColor;
            Layout.BackColorBlend = this.backgroundColorBlend;
            Layout.BackgroundImage = this.backgroundImage;
            Layout.MinimumPortraitWidth = this.minPortraitSize.Width;
            Layout.MinimumPortraitHeight = this.minPortraitSize.Height;
            Layout.MinimumLandscapeWidth = this.minLandscapeSize.Width;
            Layout.MinimumLandscapeHeight = this.minLandscapeSize.Height;
            Layout.PortraitWidth = this.portraitSize.Width;
            Layout.PortraitHeight = this.portraitSize.Height;
            Layout.LandscapeWidth = this.landscapeSize.Width;
            Layout.LandscapeHeight = this.landscapeSize.Height;
            Layout.Sizable = this.sizable;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The image reference and the designer container are released only when disposal is
            // explicit, not from a finalizer.
            if (disposing)
            {
                this.backgroundImage = null;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AllowDrop is enabled so the surface receives drag-and-drop events, and the White back
        /// color passes through the BackColor override unchanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AllowDrop = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(246, 262);
            this.Font = new System.Drawing.Font("Arial", 9f);
            this.Name = "baseForm";

            this.ResumeLayout(false);
        }

        /// <summary>
        /// Gives the surface two pixels of padding on each side.
        /// </summary>
        protected override System.Windows.Forms.Padding DefaultPadding
        {
            get
            {
                return new System.Windows.Forms.Padding(2);
            }
        }

        /// <summary>
        /// Turning this off snapshots the current Size into lockedSize, which OnResize then
        /// enforces.
        /// </summary>
        [Description("Indicates if the screen will resize itself with the client screen or remain " +
            "a fixed size.  Hint: If set to true, use the Anchor properties on the controls to determine how they will resize " +
            "with the main window.")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool Sizable
        {
            get { return this.sizable; }
            set
            {
                this.sizable = value;
                if (!this.sizable)
                    this.lockedSize = this.Size;
            }
        }

        /// <summary>
        /// Repaints only when the value actually changes.
        /// </summary>
        [Description("Indicates if the navigation bar should be shown at the bottom of the client to " +
            "allow the user to freely navigate the pages, save, repeat, and/or hold the app.")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool ShowNavigationBar
        {
            get { return this.shownavbar; }
            set
            {
                if (this.shownavbar != value)
                {
                    this.shownavbar = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// A plain flag that is loaded from and written back to the layout.
        /// </summary>
        [Description("If set to true, using the arrow keys to attempt to go past the first or last " +
            "step on the page will automatically change to the previous or next page for the user.")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool AllowAutomaticPagination
        {
            get { return this.automaticPagination; }
            set { this.automaticPagination = value; }
        }

        /// <summary>
        /// Captured whenever sizable becomes false, from the Sizable setter or from
        /// SetPropertiesFromLayoutPageView.
        /// </summary>
        private System.Drawing.Size lockedSize;

        /// <summary>
        /// When the size is locked, the control is restored and the method returns before
        /// base.OnResize, so no Resize event is raised and no page size changes.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (!this.sizable)
            {
                this.Size = this.lockedSize;
                return;
            }

            base.OnResize(e);

            // The new size goes to LandscapeSize only when the landscape view is showing and the
            // layout supports it; otherwise it goes to PortraitSize, so a landscape page on a
            // layout without multiple views resizes the portrait size.
            if (this.isLandscape && this.supportsLandscape)
            {
                this.LandscapeSize = this.Size;
            }
            else
            {
                this.PortraitSize = this.Size;
            }
        }

        /// <summary>
        /// A null value clears the image; Invalidate(true) repaints child controls as well.
        /// </summary>
        [Description("The background image to display on all pages of this layout.")]
        [DefaultValue(typeof(System.Drawing.Bitmap), null)]
        [Browsable(true)]
        public override System.Drawing.Image BackgroundImage
        {
            get { return this.backgroundImage; }
            set
            {
                if (value != null && value as System.Drawing.Bitmap == null)
                    this.backgroundImage = new System.Drawing.Bitmap(value);
                else
                    this.backgroundImage = (System.Drawing.Bitmap)value;

                this.Invalidate(true);
            }
        }

        /// <summary>
        /// The setter forces White for Color.Empty or any color with alpha below 255; for example,
        /// FromArgb(128, Red) becomes White.
        /// </summary>
        public override System.Drawing.Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // A little bit of validation
                // to make sure a user doesn't choose a color
                // that doesn't work for the layout

                if (value == System.Drawing.Color.Empty || value.A < 255)
                    base.BackColor = System.Drawing.Color.White;
                else
                    base.BackColor = value;
            }
        }

        /// <summary>
        /// Repaints this control and its children only when the blend color changes.
        /// </summary>
        [Browsable(true)]
        [Description("The second color to blend the primary back color into to " +
            "make a gradient.")]
        public System.Drawing.Color BackColorBlend
        {
            get { return this.backgroundColorBlend; }
            set
            {
                if (this.backgroundColorBlend != value)
                {
                    this.backgroundColorBlend = value;

                    this.Invalidate(true);
                }
            }
        }

        /// <summary>
        /// DeviceType, SupportsLandscape, IsLandscapeView and IsNoPageView are read-only copies of
        /// layout state, hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        public TelleRa.ScreenDesign.ScreenLayoutType DeviceType
        {
            get { return this.deviceType; }
        }

        [Browsable(false)]
        public bool SupportsLandscape
        {
            get { return this.supportsLandscape; }
        }

        [Browsable(false)]
        public bool IsLandscapeView
        {
            get { return this.isLandscape; }
        }

        [Browsable(false)]
        public bool IsNoPageView
        {
            get
            {
                return this.noPageView;
            }
        }

        /// <summary>
        /// The incoming value is compared before clamping, then raised to the portrait minimum and
        /// to at least 20 pixels; for example, 10 by 400 with a zero minimum becomes 20 by 400, and
        /// Size follows only in portrait view.
        /// </summary>
        [Browsable(true)]
        [Description("The size of the portrait views for this layout.")]
        public System.Drawing.Size PortraitSize
        {
            get { return this.portraitSize; }
            set
            {
                if (this.portraitSize == value)
                    return;

                int w = value.Width;
                int h = value.Height;

                // do some validation
                if (w < this.minPortraitSize.Width)
                    w = this.minPortraitSize.Width;
                if (h < this.minPortraitSize.Height)
                    h = this.minPortraitSize.Height;
                if (w < 20)
                    w = 20;
                if (h < 20)
                    h = 20;

                this.portraitSize = new System.Drawing.Size(w, h);

                if (!isLandscape)
                {
                    this.Size = this.portraitSize;
                }
            }
        }

        /// <summary>
        /// Same clamping as PortraitSize, using the landscape minimum, and Size follows only when
        /// the landscape view is showing.
        /// </summary>
        [Browsable(true)]
        [Description("The size of the landscape device views for this layout.")]
        public System.Drawing.Size LandscapeSize
        {
            get { return this.landscapeSize; }
            set
            {
                if (this.landscapeSize == value)
                    return;

                int w = value.Width;
                int h = value.Height;

                // do some validation
                if (w < this.minLandscapeSize.Width)
                    w = this.minLandscapeSize.Width;
                if (h < this.minLandscapeSize.Height)
                    h = this.minLandscapeSize.Height;
                if (w < 20)
                    w = 20;
                if (h < 20)
                    h = 20;

                this.landscapeSize = new System.Drawing.Size(w, h);

                if (isLandscape)
                {
                    this.Size = this.landscapeSize;
                }
            }
        }

        /// <summary>
        /// The stored portrait size is adjusted only inside the block where a minimum dimension is
        /// zero; for example, a minimum of 0 by 250 with a portrait size of 400 by 200 gives 400 by
        /// 250, and in portrait view Size and MinimumSize are then applied in that order.
        /// </summary>
        public System.Drawing.Size MinimumPortraitSize
        {
            get { return this.minPortraitSize; }
            set
            {
                if (this.minPortraitSize == value)
                    return;

                this.minPortraitSize = value;

                System.Drawing.Size s = this.portraitSize;

                if (this.minPortraitSize.Width == 0 || this.minPortraitSize.Height == 0)
                {
                    if (this.minPortraitSize.Width > 0 && s.Width < this.minPortraitSize.Width)
                        s.Width = this.minPortraitSize.Width;
                    if (this.minPortraitSize.Height > 0 && s.Height < this.minPortraitSize.Height)
                        s.Height = this.minPortraitSize.Height;
                }

                this.portraitSize = s;

                if (!isLandscape)
                {
                    this.Size = this.portraitSize;
                    this.MinimumSize = this.minPortraitSize;
                }
            }
        }

        /// <summary>
        /// Mirrors MinimumPortraitSize for the landscape view; Size and MinimumSize change only
        /// when the landscape view is showing.
        /// </summary>
        public System.Drawing.Size MinimumLandscapeSize
        {
            get { return this.minLandscapeSize; }
            set
            {
                if (this.minLandscapeSize == value)
                    return;

                this.minLandscapeSize = value;

                System.Drawing.Size s = this.landscapeSize;

                if (this.minLandscapeSize.Width == 0 || this.minLandscapeSize.Height == 0)
                {
                    if (this.minLandscapeSize.Width > 0 && s.Width < this.minLandscapeSize.Width)
                        s.Width = this.minLandscapeSize.Width;
                    if (this.minLandscapeSize.Height > 0 && s.Height < this.minLandscapeSize.Height)
                        s.Height = this.minLandscapeSize.Height;
                }

                this.landscapeSize = s;

                if (isLandscape)
                {
                    this.Size = this.landscapeSize;
                    this.MinimumSize = this.minLandscapeSize;
                }
            }
        }

        /// <summary>
        /// Sends WM_SETREDRAW with zero to stop redrawing; each call should be paired with
        /// EndUpdate, and reading Handle forces the window handle to exist.
        /// </summary>
        public void BeginUpdate()
        {
            TelleRa.DotNet.RawWindows.SendMessage(this.Handle, TelleRa.DotNet.RawWindows.WM_SETREDRAW, System.IntPtr.Zero, System.IntPtr.Zero);
        }

        /// <summary>
        /// Redrawing is switched back on with a nonzero wParam, and the invalidate repaints
        /// everything that changed while it was off.
        /// </summary>
        public void EndUpdate()
        {
            TelleRa.DotNet.RawWindows.SendMessage(this.Handle, TelleRa.DotNet.RawWindows.WM_SETREDRAW, new System.IntPtr(1), System.IntPtr.Zero);
            this.Invalidate(true);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }

        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            // Suppress painting of background.  This control handles this and is a special control
            // that allows the screen layout to appear as if it has rounded corners.
        }

        /// <summary>
        /// Paints at a zero offset; the same routine serves the MFPaint Paint method with a
        /// caller's offset.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            this.OnPaint(e, System.Drawing.Point.Empty);
        }

        /// <summary>
        /// The offset shifts the background and the image, and the blank-landscape hint is drawn
        /// only when the offset is empty, meaning the form is painting itself.
        /// </summary>
        private void OnPaint(System.Windows.Forms.PaintEventArgs e, System.Drawing.Point Offset)
        {

            // The font is created for each paint and disposed by the using block.
            using (System.Drawing.Font f = new System.Drawing.Font("Segoe UI Semibold", 10f,
                System.Drawing.FontStyle.Regular))
            {
                // With no page view, a gray fill and a centered message are drawn, and returning
                // early skips the background and the image.
                if (this.noPageView)
                {
                    e.Graphics.FillRectangle(TelleRa.DotNet.Controls.GraphicCache.GetBrush(System.Drawing.Color.Gainsboro),
                        this.ClientRectangle);

                    e.Graphics.DrawString("There are no screen layouts." + Environment.NewLine + Environment.NewLine +
                        "You can create a new screen layout using the Layout menu.", f,
                        TelleRa.DotNet.Controls.GraphicCache.GetBrush(System.Drawing.Color.DimGray), this.ClientRectangle, TelleRa.DotNet.Controls.GraphicCache.CenterCenterFormat);

                    return;
                }

                // Draws the back color blended toward backgroundColorBlend, shifted by the offset.
                TelleRa.DotNet.UserInterface.UI.PaintControlBackground(this, e, Offset, this.BackColor, this.backgroundColorBlend);

                // The image is drawn at its own pixel size from the offset, without stretching.
                if (this.backgroundImage != null)
                    e.Graphics.DrawImage(this.backgroundImage, Offset.X, Offset.Y, this.backgroundImage.Width, this.backgroundImage.Height);

                // The hint is shown only for a landscape view that the layout supports and that
                // has no child controls yet.
                if (Offset.IsEmpty && this.isLandscape && this.supportsLandscape && this.Controls.Count == 0)
                {
                    // The box is two inches wide and one inch high at the current DPI, for example
                    // 192 by 96 at 96 DPI; in an 800 by 600 client area that places it at 304,
                    // 252.
                    int w = System.Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Width * 2f);
                    int h = System.Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Height * 1f);

                    System.Drawing.Rectangle centerRect = new System.Drawing.Rectangle(
                        this.ClientRectangle.Left + (this.ClientRectangle.Width / 2 - System.Convert.ToInt32(w / 2)),
                        this.ClientRectangle.Top + (this.ClientRectangle.Height / 2 - System.Convert.ToInt32(h / 2)),
                        w, h);

                    // The DPI-scaled argument is an eighth of an inch, 12 at 96 DPI, and the fill
                    // is white at alpha 200 so the background still shows through.
                    TelleRa.DotNet.UserInterface.UI.DrawRoundedRectangle(e.Graphics, centerRect, 0,
                        System.Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Width * 0.125),
                        System.Drawing.Color.Empty, System.Drawing.Color.FromArgb(200, System.Drawing.Color.White),
                        System.Drawing.Color.Empty);

                    // Shrinks the text area by two pixels on each side so the text stays inside
                    // the box outline.
                    centerRect.Inflate(-2, -2);

                    e.Graphics.DrawString("This view is currently blank." + Environment.NewLine +
                        Environment.NewLine + "(The portrait orientation will be used instead)", f,
                        TelleRa.DotNet.Controls.GraphicCache.GetBrush(System.Drawing.Color.FromArgb(150, System.Drawing.Color.Black)), centerRect,
                        TelleRa.DotNet.Controls.GraphicCache.CenterCenterFormat);
                }
            }
        }

        /// <summary>
        /// MFPaint entry that lets another control render this form's background at an offset; the
        /// Control argument is not used.
        /// </summary>
        public void Paint(System.Windows.Forms.PaintEventArgs pe, System.Drawing.Point Offset,
            System.Windows.Forms.Control Control)
        {
            this.OnPaint(pe, Offset);
        }

        #region IClientStepEventHandler members

        /// <summary>
        /// At design time the step event handler callbacks are accepted and ignored.
        /// </summary>
        public void ButtonClick(string SessionID, string StepName)
        {
        }

        public void LinkClick(string SessionID, string StepName)
        {
        }

        public void KeyNavigation(System.Windows.Forms.Control StepOrGrid, System.Windows.Forms.KeyEventArgs e)
        {
        }

        public void GridActionRequest(string SessionID, string StepName, TelleRa.DotNet.AppRuntime.GridActionRequest Request)
        {
        }

        public void ClientStepKeyPressed(TelleRa.DotNet.Controls.ClientStep ClientStep, System.Windows.Forms.TextBox TextBox,
            System.Windows.Forms.KeyPressEventArgs e)
        {
        }

        public void FocusChanged(string SessionID, string StepName)
        {
        }

        /// <summary>
        /// Returns null, so designer grids receive no cell display info.
        /// </summary>
        public GridDisplayInfo GetGridCellDisplayInfo(string SessionID, string StepName,
            GridStyle Style, int Row, int Column)
        {
            return null;
        }

        /// <summary>
        /// Returns sample data only when the container is an IMFDesignerHost whose task has the
        /// named step with digital signature capture input; every other case returns null.
        /// </summary>
        public StepDisplayInfo GetStepDisplayValue(string SessionID, string StepName)
        {
            IMFDesignerHost designerHost = null;
            if (this.Container as IMFDesignerHost != null)
            {
                designerHost = (IMFDesignerHost)this.Container;

                // HasStepName is checked first, so the indexer is only used for a step name that
                // exists.
                if (designerHost.Task.LibrarySteps.HasStepName(StepName)
                    && designerHost.Task.LibrarySteps[StepName].InputMechanism ==
                    TelleRa.AppRuntime.ResultInputMechanism.DigitalSignatureCapture)
                {
                    return new StepDisplayInfo(TelleRa.DotNet.Authoring.AuthoringUtility.CreateSampleData(designerHost.Task, StepName).ToString());
                }
            }

            return null;
        }

        public object GetStepProperty(string SessionID, string StepName, string PropertyName)
        {
            return null;
        }

        public System.Collections.Generic.List<TelleRa.DotNet.AppRuntime.RunningListEntry> GetStepListValues(string SessionID, string StepName)
        {
            return null;
        }

        public void SetStepProperty(string SessionID, string StepName, string PropertyName, object Value)
        {
        }

        public void SetStepValue(string SessionID, string StepName, object Value)
        {
        }

        public object GetStepEditValue(string SessionID, string StepName)
        {
            return null;
        }

        /// <summary>
        /// Always true, so input stays enabled on the design surface.
        /// </summary>
        public bool InputEnabled
        {
            get { return true; }
        }

        #endregion
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
    }
}
