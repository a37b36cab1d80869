/*
 * A rounded search box control that wraps a borderless TextBox, drawing a magnifier on the left
 * and a clear button on the right. Each text change restarts a half-second timer, and its tick
 * raises PerformSearch with the current text. Enter, Escape, the clear button and setting Text
 * skip the wait and search at once. Layout is driven by SetSize, which runs from the constructor
 * and again on font, padding and size changes. The showClear and mouseOver/mouseDown flags are
 * shared between painting and the mouse handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    public class SearchBar : UserControl
    {
        /// <summary>
        /// Receives the text to search for; a null or empty string is passed on as it stands after
        /// clearing.
        /// </summary>
        public delegate void PerformSearchHandler(string SearchText);
        /// <summary>
        /// Handlers return true to mark a key as handled, which stops any further processing of
        /// that key.
        /// </summary>
        public delegate bool ProcessSearchCommandKeyHandler(Keys Key);
        public event PerformSearchHandler PerformSearch;
        public event ProcessSearchCommandKeyHandler ProcessSearchCommandKey;

        private IContainer components = null;

        /// <summary>
        /// The timer is hooked up before the text box exists, and SetSize runs last so the child
        /// box gets its height and position from the measured font.
        /// </summary>
        public SearchBar()
        {
            InitializeComponent();
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            timer.Enabled = false;
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);

            txt = new TextBox();
            txt.TextChanged += new EventHandler(txt_TextChanged);            
            txt.BorderStyle = BorderStyle.None;
            txt.Parent = this;
            txt.ForeColor = SystemColors.ControlText;
            txt.BackColor = editBackColor;
            SetSize();
        }


        /// <summary>
        /// Measured line height of the font plus one; it stays -1 until SetSize runs.
        /// </summary>
        private int txtHeight = -1;
        TextBox txt;
        /// <summary>
        /// Mirrors whether the last paint drew the clear button, so text changes can skip repaints
        /// that would not change it.
        /// </summary>
        private bool showClear = false;
        private bool mouseOver = false;
        private bool mouseDown = false;
        private bool showBorder = false;
        Timer timer = new Timer();
        private bool useTimer = true;
        string hintText = "";
        Color borderColor = Color.Gainsboro;
        Color editBackColor = SystemColors.Window;


        /// <summary>
        /// Repaints only when the text crosses between empty and non-empty, because only then does
        /// the clear button appear or vanish. Every edit restarts the idle timer.
        /// </summary>
        void txt_TextChanged(object sender, EventArgs e)
        {
            if ((txt.Text.Length == 0 && showClear)
                || (txt.Text.Length > 0 && !showClear))
                Invalidate();

            StartTimer(false);
        }


        /// <summary>
        /// The rounded area inside the client rectangle. For a 150x26 client it is (0,1,148,24).
        /// </summary>
        Rectangle AreaRect
        {
            get
            {
                return new Rectangle(0, 1, ClientRectangle.Width - 2, ClientRectangle.Height - 2);
            }
        }


        /// <summary>
        /// A square as tall as the area at its left end, moved down a pixel when its size is even.
        /// With the 24-high area above it becomes (0,1,24,24).
        /// </summary>
        Rectangle LeftRect
        {
            get
            {
                Rectangle GetRect = AreaRect;

                Rectangle RectLeft = new Rectangle(0, 0, GetRect.Height, GetRect.Height);
                if (RectLeft.Height % 2 == 0)
                {
                    RectLeft.Offset(0, 1);
                }

                return RectLeft;
            }
        }


        /// <summary>
        /// The matching square at the right end. For the same area it becomes (124,1,24,24), and it
        /// is also the hit area for the clear button.
        /// </summary>
        Rectangle RightRect
        {
            get
            {
                Rectangle GetRect = AreaRect;

                Rectangle RectRight = new Rectangle(GetRect.Width - GetRect.Height, 0, GetRect.Height, GetRect.Height);

                if (RectRight.Height % 2 == 0)
                    RectRight.Offset(0, 1);

                return RectRight;
            }
        }


        /// <summary>
        /// Left empty so the default background fill does not flicker; OnPaint draws the whole
        /// background itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }


        /// <summary>
        /// Paints the parent's background and foreground behind this control. The clip rectangle is
        /// moved into parent coordinates, and the graphics are shifted by minus Location so the
        /// parent draws at its own origin.
        /// </summary>
        void PaintTransparentBackground(Graphics graphics, Rectangle clipRect)
        {
            graphics.Clear(Color.Transparent);

            if (Parent != null)
            {
                clipRect.Offset(Location);
                PaintEventArgs e = new PaintEventArgs(graphics, clipRect);
                GraphicsState state = graphics.Save();
                graphics.SmoothingMode = SmoothingMode.HighSpeed;

                try
                {
                    graphics.TranslateTransform(-Location.X, -Location.Y);
                    InvokePaintBackground(Parent, e);
                    InvokePaint(Parent, e);
                }
                finally
                {
                    graphics.Restore(state);
                    clipRect.Offset(-Location.X, -Location.Y);
                }
            }
        }


        /// <summary>
        /// When BackColor is Transparent, the parent's pixels are copied in; otherwise the client
        /// rectangle is filled with a solid color.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (this.BackColor == Color.Transparent)
                PaintTransparentBackground(e.Graphics, e.ClipRectangle);
            else
                e.Graphics.FillRectangle(GraphicCache.GetBrush(this.BackColor), ClientRectangle);

            Rectangle AreaRect = this.AreaRect;
            Rectangle LeftRect = this.LeftRect;
            Rectangle RightRect = this.RightRect;

            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // draw the rounded rectangle
            try
            {
                if ((AreaRect.Width > 0) && (AreaRect.Height > 0))
                {
                    // The corner radius equals the area height, which rounds both short ends into
                    // semicircles.
                    using (GraphicsPath path = UI.GetRoundedRectanglePath(AreaRect, AreaRect.Height, 0))
                    {
                        Color ChosenColor = this.Enabled ? editBackColor : UserInterface.UI.GetDisabledControlBackColor(editBackColor);
                        e.Graphics.FillPath(GraphicCache.GetBrush(ChosenColor), path);

                        if (showBorder)
                        {
                            // The border path is shifted one pixel right and drawn with half-pixel
                            // offset so the pen stroke lines up with the fill.
                            Matrix m = new Matrix();
                            m.Translate(1f, 0f);
                            e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
                            path.Transform(m);
                            e.Graphics.DrawPath(GraphicCache.GetPen(borderColor), path);
                        }
                    }
                }
            }
            catch { }

            // draw the magnifying glass
            LeftRect.Inflate(-3, -3);
            LeftRect.Offset(2, 0);

            // draw the clear button
            RightRect.Inflate(-3, -3);
            // Shrinks the clear icon by one more pixel while it is pressed, to give feedback.
            if (mouseOver && mouseDown)
                RightRect.Inflate(-1, -1);

            e.Graphics.DrawImage(GraphicCache.ImageSearch,
                                    LeftRect,
                                    0, 0,
                                    GraphicCache.ImageSearch.Width,
                                    GraphicCache.ImageSearch.Height,
                                    GraphicsUnit.Pixel,
                                    GraphicCache.Attributes50Transparent);
            // showClear is updated here, during painting, so txt_TextChanged can compare against
            // what is on screen. The clear icon is drawn fully opaque only while hovered.
            if (txt.Text.Length > 0)
            {
                showClear = true;

                e.Graphics.DrawImage(GraphicCache.ImageClear,
                    RightRect,
                    0, 0,
                    GraphicCache.ImageClear.Width,
                    GraphicCache.ImageClear.Height,
                    GraphicsUnit.Pixel,
                    mouseOver ? null : GraphicCache.Attributes85Transparent);
            }
            else
                showClear = false;
        }


        /// <summary>
        /// The text box gets the same disabled color as the painted area, and children are
        /// invalidated too.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Color ChosenColor = this.Enabled ? editBackColor : UserInterface.UI.GetDisabledControlBackColor(editBackColor);
            txt.BackColor = ChosenColor;
            this.Invalidate(true);
        }


        [DefaultValue(false)]
        [Description("Gets or sets whether a light gray border is displayed around the edges of the search area.  This can be useful highlighting the search area on light backgrounds.")]
        [Browsable(true)]
        public bool ShowBorder
        {
            get
            {
                return showBorder;
            }
            set
            {
                if (showBorder != value)
                {
                    showBorder = value;
                    this.Invalidate();
                }
            }
        }


        [Description("Get or sets the color of the border if displayed.")]
        [DefaultValue(typeof(Color), "Gainsboro")]
        [Browsable(true)]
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
                    // Repaints only when the border is visible, since otherwise the color is not
                    // drawn.
                    if (showBorder)
                        this.Invalidate();
                }
            }
        }


        [Browsable(true)]
        [DefaultValue(typeof(SystemColors), "Window")]
        [Description("Get or sets the color of the inner edit area that user types in.")]
        public Color EditBackColor
        {
            get
            {
                return editBackColor;
            }
            set
            {
                if (editBackColor != value)
                {
                    editBackColor = value;
                    // The child text box is recolored as well, so it blends into the painted area.
                    txt.BackColor = editBackColor;
                    this.Invalidate();
                }
            }
        }


        [Description("Get or sets the color of the edit area text.")]
        [Browsable(true)]
        [DefaultValue(typeof(SystemColors), "ControlText")]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                // Forwarded to the child, because the visible text belongs to the TextBox rather
                // than to this control.
                base.ForeColor = value;
                txt.ForeColor = value;
            }
        }


        [Browsable(true)]
        [DefaultValue(true)]
        [Description("Gets or sets whether the search bar will automatically accept the typed in information after 1/2 second of idle time.  If false, the user will have to explicitly press ENTER to enact a search.  This is useful for long-running search scenarios.")]
        public bool AutomaticSearchAcceptance
        {
            get
            {
                return useTimer;
            }
            // Turning it off cancels a pending tick, so typed text waits for Enter; ProcessCmdKey
            // then always treats Return as a search.
            set
            {
                if (useTimer != value)
                {
                    useTimer = value;
                    if (timer.Enabled && !useTimer)
                        timer.Enabled = false;
                }
            }
        }


        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            SetSize();
            this.Invalidate(true);
        }


        /// <summary>
        /// Height follows the font: for example, a measured 15-pixel line gives txtHeight 16 and
        /// Height 20. The box then sits at x = 22, y = ((20-2)-16)/2+1 = 2, and at width 150 it is
        /// 150-40-2 = 108 wide, leaving a square at each end.
        /// </summary>
        void SetSize()
        {
            using (Graphics measurer = Graphics.FromHwnd(IntPtr.Zero))
            {
                // The sample string covers both a tall capital and a descender, so the measured
                // height fits the full line.
                txtHeight = measurer.MeasureString("Xj", Font).ToSize().Height + 1;
            }

            // Four pixels plus padding around the text. Setting Height may raise OnResize, which
            // does not re-enter SetSize: a docked bar's layout can undo the height each time.
            this.Height = txtHeight + 4 + this.Padding.Top + this.Padding.Bottom;

            if (txt != null)
            {
                txt.Height = txtHeight;
                txt.Location = new Point(Height + 2, ((ClientRectangle.Height - 2) - txt.Height) / 2 + 1);
                txt.Size = new Size((Width - (Height * 2)) - 2, txt.Height);
                this.Invalidate(true);
            }
        }


        /// <summary>
        /// Guards OnResize against running SetSize again while its own SetSize is still running.
        /// </summary>
        private bool inSetSize;

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (inSetSize)
                return;
            inSetSize = true;
            try
            {
                SetSize();
            }
            finally
            {
                inSetSize = false;
            }
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            Rectangle RemoveRect = RightRect;
            // A press counts only on the unshrunk right square and only when there is text to
            // clear.
            if (RemoveRect.Contains(e.Location) && txt.Text.Length > 0)
            {
                mouseDown = true;
                Invalidate(RemoveRect);
            }
            base.OnMouseDown(e);
        }


        /// <summary>
        /// Hover uses the right square shrunk by 3 on each side, the same size as the drawn icon.
        /// Capturing the mouse on entry lets the leave event arrive even if the pointer exits the
        /// control.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            Rectangle RemoveRect = RightRect;
            RemoveRect.Inflate(-3, -3);
            if ((RemoveRect.Contains(e.Location)) && (!mouseOver))
            {
                mouseOver = true;
                this.Capture = true;
                Invalidate(RemoveRect, false);
            }
            else if ((!RemoveRect.Contains(e.Location)) && (mouseOver))
            {
                mouseOver = false;
                this.Capture = false;
                Invalidate(RemoveRect, false);
            }
        }


        /// <summary>
        /// Any change of capture drops hover and press state and repaints, so the clear icon does
        /// not stay highlighted.
        /// </summary>
        protected override void OnMouseCaptureChanged(EventArgs e)
        {
            base.OnMouseCaptureChanged(e);
            if (mouseOver || mouseDown)
            {
                mouseDown = false;
                mouseOver = false;
                Invalidate();
            }
        }


        /// <summary>
        /// Clears only if the release lands inside the icon while hovered and after a press there.
        /// Clearing searches at once instead of waiting for the timer.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Rectangle RemoveRect = RightRect;
            RemoveRect.Inflate(-3, -3);
            if (RemoveRect.Contains(e.Location))
            {
                if (mouseOver)
                {
                    mouseOver = false;
                    if (mouseDown)
                    {
                        mouseDown = false;
                        txt.Text = "";
                        StartTimer(true);
                    }

                    Invalidate(RemoveRect);
                }
            }
        }


        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            SetSize();
        }


        /// <summary>
        /// Stopping first makes each call restart the full 500 ms interval. An immediate search
        /// calls the tick handler directly, which also leaves the timer off.
        /// </summary>
        void StartTimer(bool ImmediateSearch)
        {
            timer.Enabled = false;

            if (ImmediateSearch)
                timer_Tick(null, null);
            else if (useTimer)
                timer.Enabled = true;
        }


        /// <summary>
        /// Disables itself so one idle period fires only one search. Exceptions from handlers are
        /// swallowed.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            timer.Enabled = false;
            try
            {
                if (PerformSearch != null)
                    PerformSearch(txt.Text);
            }
            catch { }
        }


        /// <summary>
        /// Active only while the text box has focus. Escape with text clears and searches. Return
        /// searches when a timed search is pending or in manual mode, so a Return after the timer
        /// has already fired does nothing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (txt.ContainsFocus)
            {
                if ((keyData == Keys.Escape) && (txt.Text.Length > 0))
                {
                    txt.Text = "";
                    StartTimer(true);
                    mouseOver = false;
                    return true;
                }
                else if (keyData == Keys.Return && (timer.Enabled || !useTimer))
                {
                    timer.Enabled = false;
                    StartTimer(true);
                    return true;
                }
                else if (ProcessSearchCommandKey != null)
                    try
                    {
                        if (ProcessSearchCommandKey(keyData))
                            return true;
                    }
                    catch { }

                // Keys the text box edits with, such as the arrows, Delete or Ctrl+C, stay with the
                // search text; function keys go on to the form, such as F5 in the help window.
                if ((keyData & Keys.KeyCode) < Keys.F1 || (keyData & Keys.KeyCode) > Keys.F24)
                    return false;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }


        public override string Text
        {
            get
            {
                return txt.Text;
            }
            // Null becomes empty. Assigning txt.Text first raises TextChanged, which starts the
            // timer; StartTimer(true) then stops it and searches once, right away.
            set
            {
                string NewVal = value;
                if (NewVal == null) NewVal = "";
                if (NewVal != txt.Text)
                {
                    txt.Text = NewVal;
                    StartTimer(true);
                }
            }
        }


        [DefaultValue("")]
        [Browsable(true)]
        [Description("The hint text inside the search bar.")]
        public string HintText
        {
            get
            {
                return this.hintText;
            }
            // The comparison uses the raw value before null becomes empty. A cue banner message
            // with null removes the hint, and the flag 1 keeps the hint shown while the box has
            // focus.
            set
            {
                if (hintText != value)
                {
                    hintText = (value == null) ? "" : value;
                    if (hintText.Length == 0)
                        RawWindows.SendMessage(txt.Handle, RawWindows.EM_SETCUEBANNER, 0, null);
                    else
                        RawWindows.SendMessage(txt.Handle, RawWindows.EM_SETCUEBANNER, 1, hintText);
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = SystemColors.Control;
            this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.Name = "SearchBar";
            this.Size = new Size(150, 26);
            this.ResumeLayout(false);
        }
    }
}
