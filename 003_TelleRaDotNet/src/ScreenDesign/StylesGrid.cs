/*
 * Shows a theme's styles for one control set type as grid rows, each with its description text and
 * a style thumbnail, and lets a right-click open a style editor. A caller loads rows through
 * ChangeStylesSelection, which also stores the theme and set type that drawing and the right-click
 * path read later. Mouse down records and highlights the pressed row, and mouse up or leaving the
 * control clears it. A right-button release resolves the row's style, puts it in the context
 * menu's Tag and shows the menu. Choosing the menu item opens the editor and raises StyleEdited
 * after an OK result.
 */
using System;
using System.Collections.Generic;
using TelleRa.DotNet.Controls;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Placeholder value stored where no background image is set; its ToString gives the text shown
    /// for that case, and Theme uses it as the page style's BACKGROUNDIMAGE.
    /// </summary>
    public class NoImage
    {
        public NoImage() : base() { }
        public override string ToString()
        {
            return "(No Image)";
        }
    }

    [System.ComponentModel.ToolboxItem(true)]
    public class StylesGrid : InfoGrid, IDisposable
    {
        public delegate void StyleEditedDelegate(string StyleID);
        /// <summary>
        /// Raised with the ID of the style the user just edited, and only after the editor closes
        /// with OK.
        /// </summary>
        public event StyleEditedDelegate StyleEdited;

        private SetType currentSetType = null;
        private ContextMenuStrip context = null;

        private Theme parentTheme = null;
        private string userLogin;
        /// <summary>
        /// Text painted in the centre of the control when the grid has no rows;
        /// ChangeStylesSelection replaces it.
        /// </summary>
        private string noStylesText = "(There are no user-defined styles associated with this selection)";
        /// <summary>
        /// Grid row under the last mouse press, or -1 when there is none; it drives the highlight
        /// overlay and decides whether a mouse-up opens the menu.
        /// </summary>
        private int rowDown = -1;

        public StylesGrid() : base()
        {
            // Column 0 holds the StyleInfo object, with width 0 and no sorting; column 1 holds the
            // description and is set below as the extended column. OnDrawGridCell ignores the
            // column index and draws both the text and the thumbnail.
            string[] CSList = new string[] { "Style", "Description" };
            int[] W = new int[2] { 0, 200 };
            bool[] CanSort = new bool[2] { false, true };

            ColumnSetup = new InfoGridColumns(CSList, W, CanSort);

            // Row height is half the current DPI height value, converted to int; 96 gives 48
            // pixels.
            this.DataRowHeight = System.Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Height * 0.5);
            this.ShowFixedRow = false;
            this.ExtendedColumn = 1;
            this.AllowColumnResizing = false;
            this.AllowRowDrag = false;
            this.UnusedAreaColor = Color.White;
            this.ShowVerticalGridLines = false;
            this.ShowHorizontalGridLines = true;

            // The single menu item is index 0, which OnMouseUp enables or disables.
            context = new ContextMenuStrip();
            context.Items.Add("&Edit Style...");
            context.ItemClicked += new ToolStripItemClickedEventHandler(context_ItemClicked);
        }

        private void context_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // The Tag carries the style chosen in OnMouseUp; with a null Tag (no style resolved),
            // the click does nothing.
            if (context.Tag != null && context.Tag is StyleInfo)
            {
                try
                {
                    StyleInfo I = (StyleInfo)context.Tag;
                    // Tag is cleared before the dialog opens, so a later click cannot reuse this
                    // style.
                    context.Tag = null;

                    using (frmStyleEditor frm = new frmStyleEditor(this.currentSetType, I, this.userLogin))
                    {
                        // The dialog is owned by the top-level form when there is one; otherwise
                        // it is shown with a null owner.
                        Form FRM = null;
                        if (this.TopLevelControl is Form)
                            FRM = (Form)this.TopLevelControl;

                        if (frm.ShowDialog(FRM) == DialogResult.OK)
                        {
                            // Repaint so the rows' thumbnails reflect the edited properties.
                            this.Invalidate();
                            if (StyleEdited != null)
                                StyleEdited(I.ID);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while building or showing the editor is reported as a warning
                    // instead of propagating out of the menu handler.
                    TelleRa.DotNet.Err.ShowError(this, "Unexpected error while editing style: " + ex.Message, MessageBoxIcon.Warning);
                }
            }
        }

        public string UserLogin
        {
            get { return this.userLogin; }
            set { this.userLogin = value; }
        }

        /// <summary>
        /// Each row is an object pair: the StyleInfo itself and the text drawn for it. With IsPage,
        /// every row reads "Page Style" instead of the style's name. The theme, set type and
        /// empty-grid text are stored before ChangeData replaces the rows.
        /// </summary>
        public void ChangeStylesSelection(Theme ParentTheme, SetType CurrentSetType, List<StyleInfo> Styles, bool IsPage, string NoStylesText="(There are no user-defined styles associated with this selection)")
        {
            List<object[]> SLIST = new List<object[]>();
            foreach (StyleInfo V in Styles)
            {
                SLIST.Add(new object[] { V, IsPage ? "Page Style" : V.Name});
            }

            this.parentTheme = ParentTheme;
            this.currentSetType = CurrentSetType;
            this.noStylesText = NoStylesText;

            ChangeData(SLIST);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // An empty grid shows only the centred no-styles message on the unused-area colour and
            // skips the base drawing.
            if (TotalRows == 0)
            {
                e.Graphics.FillRectangle(GraphicCache.GetBrush(this.UnusedAreaColor), this.ClientRectangle);
                e.Graphics.DrawString(noStylesText, this.Font, GraphicCache.GetBrush(Color.Black), ClientRectangle, GraphicCache.CenterCenterFormat);
            }
            else
                base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // HitTest's Y is the row index, or -1 when the press is not on a row; the pressed row
            // is repainted to show the highlight overlay.
            rowDown = this.HitTest(e.X, e.Y).Y;
            if (rowDown > -1)
                this.InvalidateRow(rowDown, false);

            // Right presses are kept from the base, so that press only feeds the context menu on
            // release.
            if (e.Button != MouseButtons.Right)
                base.OnMouseDown(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Leaving the control cancels the press. rowDown is reset before the repaint so the
            // highlight is not drawn again.
            if (rowDown != -1)
            {
                int R = rowDown;
                rowDown = -1;
                InvalidateRow(R, false);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (rowDown != -1)
            {
                int RD = rowDown;
                rowDown = -1;
                InvalidateRow(RD, false);

                // A right release on a pressed row opens the menu; releases of other buttons fall
                // through to the base handler.
                if (e.Button == MouseButtons.Right)
                {
                    StyleInfo I = null;

                    // Without a theme and a set type, no style is resolved and the menu item stays
                    // disabled. Grid row RD maps to data index RD - 1.
                    if (this.parentTheme != null && this.currentSetType != null)
                    {
                        I = (StyleInfo)GetRowDataAt(RD - 1)[0];
                        StyleSet SS = null;
                        if (I.IsCalculated)
                            I = parentTheme.GetStyle(I.OriginalID, ref SS);
                    }

                    context.Tag = I;
                    context.Items[0].Enabled = I != null;
                    context.Show(this, e.Location);
                    // Returning here skips the base mouse-up for the right button.
                    return;
                }
            }

            base.OnMouseUp(e);
        }

        protected override bool OnDrawGridCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed)
        {
            StyleInfo I = (StyleInfo)GetRowDataAt(Row - 1)[0];
            string Description = (string)GetRowDataAt(Row - 1)[1];
            // A lone row described as "(Theme Default)" is drawn in the secondary text colour.
            bool IsDefault = Description == "(Theme Default)" && TotalRows == 1;
            TelleRa.DotNet.Controls.InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, this.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
            // The description uses a 10-point semibold face of the control's font family, created
            // and disposed for each cell.
            using (Font F = new System.Drawing.Font(this.Font.FontFamily.Name + " Semibold", 10))
            {
                Graphics.DrawString(Description, F, GraphicCache.GetBrush(IsDefault ? GraphicCache.SecondaryTextColor : this.ForeColor), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
            }
            Bitmap BMP = TelleRa.DotNet.Authoring.AuthoringUtility.CreateStyleThumbnail(this.currentSetType, I, this.BackColor);
            if (BMP != null)
            {
                // The thumbnail box is the right half of the cell, moved 2 px left and 1 px down
                // and made 4 px shorter. For a 200×40 cell at (0,0) it is x 98, y 1, 100×36, with
                // the picture right-aligned and vertically centred.
                Rectangle R = new Rectangle(DisplayRectangle.Left + DisplayRectangle.Width / 2 - 2, DisplayRectangle.Top + 1, DisplayRectangle.Width / 2, DisplayRectangle.Height - 4);
                TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(Graphics, BMP, R, StringAlignment.Far, StringAlignment.Center, 1.0, false);
                // The thumbnail is built fresh on every cell draw and disposed right after use.
                BMP.Dispose();
                BMP = null;
            }

            TelleRa.DotNet.Controls.InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, false, true, false, this.GridLineColor, this.GridLineFixedColor);
            // The pressed row gets a translucent overlay drawn over everything else in the cell.
            if (rowDown == Row)
                Graphics.FillRectangle(TelleRa.DotNet.UserInterface.UI.TransparentHighlight, DisplayRectangle);
            return true;
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // The null check makes a repeated disposal skip the menu teardown.
            if (disposing && this.context != null)
            {
                this.context.ItemClicked -= new ToolStripItemClickedEventHandler(context_ItemClicked);
                this.context.Items.Clear();
                this.context.Dispose();
                this.context = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// References to the theme and set type are released; the base then detaches the menu
        /// handler and disposes the menu.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.parentTheme = null;
            this.currentSetType = null;
            this.TotalRows = 0;
            base.Dispose();
        }

        #endregion
    }
}
