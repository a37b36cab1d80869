/*
 * Implements a borderless text box that can lay a clickable link label and a grey hint label over
 * its own client area. ComboText owns both overlay controls. It creates and disposes them on
 * demand and keeps their bounds, colour, font, alignment and read-only state in step with its own
 * properties. After each relevant change it calls UpdateHintLabel so the hint shows only when
 * nothing has been entered. MFLinkLabel tracks a mouse press, sorts it into the text area or the
 * clear-icon area, and reports the result to its parent through OnLinkClick, which raises
 * LinkClicked. Each class also exposes Paint(pe, offset, control) for drawing into a supplied
 * Graphics, and ComboText's version hands off to whichever overlay is visible.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.ComponentModel;

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
    internal class ComboText: TextBox, MFPaint
    {
        /// <summary>
        /// LinkClicked passes true when the link text is activated (released over the text area, or
        /// Enter) and false when the clear area is used (released over the delink icon, or Delete).
        /// </summary>
        public delegate void LinkClickedHandler(bool LinkClicked);

        /// <summary>
        /// With AutoSize off, the hosting code decides the height. With TabStop off, the Tab key
        /// passes this box by.
        /// </summary>
        internal ComboText()
        {
            BorderStyle = BorderStyle.None;
            ScrollBars = ScrollBars.Vertical;
            AutoSize = false;

            Text = "";
            this.TabStop = false;

            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        private string hintText;
        private MFHintLabel hintLabel;
        public string HintText
        {
            get { return hintText; }
            set
            {
                if (hintText != value)
                {
                    // A null value is stored as an empty string, so hintText.Length is always safe
                    // to read after the first assignment.
                    hintText = (value == null) ? "" : value;
                    // An empty hint throws away the label entirely. A non-empty one creates it
                    // lazily and then lets UpdateHintLabel decide whether it is visible.
                    if (hintText.Length == 0)
                    {
                        if (hintLabel != null)
                        {
                            hintLabel.Dispose();
                            hintLabel = null;
                        }
                    }
                    else
                    {
                        if (hintLabel == null)
                        {
                            hintLabel = new MFHintLabel();
                        }

                        hintLabel.Text = hintText;
                        UpdateHintLabel();
                    }
                }
            }
        }

        private MFLinkLabel linkLabel = null;
        /// <summary>
        /// Link mode is not stored as a flag: it is true exactly when linkLabel exists, so creating
        /// or disposing the label is what switches the mode.
        /// </summary>
        public bool LinkMode
        {
            get { return (linkLabel != null); }
            set
            {
                if (value != (linkLabel != null))
                {
                    if (!value)
                    {
                        linkLabel.Visible = false;
                        linkLabel.Dispose();
                        linkLabel = null;
                    }
                    else
                    {
                        // The new label covers the whole client area and starts from the box's
                        // current colour, text, alignment and stored read-only flag. Its font is
                        // an underlined copy of the box's font.
                        linkLabel = new MFLinkLabel();
                        linkLabel.Bounds = this.ClientRectangle;
                        linkLabel.BackColor = BackColor;
                        linkLabel.ReadOnly = linkReadOnly;
                        linkLabel.Font = new Font(Font.Name, Font.Size, FontStyle.Underline);
                        linkLabel.Text = Text;
                        linkLabel.TextAlign = this.TextAlign;
                        linkLabel.Parent = this;
                        linkLabel.TabStop = false;
                        linkLabel.BringToFront();
                        // The hint is raised after the link label so that, when both exist, the
                        // hint stays on top.
                        if (hintLabel != null)
                        {
                            hintLabel.BringToFront();
                        }
                        linkLabel.Visible = true;
                    }
                    UpdateHintLabel();
                }
            }
        }

        /// <summary>
        /// The read-only flag is kept here as well, so a link label created later by LinkMode
        /// starts with the current value.
        /// </summary>
        private bool linkReadOnly = false;
        public bool LinkReadOnly
        {
            get { return linkReadOnly; }
            set
            {
                linkReadOnly = value;
                if (linkLabel != null)
                {
                    linkLabel.ReadOnly = value;
                }
            }
        }

        /// <summary>
        /// The label is given base.Text read back after assignment rather than the raw value, so it
        /// shows whatever the text box actually stored.
        /// </summary>
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                if (linkLabel != null)
                {
                    linkLabel.Text = base.Text;
                }
                UpdateHintLabel();
            }
        }

        /// <summary>
        /// When called from a thread other than the control's own, the call is re-issued on the UI
        /// thread through Invoke, and that call then reaches base.Select.
        /// </summary>
        public void Select(int Start, int Length)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new TelleRa.DotNet.UserInterface.GenericHandler<int, int>(Select), new object[] { Start, Length });
                return;
            }
            base.Select(Start, Length);
        }

        public void SelectAll()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new TelleRa.DotNet.UserInterface.GenericHandler(SelectAll));
                return;
            }
            base.SelectAll();
        }

        /// <summary>
        /// Only an actual change is pushed to the link label and the hint layout.
        /// </summary>
        public HorizontalAlignment TextAlign
        {
            get
            {
                return base.TextAlign;
            }
            set
            {
                if (base.TextAlign != value)
                {
                    base.TextAlign = value;
                    if (linkLabel != null)
                    {
                        linkLabel.TextAlign = value;
                    }
                    UpdateHintLabel();
                }
            }
        }

        /// <summary>
        /// Besides the link label, the first context-menu item is disabled while read-only.
        /// AllowShowKeyboardContext always puts the "Show Keyboard" item at index 0.
        /// </summary>
        public new bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                base.ReadOnly = value;
                if (linkLabel != null)
                {
                    linkLabel.ReadOnly = value;
                }
                if (txtMenu != null)
                {
                    txtMenu.MenuItems[0].Enabled = !value;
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
                // Returning early on an unchanged colour avoids repainting the link label for
                // nothing.
                if (base.BackColor == value)
                {
                    return;
                }

                base.BackColor = value;
                if (linkLabel != null)
                {
                    linkLabel.BackColor = value;
                }
            }
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                if (linkLabel != null)
                {
                    // Font here reads the value just assigned to base.Font, so the label's
                    // underlined copy follows the new font's name and size.
                    linkLabel.Font = new Font(Font.Name, Font.Size, FontStyle.Underline);
                }
            }
        }

        public bool ContainsFocus
        {
            get
            {
                // Focus counts when it is on the box itself or on its link label, because clicks
                // on the label can leave focus there.
                return ((linkLabel != null && linkLabel.Focused) || this.Focused);
            }
        }

        public override bool Multiline
        {
            get
            {
                return base.Multiline;
            }
            set
            {
                // Switching to multiline hides the hint, since UpdateHintLabel never shows it for
                // multiline boxes.
                base.Multiline = value;
                UpdateHintLabel();
            }
        }


        /// <summary>
        /// A non-null txtMenu means the keyboard context menu is enabled. It always holds exactly
        /// one item.
        /// </summary>
        private ContextMenu txtMenu = null;

        public bool AllowShowKeyboardContext
        {
            get
            {
                return (txtMenu != null);
            }
            set
            {
                // Setting the same state again does nothing, so the menu is never built twice or
                // disposed while null.
                if (value == (txtMenu != null))
                {
                    return;
                }

                if (value)
                {
                    MenuItem item = new MenuItem();
                    item.Text = "Show Keyboard";
                    item.Click += new EventHandler(itemShowKeyboard_Click);

                    txtMenu = new ContextMenu();
                    txtMenu.MenuItems.Add(item);

                    this.ContextMenu = txtMenu;
                }
                else
                {
                    // The menu is detached from the control before it is disposed. Unsubscribing
                    // with a new delegate works because delegates compare equal by target and
                    // method.
                    this.ContextMenu = null;
                    txtMenu.MenuItems[0].Click -= new EventHandler(itemShowKeyboard_Click);
                    txtMenu.Dispose();
                    txtMenu = null;
                }
            }
        }

        /// <summary>
        /// Exceptions thrown by ShowKeyboardClicked handlers are swallowed here.
        /// </summary>
        private void itemShowKeyboard_Click(object sender, EventArgs e)
        {
            try
            {
                if (ShowKeyboardClicked != null)
                {
                    ShowKeyboardClicked(this, e);
                }
            }
            catch
            {
            }
        }

        public event LinkClickedHandler LinkClicked;
        /// <summary>
        /// MFLinkLabel calls this with the outcome of a click or key. Handler exceptions are
        /// swallowed so they do not escape into the label's mouse or key handling.
        /// </summary>
        internal void OnLinkClick(bool LinkWasClicked)
        {
            try
            {
                if (LinkClicked != null)
                {
                    LinkClicked(LinkWasClicked);
                }
            }
            catch
            {
            }
        }
        public event EventHandler ShowKeyboardClicked;


        /// <summary>
        /// The hint shows only when all of these hold: the box is empty, it is unfocused, there is
        /// no link label or its text is empty, and the box is single-line. For example, link mode
        /// with link text "a" keeps the hint hidden.
        /// </summary>
        private void UpdateHintLabel()
        {
            if (hintLabel != null)
            {                
                if (Text.Length == 0 && !Focused && (linkLabel == null || linkLabel.Text.Length == 0) && !Multiline)
                {
                    // Bounds, parent, z-order and alignment are applied again on every show, so a
                    // resize or alignment change is picked up the next time the hint appears.
                    hintLabel.Bounds = this.ClientRectangle;
                    hintLabel.Parent = this;
                    hintLabel.BringToFront();
                    hintLabel.TextAlign = this.TextAlign;
                    hintLabel.Visible = true;
                } else {
                    hintLabel.Visible = false;
                }
                
                // In the designer the hint label is disabled, but its visibility is still worked
                // out as above.
                if (Parent != null && Parent.Site != null && Parent.Site.DesignMode)
                {
                    hintLabel.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The hint is re-evaluated when focus arrives and again after focus leaves, so it hides
        /// during editing and comes back when an empty box loses focus.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            UpdateHintLabel();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            UpdateHintLabel();
        }

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            base.OnMouseUp(mevent);

            // A mouse release on the box always leaves the box itself focused.
            if (!this.Focused)
            {
                this.Focus();
            }
        }

        /// <summary>
        /// The link label is resized before the base handling and the hint after it, so both
        /// overlays keep covering the current client area.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (linkLabel != null)
            {
                linkLabel.Bounds = this.ClientRectangle;
            }
            base.OnResize(e);
            UpdateHintLabel();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // These shortcuts are consumed (return true) even when the box is disabled, so they
            // never reach base processing.
            if (keyData == (Keys.Control | Keys.A))
            {
                if (this.Enabled)
                {
                    this.SelectAll();
                }
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Shift | Keys.Home))
            {
                if (this.Enabled)
                {
                    // This selects from the start up to SelectionStart. For example, with the
                    // selection starting at 5 it selects characters 0 to 4.
                    Select(0, SelectionStart);
                }
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Shift | Keys.End))
            {
                if (this.Enabled)
                {
                    // This selects from SelectionStart to the end. For example, a 12-character
                    // text with SelectionStart 5 selects 7 characters.
                    Select(SelectionStart, Text.Length - SelectionStart);
                }
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The context menu is unhooked and disposed first, and the two overlays are then
                // detached from this control before being disposed.
                if (txtMenu != null)
                {
                    this.ContextMenu = null;
                    txtMenu.MenuItems[0].Click -= new EventHandler(itemShowKeyboard_Click);
                    txtMenu.Dispose();
                    txtMenu = null;
                }


                if (linkLabel != null)
                {
                    linkLabel.Parent = null;
                    linkLabel.Dispose();
                    linkLabel = null;
                }
                if (hintLabel != null)
                {
                    hintLabel.Parent = null;
                    hintLabel.Dispose();
                    hintLabel = null;
                }
            }
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only one layer is drawn: the visible hint, otherwise the visible link label, otherwise
        /// the box's own background and text. Overlay offsets add the child's location to the
        /// caller's offset.
        /// </summary>
        public void Paint(PaintEventArgs pe, Point Offset, Control Control)
        {
            if (hintLabel != null && hintLabel.Visible)
            {
                Point p = Offset;
                p.Offset(hintLabel.Location);
                hintLabel.Paint(pe, p, Control);
                return;
            }

            if (linkLabel != null && linkLabel.Visible)
            {
                Point p = Offset;
                p.Offset(linkLabel.Location);
                linkLabel.Paint(pe, p, Control);
                return;
            }


            // The plain path fills the client rectangle, shifted by Offset, with BackColor and
            // draws the text only when there is some.
            Rectangle r = this.ClientRectangle;
            r.Offset(Offset);
            pe.Graphics.FillRectangle(GraphicCache.GetBrush(BackColor), r);
            if (base.Text.Length > 0)
            {
                RawWindows.DrawText(pe.Graphics, base.Text, this.Font, ForeColor, BackColor, r, -1);
            }
        }
    }


    /// <summary>
    /// Draws the hint text in silver over the parent's background. It never takes focus because it
    /// is not selectable and has no tab stop.
    /// </summary>
    [ToolboxItem(false)]
    internal class MFHintLabel: Control, MFPaint
    {
        internal MFHintLabel()
        {
            ForeColor = Color.Silver;
            this.TabStop = false;

            this.SetStyle(ControlStyles.Selectable, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Normal window painting uses the same Paint routine with a zero offset and the label
            // itself as the target.
            Paint(e, Point.Empty, this);
        }


        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Only an actual text change causes a repaint.
                if (base.Text != value)
                {
                    base.Text = value;
                    this.Invalidate();
                }
            }
        }


        private HorizontalAlignment align = HorizontalAlignment.Left;
        public HorizontalAlignment TextAlign
        {
            get
            {
                return align;
            }
            set
            {
                if (align != value)
                {
                    align = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// A click on the hint passes focus to the parent box, whose focus handling then hides the
        /// hint. The base mouse-down handling is not called.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Parent != null)
            {
                this.Parent.Focus();
            }
        }

        public void Paint(PaintEventArgs pe, Point Offset, Control Control)
        {
            Rectangle r = this.ClientRectangle;
            r.Offset(Offset);

            // The hint paints with the parent's background colour, so it needs a parent when
            // painted. The text formats are MFLinkLabel's shared statics, which are created by the
            // first MFLinkLabel constructor.
            pe.Graphics.FillRectangle(GraphicCache.GetBrush(this.Parent.BackColor), r);            
            StringFormat format = MFLinkLabel.leftFormat;
            if (align == HorizontalAlignment.Center)
            {
                format = MFLinkLabel.centerFormat;
            }
            else if (align == HorizontalAlignment.Right)
            {
                format = MFLinkLabel.rightFormat;
            }
            pe.Graphics.DrawString(this.Text, this.Font, GraphicCache.GetBrush(this.ForeColor), r, format);
        }
    }


    [ToolboxItem(false)]
    [ReadOnly(true)]
    internal class MFLinkLabel: Control, MFPaint
    {

        /// <summary>
        /// Shared brushes, formats, the pen and the image attributes are created once, by the first
        /// instance, while fontBrush is still null. Blue is used for normal link text and red for
        /// pressed text.
        /// </summary>
        public MFLinkLabel()
        {
            if (fontBrush == null)
            {
                fontBrush = new SolidBrush(Color.Blue);
                fontBrushClicked = new SolidBrush(Color.Red);
                leftFormat = new StringFormat();
                leftFormat.Alignment = StringAlignment.Near;
                leftFormat.LineAlignment = StringAlignment.Center;
                leftFormat.FormatFlags = StringFormatFlags.NoWrap;

                centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;
                centerFormat.FormatFlags = StringFormatFlags.NoWrap;

                rightFormat = new StringFormat();
                rightFormat.Alignment = StringAlignment.Far;
                rightFormat.LineAlignment = StringAlignment.Center;
                rightFormat.FormatFlags = StringFormatFlags.NoWrap;

                delinkPen = new Pen(Color.Gray);

                attr50Transparent = new ImageAttributes();
                // This colour matrix is the identity except that alpha is scaled by 0.65. Images
                // drawn with it keep their colours but come out partly see-through.
                float[][] array = new float[][]
                       {
                        new float[] {1, 0, 0, 0, 0},
                        new float[] {0, 1, 0, 0, 0},
                        new float[] {0, 0, 1, 0, 0},
                        new float[] {0, 0, 0, .65f, 0},
                        new float[] {0, 0, 0, 0, 1},                        
                       };
                attr50Transparent.SetColorMatrix(new System.Drawing.Imaging.ColorMatrix(array));
            }

            this.SetStyle(ControlStyles.Selectable, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.Cursor = Cursors.Default;
        }

        #region Properties
        /// <summary>
        /// The background is left empty because Paint fills the whole client rectangle itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Paint(e, Point.Empty, this);
        }
        #endregion

        private static SolidBrush fontBrush;
        private static SolidBrush fontBrushClicked;
        private static ImageAttributes attr50Transparent;


        private bool readOnly = false;
        private HorizontalAlignment align = HorizontalAlignment.Left;

        internal static StringFormat leftFormat;
        internal static StringFormat centerFormat;
        internal static StringFormat rightFormat;
        private static Pen delinkPen;


        /// <summary>
        /// Values: 0 means no press in progress, 1 means pressed over the text area, 2 means
        /// pressed over the delink area, and 3 means pressed elsewhere.
        /// </summary>
        private byte mouseState = 0;

        /// <summary>
        /// The text area starts at x=2, takes the full height, and loses Height+5 of width while
        /// the delink icon is shown. For example, a 100x20 editable label gives (2,0,75,20), while
        /// read-only gives (2,0,100,20).
        /// </summary>
        private Rectangle TextRect
        {
            get
            {
                int h;

                h = this.ClientRectangle.Height - 6;
                if (h < 6)
                {
                    h = 6;
                }

                int el = this.ClientRectangle.Height + 5;
                if (readOnly || !this.Enabled)
                {
                    el = 0;
                }

                Rectangle r = new Rectangle(2, 0, (this.ClientRectangle.Width - el), (this.ClientRectangle.Height));

                return r;
            }
        }

        /// <summary>
        /// The delink area is a square of side Height (at least 8) against the right edge with
        /// margin m of 0. For a 100x20 label that is (80,0,20,20), clear of the text area's right
        /// edge at 77.
        /// </summary>
        private Rectangle DelinkRect
        {
            get
            {
                if (readOnly || !this.Enabled)
                {
                    return Rectangle.Empty;
                }

                int m = 0;


                int h = this.ClientRectangle.Height - (m * 2);
                if (h < 8)
                {
                    h = 8;
                }

                Rectangle r = new Rectangle(this.ClientRectangle.Right - h - m, m, h, h);
                return r;
            }
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Parent != null)
            {
                Parent.Focus();
            }

            // mouseState must be nonzero before calling OnMouseMove, otherwise it returns at once.
            // It is then reset to the region actually under the pointer.
            this.mouseState = 1;
            OnMouseMove(e);
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (this.mouseState == 0)
            {
                return;
            }
            byte newState = 0;
            // The text area is tested first, then the delink area (only when editable and
            // enabled), and anything else is state 3. A repaint happens only when the state
            // changes.
            if (TextRect.Contains(e.X, e.Y))
            {
                newState = 1;
            }
            else if (!readOnly && Enabled && DelinkRect.Contains(e.X, e.Y))
            {
                newState = 2;
            }
            else
            {
                newState = 3;
            }

            if (mouseState != newState)
            {
                mouseState = newState;
                Invalidate();
            }
        }


        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A release with no press that started on this label is ignored.
            if (mouseState == 0)
            {
                return;
            }

            this.mouseState = 0;
            Invalidate();

            try
            {
                // The release position decides the report, not the press position: text area gives
                // true and delink area gives false. Nothing is reported for empty text, and any
                // exception, including a parent that is not a ComboText, is swallowed.
                if (Parent != null && Text != null && Text.Length > 0)
                {
                    if (TextRect.Contains(e.X, e.Y))
                    {
                        ((ComboText)Parent).OnLinkClick(true);
                    }
                    else if (!readOnly && Enabled && DelinkRect.Contains(e.X, e.Y))
                    {
                        ((ComboText)Parent).OnLinkClick(false);
                    }
                }
            }
            catch
            {
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Delete acts like clicking the delink icon, but only when editable and the label has
            // text. The key is then marked handled.
            if (!readOnly && e.KeyCode == Keys.Delete && Text != null && Text.Length > 0)
            {
                try
                {
                    if (Parent != null)
                    {
                        ((ComboText)Parent).OnLinkClick(false);
                    }
                }
                catch
                {
                }
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Enter activates the link whenever there is text, including in read-only mode.
            if (e.KeyChar == '\r' && Text != null && Text.Length > 0)
            {
                try
                {
                    if (Parent != null)
                    {
                        ((ComboText)Parent).OnLinkClick(true);
                    }
                }
                catch
                {
                }
                e.Handled = true;
                return;
            }
            base.OnKeyPress(e);
        }

        #region Properties

        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                Invalidate();
            }
        }

        public HorizontalAlignment TextAlign
        {
            get
            {
                return align;
            }
            set
            {
                if (align != value)
                {
                    align = value;
                    Invalidate();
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
                base.BackColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Read-only changes both the text-area width and whether the delink area exists, so the
        /// label repaints.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                readOnly = value;
                Invalidate();
            }
        }


        #endregion

        /// <summary>
        /// Both hit rectangles depend on the client size, so any resize triggers a repaint.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            Invalidate();
        }

        public void Paint(PaintEventArgs pe, Point Offset, Control Control)
        {
            Rectangle r = this.ClientRectangle;
            r.Offset(Offset);

            // The fill uses the parent's colour when there is a parent, so the label blends into
            // the box it covers.
            pe.Graphics.FillRectangle(GraphicCache.GetBrush(Parent != null ? Parent.BackColor : this.BackColor), r);

            if (Text != null && Text.Length > 0)
            {
                StringFormat format = leftFormat;
                if (align == HorizontalAlignment.Center)
                {
                    format = centerFormat;
                }
                else if (align == HorizontalAlignment.Right)
                {
                    format = rightFormat;
                }

                Rectangle tr = TextRect;
                tr.Offset(Offset);

                if (Enabled)
                {
                    // The text is red while pressed over it (state 1), blue otherwise, and gray
                    // when disabled.
                    pe.Graphics.DrawString(Text, Font, (mouseState == 1 ? fontBrushClicked : fontBrush), tr, format);
                }
                else
                {
                    pe.Graphics.DrawString(Text, Font, GraphicCache.GetBrush(Color.Gray), tr, format);
                }


                Rectangle dr = DelinkRect;
                // The clear icon appears only with text present, editable and enabled.
                if (!readOnly && Enabled && !dr.IsEmpty)
                {
                    // These quality settings are changed on the caller's Graphics and stay in
                    // effect for anything drawn on it afterwards.
                    pe.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                    pe.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    dr.Offset(Offset);
                    // The icon is drawn at full opacity while pressed over it (state 2) and with
                    // the 0.65 alpha attributes otherwise.
                    pe.Graphics.DrawImage(GraphicCache.ImageClear, dr, 0, 0, GraphicCache.ImageClear.Width, GraphicCache.ImageClear.Height, GraphicsUnit.Pixel, ((mouseState == 2) ? null : attr50Transparent));
                }
            }
        }
    }
}
