using System;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet;
using System.ComponentModel;
using System.Threading;
using System.Text;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// A re-implementation of the InfoGrid control with much easier API.  Reuse of public resources is recommended.
    /// </summary>
    public class InfoGrid : CustomGrid
    {
        /// <summary>
        /// GridCellChecked event delegate.
        /// </summary>
        /// <param name="Grid">A reference to the sender object.</param>
        /// <param name="Row">The row that was clicked.</param>
        /// <param name="Col">The column that was clicked.</param>
        public delegate void GridCellCheckedHandler(InfoGrid Grid, int Row, int Col);
        /// <summary>
        /// GridCellClicked event delegate.
        /// </summary>
        /// <param name="Grid">A reference to the sender object.</param>
        /// <param name="Row">The row that was clicked.</param>
        /// <param name="Col">The column that was clicked.</param>
        /// <param name="Cancel">True if you wish to ignore the click.</param>
        public delegate void GridCellClickedHandler(InfoGrid Grid, int Row, int Col, ref bool Cancel);
        /// <summary>
        /// Delegate used by the CanEditCell event.
        /// </summary>
        /// <param name="sender">The grid being edited.</param>
        public delegate bool CellCapabilitiesHandler(object sender, int Row, int Column);
        /// <summary>
        /// DrawGridCell event delegate.
        /// </summary>
        /// <param name="Grid">A reference to the object sending the event.</param>
        /// <param name="Graphics">A graphics device you can draw with.</param>
        /// <param name="Row">The row in question.</param>
        /// <param name="Col">The column in question.</param>
        /// <param name="DisplayRectangle">The display area of the cell in question.</param>
        /// <param name="Fixed">True if the cell in question is a fixed cell.</param>
        /// <returns>True if you wish to capture the drawing of this cell.</returns>
        public delegate bool DrawGridCellHandler(InfoGrid Grid, Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed);
        /// <summary>
        /// RowPositionChange event delegate.
        /// </summary>
        /// <param name="Row">The row the user is trying to move.</param>
        /// <param name="NewPosition">The desired position of the new row.</param>
        /// <param name="Cancel">True if the row move should be cancelled.</param>
        public delegate void RowPositionChangeHandler(int Row, int NewPosition, ref bool Cancel);
        /// <summary>
        /// RowPositionChanged event delegate.
        /// </summary>
        /// <param name="OldRowPosition">The old position of the row.</param>
        /// <param name="CurrentPosition">The new position of the row.</param>
        public delegate void RowPositionChangedHandler(int OldRowPosition, int CurrentPosition);
        /// <summary>
        /// ColumnChanged event delegate.
        /// </summary>
        /// <param name="Column">The column that was resized.</param>
        public delegate void ColumnResizeHandler(int Column);

        #region Members
        /// <summary>
        /// Raised when a column has an editor on it and the grid wants to know if the user is
        /// allowed to edit the cell.  This gives you the ability to implement uneditable 
        /// cells.  If not editable, the cell will effectively become read-only and no
        /// editor buttons will be drawn.  Auto-check columns also use this property.
        /// </summary>
        [System.ComponentModel.Description("Raised when a column has an editor on it and the grid wants to know if the user is allowed to edit the cell.  This gives you the ability to implement uneditable cells.  If not editable, the cell will effectively become read-only and no editor buttons will be drawn.  Auto-check columns also use this property.")]        
        [System.ComponentModel.Browsable(true)]
        public event CellCapabilitiesHandler CanEditCell;

        /// <summary>
        /// Raised when the current row has changed.
        /// </summary>
        [System.ComponentModel.Description("Raised when the current row has changed.")]
        [System.ComponentModel.Browsable(true)]
        public event EventHandler RowChanged;

        /// <summary>
        /// Raised when the user clicks inside a grid cell.  Provides a way to cancel and ignore the click.
        /// </summary>
        [System.ComponentModel.Description("Raised when the user clicks inside a grid cell.  Provides a way to cancel and ignore the clicks.")]
        [System.ComponentModel.Browsable(true)]
        public event GridCellClickedHandler GridCellClicked;

        /// <summary>
        /// Raised when the grid wants to draw a cell.  Using this event, it is possible to fully
        /// owner draw any cell on demand. 
        /// </summary>
        [System.ComponentModel.Description("Raised when the grid want to draw a cell.  Use this event to owner draw a cell if desired.")]        
        [System.ComponentModel.Browsable(true)]
        public event DrawGridCellHandler DrawGridCell;

        /// <summary>
        /// Raised when the automatic checkbox of an auto-check column has changed values.
        /// </summary>
        [System.ComponentModel.Description("Raised when the value of a cell with an auto-check column has changed.")]
        [System.ComponentModel.Browsable(true)]
        public event GridCellCheckedHandler GridCellChecked;

        /// <summary>
        /// Raised before a row position change operation.  If cancelled the row will stay in its original position.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Raised before a row position change operation.  This gives you the option to cancel the operation if desired.")]
        public event RowPositionChangeHandler BeforeRowPositionChange;

        /// <summary>
        /// Raised after a row position change operation.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Raised after a row position change operation has occurred.")]
        public event RowPositionChangedHandler AfterRowPositionChange;

        /// <summary>
        /// Raised after a column has been resized.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Raised after a column has been resized.")]        
        public event ColumnResizeHandler ColumnResized;

        /// <summary>
        /// Raised while a column is being resized.
        /// </summary>
        [System.ComponentModel.Description("Raised while a column is being resized.")]        
        [System.ComponentModel.Browsable(true)]
        public event ColumnResizeHandler ColumnResizing;


        private InfoGridColumns columnSetup;
        private List<object[]> rowData = new List<object[]>();
        private List<RowExtent> rowDisplayHeight = new List<RowExtent>();
        private int currentRow = 0;

        private bool showVerticalGridLines = true;
        private bool showHorizontalGridLines = true;
        private Color gridLineColor = SystemColors.ControlLight;
        private Color fixedGridLineColor = SystemColors.ControlDark;

        private Color fixedBackColorStart = Color.WhiteSmoke;
        private Color fixedBackColorEnd = Color.Gainsboro;
        private Color fixedTextColor = SystemColors.ControlText;

        private bool allowRowDrag = false;
        private bool allowColumnResizing = false;
        #endregion

        /// <summary>
        /// Create a new default instance of the InfoGrid control.
        /// </summary>
        public InfoGrid() : this(new int[] { 96, 96, 96 }, // default column widths
                                 new bool[] { true, true, true }, // default column visibilities
                                 new string[] { "Column 0", "Column 1", "Column 2" }, // default column display names
                                 new Font("Segoe UI", 9.0f, FontStyle.Regular)) // default font
        {
        }

        /// <summary>
        /// Create a new instance of the InfoGrid control with the specified columns.
        /// </summary>
        /// <param name="ColumnWidths">The widths of the columns.</param>
        /// <param name="ColumnVisibility">The visibilities of the columns.</param>
        /// <param name="ColumnDisplayNames">The display names of the columns.</param>
        /// <param name="Font">The font of the grid.</param>
        public InfoGrid(int[] ColumnWidths, bool[] ColumnVisibility, string[] ColumnDisplayNames, Font Font)
            : base(Font, 0, ColumnWidths, ColumnVisibility, SystemColors.AppWorkspace, SystemColors.ControlDarkDark)
        {
            if (ColumnWidths == null || ColumnDisplayNames == null || ColumnVisibility == null)
                throw new Exception("Column parameters may not be null.");
            if (ColumnWidths.Length != ColumnDisplayNames.Length || ColumnVisibility.Length != ColumnDisplayNames.Length)
                throw new Exception("Number of columns does not match.");
            columnSetup = new InfoGridColumns(ColumnDisplayNames, ColumnWidths, ColumnVisibility);
            columnSetup.SetParent(this);
            BindGrid();
        }
        
        /// <summary>
        /// Called to paint a data cell.  Can be overridden for speed of performance and customability
        /// like auto-check and auto edit cells.
        /// </summary>
        /// <param name="Graphics">Display device to paint on.</param>
        /// <param name="Row">The row to paint.</param>
        /// <param name="Col">The column to paint.</param>
        /// <param name="DisplayRectangle">The rectangle area to paint within.</param>
        public override void DrawCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle)
        {
            // A handler that returns true takes over the whole cell, including background and
            // borders.
            if (OnDrawGridCell(Graphics, Row, Col, DisplayRectangle, false))
                return;

            Color textColor;
            Color secondaryColor; 
            
            if (Row == currentRow){
                textColor = SystemColors.HighlightText;
                secondaryColor = SystemColors.Highlight;
            }
            else {
                textColor = SystemColors.WindowText;
                secondaryColor = SystemColors.Window;
            }

            // The current row gets the highlight colours, and all others get the window colours.
            DrawDefaultBackground(Graphics, DisplayRectangle, false, secondaryColor, fixedBackColorStart, fixedBackColorEnd);
            // Data rows are 1-based for drawing, while rowData is 0-based, so this reads the row
            // above in list terms.
            DrawDefaultContents(Graphics, DisplayRectangle, rowData[Row - 1][Col], Font, textColor, false, fixedTextColor, null);
            DrawDefaultBorders(Graphics, DisplayRectangle, false, showHorizontalGridLines, showVerticalGridLines, gridLineColor, fixedGridLineColor);
        }

        /// <summary>
        /// Called to paint a fixed cell.  Can be overridden for custom sorting or component embedding.
        /// </summary>
        /// <param name="Graphics">The display device to paint on.</param>
        /// <param name="Row">The row to paint.</param>
        /// <param name="Col">The column to paint.</param>
        /// <param name="DisplayRectangle">The rectangle area to paint within.</param>
        public override void DrawFixedCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle)
        {
            if (OnDrawGridCell(Graphics, Row, Col, DisplayRectangle, true))
                return;            

            // Use the column config for the font, color, etc.
            DrawDefaultBackground(Graphics, DisplayRectangle, true, BackColor, fixedBackColorStart, fixedBackColorEnd);
            // Row 0 is the header row, which shows the column name. Other fixed cells show their
            // data value as text, with no image or checkbox drawing.
            DrawDefaultContents(Graphics, DisplayRectangle, (Row == 0 ? columnSetup[Col].DisplayName : rowData[Row - 1][Col]), Font, (Enabled ? Color.Black : Color.Gray), true, (Enabled ? fixedTextColor : Color.Gray), (Row == 0 ? columnSetup[Col] : null));
            DrawDefaultBorders(Graphics, DisplayRectangle, true, true, true, gridLineColor, fixedGridLineColor);
        }

        /// <summary>
        /// A protected accessor for the drawing cell event.
        /// </summary>
        /// <param name="Graphics">The display device to paint on.</param>
        /// <param name="Row">The row to draw.</param>
        /// <param name="Col">The column to draw.</param>
        /// <param name="DisplayRectangle">The rectangle area to paint within.</param>
        /// <param name="Fixed">True if the cell is a fixed position cell.  False if it is a data cell.</param>
        /// <returns>True if the painting was handled.  False if the base implementation should paint the cell.</returns>
        protected virtual bool OnDrawGridCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed)
        {
            if (DrawGridCell != null)
            {
                try
                {
                    // A handler that throws is treated as "not handled", so the default drawing
                    // still runs.
                    return DrawGridCell(this, Graphics, Row, Col, DisplayRectangle, Fixed);
                }
                catch { }
            }
            return false;
        }

        /// <summary>
        /// Draws the background of a cell.
        /// </summary>
        /// <param name="Graphics">A display device you can draw on.</param>
        /// <param name="DisplayRectangle">The clipped area of the cell.</param>
        /// <param name="Fixed">True if the cell is a fixed row cell.</param>
        /// <param name="Styling">A grid with settings you wish to be used to draw the background.</param>
        public static void DrawDefaultBackground(Graphics Graphics, Rectangle DisplayRectangle, bool Fixed, InfoGrid Styling)
        {
            DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, Styling.BackColor, Styling.FixedBackColorStart, Styling.FixedBackColorEnd);
        }

        /// <summary>
        /// Draws the background of a cell.
        /// </summary>
        /// <param name="Graphics">The display device to draw on.</param>
        /// <param name="DisplayRectangle">The clipped area of the cell.</param>
        /// <param name="Fixed">True if the cell is a fixed row cell.</param>
        /// <param name="BackgroundColor">The background color to use if this cell is not fixed.</param>
        /// <param name="FixedBackgroundStart">The starting color of the background to use if this cell is fixed.</param>
        /// <param name="FixedBackgroundEnd">The ending color of the background to use if this cell is fixed.</param>
        public static void DrawDefaultBackground(Graphics Graphics, Rectangle DisplayRectangle, bool Fixed, Color BackgroundColor, Color FixedBackgroundStart, Color FixedBackgroundEnd)
        {
            try
            {
                if (Fixed)
                {
                    // Empty colours fall back to system colours so that the gradient always has
                    // two valid ends.
                    Color c1 = (FixedBackgroundStart.IsEmpty ? SystemColors.ControlLight : FixedBackgroundStart);
                    Color c2 = (FixedBackgroundEnd.IsEmpty ? System.Drawing.SystemColors.Control : FixedBackgroundEnd);
                    UI.DrawVerticalGradient(Graphics, DisplayRectangle, c1, c2);
                }
                else
                {
                    using (SolidBrush b = new SolidBrush(BackgroundColor))
                    {
                        // A zero or negative size is skipped before FillRectangle is called. Any
                        // drawing exception is then swallowed by the catch below.
                        if (DisplayRectangle.Height > 0 && DisplayRectangle.Width > 0) {
                            Graphics.FillRectangle(b, DisplayRectangle);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Draws the normal gridlines in a cell if the cell is not a fixed cell.  Otherwise,
        /// it draws the fixed border of the cell.
        /// </summary>
        /// <param name="Graphics">A display device you can draw with.</param>
        /// <param name="DisplayRectangle">The rectangle area to paint within.</param>
        /// <param name="Fixed">True if the cell is a fixed cell.</param>
        /// <param name="Horizontal">True to differentiate grid lines horizontally (only used by non-fixed cells).</param>
        /// <param name="Vertical">True to differentiate grid lines vertically (only used by non-fixed cells).</param>
        /// <param name="GridLineColor">The color to draw horizontal lines.</param>
        /// <param name="FixedGridLineColor">The color to draw fixed borders.</param>
        public static void DrawDefaultBorders(Graphics Graphics, Rectangle DisplayRectangle, bool Fixed, bool Horizontal, bool Vertical, Color GridLineColor, Color FixedGridLineColor)
        {
            if (Fixed)
            {
                DrawFixedBorder(Graphics, DisplayRectangle, true, true, (FixedGridLineColor.IsEmpty ? SystemColors.ControlDark : FixedGridLineColor));
            }
            else
            {
                if (Horizontal || Vertical)
                {
                    using (SolidBrush b = new SolidBrush(GridLineColor.IsEmpty ? Color.Gainsboro : GridLineColor))
                    {
                        if (Horizontal) {
                            Graphics.FillRectangle(b, new Rectangle(DisplayRectangle.Left, DisplayRectangle.Bottom - 1, DisplayRectangle.Width, 1));
                        }
                        if (Vertical) {
                            Graphics.FillRectangle(b, new Rectangle(DisplayRectangle.Right - 1, DisplayRectangle.Top, 1, DisplayRectangle.Height));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the default fixed borders.
        /// </summary>
        public static void DrawFixedBorder(Graphics Graphics, Rectangle DisplayRectangle, bool Horizontal, bool Vertical, Color FixedGridLineColor)
        {
            using (SolidBrush b = new SolidBrush(FixedGridLineColor))
            {
                if (Horizontal) {
                    Graphics.FillRectangle(b, new Rectangle(DisplayRectangle.Left, DisplayRectangle.Bottom - 1, DisplayRectangle.Width, 1));
                }
                if (Vertical) {
                    Graphics.FillRectangle(b, new Rectangle(DisplayRectangle.Right - 1, DisplayRectangle.Top, 1, DisplayRectangle.Height));
                }
            }
        }

        /// <summary>
        /// Draws the default contents of a grid cell.
        /// </summary>
        /// <param name="Graphics">The display device to paint with.</param>
        /// <param name="DisplayRectangle">The area of the cell to paint.</param>
        /// <param name="Value">The value of the cell.</param>
        /// <param name="DefaultFont">The font to use if this cell is a normal data cell.</param>
        /// <param name="DefaultTextColor">The text color to use if this cell is a normal data cell.</param>
        /// <param name="Fixed">True if this cell is a fixed cell.</param>
        /// <param name="DefaultFixedColor">The text color to use if this cell is a fixed cell.</param>
        /// <param name="FixedColumnHeader">The column parameters (only used if the cell is a fixed header cell).  May be null for data cells.</param>
        public static void DrawDefaultContents(Graphics Graphics, Rectangle DisplayRectangle, object Value, Font DefaultFont, Color DefaultTextColor, bool Fixed, Color DefaultFixedColor, InfoGridColumnSetup FixedColumnHeader)
        {
            // A null value draws nothing, so later null checks on Value in this method never
            // apply.
            if (Value == null)
                return;
            
            if (Fixed)
            {                
                using (SolidBrush b = new SolidBrush(DefaultFixedColor))
                {
                    // A header is given, so its DisplayName is drawn and Value is not used for the
                    // text.
                    if (FixedColumnHeader != null)
                    {
                        string s = (FixedColumnHeader.DisplayName == null ? "" : FixedColumnHeader.DisplayName);
                        using (StringFormat sf = new StringFormat())
                        {
                            sf.Alignment = FixedColumnHeader.HorizontalAlignment;
                            sf.LineAlignment = FixedColumnHeader.VerticalAlignment;
                            Graphics.DrawString(s, DefaultFont, b, (RectangleF)DisplayRectangle, sf);
                        }
                    }
                    else {
                        Graphics.DrawString((Value == null ? "" : Value.ToString()), DefaultFont, b, (RectangleF)DisplayRectangle, GraphicCache.LeftCenterFormat);
                    }
                }
            }
            else
            {
                if (Value is Bitmap)
                {
                    // The bitmap is locked because the same image may be drawn from another
                    // thread.
                    lock (Value)
                    {
                        UI.DrawPictureZoomed(Graphics, (Bitmap)Value, new Rectangle(DisplayRectangle.Left + 1, DisplayRectangle.Top + 2, DisplayRectangle.Width - 2, DisplayRectangle.Height - 2), StringAlignment.Center, StringAlignment.Center, 1.0, true);
                    }
                }
                else if (Value is InfoGridBitmap)
                {
                    InfoGridBitmap Bit = (InfoGridBitmap)Value;
                    Bitmap BitImage;

                    // Bit.Bitmap is read once into BitImage to lock it, but the drawing below
                    // reads Bit.Bitmap again.
                    lock (BitImage = Bit.Bitmap) {
                        // The image is inset 1 px on the left and right and 2 px on the top and
                        // bottom, so it does not cover the grid lines.
                        Rectangle rect = new Rectangle(DisplayRectangle.Left + 1, DisplayRectangle.Top + 2, DisplayRectangle.Width - 2, DisplayRectangle.Height - 4);
                        Size Size = Bit.Bitmap.Size;
                        // A positive MaxWidth or MaxHeight replaces that dimension of the natural
                        // size before fitting. For example, a 64x64 image with MaxWidth 16 is
                        // fitted as 16x64 within the cell.
                        if (Bit.MaxWidth > 0)
                            Size.Width = Bit.MaxWidth;
                        if (Bit.MaxHeight > 0)
                            Size.Height = Bit.MaxHeight;
                        rect = UI.CalculateZoomedRect(rect, Size.Width, Size.Height, Bit.HorizontalAlignment, Bit.VerticalAlignment, 1.0);
                        UI.DrawPictureZoomed(Graphics, Bit.Bitmap, rect, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                    }
                }
                else if (Value is bool) // draw an auto-check column
                {
                    Bitmap im = ((bool)Value ? Utility.ImageCheckboxChecked : Utility.ImageCheckboxUnchecked);
                    // The checkbox side is 0.1875 of the DPI width, which gives 18 px at 96 DPI.
                    // GetDefaultCheckboxRect uses the same size so that clicks line up with what
                    // is drawn.
                    int DefaultWH = Convert.ToInt32(UI.CurrentDPI.Width * 0.18750);
                    Rectangle rect = UI.CalculateZoomedRect(DisplayRectangle, DefaultWH, DefaultWH, StringAlignment.Center, StringAlignment.Center, 1.0);
                    UI.DrawPictureZoomed(Graphics, im, rect, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                }
                else if (Value is Array && ((Array)Value).Length == 2) // draw an image followed by text.
                {
                    if (((Array)Value).GetValue(0) is Bitmap || ((Array)Value).GetValue(0) is InfoGridBitmap)
                    {
                        // This cast requires an object[]. A two-item array of another element type
                        // with a Bitmap first would throw here.
                        object[] Vals = (System.Object[])Value;

                        StringAlignment HorizontalAlignment = StringAlignment.Near;
                        StringAlignment VerticalAlignment = StringAlignment.Center;
                        int MaxWidth = -1;
                        int MaxHeight = -1;
                        Bitmap ThisBitmap = null;
                        if (Vals[0] is InfoGridBitmap)
                        {
                            InfoGridBitmap Bit = (InfoGridBitmap)Vals[0];
                            ThisBitmap = Bit.Bitmap;
                            HorizontalAlignment = Bit.HorizontalAlignment;
                            VerticalAlignment = Bit.VerticalAlignment;
                            MaxWidth = Bit.MaxWidth;
                            MaxHeight = Bit.MaxHeight;
                        }
                        else if (Vals[0] is Bitmap)
                        {
                            ThisBitmap = (Bitmap)Vals[0];
                        }

                        string sValue = (Vals[1] == null ? "" : Vals[1].ToString());
                        Rectangle bitmapRect;
                        lock (ThisBitmap)
                        {
                            Rectangle rect = new Rectangle(DisplayRectangle.Left + 1, DisplayRectangle.Top + 2, DisplayRectangle.Width - 2, DisplayRectangle.Height - 4);
                            Size Size = ThisBitmap.Size;
                            if (MaxWidth > 0) {
                                Size.Width = MaxWidth;
                            }
                            if (MaxHeight > 0) {
                                Size.Height = MaxHeight;
                            }
                            bitmapRect = UI.CalculateZoomedRect(rect, Size.Width, Size.Height, HorizontalAlignment, VerticalAlignment, 1.0);
                            UI.DrawPictureZoomed(Graphics, ThisBitmap, bitmapRect, StringAlignment.Center, StringAlignment.Center, 1.0, false);
                        }
                        // The text starts 2 px to the right of the fitted image's width, measured
                        // from the cell's left edge, not from the image's left edge.
                        Rectangle tRectangle = new Rectangle(DisplayRectangle.Left + bitmapRect.Width + 2, DisplayRectangle.Top, DisplayRectangle.Width - bitmapRect.Width - 2, DisplayRectangle.Height);
                        UI.DrawFancyText(Graphics, DefaultFont, DefaultTextColor, null, sValue, tRectangle.Location, tRectangle.Width, false);
                    }
                    else // just draw it as a string
                    {
                        UI.DrawFancyText(Graphics, DefaultFont, DefaultTextColor, null, (Value == null ? "" : Value.ToString()), DisplayRectangle.Location, DisplayRectangle.Width, false);
                    }
                }
                else // just draw it as a string
                {
                    UI.DrawFancyText(Graphics, DefaultFont, DefaultTextColor, null, (Value == null ? "" : Value.ToString()), DisplayRectangle.Location, DisplayRectangle.Width, false);
                }
            }
        }

        /// <summary>
        /// Measures the default contents of a grid cell.
        /// </summary>
        /// <param name="Graphics">The display device to measure the cell with.</param>
        /// <param name="Value">The cell value (may contain images and what not).</param>
        /// <param name="DefaultFont">The default font for raw string data.</param>
        /// <param name="MaxWidth">An optional cap on the width if a maximum is desired.</param>
        /// <returns>The physical size of the cell if you were to paint it using DrawDefaultContents.</returns>
        public static Size MeasureDefaultContents(Graphics Graphics, object Value, Font DefaultFont, int MaxWidth)
        {
            if (Value == null)
                return Size.Empty;

            if (Value is Bitmap)
            {
                lock (Value)
                {
                    return ((Bitmap)Value).Size;
                }
            }

            if (Value is InfoGridBitmap)
            {
                return ((InfoGridBitmap)Value).DisplaySize;
            }

            if (Value is bool) // an auto-check column
            {
                // Every bool cell reports the checked image's size, whichever state it is in.
                return Utility.ImageCheckboxChecked.Size;            
            }

            string sVal = null;
            if (Value is string)
            {
                sVal = Value.ToString();
            }
            else if (Value is object[] && ((object[])Value).Length == 2 && ((object[])Value)[1] is string) // an image followed by text.
            {
                sVal = ((object[])Value)[1].ToString();
            }
            else if (Value != null)
            {
                sVal = Value.ToString();
            }

            Size s = Size.Empty;
            int _maxWidth = MaxWidth;
            // A MaxWidth of 0 or less means no cap, and the primary screen width is used as the
            // limit.
            if (MaxWidth <= 0) {
                _maxWidth = Screen.PrimaryScreen.Bounds.Width;
            }
            if (Value is Array && ((Array)Value).Length == 2 && ((Array)Value).GetValue(0) is InfoGridBitmap)
            {
                int sizeWidth = ((InfoGridBitmap)((Array)Value).GetValue(0)).DisplaySize.Width;
                if (sizeWidth > 0)
                {
                    // The image and its 2 px gap reserve part of the width. For example, a 200 px
                    // cap with a 40 px image leaves 158 px for the text, and the result is never
                    // below 0.
                    _maxWidth -= sizeWidth + 2;
                    if (_maxWidth < 0)
                        _maxWidth = 0;
                }
            }
            if (sVal != null) {
                s = UI.DrawFancyText(Graphics, DefaultFont, Color.Black, null, sVal, new Point(0, 0), _maxWidth, true);
            }
            if (Value is Array && ((Array)Value).Length == 2 && ((Array)Value).GetValue(0) is InfoGridBitmap)
            {
                Size Img = ((InfoGridBitmap)((Array)Value).GetValue(0)).DisplaySize;
                // The width adds the image and the gap, and the height is the taller of the image
                // and the text. A plain Bitmap in the first slot is measured as its text only.
                s = new Size(s.Width + Img.Width + 2, (Img.Height > s.Height ? Img.Height : s.Height));
            }
            return s;
        }

        /// <summary>
        /// Saves the specified grid to a file.
        /// </summary>
        /// <param name="Grid">The grid to save.</param>
        /// <param name="Title">The title of the dialog, or null for a default.</param>
        /// <param name="DefaultFileName">A default proposed filename, or null for a default.</param>
        /// <returns>The path the file was saved to, or null if cancelled.</returns>
        public static string SaveToDisk(InfoGrid Grid, string Title, string DefaultFileName)
        {
            using (SaveFileDialog Save = new SaveFileDialog())
            {
                Save.DefaultExt = ".csv";
                Save.Filter = "Comma-Separated Value (*.csv)|*.csv|Tab-Separated Value (*.tab)|*.tab";
                Save.Title = (Title == null ? "Save Data Contents" : Title);
                Save.FileName = (DefaultFileName == null ? "Data.csv" : DefaultFileName);
                Save.AddExtension = true;                
                if (Save.ShowDialog() == DialogResult.Cancel)
                    return null;

                string sFile = Save.FileName;
                // The extension picks the format. Anything other than .csv is written
                // tab-separated.
                bool bCSV = sFile.ToUpper().EndsWith(".CSV");

                MFCSVUtility CSV = null;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // Only columns that are currently visible are exported, in column order.
                    bool[] Vis = Grid.ColumnVisibility;
                    List<int> l = new List<int>();
                    for (int c = 0; c < Vis.Length; c++)
                    {
                        if (Vis[c])
                            l.Add(c);
                    }
                    int[] Columns = l.ToArray();

                    CSV = new MFCSVUtility(sFile, true, bCSV);
                    string[] Headers = new string[Columns.Length];
                    for (int a = 0; a < Columns.Length; a++)
                        Headers[a] = Grid.ColumnSetup[Columns[a]].DisplayName;
                    CSV.WriteValuesAsLine(Headers, true);

                    // TotalRows counts data rows only, so r indexes rowData directly from 0.
                    int Rows = Grid.TotalRows;
                    string[] Output = new string[Columns.Length];
                    for (int r = 0; r < Rows; r++)
                    {
                        object[] rd = Grid.GetRowDataAt(r);
                        for (int c = 0; c < Columns.Length; c++)
                        {
                            object o = rd[Columns[c]];
                            if (o == null)
                                Output[c] = "";
                            else if (o is Array && ((Array)o).Length == 2 && ((Array)o).GetValue(1) is string && (((Array)o).GetValue(0) is InfoGridBitmap || ((Array)o).GetValue(0) is Bitmap))
                                Output[c] = "[IMAGE] " + ((Array)o).GetValue(1).ToString();
                            else
                                Output[c] = o.ToString();
                        }
                        // The second argument is false only for the last row, so the file does not
                        // end with an extra line break.
                        CSV.WriteValuesAsLine(Output, (r < Rows - 1));
                    }
                }
                catch (Exception er)
                {
                    // On failure, a partial file may be left behind, and the path is still
                    // returned.
                    Err.ShowError(Grid, "Failed to save the selected records. Message:" + er.Message, MessageBoxIcon.Error);
                }
                finally
                {
                    if (CSV != null)
                    {
                        CSV.Close();
                        CSV = null;
                    }
                    Cursor.Current = Cursors.Default;
                }
                // This path is returned both after a save and after a failure that has been
                // reported.
                return sFile;
            }
        }

        /// <summary>
        /// Copies as many as the specified rows to the system clipboard.
        /// </summary>
        /// <param name="Grid">The grid to copy from.</param>
        /// <param name="RowsToCopy">A list of row indexes to copy, or null to grab all rows.</param>
        public static void CopyToClipboard(InfoGrid Grid, List<int> RowsToCopy)
        {
            try
            {                
                bool[] Vis = Grid.ColumnVisibility;
                List<int> l = new List<int>();
                for (int c = 0; c < Vis.Length; c++) {
                    if (Vis[c])
                        l.Add(c);
                }
                int[] Columns = l.ToArray();

                StringBuilder SB = new StringBuilder();
                SB.Append("<html><style>table{font-family:Segoe UI;font-size:9pt;border-style:solid;border-width:1px;border-color:dimgray;border-collapse:collapse;background-color:white;padding:1px} td{border-width:1px;border-style:solid;border-collapse:collapse;border-color:gainsboro;}</style><table><tr style='background-color:whitesmoke'>");
                StringBuilder TB = new StringBuilder();
                for (int a = 0; a < Columns.Length; a++)
                {
                    SB.Append("<td>" + Grid.ColumnSetup[Columns[a]].DisplayName + "</td>");
                    TB.Append(Grid.ColumnSetup[Columns[a]].DisplayName);
                    if (a < Columns.Length - 1)
                        TB.Append("\t");
                }
                SB.Append("</tr>");
                TB.Append("\r\n");
                List<int> Rows = RowsToCopy;
                if (Rows == null)
                {
                    Rows = new List<int>();
                    // A null list means all data rows, numbered from 0 as GetRowDataAt expects.
                    for (int i = Grid.TotalRows, r = 0; r < i; r++)
                        Rows.Add(r);
                }
                for (int r = 0; r < Rows.Count; r++)
                {
                    object[] rd = Grid.GetRowDataAt(Rows[r]);
                    SB.Append("<tr>");
                    for (int c = 0; c < Columns.Length; c++)
                    {
                        object o = rd[Columns[c]];
                        string s = null;
                        if (o is Array && ((Array)o).Length == 2 && ((Array)o).GetValue(1) is string && (((Array)o).GetValue(0) is InfoGridBitmap || ((Array)o).GetValue(0) is Bitmap))
                            s = "[IMAGE] " + ((Array)o).GetValue(1).ToString();
                        else if (o != null)
                            s = o.ToString();
                        SB.Append("<td>");
                        if (s != null)
                        {
                            // Only "<" is escaped. Header names above go in without escaping.
                            SB.Append(s.Replace("<", "&lt;"));
                            TB.Append(s);
                        }
                        SB.Append("</td>");
                        if (c < Columns.Length - 1)
                            TB.Append("\t");
                    }
                    SB.Append("</tr>");
                    TB.Append("\r\n");
                }
                SB.Append("</table></html>");
                DataObject DO = new DataObject();
                // The header follows the CF_HTML clipboard format. Its byte offsets are fixed at
                // 10 digits so that filling them in does not change the header length that the
                // offsets depend on.
                string hFormat = "StartHTML:0000000000\r\nEndHTML:0000000000\r\n";
                string hData = SB.ToString();
                // StartHTML is the header length. EndHTML adds the length of the HTML, which
                // counts characters, so it is only a byte offset when the text is ASCII.
                int hStart = hFormat.Length;
                int hLen = hData.Length;
                int hEnd = hStart + hLen;
                hFormat = hFormat.Replace("StartHTML:0000000000", "StartHTML:" + hStart.ToString().PadLeft(10, '0'));
                hFormat = hFormat.Replace("EndHTML:0000000000", "EndHTML:" + hEnd.ToString().PadLeft(10, '0'));                
                DO.SetData(DataFormats.Html, hFormat + hData);
                // A tab-separated plain-text version is placed next to the HTML so that programs
                // that do not accept HTML still get the data.
                DO.SetData(DataFormats.Text, TB.ToString());
                Clipboard.SetDataObject(DO);
            }
            catch (Exception er)
            {
                // If copying fails, the error message replaces the clipboard contents so the user
                // can see it.
                Clipboard.SetText("Error copying grid content: " + er.Message);
            }
        }

        /// <summary>
        /// Returns the Rectangle of an embedded option button around the value of the specified cell.  
        /// The returned Rectangle is in screen coordinates.
        /// </summary>
        public Rectangle GetDefaultCheckboxRect(int Row, int Column)
        {
            // Row is a grid row here, where 1 is the first data row. The same DPI-based size as
            // the drawn checkbox is centred in the cell.
            Rectangle rect = GetCellRectOnScreen(Row, Column);
            if (!rect.IsEmpty)
            {
                int DefaultWH = Convert.ToInt32(UI.CurrentDPI.Width * 0.18750);
                Rectangle DisplayArea = UI.CalculateZoomedRect(rect, DefaultWH, DefaultWH, StringAlignment.Center, StringAlignment.Center, 1.0);
                return DisplayArea;
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Called by the inherited grid control when the user clicks a cell.
        /// </summary>
        /// <param name="Row">The row that was clicked.</param>
        /// <param name="Column">The column that was clicked.</param>
        /// <param name="MouseX">The horizontal location where the mouse was clicked.</param>
        /// <param name="MouseY">The vertical location where the mouse was clicked.</param>
        /// <param name="Cancel">True to cancel and ignore the click.</param>
        public override void CellClicked(int Row, int Column, int MouseX, int MouseY, ref bool Cancel)
        {
            try {
                if (GridCellClicked != null)
                {
                    bool c = false;
                    GridCellClicked(this, Row, Column, ref c);
                    if (c) {
                        Cancel = true;
                        return;
                    }
                }
                // Row 0 is the header, so it never toggles. The toggle happens only when the click
                // falls inside the checkbox and the cell is editable.
                if (Row > 0 && columnSetup[Column].AutoCheck) {
                    Rectangle rtAbs = GetDefaultCheckboxRect(Row, Column);
                    if (rtAbs.Contains(MouseX, MouseY) && OnCanEditCell(Row, Column)) {
                        // Check it
                        object[] rowData = GetRowDataAt(Row - 1);
                        // A value that is not a bool, including null, becomes true. Only a true
                        // bool becomes false.
                        rowData[Column] = (rowData[Column] is bool && Convert.ToBoolean(rowData[Column]) ? false : true);
                        Invalidate(rtAbs);
                        if (GridCellChecked != null) {
                            GridCellChecked(this, Row, Column);
                        }
                    }
                }
            }
            catch {
            }
            // This runs even if the click handler or the toggle threw, but not when the click was
            // cancelled.
            CurrentRow = Row;
        }

        /// <summary>
        /// Set or get the current row in the grid.
        /// </summary>
        [Browsable(false)]
        public int CurrentRow
        {
            get
            {
                return currentRow;
            }
            set
            {
                if (currentRow == value)
                    return;
                int oldRow = currentRow;
                // An out-of-range value resets to 0, which means no current data row.
                if (value < 0 || value > rowData.Count)
                    currentRow = 0;
                else
                    currentRow = value;                
                if (Visible)
                {
                    // Both the old and new rows are repainted immediately so that the highlight
                    // moves without waiting for the next paint.
                    Rectangle rt = GetDataRowRectOnScreen(oldRow, true);
                    if (!rt.IsEmpty)
                        Invalidate(rt);
                    Rectangle rt2 = GetDataRowRectOnScreen(currentRow, true);
                    if (!rt2.IsEmpty)
                        Invalidate(rt2);
                    if (!rt2.IsEmpty || !rt.IsEmpty)
                        Update();
                    EnsureVisible(currentRow);
                }
                try {
                    if (RowChanged != null)
                        RowChanged(null, null);
                }
                catch { }
            }
        }

        /// <summary>
        /// Set or get if vertical dividing lines will be drawn between columns.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Display vertical lines between columns.")]
        [System.ComponentModel.Browsable(true)]
        public bool ShowVerticalGridLines
        {
            get
            {
                return showVerticalGridLines;
            }
            set
            {
                if (showVerticalGridLines != value)
                {
                    showVerticalGridLines = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Set or get if horizontal dividing lines will be drawn between columns.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Description("Display horizontal lines between columns.")]
        public bool ShowHorizontalGridLines
        {
            get
            {
                return showHorizontalGridLines;
            }
            set
            {
                if (showHorizontalGridLines != value)
                {
                    showHorizontalGridLines = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the total number of columns in the grid.
        /// </summary>
        [Browsable(false)]
        public int TotalColumns
        {
            get
            {
                if (columnSetup != null)
                    return columnSetup.Count;
                return 0;
            }
        }

        /// <summary>
        /// Set or get if the user is allowed to drag rows to reorder them.
        /// </summary>
        [System.ComponentModel.Description("Allows user to drag and rearrange the rows via the fixed column.")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Browsable(true)]
        public bool AllowRowDrag
        {
            get
            {
                return allowRowDrag;
            }
            set
            {
                if (value != allowRowDrag)
                {
                    allowRowDrag = value;
                    // Changing the drag or resize setting rebuilds the base grid. Null widths and
                    // visibilities are passed, so the base grid keeps its current columns.
                    SetupGrid(null, null, rowData.Count, base.DataRowHeight, BorderColor, UnusedAreaColor, ExtendedColumn, ShowBorder, ShowFixedRow, allowColumnResizing, allowRowDrag);
                }
            }
        }

        /// <summary>
        /// Set or get if the user can resize the columns visually.
        /// </summary>
        [System.ComponentModel.Description("Allows the user to resize the columns via the fixed row.")]
        [System.ComponentModel.DefaultValue(false)]
        [System.ComponentModel.Browsable(true)]
        public bool AllowColumnResizing
        {
            get
            {
                return allowColumnResizing;
            }
            set
            {
                if (value != allowColumnResizing)
                {
                    allowColumnResizing = value;
                    SetupGrid(null, null, rowData.Count, base.DataRowHeight, BorderColor, UnusedAreaColor, ExtendedColumn, ShowBorder, ShowFixedRow, allowColumnResizing, allowRowDrag);
                }
            }
        }

        /// <summary>    
        /// Get or set the parameters of the InfoGrid columns.
        /// </summary>
        [System.ComponentModel.Editor(typeof(InfoGridColumnsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public InfoGridColumns ColumnSetup
        {
            get
            {
                return columnSetup;
            }
            set
            {
                // Assigning a new column setup throws away all rows and heights. Detaching the old
                // setup first means it no longer points back at this grid.
                rowData = new List<object[]>();
                rowDisplayHeight = new List<RowExtent>();
                if (columnSetup != null)
                    columnSetup.SetParent(null);
                columnSetup = value;
                // Passing null here throws before BindGrid runs.
                columnSetup.SetParent(this);
                BindGrid();
            }
        }

        /// <summary>
        /// Set or get the color of the grid lines.
        /// </summary>
        [System.ComponentModel.Description("The color of the content grid lines.")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(typeof(Color), "ControlLight")]
        public Color GridLineColor
        {
            get {
                return gridLineColor;
            }
            set {
                if (!gridLineColor.Equals(value)) {
                    if (value.IsEmpty)
                        gridLineColor = SystemColors.ControlLight;
                    else
                        gridLineColor = value;
                    // The grid is repainted only if lines are shown. Otherwise the new colour
                    // takes effect on the next repaint.
                    if (showHorizontalGridLines || showVerticalGridLines)
                        Invalidate();
                }
            }
        }

        /// <summary>
        /// Set or get the color of the grid lines in the fixed regions.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Color), "ControlDark")]
        [System.ComponentModel.Description("The color of the grid lines in the fixed areas.")]
        [System.ComponentModel.Browsable(true)]
        public Color GridLineFixedColor
        {
            get {
                return fixedGridLineColor;
            }
            set {
                if (!fixedGridLineColor.Equals(value)) {
                    if (value.IsEmpty) {
                        fixedGridLineColor = SystemColors.ControlDark;
                    }
                    else {
                        fixedGridLineColor = value;
                    }
                    if (showHorizontalGridLines || showVerticalGridLines) {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Set or get the starting color of the fixed background.
        /// </summary>
        [System.ComponentModel.Description("The starting color of the background in the fixed areas.")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DefaultValue(typeof(Color), "WhiteSmoke")]
        public Color FixedBackColorStart
        {
            get
            {
                return fixedBackColorStart;
            }
            set
            {
                if (!fixedBackColorStart.Equals(value))
                {
                    if (value.IsEmpty) {
                        // This assigns through the property, which calls the setter again with
                        // WhiteSmoke and then sets the field. The other colour setters assign the
                        // field directly.
                        FixedBackColorStart = Color.WhiteSmoke;
                    }
                    else {
                        fixedBackColorStart = value;
                    }
                    // The fixed areas are repainted only when a fixed row or a visible first
                    // column exists to show the colour.
                    if (ShowFixedRow || ColumnVisibility.Length > 0 && ColumnVisibility[0])
                    {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Set or get the ending color of the fixed background.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Color), "Gainsboro")]
        [System.ComponentModel.Description("The ending color of the background in the fixed areas.")]
        [System.ComponentModel.Browsable(true)]
        public Color FixedBackColorEnd
        {
            get
            {
                return fixedBackColorEnd;
            }
            set
            {
                if (!fixedBackColorEnd.Equals(value))
                {
                    if (value.IsEmpty) {
                        fixedBackColorEnd = Color.Gainsboro;
                    }
                    else {
                        fixedBackColorEnd = value;
                    }
                    if (ShowFixedRow || ColumnVisibility.Length > 0 && ColumnVisibility[0]) {
                        Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Set or get the text color in the fixed regions.
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(Color), "ControlText")]
        [System.ComponentModel.Description("The text color of the fixed areas.")]
        [System.ComponentModel.Browsable(true)]
        public Color FixedTextColor
        {
            get {
                return fixedTextColor;
            }
            set {
                if (!fixedTextColor.Equals(value)) {
                    if (value.IsEmpty) {
                        fixedTextColor = SystemColors.ControlText;
                    }
                    else {
                        fixedTextColor = value;
                    }
                    if (ShowFixedRow || ColumnVisibility.Length > 0 && ColumnVisibility[0]) {
                        Invalidate();
                    }
                }
            }
        }

        internal void BindGrid()
        {
            if (columnSetup == null)
                throw new Exception("No columns setup.");
            int Cols = columnSetup.Count;
            // Only the first row is checked. All rows are assumed to share one width, which
            // AddRow, InsertRow and ChangeData enforce.
            if (rowData.Count > 0 && (Cols != rowData[0].Length))
            {
                // column counts have been changed.  Re-map the rows to fit the new column size.
                int oriCols = rowData[0].Length;
                List<object[]> remapped = new List<object[]>();
                foreach (object[] Row in rowData)
                {
                    object[] newRow = new object[Cols];
                    // Values are copied by position. Columns added on the right start as null, and
                    // extra columns on the right are dropped.
                    Array.Copy(Row, newRow, (oriCols <= Cols ? oriCols : Cols));
                    remapped.Add(newRow);
                }
                rowData = remapped;                
            }                    
            // An extended column index that no longer exists is turned into -1 so that SetupGrid
            // is not given an out-of-range column.
            int extColumn = (ExtendedColumn < Cols ? ExtendedColumn : -1);
            // Widths and visibilities come from columnSetup, so changes there only reach the base
            // grid through a call to this method.
            SetupGrid(columnSetup.ColumnWidths, columnSetup.ColumnVisibility, rowData.Count, base.DataRowHeight, BorderColor, UnusedAreaColor, extColumn, ShowBorder, ShowFixedRow, allowColumnResizing, allowRowDrag);
        }

        /// <summary>
        /// Cleans up any allocated resources if Disposed by the GC.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // This runs after base.Dispose, so the base grid has finished before the setup is
                // detached and the lists are emptied.
                columnSetup.SetParent(null);
                columnSetup = null;
                rowData.Clear();
                rowDisplayHeight.Clear();
                // A count of 1 leaves only the fixed header row in the base grid.
                base.TotalRows = 1;
            }
        }

        /// <summary>
        /// Overriden to allow focussing the control so the up and down arrow keys can be received to advance rows.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Up and Down are claimed as input keys so that they reach OnKeyDown instead of moving
            // focus.
            if (keyData == Keys.Up || keyData == Keys.Down)
                return true;
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Overridden to allow advancing rows with the up and down arrow keys.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // Rows are 1-based, so Down stops at the last row and Up stops at row 1. From row 0,
            // Up does nothing.
            if (e.KeyCode == Keys.Down && currentRow < rowData.Count)
            {
                CurrentRow += 1;
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Up && currentRow > 1)
            {
                CurrentRow -= 1;
                e.Handled = true;
            }
            else
                base.OnKeyDown(e);
        }

        
        /// <summary>
        /// Appends a new row to the end of the grid.
        /// </summary>
        /// <param name="RowData">The data to append.  Must have the same number of elements as the ColumnSetup declaration says there
        /// are columns in the grid.</param>
        public void AddRow(object[] RowData)
        {
            if (RowData.Length != columnSetup.Count)            
                throw new Exception("Number of columns in data doesn't match number of columns in grid.");
            rowData.Add(RowData);
            // RowExtent types are used to abstract the row in order to apply a height.  This gives us the ability to
            // have different height rows.
            rowDisplayHeight.Add(new RowExtent(0, -1));            
            // Only the new last extent needs a Top. All earlier rows are unchanged.
            CalculateRowExtents(rowDisplayHeight.Count - 1);
            // The base setter is used, so the data list is not padded again. rowData and
            // rowDisplayHeight must stay the same length and in the same order.
            base.TotalRows++;
        }

        /// <summary>
        /// Appends new rows to the end of the grid.
        /// </summary>
        /// <param name="Rows">The rows to append.  Each row must have the same number of elements as the ColumnSetup declaration says there
        /// are columns in the grid.</param>
        public void AddRows(List<object[]> Rows)
        {
            // This is way faster than AddRow in a loop.
            int iCols = columnSetup.Count;
            List<RowExtent> newHeights = new List<RowExtent>();
            // Every row is checked before anything is added, so one bad row leaves the grid
            // unchanged.
            foreach (object[] cols in Rows)
            {
                if (cols.Length != iCols)
                    throw new Exception("Number of columns in a row of data doesn't match number of columns in grid.");                
                newHeights.Add(new RowExtent(0, -1));
            }            
 
            rowData.AddRange(Rows);
            int iOldRows = rowDisplayHeight.Count;
            rowDisplayHeight.AddRange(newHeights);
            // The recalculation starts at the first appended row, so existing Tops are not walked
            // again.
            CalculateRowExtents(iOldRows);
            // This adds to the base count, which already includes the header row.
            base.TotalRows += Rows.Count;
        }

        /// <summary>
        /// Inserts a row before the row specified by index.  
        /// The row will get inserted into the row index, and all rows after the index will become bumped down one.
        /// </summary>
        /// <param name="RowData">The data to insert.  Must have the same number of elements as the ColumnSetup declaration says there
        /// are columns in the grid.</param>
        /// <param name="InsertBefore">A zero-based index of the row to insert before.</param>
        public void InsertRow(object[] RowData, int InsertBefore)
        {
            if (RowData.Length != columnSetup.Count)
                throw new Exception("Number of columns in data doesn't match number of columns in grid.");
            rowData.Insert(InsertBefore, RowData);
            rowDisplayHeight.Insert(InsertBefore, new RowExtent(0, -1));            
            // Every row from the insertion point down moves, so its Top is recomputed.
            CalculateRowExtents(InsertBefore);
            base.TotalRows++;
        }

        /// <summary>
        /// Returns the reference to a specified row.  Once a reference to the row is acquired in this way, it is possible to
        /// set cell values without using the other methods in this class.
        /// </summary>
        /// <param name="Index">The data index to obtain a reference for.</param>
        /// <returns>An array representing the data row.</returns>
        public object[] GetRowDataAt(int Index)
        {
            return rowData[Index];
        }

        /// <summary>
        /// Replaces (not merges) all the existing rows with new ones.
        /// </summary>
        /// <param name="RowData">The new array of data to replace the existing rows.  Each item within the list must have the same number of elements as the ColumnSetup declaration says there
        /// are columns in the grid.</param>
        public void ChangeData(List<object[]> RowData)
        {
            foreach (object[] cols in RowData) {
                if (cols.Length != columnSetup.Count) {
                    throw new Exception("Some rows contains an invalid number of columns.");
                }
            }

            rowData = RowData;
            // A full replace resets every row to the default height and makes it visible.
            rowDisplayHeight = new List<RowExtent>();            
            int iCount = rowData.Count;
            for (int a = 0; a < iCount; a++) {
                rowDisplayHeight.Add(new RowExtent(0, -1));                
            }
            CalculateRowExtents(0);
            // This stores the data count plus the fixed header row. The list passed in is kept as
            // given, so later changes made by the caller show up in the grid.
            base.TotalRows = rowData.Count + 1;
            if (currentRow > rowData.Count)
            {
                currentRow = rowData.Count;
            }
            Invalidate();
        }

        /// <summary>
        /// Changes a specific value in the grid.
        /// </summary>
        /// <param name="Row">The row to change (>= 1).</param>
        /// <param name="Column">The column to change (>= 0).</param>
        /// <param name="Value">The new value.</param>
        public virtual void ChangeCellValue(int Row, int Column, object Value)
        {
            // Row is 1-based. Out-of-range requests are ignored without an error.
            if (Row > 0 && Row <= rowData.Count && Column >= 0 && Column < columnSetup.Count)
            {
                GetRowDataAt(Row - 1)[Column] = Value;
                Rectangle rt = GetCellRectOnScreen(Row, Column);
                if (!rt.IsEmpty)
                    Invalidate(rt);
            }
        }

        /// <summary>
        /// Removes the specified row from the grid.
        /// </summary>
        /// <param name="Index">The row to remove.</param>
        public void RemoveRow(int Index)
        {
            // Index is 0-based, unlike CurrentRow and the drawing row numbers.
            rowData.RemoveAt(Index);
            rowDisplayHeight.RemoveAt(Index);
            // After the removal, Index refers to the row that followed, so recalculation resumes
            // there. When the last row is removed, Index equals Count and the loop does nothing.
            CalculateRowExtents(Index);
            base.TotalRows--;
            // The current row is clamped to the last remaining 1-based row, or to 0 if none
            // remain.
            if (currentRow > rowData.Count)
            {
                currentRow = rowData.Count;                
            }
        }

        /// <summary>
        /// Gets or sets the total rows in the grid.
        /// </summary>
        public override int TotalRows
        {
            get
            {
                return rowData.Count;
            }
            set
            {
                if (rowData.Count != value)
                {
                    int iOriginalCount = rowData.Count;
                    int iChange = value - iOriginalCount;
                    if (iChange < 0) {
                        // A shrink removes rows from the end. Earlier extents keep their Tops, so
                        // no recalculation is needed.
                        rowData.RemoveRange(iOriginalCount + iChange, Math.Abs(iChange));
                        rowDisplayHeight.RemoveRange(iOriginalCount + iChange, Math.Abs(iChange));
                    }
                    else if (iChange > 0) {
                        // Added rows are empty arrays of the current column width, and each gets a
                        // default-height extent so that both lists stay the same length.
                        for (; iChange > 0; rowData.Add(new object[columnSetup.Count]), rowDisplayHeight.Add(new RowExtent(0, -1)), iChange--);
                        CalculateRowExtents(iOriginalCount);
                    }
                    // The base count includes the fixed header row, which makes it one more than
                    // the number of data rows.
                    base.TotalRows = rowData.Count + 1;
                    // The current row is 1-based, so it is clamped to the new last data row. It
                    // becomes 0 when the grid is empty.
                    if (currentRow > rowData.Count) {
                        currentRow = rowData.Count;
                    }
                }
            }
        }

        /// <summary>
        /// Set or get the height of each data row in the grid.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(0)]
        [System.ComponentModel.Description("The height of the data rows in pixels.  0 means to use the height of the font.")]
        public override int DataRowHeight
        {
            get
            {
                return base.DataRowHeight;
            }
            set
            {
                if (base.DataRowHeight != value)
                {
                    base.DataRowHeight = value;
                    // Every row may use the default height, so all Tops are rebuilt from the first
                    // row.
                    CalculateRowExtents(0);
                    if (rowData.Count > 0)
                    {
                        // Trigger the control to recalculate scroll info and redraw itself.
                        base.TotalRows = 0;
                        base.TotalRows = rowData.Count + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Return the height of all the rows in the grid
        /// </summary>
        protected override int TotalDataRowsDisplayHeight
        {
            get
            {
                // The last row will always have the most accumulated height.
                RowExtent Last = null;
                if (rowDisplayHeight.Count > 0)
                    Last = rowDisplayHeight[rowDisplayHeight.Count - 1];                
                if (Last == null)
                    return 0;
                // The last extent has the greatest Top because CalculateRowExtents lays rows out
                // in order, so its bottom edge is the total height. A hidden last row adds 0 here,
                // but an unset height (-1) falls back to DisplayRowHeight.
                return Last.Top + (Last.DisplayHeight == -1 ? DisplayRowHeight : Last.DisplayHeight);
            }
        }

        /// <summary>
        /// Overrides the GetDataRowDisplayHeight base method.  Returns a specific row's visible display height.
        /// </summary>
        protected override int GetDataRowDisplayHeight(int DataRow)
        {
            if (DataRow >= 1 && DataRow <= rowData.Count)
            {
                // DataRow is 1-based here, while rowDisplayHeight is 0-based.
                if (rowDisplayHeight[DataRow - 1].DisplayHeight >= 0)
                    return rowDisplayHeight[DataRow - 1].DisplayHeight;
                else
                    return DisplayRowHeight;
            }
            else
                return DisplayRowHeight;
        }

        /// <summary>
        /// Overriden to provide an interface to get a specific row's Top coordinate.
        /// </summary>
        protected override int GetDataRowDisplayTop(int DataRow)
        {
            try
            {
                // Out-of-range or unbuilt rows report a Top of 0 instead of throwing, because the
                // base grid may ask during layout.
                if (rowData == null || rowDisplayHeight == null || DataRow < 1 || DataRow > rowData.Count)
                    return 0;
                return rowDisplayHeight[DataRow - 1].Top;
            }
            catch (ThreadAbortException) {
                throw;
            }
            catch {
                return 0;
            }
        }


        /// <summary>
        /// Binary search to find the 0-based row index of the row containing
        /// the specified Y coordinate.
        /// </summary>
        private int FindRowContainingVirtualY(int Y, int SearchStartIndex, int SearchEndIndex)
        {
            int StartIndex = (SearchStartIndex == -1 ? 0 : SearchStartIndex);
            int EndIndex = (SearchEndIndex == -1 ? rowDisplayHeight.Count - 1 : SearchEndIndex);
                        
            // Once the range is narrow, it is scanned directly. The inclusive "<=" at the bottom
            // edge means a Y on a boundary matches the upper of the two rows.
            if (EndIndex - StartIndex < 10)
            {
                // started to get too specific... linear search will suffice.
                int DefaultRowHeight = DisplayRowHeight;
                for (int CurIndex = StartIndex; CurIndex <= EndIndex; CurIndex++)
                {
                    RowExtent Range = rowDisplayHeight[CurIndex];
                    if (Y >= Range.Top && Y <= Range.Top + (Range.DisplayHeight == -1 ? DefaultRowHeight : Range.DisplayHeight))
                    {
                        // This is the correct one.  The caller converts it to a 1-based index.
                        return CurIndex;
                    }
                }
                return -1; // didn't find it
            }

            // The search relies on Top never decreasing as the index rises. Hidden rows share
            // their Top with the next row, so an exact match on Top may return a hidden row.
            int MidPoint = StartIndex + Convert.ToInt32((EndIndex - StartIndex) / 2);
            // Y lies above the middle row's top, so the row must be at or before MidPoint.
            if (rowDisplayHeight[MidPoint].Top > Y)            
                return FindRowContainingVirtualY(Y, StartIndex, MidPoint);
            else if (rowDisplayHeight[MidPoint].Top < Y)
                return FindRowContainingVirtualY(Y, MidPoint, EndIndex);
            else 
                return MidPoint;            
        }        

        /// <summary>
        /// Overrides the base GetDataRowFromVirtualY function to return a row
        /// in the grid based on the specified Y coordinate value.
        /// </summary>
        /// <param name="Y">A Y coordinate position to search for.</param>
        /// <param name="ConstrainToValidRows">True to simply return the closest row even if the 
        /// Y value is outside the confines of the grid.  False to return -1 on failure to locate
        /// a row inside the grid.</param>
        /// <returns>The specific row index, or -1 if no Row was found.</returns>
        protected override int GetDataRowFromVirtualY(int Y, bool ConstrainToValidRows)
        {
            try
            {
                int RowToReturn = -1;
                int TotalHeight = TotalDataRowsDisplayHeight;
                if (Y >= 0 && Y <= TotalHeight)
                {
                    // With no extents, the binary search would index an empty list, so the method
                    // returns -1.
                    if (rowDisplayHeight.Count > 0)
                    {
                        RowToReturn = FindRowContainingVirtualY(Y, -1, -1);
                    }
                }
                else if (ConstrainToValidRows)
                {
                    if (Y < 0) RowToReturn = 0;
                    // When constrained, a Y below the content returns the last row. With no rows,
                    // this gives -1 and the method returns -1.
                    if (Y > TotalHeight) RowToReturn = rowData.Count - 1;
                }
                if (RowToReturn >= 0)
                    return RowToReturn + 1; // pass back as a 1-based index
                return RowToReturn;
            }
            catch
            {
                return -1;
            }
        }
        
        /// <summary>
        /// Class used as a data container for each row, which includes the row height, top, and visibility parameters.
        /// </summary>
        private class RowExtent
        {            
            public int Top;
            private int height = -1;
            /// <summary>
            /// Gets or sets the row height.  Changing the row height may have side effects on outside code.
            /// </summary>
            public int RowHeight
            {
                get
                {
                    return height;
                }
                set
                {
                    // Any negative height is stored as -1, which means "use the grid default".
                    height = (value < 0 ? -1 : value);
                }
            }

            /// <summary>
            /// Gets the visible row height.  This is 0 when Visible = false.  
            /// </summary>
            public int DisplayHeight
            {
                get
                {
                    if (!Visible)
                        return 0;
                    return height;
                }
            }
            public bool Visible = true;
            public RowExtent(int Top, int RowHeight)
            {
                this.Top = Top;
                height = (RowHeight < 0 ? -1 : RowHeight);
            }
        }

        /// <summary>
        /// Overrides the behavior of the base method for row positioning.
        /// </summary>
        public override void RowPositionChangeRequest(int Row, int NewRowPosition)
        {
            try
            {
                if (!allowRowDrag)
                    return;

                bool cancel = false;
                try {
                    // Handler exceptions are swallowed so that a faulty subscriber cannot stop the
                    // drag from working.
                    if (BeforeRowPositionChange != null)
                        BeforeRowPositionChange(Row, NewRowPosition, ref cancel);
                }
                catch { }
                // If a handler cancels, both lists are left as they were. An exception thrown by a
                // handler is treated as no cancel.
                if (cancel)
                    return;

                // Row and NewRowPosition are 1-based. After removal, the target index is read
                // against the shortened list, so NewRowPosition-1 is where the row lands.
                object[] od = rowData[Row - 1];
                rowData.RemoveAt(Row - 1);
                rowData.Insert(NewRowPosition - 1, od);
                // The extent moves with its data so that the row's height and visibility follow
                // it.
                RowExtent or = rowDisplayHeight[Row - 1];
                rowDisplayHeight.RemoveAt(Row - 1);
                rowDisplayHeight.Insert(NewRowPosition - 1, or);
                // Every row from the lower of the two positions onward may have a new Top. For
                // example, moving row 8 to 3 recalculates from index 2.
                int MaxIndex = NewRowPosition - 1;
                if (Row - 1 < MaxIndex)
                    MaxIndex = Row - 1;
                CalculateRowExtents(MaxIndex); // optimized to only recalculate between the rows that might have changed.
                try {
                    if (AfterRowPositionChange != null) {
                        AfterRowPositionChange(Row, NewRowPosition);
                    }
                }
                catch { }
                Invalidate();
            }
            catch { }
        }

        public override void ColumnResizedNotify(int Column)
        {
            try
            {
                if (ColumnResized != null)
                    ColumnResized(Column);
            }
            catch { }
        }

        public override void ColumnResizingNotify(int Column)
        {
            try
            {
                if (ColumnResizing != null)
                    ColumnResizing(Column);
            }
            catch { }
        }

        /// <summary>
        /// Asks the CanEditCell event whether the specified cell may be edited.
        /// </summary>
        /// <param name="Row">The row in question.</param>
        /// <param name="Col">The column in question.</param>
        /// <returns>True if the cell may be edited.</returns>
        protected virtual bool OnCanEditCell(int Row, int Col)
        {
            if (CanEditCell != null)
            {
                try
                {
                    return CanEditCell(this, Row, Col);
                }
                catch { }
            }
            return true;
        }

        /// <summary>
        /// Checks the specified row height parameters for correctness, calculating running heights and the display heights.
        /// </summary>
        private void CalculateRowExtents(int StartingRowIndex)
        {
            // Recalculation starts from the bottom edge of the row before StartingRowIndex, so
            // every extent below that index must already be correct. Callers pass the lowest index
            // they changed.
            int Top = 0;
            int DefaultHeight = DisplayRowHeight;            
            if (StartingRowIndex > 0) {
                RowExtent Previous = rowDisplayHeight[StartingRowIndex - 1];
                // DisplayHeight is 0 for a hidden row and -1 for a row using the default height,
                // so only -1 is swapped for DefaultHeight. For example, heights of -1, 30 (hidden)
                // and 20 with a default of 16 give Tops of 0, 16 and 16.
                Top = Previous.Top + (Previous.DisplayHeight == -1 ? DefaultHeight : Previous.DisplayHeight);
            }            
            int Count = rowDisplayHeight.Count;
            RowExtent current;
            for (int a = StartingRowIndex; a < Count; a++) {
                current = rowDisplayHeight[a];
                current.Top = Top;
                Top += (current.DisplayHeight == -1 ? DefaultHeight : current.DisplayHeight);                
            }
        }

        /// <summary>
        /// Retrieves the display height of the specified row.
        /// </summary>
        /// <param name="DataRow">The row in question.</param>
        /// <returns>The display height.</returns>
        public int GetRowDisplayHeight(int DataRow)
        {
            // This index is 0-based, unlike the protected 1-based overrides. It returns 0 for a
            // hidden row and -1 for a row using the default height.
            return rowDisplayHeight[DataRow].DisplayHeight;
        }

        /// <summary>
        /// Retreives the row height of the specified row.
        /// </summary>
        /// <param name="DataRow">A 0-based row in question.</param>
        /// <returns>The row height.  -1 indicates the default height.</returns>
        public int GetRowHeight(int DataRow)
        {
            return rowDisplayHeight[DataRow].RowHeight;
        }

        /// <summary>
        /// Gets the visibility of the specified row.
        /// </summary>
        /// <param name="DataRow">The 0-based row in question.</param>
        /// <returns>True if the row is visible.  False otherwise.</returns>
        public bool GetRowVisibility(int DataRow)
        {
            return rowDisplayHeight[DataRow].Visible;
        }

        /// <summary>
        /// Sets the height of the specified row.
        /// </summary>
        /// <param name="DataRow">The row in question (0-based).</param>
        /// <param name="Height">The specified height.  Use -1 to indicate default height.</param>
        public void SetRowHeight(int DataRow, int Height)
        {
            if (rowDisplayHeight[DataRow].RowHeight != Height)
            {
                rowDisplayHeight[DataRow].RowHeight = Height;
                // The Tops of all rows from this one downward depend on its height, and the scroll
                // range depends on the total height.
                CalculateRowExtents(DataRow);
                UpdateScrollbars();
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the visibility of a specified row.
        /// </summary>
        /// <param name="DataRow">The row in question (0-based).</param>
        /// <param name="Visible">True to make it visible.  False to make it invisible.</param>
        public void SetRowVisibility(int DataRow, bool Visible)
        {
            if (rowDisplayHeight[DataRow].Visible != Visible)
            {
                rowDisplayHeight[DataRow].Visible = Visible;
                CalculateRowExtents(DataRow);
                UpdateScrollbars();
                Invalidate();
            }
        }

        /// <summary>
        /// Sets the height of several rows in the grid. 
        /// </summary>
        /// <param name="DataRows">The rows to affect (0-based).</param>
        /// <param name="RowHeights">The heights to affect.  Use -1 to indicate default height.</param>
        public void SetRowHeight(int[] DataRows, int[] RowHeights)
        {
            // Heights are matched to rows by position, so both arrays must be the same length.
            // This is checked before any row changes.
            if (DataRows.Length != RowHeights.Length) {
                throw new Exception("The number of data rows and the heights does not match.");
            }
            int MinIndex = -1;
            for (int a = 0; a < DataRows.Length; a++) {
                int iRow = DataRows[a];
                int iHeight = RowHeights[a];
                if (rowDisplayHeight[iRow].RowHeight != iHeight) {
                    rowDisplayHeight[iRow].RowHeight = iHeight;
                    if (MinIndex == -1 || iRow < MinIndex) {
                        MinIndex = iRow;
                    }
                }
            }
            // Rows are recalculated from the lowest changed index only, and only if something
            // changed. Scrollbars and painting still refresh either way.
            if (MinIndex > -1) {
                CalculateRowExtents(MinIndex);
            }
            UpdateScrollbars();
            Invalidate();
        }

        /// <summary>
        /// Sets the visibility of a several rows at once.
        /// </summary>
        /// <param name="DataRows">The rows to affect (0-based).</param>
        /// <param name="Visibilities">The visibilities.  True to make it visible.  False to make it invisible.</param>
        public void SetRowVisibility(int[] DataRows, bool[] Visibilities)
        {
            if (DataRows.Length != Visibilities.Length) {
                throw new Exception("The number of data rows and the visibilities does not match.");
            }
            int MinIndex = -1;
            for (int a = 0; a < DataRows.Length; a++) {
                int Row = DataRows[a];
                bool Vis = Visibilities[a];
                if (rowDisplayHeight[Row].Visible != Vis) {
                    rowDisplayHeight[Row].Visible = Vis;
                    if (MinIndex == -1 || Row < MinIndex) {
                        MinIndex = Row;
                    }
                }
            }
            if (MinIndex > -1) {
                CalculateRowExtents(MinIndex);
            }
            UpdateScrollbars();
            Invalidate();
        }

        /// <summary>
        /// Sets the visibility of several rows at once.
        /// </summary>
        /// <param name="DataRows">The rows to show or hide (0-based).</param>
        /// <param name="Visibility">True to show the specified rows, false to hide them.</param>
        public void SetRowVisibility(int[] DataRows, bool Visibility)
        {
            // A null or empty list returns early, unlike the array-pair overload, which throws on
            // null.
            if (DataRows == null || DataRows.Length == 0)
                return;
            int MinIndex = -1;
            for (int a = 0; a < DataRows.Length; a++)
            {
                int Row = DataRows[a];
                if (rowDisplayHeight[Row].Visible != Visibility)
                {
                    rowDisplayHeight[Row].Visible = Visibility;
                    if (MinIndex == -1 || Row < MinIndex)
                        MinIndex = Row;
                }
            }
            if (MinIndex > -1)
                CalculateRowExtents(MinIndex);
            UpdateScrollbars();
            Invalidate();
        }
    }
}
