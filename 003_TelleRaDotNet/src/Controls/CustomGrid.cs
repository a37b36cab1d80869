#region Required Namespaces

using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Data;
using TelleRa.DotNet.UserInterface;

#endregion

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// A Windows Form grid control used to display tabular information so that tables, forms, or
    /// other views of data can be created.
    /// </summary>
    [ToolboxItem(false)]
    public class CustomGrid : Control
    {

        #region Private Field Declarations

        /// <summary>
        /// Shared by every grid instance. It is set once, by whichever grid is built first, to 18
        /// pixels scaled by that grid's horizontal DPI (27 at 144 DPI), and later DPI changes do
        /// not alter it.
        /// </summary>
        private static int scrollWidth = -1;

        /// <summary>
        /// Also static and computed only once, from the vertical DPI: 2 pixels at 96 DPI, 3 at 144.
        /// Pointer movement must pass this before a drag-scroll or a row drag begins.
        /// </summary>
        private static int dragSensitivity = -1;
        /// <summary>
        /// Shared brush for the 2-pixel line that marks where a dragged row would land.
        /// </summary>
        private static SolidBrush dragBrush = new SolidBrush(Color.Red);

        /// <summary>
        /// Row height in 96-DPI units as set through DataRowHeight; 0 means the height follows the
        /// font.
        /// </summary>
        private int dataRowHeight = 0;
        /// <summary>
        /// Pixel height of the header row, which the Font setter sets to 1.4 times the measured
        /// font height, e.g. 21 for a 15-pixel font.
        /// </summary>
        private int fixedRowHeight = 0;						//Calculated based on font height
        /// <summary>
        /// Actual pixel height of every data row: the font height plus 4 when dataRowHeight is 0,
        /// otherwise dataRowHeight times vertical DPI / 96.
        /// </summary>
        private int displayRowHeight = 0;
        private int defaultFontHeight = 0;					//Calculated based on font
        /// <summary>
        /// Counts the fixed row too, so data rows are numbered 1 to totalRows - 1, and a value of 1
        /// means there are no data rows.
        /// </summary>
        private int totalRows = 0;

        private int[] columnWidths = null;					//Widths for each column
        /// <summary>
        /// Left x of each column in the unscrolled grid, including the fixed column's width; -1
        /// marks a hidden column.
        /// </summary>
        private int[] columnLefts = null;					//Calculated column left positions
        private int[] columnDisplayWidths = null;			//Calculated column widths based on DPI of the monitor
        private bool[] columnVisible = null;				//Column visibility
        private int extendedColumn = -1;					//Column number which is widened in the event that the grid is wider than the min sizes of the columns
        private int lastVisibleColumn = -1;					//Number of the last visible column

        /// <summary>
        /// SizeF.Empty means not yet known, and DisplayDPI then reads it from a Graphics of the
        /// control.
        /// </summary>
        private SizeF displayDPI = SizeF.Empty;				//DPI of display

        private bool showFixedRow = true;
        private bool showFixedCol = true;
        /// <summary>
        /// Every area rectangle is inset by this many pixels on each side.
        /// </summary>
        private int border = 1;								//Either 0 or 1
        private bool allowColumnResizing = true;
        private bool allowRowDrag = true;

        //Display related fields
        private int topX = 0;								//In pixels, determines how far the virtual grid is displaced from the upper left corner
        /// <summary>
        /// Together with topX this is the view offset in pixels. Both stay between MinX/MinY and 0,
        /// so scrolling further into the grid makes them more negative.
        /// </summary>
        private int topY = 0;
        /// <summary>
        /// The topX/topY that the data buffer showed when it was last painted. OnPaint compares it
        /// with the current offset to decide how much to redraw, and null forces a full redraw.
        /// </summary>
        private Point? gridViewBufferLocation = null;		//Determines the top X and Y values of the bitmap stored as the grid view buffer
        /// <summary>
        /// Bitmap holding the painted data area. It is reused across paints and rebuilt when its
        /// size differs from DataArea or destroyBuffer is set.
        /// </summary>
        private Bitmap gridViewBuffer = null;
        private Graphics gridViewGraphics = null;
        /// <summary>
        /// Set when cached pixels are stale (font, DPI, column or row-height changes); the next
        /// OnPaint discards and rebuilds both buffers.
        /// </summary>
        private bool destroyBuffer = false;
        /// <summary>
        /// Same-sized scratch bitmap used while shifting the buffer, so the buffer image is never
        /// drawn onto itself.
        /// </summary>
        private Bitmap gridViewTempBuffer = null;
        private Graphics gridViewTempGraphics = null;

        private VScrollBar vscroll = null;
        private HScrollBar hscroll = null;
        /// <summary>
        /// Visibility as last applied by UpdateScrollbars. ViewArea and DataArea subtract
        /// scrollWidth on each side where it is true.
        /// </summary>
        private bool vscrollVisible = false;
        private bool hscrollVisible = false;
        /// <summary>
        /// When false, UpdateScrollbars hides both bars even if the content overflows.
        /// </summary>
        private bool showScrollBars = true;
        private SolidBrush unusedAreaBrush = null;
        private Pen borderPen = null;

        private Point? dragScrollDown = null;				//Contains the X and Y values of the mouse when the left mouse
        /// <summary>
        /// dragStarted is shared by drag-scrolling and row dragging, and stays false until the
        /// pointer has moved past dragSensitivity.
        /// </summary>
        private bool dragStarted = false;					//button was pushed down.
        private Point? columnResizeDown = null;				//Contains the X and Y values of the mouse when the left mouse button was pushed
        private int columnResize = -1;						//down for column resizing.
        /// <summary>
        /// Data row pressed in the fixed column; -1 when no row drag is pending.
        /// </summary>
        private int dragRow = -1;							//Row to drag and drop
        /// <summary>
        /// Row the dragged row would be dropped on, or -1 until one has been chosen during the
        /// drag.
        /// </summary>
        private int dragRowDestination = -1;				//Destination row
        /// <summary>
        /// Kept after release so OnMouseUp can compare the pressed and released cells; a wheel turn
        /// clears it.
        /// </summary>
        private Point? mouseDown = null;					//The X and Y values of the mouse when the left mouse button was pushed down.

        #endregion

        #region Constructor Declarations


        /// <summary>
		/// Default Constructor.
		/// </summary>
		public CustomGrid() :
            this(new Font("Arial", 9, FontStyle.Regular), -1, new int[] { 50, 50, 50 }, new bool[] { true, true, true },
                Color.DimGray, Color.DimGray)
        {
        }

        /// <summary>
        /// Constructor for specifying initial field values
        /// </summary>
        /// <param name="DefaultFont"></param>
        /// <param name="RowHeight"></param>
        /// <param name="ColumnWidths"></param>
        /// <param name="ColumnVisibility"></param>
        /// <param name="UnusedAreaColor"></param>
        /// <param name="BorderColor"></param>
        public CustomGrid(Font DefaultFont, int RowHeight, int[] ColumnWidths, bool[] ColumnVisibility,
            Color UnusedAreaColor, Color BorderColor)
        {
            // Width and visibility arrays are indexed in step everywhere, so their lengths must
            // match.
            if (ColumnWidths.Length != ColumnVisibility.Length)
                throw new Exception("Number of columns specified doesn't match.");

            borderPen = new Pen(BorderColor);
            unusedAreaBrush = new SolidBrush(UnusedAreaColor);

            // Written through base, bypassing the overriding BackColor setter.
            base.BackColor = SystemColors.Window;

            // Each shared value is computed only while still negative, so the first grid created
            // fixes it for the whole process.
            if (CustomGrid.scrollWidth < 0)
                CustomGrid.scrollWidth = Convert.ToInt32(18 * (DisplayDPI.Width / 96));

            if (CustomGrid.dragSensitivity < 0)
                CustomGrid.dragSensitivity = Convert.ToInt32(2 * (DisplayDPI.Height / 96));

            // The caller's arrays are stored as references, not copies, so later writes through
            // the caller's reference change the grid.
            columnWidths = ColumnWidths;
            columnVisible = ColumnVisibility;
            // The fixed column is shown exactly when column 0 is visible.
            showFixedCol = columnVisible.Length > 0 && columnVisible[0];

            // A negative height, such as the default constructor's -1, is clamped to 0, meaning
            // automatic. Because dataRowHeight is already 0, that assignment changes nothing, and
            // the Font setter below computes displayRowHeight.
            DataRowHeight = RowHeight;

            // Only the fixed row exists until TotalRows or SetupGrid supplies data rows.
            this.totalRows = 1;

            // Builds columnLefts and columnDisplayWidths, which DataArea and MinX read when the
            // Font setter below calls UpdateScrollbars.
            CalculateColumns();

            // Set last: the Font setter measures the font, derives fixedRowHeight and
            // displayRowHeight, then refits the scrollbars using the state prepared above.
            this.Font = DefaultFont;
        }

        #endregion

        #region General Public Method Declarations

        /// <summary>
        /// Reconfigures the grid after initial construction.
        /// </summary>
        /// <param name="ColumnWidths"></param>
        /// <param name="ColumnVisibility"></param>
        /// <param name="TotalDataRows"></param>
        /// <param name="DataRowHeight"></param>
        /// <param name="BorderColor"></param>
        /// <param name="UnusedAreaColor"></param>
        /// <param name="ExtendedColumn"></param>
        /// <param name="ShowBorder"></param>
        /// <param name="ShowFixedRow"></param>
        /// <param name="AllowColumnResizing"></param>
        /// <param name="AllowRowDrag"></param>
        protected void SetupGrid(int[] ColumnWidths, bool[] ColumnVisibility, int TotalDataRows,
            int DataRowHeight, Color BorderColor, Color UnusedAreaColor, int ExtendedColumn, bool ShowBorder,
            bool ShowFixedRow, bool AllowColumnResizing, bool AllowRowDrag)
        {
            // A null array keeps the current one. Each supplied array is therefore checked against
            // the other supplied array, or against the array already in the grid.
            if (ColumnWidths != null && ColumnVisibility != null && ColumnWidths.Length != ColumnVisibility.Length)
                throw new Exception("Number of columns specified doesn't match.");

            if (ColumnWidths == null && ColumnVisibility != null && columnWidths.Length != ColumnVisibility.Length)
                throw new Exception("Number of columns currently in grid and number set for visibility do not match.");

            if (ColumnVisibility == null && ColumnWidths != null && ColumnWidths.Length != columnVisible.Length)
                throw new Exception("Number of columns currently in grid and number set for widths do not match.");

            // The pen and brush are replaced only when the colour differs, and the old object is
            // disposed first.
            if (borderPen == null || borderPen.Color != BorderColor)
            {
                if (borderPen != null)
                    borderPen.Dispose();

                borderPen = new Pen(BorderColor);
            }

            if (unusedAreaBrush == null || unusedAreaBrush.Color != UnusedAreaColor)
            {
                if (unusedAreaBrush != null)
                    unusedAreaBrush.Dispose();

                unusedAreaBrush = new SolidBrush(UnusedAreaColor);
            }

            if (CustomGrid.scrollWidth < 0)
                CustomGrid.scrollWidth = Convert.ToInt32(18 * (DisplayDPI.Width / 96));

            // CalculateColumns holds a lock on this same array while reading it, so the swap waits
            // until any recalculation in progress has finished.
            lock (columnWidths)
            {
                if (ColumnWidths != null)
                    columnWidths = ColumnWidths;
            }

            if (ColumnVisibility != null)
                columnVisible = ColumnVisibility;

            showFixedCol = columnVisible.Length > 0 && columnVisible[0];

            // Taken as given, without the range check that the ExtendedColumn property applies.
            extendedColumn = ExtendedColumn;

            // Goes through the property, so a changed height rescales displayRowHeight, re-clamps
            // the view, refits the scrollbars and invalidates.
            this.DataRowHeight = DataRowHeight;

            // TotalDataRows excludes the fixed row and the stored count adds it back, so 10 data
            // rows give totalRows 11.
            this.totalRows = TotalDataRows + 1;

            int oldBorder = border;
            border = ShowBorder ? 1 : 0;
            showFixedRow = ShowFixedRow;
            allowColumnResizing = AllowColumnResizing;
            allowRowDrag = AllowRowDrag;

            // Recalculated after all settings are stored, so border, visibility and extended
            // column are all current.
            CalculateColumns();

            // Re-running the Font setter refreshes the row heights if the measured height changed,
            // then refits the scrollbars, marks the buffer stale and invalidates the view area.
            Font = base.Font;

            if (oldBorder != border)
                Invalidate();		//Do a full redraw of total size and shape changed to column positions.  Otherwise, it will be called from within the DataRowHeight property
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Frees both buffer bitmaps and their Graphics objects.
                DestroyBuffer();

                // The scrollbars are created only when UpdateScrollbars first needs them, so
                // either may still be null here.
                if (hscroll != null)
                {
                    hscroll.ValueChanged -= new EventHandler(scroll_ValueChanged);
                    hscroll.Parent = null;
                    hscroll.Dispose();
                    hscroll = null;
                }

                if (vscroll != null)
                {
                    vscroll.ValueChanged -= new EventHandler(scroll_ValueChanged);
                    vscroll.Parent = null;
                    vscroll.Dispose();
                    vscroll = null;
                }

                unusedAreaBrush.Dispose();
                borderPen.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Hides Control.Update. Called from another thread, it queues the repaint on the UI thread
        /// with BeginInvoke and returns without waiting for the paint.
        /// </summary>
        public new void Update()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GenericHandler(base.Update), null);
                return;
            }

            base.Update();
        }

        /// <summary>
        /// Pushes a paint message immediately instead of waiting for the next delay.
        /// </summary>
        public void UpdateImmediate()
        {
            // Unlike Update, Invoke blocks the calling thread until the UI thread has processed
            // the pending paint.
            if (InvokeRequired)
            {
                Invoke(new GenericHandler(base.Update), null);
                return;
            }

            base.Update();
        }

        #endregion 

        #region Private Method Declarations

        /// <summary>
		/// Recalculate columns.
		/// </summary>
		
		private void CalculateColumns()
		{
			// Rebuilds columnLefts and columnDisplayWidths from columnWidths, columnVisible,
			// DisplayDPI and, for the extended column, the current ViewArea width. Example: widths
			// 50, 50, 50, all visible at 144 DPI, give display widths 75, 75, 75 and lefts 0, 75,
			// 150.
			int totalColumns;
			lock (columnWidths)
			{
				totalColumns = columnWidths.Length;

				// New arrays are allocated on every call, so a reference handed out earlier by
				// ColumnLefts or ColumnDisplayWidths keeps the old values.
				columnLefts = new int[totalColumns];
				columnDisplayWidths = new int[totalColumns];

				double popupDPIModifier = DisplayDPI.Width / 96;

				int sum = 0;
				// Reset so that, with no visible columns, it stays -1 and MinX returns 0.
				lastVisibleColumn = -1;
				for (int i = 0; i < totalColumns; i++)
				{
					if (columnVisible[i])
					{
						columnLefts[i] = sum;
						// Convert.ToInt32 rounds halves to even, so a width of 45 at 150% (67.5)
						// becomes 68.
						int w = Convert.ToInt32(columnWidths[i] * popupDPIModifier);
						sum = sum + w;
						columnDisplayWidths[i] = w;
						lastVisibleColumn = i;
					}
					else
					{
						// Hidden columns take no width and do not push later columns right.
						columnLefts[i] = -1;
						columnDisplayWidths[i] = 0;
					}
				}

				//If a column should be extended to fill in the remainder of the width of the grid, do it
				if (extendedColumn >= 0 && columnVisible[extendedColumn])
				{
					// Example: display widths 60, 50, 50, extended column 1 and a 300-pixel
					// ViewArea. That uses 160 pixels, so column 1 grows by 140 to 190 and column 2
					// moves from 110 to 250. ViewArea narrows when the vertical bar shows, which
					// is why UpdateScrollbars recalculates when that bar toggles.
					Rectangle viewArea = ViewArea;

					// If the columns already fill or overflow the view, the extended column keeps
					// its own width.
					if (sum < viewArea.Width)
					{
						int sum2 = viewArea.Width - sum;
						columnDisplayWidths[extendedColumn] = columnDisplayWidths[extendedColumn] + sum2;

						for (int i = extendedColumn + 1; i < totalColumns; i++)
						{
							if (columnVisible[i])
								columnLefts[i] = columnLefts[i] + sum2;
						}
					}
				}
			}
		}

        /// <summary>
        /// Gets or sets the DPI of the current display.
        /// </summary>
        /// <remarks>If this value is not set, then the size is determined through the current graphics object.</remarks>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(SizeF), "96, 96")]
        public SizeF DisplayDPI
        {
            // The first read creates a Graphics for the control and caches its DPI. Later reads
            // return the cached value until the setter clears or changes it.
            get
            {
                if (displayDPI.IsEmpty)
                {
                    using (Graphics Graphics = this.CreateGraphics())
                    {
                        displayDPI = new SizeF(Graphics.DpiX, Graphics.DpiY);
                    }
                }

                return displayDPI;
            }
            set
            {
                SizeF v = SizeF.Empty;

                // A negative size resets the value to Empty, so the next read queries the control
                // again.
                if (value.Width < 0 || value.Height < 0)
                    v = SizeF.Empty;
                else
                    v = value;

                // An actual change rescales every column, refits the scrollbars and discards the
                // buffer.
                if (v != displayDPI)
                {
                    displayDPI = v;

                    CalculateColumns();
                    UpdateScrollbars();

                    destroyBuffer = true;
                    Invalidate();
                }
            }
        }
        #region Scrolling

        /// <summary>
        /// Decides from MinX and MinY whether each bar is needed and creates a bar on first need.
        /// It sizes each needed bar's range to the overflow, and only when a visibility changes
        /// does it apply it and re-clamp the view.
        /// </summary>
        protected void UpdateScrollbars()
        {
            if (InvokeRequired)
            {
                // Marshalled to the UI thread because it creates, sizes and shows child controls.
                BeginInvoke(new GenericHandler(UpdateScrollbars));
                return;
            }

            Rectangle area = ViewArea;
            //Temporarily add in the scrollbar sizes in case re-evaluation of the scrollbar visibility is needed.
            area = new Rectangle(area.Left, area.Top, area.Width + (vscrollVisible ? scrollWidth : 0),
                area.Height + (hscrollVisible ? scrollWidth : 0));

            // vs and hs are the pixels by which the content overflows DataArea as currently laid
            // out; MinY and MinX already subtract the bars that are visible now.
            int vs = Math.Abs(MinY);
            int hs = Math.Abs(MinX);

            bool newHScrollVisible = showScrollBars && hs > 0;
            bool newVScrollVisible = showScrollBars && vs > 0;

            if (newVScrollVisible)
            {
                // If the horizontal bar is about to appear, the data area loses scrollWidth of
                // height, so the vertical overflow grows by that much (100 becomes 118 with
                // 18-pixel bars); it shrinks by the same amount when the bar goes away.
                if (newHScrollVisible != hscrollVisible)
                {
                    if (newHScrollVisible)
                        vs = vs + scrollWidth;
                    else
                        vs = vs - scrollWidth;
                }

                if (vscroll == null)
                {
                    vscroll = new VScrollBar();
                    // Placeholder range; Maximum and LargeChange are overwritten below on every
                    // pass that needs the bar.
                    vscroll.Maximum = 25;
                    vscroll.Minimum = 0;
                    vscroll.Parent = this;
                    vscroll.ValueChanged += new EventHandler(scroll_ValueChanged);
                }

                // One page is 80% of the area height, but at least 25 pixels.
                int largeOffset = Convert.ToInt32(area.Height * ((double)0.8));
                if (largeOffset < 25)
                    largeOffset = 25;

                // A WinForms scrollbar's highest reachable Value is Maximum - LargeChange + 1, so
                // Value runs from 0 to vs. Example: vs 300 and an area 200 high give LargeChange
                // 160 and Maximum 459, so the top Value is 300.
                vscroll.Maximum = vs + largeOffset - 1;
                vscroll.LargeChange = largeOffset;
                // Arrow clicks move half a row, or 5 pixels when rows are 10 pixels or less;
                // 20-pixel rows step by 10.
                vscroll.SmallChange = displayRowHeight > 10 ? displayRowHeight / 2 : 5;

                // Stops scrollWidth short of the bottom when the horizontal bar also shows,
                // leaving the corner square that OnPaint fills.
                vscroll.Bounds = new Rectangle(area.Right - scrollWidth, area.Top, scrollWidth,
                    area.Height - (newHScrollVisible ? scrollWidth : 0));
            }

            if (newHScrollVisible)
            {
                // Same correction as for the vertical bar: the width lost to a newly shown
                // vertical bar is added to the horizontal overflow.
                if (newVScrollVisible != vscrollVisible)
                {
                    if (newVScrollVisible)
                        hs = hs + scrollWidth;
                    else
                        hs = hs - scrollWidth;
                }

                if (hscroll == null)
                {
                    hscroll = new HScrollBar();
                    hscroll.Maximum = 25;
                    hscroll.Minimum = 0;
                    hscroll.SmallChange = 5;
                    hscroll.Parent = this;
                    hscroll.ValueChanged += new EventHandler(scroll_ValueChanged);
                }

                // Page size for the horizontal bar, again 80% of the area with a 25-pixel minimum;
                // Maximum below follows the same Value range rule as the vertical bar.
                int largeOffset = Convert.ToInt32(area.Width * ((double)0.8));
                if (largeOffset < 25)
                    largeOffset = 25;

                hscroll.Maximum = hs + largeOffset - 1;
                hscroll.LargeChange = largeOffset;

                hscroll.Bounds = new Rectangle(area.Left, area.Bottom - scrollWidth,
                    area.Width - (newVScrollVisible ? scrollWidth : 0), scrollWidth);
            }

            // Visibility changes alter ViewArea and DataArea, so the state that depends on them is
            // refreshed only in this case.
            if (vscrollVisible != newVScrollVisible || hscrollVisible != newHScrollVisible)
            {
                bool SecondPass = false;
                if (extendedColumn > -1 && vscrollVisible != newVScrollVisible)		//For determination if another configure view is needed
                {
                    SecondPass = true;															//Needed due to extended column width getting snapped to bounds of scroll bars (right side)
                }

                vscrollVisible = newVScrollVisible;
                hscrollVisible = newHScrollVisible;

                if (vscroll != null)
                    vscroll.Visible = vscrollVisible;
                if (hscroll != null)
                    hscroll.Visible = hscrollVisible;

                if (SecondPass)
                {
                    // Recomputes the extended column's width against the new ViewArea, then
                    // repaints the header row, which shows that width.
                    CalculateColumns();

                    if (showFixedRow)
                        Invalidate(FixedRowArea);
                }

                // Assigning the current position re-clamps it to the new MinX and MinY. The setter
                // returns early when the clamped value equals the current offset.
                ViewPosition = ViewPosition;		//Requery to make sure a value change event is triggered
            }
        }

        /// <summary>
        /// Scrollbar values are positive distances and the offset is negative, so a vertical Value
        /// of 120 becomes topY -120. The inequality checks here, together with the setter's
        /// no-change return, keep SetScrollbarValues and this handler from triggering each other
        /// again.
        /// </summary>
        private void scroll_ValueChanged(Object sender, EventArgs e)
        {
            if (sender == vscroll)
            {
                int newY = vscroll.Value * -1;
                if (newY != topY)
                    ViewPosition = new Point(topX, newY);
            }
            else if (sender == hscroll)
            {
                int newX = Convert.ToInt32(hscroll.Value * -1);
                if (newX != topX)
                    ViewPosition = new Point(newX, topY);
            }
        }

        #endregion 

        #region Row / Column / Cell Calculations

        /// <summary>
		/// Total height in the display area of the data rows (excluding fixed row)
		/// </summary>
        protected virtual int TotalDataRowsDisplayHeight
        {
            // Sum of the data-row heights, excluding the fixed row: 11 total rows of 20 pixels
            // give 200. MinY uses this, while cell placement uses GetDataRowDisplayTop and
            // GetDataRowDisplayHeight, so overrides of the three must agree.
            get
            {
                return (totalRows - 1) * displayRowHeight;
            }
        }


        /// <summary>
		/// Returns the top Y location relative to the data area
		/// </summary>
		/// <param name="DataRow"></param>
		/// <returns></returns>
		protected virtual int GetDataRowDisplayTop(int DataRow)
		{
			// Data rows start at 1, so with 20-pixel rows row 1 is at 0 and row 3 at 40; the
			// header height is not included.
			return (DataRow - 1) * displayRowHeight;
		}

		/// <summary>
		/// Returns the proper display height of the passed row.
		/// </summary>
		/// <param name="DataRow"></param>
		/// <returns></returns>
		protected virtual int GetDataRowDisplayHeight(int DataRow)
		{	
			return displayRowHeight;
		}


		/// <summary>
		/// Determines the rectangle in the view buffer for a given total grid X,Y (does not consider scaling)
		/// </summary>
		/// <param name="DataRow"></param>
		/// <param name="Col"></param>
		/// <returns></returns>
        private Rectangle GetCellRectForViewBuffer(int DataRow, int Col)
		{
			// Coordinates are for the bitmap the cell is painted into. Data cells are relative to
			// DataArea's corner, header cells to FixedRowArea, and fixed-column cells to
			// FixedColumnArea, whose top includes the header band.
			int l = columnLefts[Col];
			if (l == -1)					//Tried to pass a non-visible column number
				return Rectangle.Empty;

			if (DataRow == 0 && Col == 0)
			{
				return new Rectangle(0, 0,
					columnDisplayWidths[0], 
                    showFixedRow ? fixedRowHeight : 0);
			}
			else if (DataRow == 0)  //Fixed row, not in the fixed column
			{
                // Header cells share the data cells' x. columnLefts includes the fixed column's
                // width, which is subtracted because both the header bitmap and the data buffer
                // start after that column. Example: fixed width 60, column left 140 and topX -30
                // give x 50.
                if (showFixedRow)
                    return new Rectangle(l + topX - (showFixedCol ? columnDisplayWidths[0] : 0), 0,
                        columnDisplayWidths[Col], fixedRowHeight);
                else
                    return Rectangle.Empty;
			}
			else if (Col == 0)  //Non-Fixed row, Fixed column
			{
				// The fixed-column bitmap starts at the top of the header band, so the header
				// height is added. Rows scrolled above the data area land in that band, where the
				// corner cell later covers them.
				return new Rectangle(0,
					GetDataRowDisplayTop(DataRow) + topY + (showFixedRow ? fixedRowHeight : 0),
					columnDisplayWidths[Col], GetDataRowDisplayHeight(DataRow));
			}
			else		// Non-Fixed row, non-fixed column
			{
				// Data cells take the row top shifted by topY, with no header height, because the
				// data buffer starts below the header.
				return new Rectangle(l + topX -  (showFixedCol ? columnDisplayWidths[0] : 0),
					GetDataRowDisplayTop(DataRow) + topY,
					columnDisplayWidths[Col], GetDataRowDisplayHeight(DataRow));
			}
		}

		
		/// <summary>
		/// Gets the virtual data row number from a total grid area Y value.
		/// </summary>
		/// <param name="Y"></param>
		/// <param name="ConstrainToValidRows"></param>
		/// <returns></returns>
		protected virtual int GetDataRowFromVirtualY(int Y, bool ConstrainToValidRows)
		{
			// Y is measured from the top of the first data row, with the view offset already
			// removed. With no data rows the result is always -1.
			int newTotalRows = totalRows - 1;
			if (newTotalRows <= 0)
			{
				return -1;
			}

			// Both operands are int, so the division truncates toward zero before becoming a
			// double, and d % 1 is then 0. Example: Y 45 with 20-pixel rows gives 2, so row 3; Y
			// -5 also truncates to 0 and gives row 1. A displayRowHeight of 0 makes the division
			// throw.
			double d = Y / displayRowHeight;
            int row = Convert.ToInt32(d - (d%1))  + 1;

			// Constrained lookups clamp to the first or last data row, which painting uses to get
			// a drawable range. Otherwise an out-of-range Y returns -1, which hit testing relies
			// on.
			if (ConstrainToValidRows)
			{
				if (row < 1)
				{
					return 1;
				}
				else if (row > newTotalRows)
				{
					return newTotalRows;
				}
				else
				{
					return row;
				}
			}
			else
			{
				if (row < 1 || row > newTotalRows)
					return -1;
				else
					return row;
			}
		}

        /// <summary>
        /// Returns client coordinates. Unlike GetCellRectForViewBuffer, it uses columnLefts without
        /// subtracting the fixed column's width and offsets the result by the border. Example:
        /// border 1, header 25, 20-pixel rows and topY 0 put row 2 at y 20 + 25 + 1 = 46.
        /// </summary>
        public Rectangle GetCellRectOnScreen(int Row, int Column)
        {
            if (Column < 0 || Column >= columnLefts.Length || Row > totalRows)
                return Rectangle.Empty;

            int l = columnLefts[Column];
            if (l == -1)					//Tried to pass a non-visible column number
                return Rectangle.Empty;

            Rectangle r = Rectangle.Empty;
            if (Row == 0 && Column == 0)
            {
                // The corner exists if either fixed band is shown; with the header hidden it has
                // zero height.
                if (this.showFixedRow || this.showFixedCol)
                    r = new Rectangle(0, 0,
                        columnDisplayWidths[0],
                        showFixedRow ? fixedRowHeight : 0);
                else
                    return Rectangle.Empty;
            }
            else if (Row == 0)  //Fixed row, not in the fixed column
            {
                if (this.showFixedRow)
                    r = new Rectangle(l + topX, 0,
                        columnDisplayWidths[Column], fixedRowHeight);
                else
                    return Rectangle.Empty;
            }
            else if (Column == 0)  //Non-Fixed row, Fixed column
            {
                if (this.showFixedCol)
                    r = new Rectangle(0,
                    GetDataRowDisplayTop(Row) + topY + (showFixedRow ? fixedRowHeight : 0),
                    columnDisplayWidths[0], GetDataRowDisplayHeight(Row));
                else
                    return Rectangle.Empty;
            }
            else		// Non-Fixed row, non-fixed column
            {
                r = new Rectangle(l + topX,
                    GetDataRowDisplayTop(Row) + topY + (showFixedRow ? fixedRowHeight : 0),
                    columnDisplayWidths[Column], GetDataRowDisplayHeight(Row));
            }

            r.Offset(border, border);

            return r;
        }

        /// <summary>
        /// The row rectangle spans DataArea's width, so it excludes the fixed column. With
        /// ReturnEmptyIfNotOnScreen it is Empty when the row misses DataArea, and otherwise trimmed
        /// by SubtractBorder at the client's border and scrollbars.
        /// </summary>
        public Rectangle GetDataRowRectOnScreen(int DataRow, bool ReturnEmptyIfNotOnScreen)
        {
            Rectangle data = DataArea;

            Rectangle rowRect = new Rectangle(data.Left, border + GetDataRowDisplayTop(DataRow) + topY
                + (showFixedRow ? fixedRowHeight : 0), data.Width, GetDataRowDisplayHeight(DataRow));

            if (!ReturnEmptyIfNotOnScreen)  //Return whole boundaries
                return rowRect;

            if (data.IntersectsWith(rowRect))
                return SubtractBorder(rowRect);
            else
                return Rectangle.Empty;
        }
        #endregion

        #region Helper Methods for Display and Selection

        /// <summary>
		/// Determines if the passed cell is entirely visible.  If not, it modifies the ViewPosition of the grid and returns true.
		/// </summary>
		/// <param name="Row"></param>
		/// <param name="Column"></param>
        public bool EnsureVisible(int Row, int Column)
        {
            // Cells in a hidden fixed band are never scrolled to.
            if (Row < 0 || (Row == 0 && !showFixedRow))
                return false;

            if (Column < 0 || (Column == 0 && !showFixedCol))
                return false;

            Rectangle display = DataArea;

            Rectangle cell = GetCellRectOnScreen(Row, Column);

            if (display.Contains(cell))	//Entirely visible
                return false;

            int offsetX = 0;
            int offsetY = 0;

            // Fixed-column cells never scroll horizontally and header cells never scroll
            // vertically, so only the other axis gets an offset.
            if (Column != 0)
            {
                // A cell past the right edge scrolls just far enough to end there. A cell left of
                // DataArea lands on its left edge. Example: fixed width 60, column left 300, topX
                // -280 and border 1 give cell.Left 21 and offset -40. topX becomes -240, putting
                // the cell at 61, DataArea's left.
                if (cell.Right > display.Right)
                    offsetX = cell.Right - display.Right;
                else if (cell.Left < display.Left)
                    offsetX = cell.Left - (showFixedCol ? columnDisplayWidths[0] : 0) - border;
            }

            if (Row != 0)
            {
                // The same rule vertically: a row above the data area is scrolled so its top meets
                // DataArea's top.
                if (cell.Bottom > display.Bottom)
                    offsetY = cell.Bottom - display.Bottom;
                else if (cell.Top < display.Top)
                    offsetY = cell.Top - (showFixedRow ? fixedRowHeight : 0) - border;
            }

            // ViewPosition still clamps, so near the grid's ends the view may move less than
            // asked, yet true is returned whenever an offset was computed.
            if (offsetX != 0 || offsetY != 0)
            {
                ViewPosition = new Point(topX - offsetX, topY - offsetY);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Determines if the entire data row is visible.
        /// </summary>
        /// <param name="Row"></param>
        /// <returns></returns>
        public bool EnsureVisible(int Row)
        {

            // Row 0 produces no offset below, so a visible header row returns false.
            if (Row < 0 || (Row == 0 && !showFixedRow))
                return false;

            Rectangle display = DataArea;

            Rectangle rowRect = GetDataRowRectOnScreen(Row, false);

            if (display.Contains(rowRect))	//Entirely visible
                return false;

            int offsetY = 0;

            if (Row != 0)
            {
                // Unlike the cell overload, a row below the view is scrolled one extra row height,
                // so a 5-pixel overflow with 20-pixel rows moves the view 25 pixels.
                if (rowRect.Bottom > display.Bottom)
                    offsetY = rowRect.Bottom - display.Bottom + rowRect.Height;
                else if (rowRect.Top < display.Top)
                    offsetY = rowRect.Top - (showFixedRow ? fixedRowHeight : 0) - border;
            }

            if (offsetY != 0)
            {
                ViewPosition = new Point(topX, topY - offsetY);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Invalidate a row of cells.
        /// </summary>
        /// <param name="RowNumber"></param>
        /// <param name="IncludeFixedColumn"></param>
        public void InvalidateRow(int RowNumber, bool IncludeFixedColumn = true)
        {
            // Only the on-screen part of the data row is used, and the fixed cell is merged in
            // only when both parts are non-empty, so a row outside DataArea invalidates nothing.
            Rectangle total = GetDataRowRectOnScreen(RowNumber, true);

            if (IncludeFixedColumn)
            {
                Rectangle fixedPart = GetCellRectOnScreen(RowNumber, 0);
                if (!total.IsEmpty && !fixedPart.IsEmpty)
                    total = Rectangle.Union(total, fixedPart);
            }

            if (!total.IsEmpty)
                Invalidate(total);
        }

        /// <summary>
		/// Determines the cell under the mouse.  Returns empty point if no cell is clicked.
		/// The X number returned is the column index.
		/// The Y number returned is the row number.
		/// </summary>
		/// <param name="MouseX"></param>
		/// <param name="MouseY"></param>
		/// <returns></returns>
		public Point HitTest(int MouseX, int MouseY)
		{
			// Returns (column, row). Outside ViewArea it returns Point.Empty, which equals (0, 0),
			// the corner cell's value; inside ViewArea but on no cell it returns (-1, -1).
			Rectangle viewArea = ViewArea;
			if (!viewArea.Contains(MouseX, MouseY))
			{
				return Point.Empty;
			}

			int y = -1;
            // The header test compares raw client Y with the header height, without the border or
            // scroll offset, since the header never scrolls vertically.
            if (showFixedRow && MouseY < fixedRowHeight)
            {
                y = 0;
            }
            else
            {
                // Converts to the virtual Y that GetDataRowFromVirtualY expects. Example: MouseY
                // 100, topY -40, border 1 and header 25 give 114, which is row 6 with 20-pixel
                // rows.
                int max = MouseY - topY - border - (showFixedRow ? fixedRowHeight : 0);
                // The catch covers a throw from a zero row height, leaving y at -1.
                try
                {
                    y = GetDataRowFromVirtualY(max, false);
                }
                catch
                {
                }

                if (y == -1)
                {
                    return new Point(-1, -1);
                }
            }

            int x = -1;
            if (showFixedCol && MouseX < columnDisplayWidths[0])
            {
                x = 0;
            }
            else
            {
                //Find the first column where the mouse X coordinate falls in
                int colX = MouseX - topX - border;

                int totalCols = columnWidths.Length;

                // Column 0 was handled above. columnLefts already includes the fixed width, so
                // colX is compared without subtracting it; the first visible column whose span
                // holds colX wins.
                for (int i = 1; i < totalCols; i++)
                {
                    int l = columnLefts[i];
                    if ((columnVisible[i]) &&
                    colX >= l && colX < (l + columnDisplayWidths[i]))
                    {
                        x = i;
                        break;
                    }
                }
            }

            if (x < 0 || y < 0)
                return new Point(-1, -1);
            else
                return new Point(x, y);
		}

		/// <summary>
		/// Determines the Point value of the mouse cursor on the specified mouse X and Y values.
		/// </summary>
		/// <param name="Cell"></param>
		/// <param name="MouseX"></param>
		/// <param name="MouseY"></param>
		/// <returns></returns>
		public Point ConvertMousePointToCellPoint(Point Cell, int MouseX, int MouseY)
		{
            // Cell.X is the column and Cell.Y the row, as HitTest returns them. The result is the
            // pointer's offset inside the cell: a cell at (51, 46) clicked at (60, 50) gives (9,
            // 4). A cell whose on-screen origin lies left of or above the client origin gives (-1,
            // -1).
            Rectangle cr = GetCellRectOnScreen(Cell.Y, Cell.X);

			if (cr.X < 0 || cr.Y < 0)
			{
				return new Point(-1, -1);
			}

			int x = MouseX - cr.X;
			int y = MouseY - cr.Y;

			return new Point(x, y);
		}
        #endregion

        #region Boundary Calculations

        /// <summary>
        /// Returns the area allowed for display of data rows and fixed rows.
        /// </summary>
        [Browsable(false)]
        public Rectangle ViewArea
        {
            get
            {
                // Covers both fixed bands and the data, inside the border and left of and above
                // any visible scrollbars.
                return new Rectangle(border, border, Width - border * 2 - (vscrollVisible ? scrollWidth : 0),
                    Height - border * 2 - (hscrollVisible ? scrollWidth : 0));
            }
        }

        /// <summary>
        /// Returns the area allowed for non-fixed column and row placement.
        /// </summary>
        [Browsable(false)]
        public Rectangle DataArea
        {
            get
            {
                // Example: a 300 by 200 control with border 1, an 18-pixel vertical bar, a
                // 60-pixel fixed column and a 25-pixel header gives (61, 26, 220, 173). The null
                // check covers reads before the first CalculateColumns.
                int hr = showFixedRow ? fixedRowHeight : 0;
                int cw = (showFixedCol && columnDisplayWidths != null) ? columnDisplayWidths[0] : 0;

                return new Rectangle(border + cw, border + hr,
                    Width - border * 2 - cw - (vscrollVisible ? scrollWidth : 0),
                    Height - border * 2 - hr - (hscrollVisible ? scrollWidth : 0));
            }
        }

        /// <summary>
        /// Returns the area which pertains to the fixed row.
        /// </summary>
        [Browsable(false)]
        public Rectangle FixedRowArea
        {
            get
            {
                if (showFixedRow)
                {
                    // The width does not subtract a vertical scrollbar, so the area extends under
                    // the bar's column.
                    int cw = (showFixedCol && columnDisplayWidths != null) ? columnDisplayWidths[0] : 0;

                    return new Rectangle(border + cw, border,
                        Width - border * 2 - cw, fixedRowHeight);
                }
                else
                {
                    return Rectangle.Empty;
                }
            }
        }

        /// <summary>
        /// Returns the area which pertains to the first column.
        /// </summary>
        [Browsable(false)]
        public Rectangle FixedColumnArea
        {
            get
            {
                if (showFixedCol && columnDisplayWidths != null)
                {
                    // Spans the full inner height, including the corner above and the strip beside
                    // a horizontal scrollbar.
                    return new Rectangle(border, border,
                        columnDisplayWidths[0], Height - border * 2);
                }
                else
                    return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Moves a rectangle that starts at 0 off the left and top border pixels, and shortens it
        /// to stop at the border or a visible scrollbar. Example: client height 200, no horizontal
        /// bar and border 1 turn top 180, height 30 into height 19, ending at 199.
        /// </summary>
        private Rectangle SubtractBorder(Rectangle ClipRectangle)
        {
            if (border == 0)
                return ClipRectangle;

            int l = ClipRectangle.Left;
            int t = ClipRectangle.Top;
            int h = ClipRectangle.Height;
            int w = ClipRectangle.Width;

            if (l == 0)
                l = l + border;

            if (t == 0)
                t = t + border;

            Rectangle healthyBounds = ClientRectangle;
            if (vscrollVisible || hscrollVisible)
                healthyBounds = new Rectangle(healthyBounds.Left, healthyBounds.Top, healthyBounds.Width - (vscrollVisible ? scrollWidth : 0),
                    healthyBounds.Height - (hscrollVisible ? scrollWidth : 0));

            if (h + t >= healthyBounds.Bottom)	//height and top is wrong
                h = healthyBounds.Height - border - t;

            if (w + l >= healthyBounds.Right)
                w = healthyBounds.Width - border - l;

            return new Rectangle(l, t, w, h);
        }
        #endregion

        #region Public Properties

        [Editor(typeof(MFFontEditor), typeof(UITypeEditor))]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Only point-sized fonts are accepted.
                if (value != null && value.Unit != GraphicsUnit.Point)
                    throw new Exception("Font units other than points are not supported.");

                using (Graphics Graphics = this.CreateGraphics())
                {
                    // The measured height of "Xj", with its capital and descender, is the font
                    // height; a null value measures the parent's font, or the default font when
                    // there is no parent.
                    int fh = Graphics.MeasureString("Xj", value ?? (Parent != null ? Parent.Font : Control.DefaultFont)).ToSize().Height;

                    // Heights are derived only when the measured height changes. Example: 15
                    // pixels give a 21-pixel header and, with automatic row height, 19-pixel rows;
                    // with DataRowHeight 20 at 144 DPI, rows are 30.
                    if (defaultFontHeight != fh)
                    {
                        defaultFontHeight = fh;
                        fixedRowHeight = Convert.ToInt32(defaultFontHeight * 1.4);
                        if (dataRowHeight == 0)
                            displayRowHeight = defaultFontHeight + 4;
                        else
                            displayRowHeight = Convert.ToInt32(dataRowHeight * (DisplayDPI.Height / 96));
                    }
                }

                base.Font = value;

                // Header and row heights change MinY, so the scrollbars are refitted and the
                // cached buffer is discarded.
                UpdateScrollbars();

                destroyBuffer = true;
                Invalidate(ViewArea);
            }
        }

        [Description("The default background color of the grid row contents.")]
        [Browsable(true)]
        [DefaultValue(typeof(System.Drawing.Color), "Window")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // A colour that is not fully opaque is replaced by SystemColors.Window instead of
                // being stored.
                if (value.A != 255)
                {
                    //BackColor must have ARGB
                    base.BackColor = SystemColors.Window;
                    return;
                }

                if (value != base.BackColor)
                {
                    base.BackColor = value;
                }
            }
        }

        /// <summary>
        /// Sets the column visibility.
        /// </summary>
        /// <param name="ColumnVisibility"></param>
        public void SetColumnVisibility(bool[] ColumnVisibility)
        {
            // The array is kept by reference, like the constructor's, and must have exactly one
            // entry per column.
            if (columnWidths.Length != ColumnVisibility.Length)
                throw new Exception("Invalid number of columns.");

            columnVisible = ColumnVisibility;
            showFixedCol = columnVisible.Length > 0 && columnVisible[0];

            CalculateColumns();
            UpdateScrollbars();

            destroyBuffer = true;
            Invalidate(ViewArea);
        }

        /// <summary>
        /// Sets the column visibility of a specified column.
        /// </summary>
        /// <param name="ColumnIndex"></param>
        /// <param name="Visible"></param>
        public void SetColumnVisibility(int ColumnIndex, bool Visible)
        {
            if (ColumnIndex < 0 || ColumnIndex > columnVisible.Length - 1)
                throw new Exception("Invalid column index.");

            if (columnVisible[ColumnIndex] != Visible)
            {
                // Writes into the stored array, which is the same array the ColumnVisibility
                // property hands out.
                columnVisible[ColumnIndex] = Visible;
                showFixedCol = columnVisible.Length > 0 && columnVisible[0];

                CalculateColumns();
                UpdateScrollbars();

                destroyBuffer = true;
                Invalidate(ViewArea);
            }
        }

        /// <summary>
        /// Sets the column width of a specified column.
        /// </summary>
        /// <param name="ColumnIndex"></param>
        /// <param name="NewWidth"></param>
        public void SetColumnWidth(int ColumnIndex, int NewWidth)
        {
            // NewWidth is in 96-DPI units and has no lower bound here; CalculateColumns derives
            // the display width. Out-of-range indexes are ignored without an error.
            if (ColumnIndex >= 0 && ColumnIndex < this.columnWidths.Length)
            {
                try
                {
                    this.columnWidths[ColumnIndex] = NewWidth;
                }
                catch
                {
                }

                CalculateColumns();
                UpdateScrollbars();

                destroyBuffer = true;
                Invalidate(ViewArea);
            }
        }

        /// <summary>
        /// Determines if the outer border is displayed around the grid.
        /// </summary>
        [Description("Determines if the outer border is displayed around the grid.")]
        [Browsable(true)]
        [DefaultValue(true)]
        public bool ShowBorder
        {
            get
            {
                return border != 0;
            }
            set
            {
                // The border size feeds every area rectangle, so columns, scrollbars and the whole
                // control are refreshed; the buffer is rebuilt at the next paint because
                // DataArea's size changes.
                int b = value ? 1 : 0;

                if (b != border)
                {
                    border = b;
                    CalculateColumns();

                    UpdateScrollbars();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Indicates the column number to extend to fill in any space left over if grid is
        /// wider than the minimimum column sizes.  0 is the fixed column.  -1 indicates that
        /// no column is extended.
        /// </summary>
        [Description("Indicates the column number to extend to fill in any space left over if grid is wider than the minimimum column sizes.  0 is the fixed column.  -1 indicates that no column is extended.")]
        [DefaultValue(-1)]
        [Browsable(true)]
        public int ExtendedColumn
        {
            get
            {
                return extendedColumn;
            }
            set
            {
                // Values outside -1 to column count - 1 fall back to -1 instead of throwing. A
                // hidden extended column is not widened, because CalculateColumns checks
                // visibility.
                if (value < -1 || value >= columnWidths.Length)
                    value = -1;

                if (extendedColumn != value)
                {
                    extendedColumn = value;

                    CalculateColumns();

                    destroyBuffer = true;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Includes the fixed row, so callers assign the data-row count plus 1. Only the fixed
        /// column and the data area are invalidated, since header drawing does not depend on the
        /// row count.
        /// </summary>
        public virtual int TotalRows
        {
            get
            {
                return totalRows;
            }
            set
            {
                if (totalRows != value)
                {
                    totalRows = value;

                    UpdateScrollbars();

                    if (showFixedCol)
                        Invalidate(FixedColumnArea);

                    Invalidate(DataArea);
                }
            }
        }

        public virtual int DataRowHeight
        {
            get
            {
                return dataRowHeight;
            }
            set
            {
                // Negatives count as 0, which restores the font-based height.
                if (value < 0)
                    value = 0;

                if (value != dataRowHeight)
                {
                    dataRowHeight = value;

                    if (dataRowHeight == 0)
                        displayRowHeight = defaultFontHeight + 4;
                    else
                        displayRowHeight = Convert.ToInt32(dataRowHeight * (DisplayDPI.Height / 96));

                    // Runs before UpdateScrollbars, so it clamps against the DataArea of the
                    // current scrollbar layout.
                    ViewPosition = ViewPosition;		//To run checks if the view position should be forced backed in.

                    UpdateScrollbars();

                    // UpdateScrollbars sets SmallChange only when the bar is needed; this keeps an
                    // existing bar's step in line with the new height either way.
                    if (vscroll != null)
                        vscroll.SmallChange = displayRowHeight > 10 ? displayRowHeight / 2 : 5;

                    destroyBuffer = true;
                    if (showFixedCol)
                        Invalidate(FixedColumnArea);

                    Invalidate(DataArea);
                }
            }
        }

        /// <summary>
        /// Gets the row height taking into account the current display DPI.
        /// </summary>
        [Browsable(false)]
        public int DisplayRowHeight
        {
            get
            {
                return displayRowHeight;
            }
        }

        /// <summary>
        /// Determines if the fixed row is visible or not.
        /// </summary>
        [DefaultValue(true)]
        [Description("Determines if the fixed row is visible or not.")]
        [Browsable(true)]
        public bool ShowFixedRow
        {
            get
            {
                return showFixedRow;
            }
            set
            {
                if (showFixedRow != value)
                {
                    // Showing or hiding the header changes DataArea's height and MinY; the buffer
                    // is rebuilt at the next paint because its size changes.
                    showFixedRow = value;

                    UpdateScrollbars();
                    Invalidate(ViewArea);
                }
            }
        }

        /// <summary>
        /// The color of the border around the grid.
        /// </summary>
        [Description("The color of the border around the grid.")]
        [DefaultValue(typeof(System.Drawing.Color), "ControlDarkDark")]
        [Browsable(true)]
        public Color BorderColor
        {
            get
            {
                return borderPen.Color;
            }
            set
            {
                // The border and unused-area colours live only in the pen and brush, so a change
                // replaces the object and repaints the whole control.
                if (value != borderPen.Color)
                {
                    borderPen.Dispose();
                    borderPen = new Pen(value);

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The color to use to fill in areas not covered by cell content.
        /// </summary>
        [Description("The color to use to fill in areas not covered by cell content.")]
        [DefaultValue(typeof(System.Drawing.Color), "AppWorkspace")]
        [Browsable(true)]
        public Color UnusedAreaColor
        {
            get
            {
                return unusedAreaBrush.Color;
            }
            set
            {
                if (value != unusedAreaBrush.Color)
                {
                    unusedAreaBrush.Dispose();
                    unusedAreaBrush = new SolidBrush(value);

                    Invalidate();
                }
            }
        }

        /// <summary>
        /// These getters return the live arrays. ColumnLefts and ColumnDisplayWidths are replaced
        /// on each recalculation, while writes into ColumnWidths or ColumnVisibility change the
        /// grid without starting one.
        /// </summary>
        [Browsable(false)]
        public int[] ColumnDisplayWidths
        {
            get
            {
                return columnDisplayWidths;
            }
        }

        [Browsable(false)]
        public int[] ColumnWidths
        {
            get
            {
                return columnWidths;
            }
        }

        [Browsable(false)]
        public bool[] ColumnVisibility
        {
            get
            {
                return columnVisible;
            }
        }

        [Browsable(false)]
        public int[] ColumnLefts
        {
            get
            {
                return columnLefts;
            }
        }

        /// <summary>
        /// The static value shared by all grids, fixed by the first grid created.
        /// </summary>
        [Browsable(false)]
        public int ScrollWidth
        {
            get
            {
                return scrollWidth;
            }
        }

        [Browsable(false)]
        public bool VerticalScrollVisible
        {
            get
            {
                return vscrollVisible;
            }
        }

        [Browsable(false)]
        public bool HorizontalScrollVisible
        {
            get
            {
                return hscrollVisible;
            }
        }

        /// <summary>
        /// Determines if the scroll bars will display when the content extends beyond the size of the grid.
        /// </summary>
        [Description("Determines if the scroll bars will display when the content extends beyond the size of the grid.")]
        [DefaultValue(true)]
        [Browsable(true)]
        public bool ShowScrollBars
        {
            get
            {
                return showScrollBars;
            }
            set
            {
                if (showScrollBars != value)
                {
                    showScrollBars = value;
                    UpdateScrollbars();


                    // The extended column's width depends on ViewArea's width, which changes with
                    // the vertical bar's visibility.
                    if (extendedColumn > -1)
                        CalculateColumns();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Point ViewPosition
        {
            get
            {
                return new Point(topX, topY);
            }
            set
            {
                // Each axis is clamped into [Min, 0]. Example: with MinY -300, a requested Y of
                // -350 becomes -300 and 20 becomes 0.
                int min = MinY;
                if (value.Y > 0)
                    value.Y = 0;

                if (value.Y < min)
                    value.Y = min;

                int minX = MinX;
                if (value.X > 0)
                    value.X = 0;

                if (value.X < minX)
                    value.X = minX;

                if (value.Y == topY && value.X == topX)
                    return;		//No change

                // The fixed column moves only vertically and the header only horizontally, so each
                // is repainted only when its axis changed.
                if (showFixedCol && value.Y != topY)
                    Invalidate(FixedColumnArea);
                if (showFixedRow && value.X != topX)
                    Invalidate(FixedRowArea);

                Invalidate(DataArea);

                // The offset is stored after invalidating; the area rectangles do not depend on
                // it.
                topY = value.Y;
                topX = value.X;

                SetScrollbarValues(topX, topY);

                // Painting at once lets OnPaint compare a single-axis change with
                // gridViewBufferLocation and shift the cached image instead of redrawing
                // everything.
                Update();

                // The subclass hook runs after the view has been repainted at its new position.
                ViewPositionChanged();
            }
        }

        /// <summary>
        /// Turns the negative offset back into a positive scrollbar Value, clamped to each visible
        /// bar's range. Any exception is ignored.
        /// </summary>
        private void SetScrollbarValues(int TopX, int TopY)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new GenericHandler<int, int>(SetScrollbarValues), new object[] { TopX, TopY });
                return;
            }

            try
            {
                if (vscrollVisible)
                {
                    int val = Math.Abs(TopY);
                    if (val > vscroll.Maximum)
                        val = vscroll.Maximum;

                    if (val < vscroll.Minimum)
                        val = vscroll.Minimum;

                    vscroll.Value = val;
                }

                if (hscrollVisible)
                {
                    int val = Math.Abs(TopX);
                    if (val > hscroll.Maximum)
                        val = Convert.ToInt32(hscroll.Maximum);

                    if (val < hscroll.Minimum)
                        val = Convert.ToInt32(hscroll.Minimum);

                    hscroll.Value = val;
                }
            }
            catch
            {
            }
        }

        [Browsable(false)]
        public int MinY
        {
            get
            {
                // Example: 25 data rows of 20 pixels in a 173-pixel data area give -327; content
                // that fits gives 0.
                int lastPoint = -1 * (TotalDataRowsDisplayHeight - DataArea.Height);
                if (lastPoint > 0)
                {
                    return 0;
                }
                else
                {
                    return lastPoint;
                }
            }
        }

        [Browsable(false)]
        public int MinX
        {
            get
            {
                // The scrollable width is the right edge of the last visible column minus the
                // fixed column. Example: last column left 200, width 80, fixed width 60 give 220;
                // a 200-pixel data area gives -20. Any exception yields 0.
                if (lastVisibleColumn > -1)
                {
                    try
                    {
                        int w = columnLefts[lastVisibleColumn] +
                        columnDisplayWidths[lastVisibleColumn] - (showFixedCol ? columnDisplayWidths[0] : 0);

                        int lastPoint = -1 * (w - DataArea.Width);
                        if (lastPoint > 0)
                        {
                            return 0;
                        }
                        else
                        {
                            return lastPoint;
                        }
                    }
                    catch
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #endregion

        #region Control Overrides

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            //Do not call base method because we do not want to flicker.
        }

        /// <summary>
        /// Disposes each Graphics before its bitmap. The temp buffer is checked only inside, since
        /// OnPaint creates both buffers together. Clearing the flag makes the rebuild happen once.
        /// </summary>
        private void DestroyBuffer()
        {
            if (gridViewBuffer != null)
            {
                gridViewGraphics.Dispose();
                gridViewGraphics = null;

                gridViewBuffer.Dispose();
                gridViewBuffer = null;

                if (gridViewTempBuffer != null)
                {
                    gridViewTempGraphics.Dispose();
                    gridViewTempGraphics = null;

                    gridViewTempBuffer.Dispose();
                    gridViewTempBuffer = null;
                }
            }

            destroyBuffer = false;
        }

        /// <summary>
        /// Overrides the Control's method to paint about the control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints in this order: the data buffer, the header bitmap, the fixed-column bitmap,
            // the border, the drag indicator and the scrollbar corner, each limited to the invalid
            // rectangle where the code checks it.
            Rectangle clip = e.ClipRectangle;
            if (clip.IsEmpty)
                return;

            //Create the buffers if needed
            Rectangle gridView = DataArea;

            // A Bitmap cannot have a zero size, so a collapsed data area still gets a 1 by 1
            // buffer.
            if (gridView.Width < 1 || gridView.Height < 1)
                gridView = new Rectangle(gridView.Left, gridView.Top, 1, 1);

            if (destroyBuffer || gridViewBuffer == null || gridViewBuffer.Size != gridView.Size)
            {
                DestroyBuffer();

                gridViewBuffer = new Bitmap(gridView.Width, gridView.Height, PixelFormat.Format32bppRgb);
                gridViewGraphics = Graphics.FromImage(gridViewBuffer);

                gridViewTempBuffer = new Bitmap(gridView.Width, gridView.Height, PixelFormat.Format32bppRgb);
                gridViewTempGraphics = Graphics.FromImage(gridViewTempBuffer);

                // Forgetting the location forces the whole new buffer to be painted below.
                gridViewBufferLocation = null;
            }

            #region Redraw buffer to fix & fill redraw area

            if (gridViewBufferLocation != null)
            {
                // Vertical-only move: the image is copied through the temp buffer so source and
                // destination differ. Example: topY going from -100 to -140 gives diff -40, so the
                // image moves up 40 and only the bottom strip (y = height - 40, 40 high) is
                // redrawn.
                if (topY != gridViewBufferLocation.Value.Y && topX == gridViewBufferLocation.Value.X)
                {
                    int diff = topY - gridViewBufferLocation.Value.Y;

                    Rectangle r1 = new Rectangle(0, 0, gridViewBuffer.Width, gridViewBuffer.Height);
                    Rectangle r2 = new Rectangle(0, diff, r1.Width, r1.Height);

                    if (gridViewTempBuffer != null)
                    {
                        gridViewTempGraphics.DrawImage(gridViewBuffer, 0, 0);
                        gridViewGraphics.DrawImage(gridViewTempBuffer, r2, r1, GraphicsUnit.Pixel);
                    }
                    else
                        gridViewGraphics.DrawImage(gridViewBuffer, r2, r1, GraphicsUnit.Pixel);

                    // A jump larger than the buffer leaves nothing reusable, so the invalid part
                    // of DataArea is redrawn instead, in buffer coordinates.
                    if (Math.Abs(diff) > r1.Height)
                    {
                        clip = Rectangle.Intersect(e.ClipRectangle, gridView);
                        clip.Offset(-1 * gridView.Left, -1 * gridView.Top);
                    }
                    else if (diff < 0)
                        clip = new Rectangle(0, r1.Height + diff, r1.Width, -1 * diff);
                    else
                        clip = new Rectangle(0, 0, r1.Width, diff);
                }
                else if (topX != gridViewBufferLocation.Value.X && topY == gridViewBufferLocation.Value.Y)
                {
                    // The same horizontally: scrolling right by 30 pixels gives diff -30, and only
                    // the rightmost 30 pixel columns are redrawn.
                    int diff = topX - gridViewBufferLocation.Value.X;

                    Rectangle r1 = new Rectangle(0, 0, gridViewBuffer.Width, gridViewBuffer.Height);
                    Rectangle r2 = new Rectangle(diff, 0, r1.Width, r1.Height);

                    if (gridViewTempBuffer != null)
                    {
                        gridViewTempGraphics.DrawImage(gridViewBuffer, 0, 0);
                        gridViewGraphics.DrawImage(gridViewTempBuffer, r2, r1, GraphicsUnit.Pixel);
                    }
                    else
                        gridViewGraphics.DrawImage(gridViewBuffer, r2, r1, GraphicsUnit.Pixel);

                    if (diff < 0)
                        clip = new Rectangle(r1.Width + diff, 0, -1 * diff, r1.Height);
                    else
                        clip = new Rectangle(0, 0, diff, r1.Height);
                }
                else
                {
                    // Both axes changed, or neither: redraw the invalid part of DataArea, shifted
                    // into buffer coordinates.
                    clip = Rectangle.Intersect(e.ClipRectangle, gridView);
                    clip.Offset(-1 * gridView.Left, -1 * gridView.Top);
                }
            }
            else
            {
                // No usable image: redraw the whole buffer.
                clip = gridView;
                clip.Offset(-1 * gridView.Left, -1 * gridView.Top);
            }

            // Background for any part the cells do not cover, such as the space below the last
            // row.
            gridViewGraphics.FillRectangle(unusedAreaBrush, clip);

            #endregion

            #region Redraw buffer to fix / fill redraw area

            // A buffer y equals the row top plus topY, so subtracting topY gives virtual Y.
            // Example: a clip from 0 to 173 with topY -45 and 20-pixel rows gives rows 3 to 11,
            // each clamped to the valid rows.
            int row1 = GetDataRowFromVirtualY(clip.Y - topY, true);
            int row2 = GetDataRowFromVirtualY(clip.Bottom - topY, true);

            int totalCols = columnWidths.Length;

            // totalRows above 1 means at least one data row exists.
            if (totalRows > 1 && row1 != -1)
            {
                // An exception from a subclass's DrawCell ends this loop silently, leaving the
                // remaining cells unpainted for this pass.
                try
                {
                    for (int i = row1; i <= row2; i++)
                    {
                        // Column 0 is skipped here because it is drawn into the fixed-column
                        // bitmap.
                        for (int j = 1; j < totalCols; j++)
                        {
                            if (columnVisible[j])
                            {
                                Rectangle intCell = GetCellRectForViewBuffer(i, j);

                                if (clip.IntersectsWith(intCell) && intCell.Height > 0 && intCell.Width > 0)
                                {
                                    // The clip keeps each DrawCell call inside its own cell.
                                    gridViewGraphics.Clip = new Region(intCell);

                                    DrawCell(gridViewGraphics, i, j, intCell);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            #endregion

            // Records the offset that the buffer now shows, for the next paint's comparison.
            gridViewBufferLocation = new Point(topX, topY);

            #region Draw the view buffer

            // Resets the clip, which still holds the last cell's region, so the next paint's
            // full-buffer copies are not cut down to that cell.
            gridViewGraphics.Clip = new Region(new Rectangle(0, 0, gridViewBuffer.Width, gridViewBuffer.Height));

            // Only the invalid part of the data area is copied from the buffer to the screen.
            Rectangle gridViewClip = Rectangle.Intersect(e.ClipRectangle, gridView);
            Rectangle gridViewClip2 = new Rectangle(gridViewClip.Left - gridView.Left, gridViewClip.Top - gridView.Top,
                gridViewClip.Width, gridViewClip.Height);

            e.Graphics.DrawImage(gridViewBuffer, gridViewClip, gridViewClip2, GraphicsUnit.Pixel);

            #endregion

            #region Draw the fixed row

            // The header is drawn into a new bitmap on every paint rather than cached, so
            // horizontal scrolling redraws its visible part in full.
            if (showFixedRow)
            {
                Rectangle fixedRowRegion = FixedRowArea;

                clip = Rectangle.Intersect(e.ClipRectangle, fixedRowRegion);

                if (clip.Width > 0 && clip.Height > 0)
                {
                    clip.Offset(-1 * fixedRowRegion.Left, -1 * fixedRowRegion.Top);

                    using (Bitmap b = new Bitmap(fixedRowRegion.Width, fixedRowRegion.Height, PixelFormat.Format32bppRgb))
                    {
                        using (Graphics g = Graphics.FromImage(b))
                        {
                            try
                            {
                                g.FillRectangle(unusedAreaBrush, clip);

                                for (int i = 1; i < totalCols; i++)
                                {
                                    if (columnVisible[i])
                                    {
                                        Rectangle intCell = GetCellRectForViewBuffer(0, i);

                                        if (intCell.Height > 0 && intCell.Width > 0 && clip.IntersectsWith(intCell))
                                        {
                                            DrawFixedCell(g, 0, i, intCell);
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        gridViewClip = Rectangle.Intersect(e.ClipRectangle, fixedRowRegion);
                        // The clip was shifted into bitmap coordinates above, so it is the
                        // matching source rectangle for the on-screen intersection.
                        gridViewClip2 = clip;

                        e.Graphics.DrawImage(b, gridViewClip, gridViewClip2, GraphicsUnit.Pixel);
                    }

                }
            }

            #endregion

            #region Draw the fixed column

            if (showFixedCol)
            {
                Rectangle fixedColRegion = FixedColumnArea;

                clip = Rectangle.Intersect(e.ClipRectangle, fixedColRegion);

                if (clip.Width > 0 && clip.Height > 0)
                {
                    clip.Offset(-1 * fixedColRegion.Top, -1 * fixedColRegion.Top);

                    using (Bitmap b = new Bitmap(fixedColRegion.Width, fixedColRegion.Height, PixelFormat.Format32bppRgb))
                    {
                        using (Graphics g = Graphics.FromImage(b))
                        {
                            // The bitmap starts at the top of the header band, so the header
                            // height is taken off to get virtual Y. row2 is computed without that
                            // subtraction and may reach further rows, which the clamp keeps within
                            // the data rows.
                            row1 = GetDataRowFromVirtualY(fixedColRegion.Y - topY - (showFixedRow ? fixedRowHeight : 0), true);
                            row2 = GetDataRowFromVirtualY(fixedColRegion.Bottom - topY, true);

                            try
                            {
                                g.FillRectangle(unusedAreaBrush, clip);

                                if (row1 != -1)
                                {
                                    for (int i = row1; i <= row2; i++)
                                    {
                                        Rectangle intCell = GetCellRectForViewBuffer(i, 0);

                                        if (intCell.Height > 0 && intCell.Width > 0 && clip.IntersectsWith(intCell))
                                        {
                                            DrawFixedCell(g, i, 0, intCell);
                                        }
                                    }
                                }

                                // The corner is drawn last, so it covers rows that have scrolled
                                // up into the header band.
                                if (showFixedRow)
                                {
                                    Rectangle intCell = GetCellRectForViewBuffer(0, 0);
                                    if (clip.IntersectsWith(intCell))
                                    {
                                        DrawFixedCell(g, 0, 0, intCell);
                                    }
                                }
                            }
                            catch
                            {
                            }
                        }

                        gridViewClip = Rectangle.Intersect(e.ClipRectangle, fixedColRegion);
                        gridViewClip2 = clip;

                        try
                        {
                            e.Graphics.DrawImage(b, gridViewClip, gridViewClip2, GraphicsUnit.Pixel);
                        }
                        catch
                        {
                        }
                    }

                }
            }

            #endregion

            #region Draw the window border was this area in the visible area to comply to clip region

            if (border != 0)
            {
                clip = e.ClipRectangle;

                // The border is redrawn only when the invalid rectangle reaches a border pixel.
                // The - 1 is needed because DrawRectangle covers width + 1 pixels.
                if (clip.Left < border ||
                    clip.Top < border ||
                    clip.Right > ClientSize.Width - border ||
                    clip.Bottom > ClientSize.Height - border)
                {
                    try
                    {
                        e.Graphics.DrawRectangle(borderPen, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
                    }
                    catch
                    {
                    }
                }
            }

            #endregion
            #region Draw the row dragging indicator

            if (dragRow > -1 && dragRowDestination > -1)
            {
                // Fixed-column bitmap coordinates are used directly as client Y here. Dragging
                // downward marks the destination's bottom edge and dragging upward its top edge.
                Rectangle drr = GetCellRectForViewBuffer(dragRowDestination, 0);

                if (dragRowDestination >= dragRow)
                    drr = new Rectangle(border, drr.Bottom - 1, this.ClientSize.Width - border * 2, 2);
                else
                    drr = new Rectangle(border, drr.Top, this.ClientSize.Width - border * 2, 2);

                try
                {
                    e.Graphics.FillRectangle(dragBrush, drr);
                }
                catch
                {
                }
            }

            #endregion

            if (vscrollVisible && hscrollVisible)
            {
                //if both scrollbars are shown, there is an empty space
                // in the bottom right corner
                //Paint over it
                try
                {
                    Rectangle rect = this.ClientRectangle;
                    Rectangle r = new Rectangle(rect.Right - scrollWidth - border,
                        ClientRectangle.Bottom - scrollWidth - border,
                        scrollWidth, scrollWidth);

                    if (e.ClipRectangle.IntersectsWith(r))
                        e.Graphics.FillRectangle(unusedAreaBrush, r);
                }
                catch
                {
                }
            }

            // The base method, which raises the Paint event, runs only while a scrollbar is
            // visible.
            if (vscrollVisible || hscrollVisible)
                base.OnPaint(e);
        }

        #endregion

        #region Methods Overridden by Inherits from CustomGrid

        /// <summary>
		/// Called when a specific cell needs to be drawn.
		/// </summary>
        /// <param name="Graphics"></param>
        /// <param name="Row"></param>
		/// <param name="Col"></param>
		/// <param name="DisplayRectangle"></param>
        public virtual void DrawCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle)
        {
        }

        /// <summary>
        /// Called when a specific fixed cell needs to be drawn.
        /// </summary>
        /// <param name="Graphics"></param>
        /// <param name="Row"></param>
        /// <param name="Col"></param>
        /// <param name="DisplayRectangle"></param>
        public virtual void DrawFixedCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle)
        {
        }

        /// <summary>
        /// Called by OnMouseUp after a row drag that ends on a different row, with the dragged row
        /// and the destination. The grid moves no data itself; it only repaints the fixed column
        /// and data area afterwards.
        /// </summary>
        public virtual void RowPositionChangeRequest(int Row, int NewRowPosition)
        {
        }

        /// <summary>
        /// Called by OnMouseUp when press and release fall on the same cell and no drag or resize
        /// took place, with row then column and the client pointer position.
        /// </summary>
        public virtual void CellClicked(int Row, int Column, int MouseX, int MouseY, ref bool Cancel)
        {
        }

        /// <summary>
        /// Called when the view position of the grid is changed, such as through vertical or horizontal movement.
        /// </summary>
        public virtual void ViewPositionChanged()
        {
        }

        /// <summary>
        /// Called when a column has finished being resized.
        /// </summary>
        /// <param name="Column"></param>
        public virtual void ColumnResizedNotify(int Column)
        {
        }

        /// <summary>
        /// Called when a column is being resized.  Can be called multiple times before a resize completion happens.
        /// </summary>
        /// <param name="Column"></param>
        public virtual void ColumnResizingNotify(int Column)
        {
        }

        #endregion

        #region Control's Method Overrides

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Taking focus lets the control receive mouse-wheel messages afterwards.
            if (!Focused)
                Focus();

            if (e.Button == MouseButtons.Left)
            {
                mouseDown = new Point(e.X, e.Y);

                dragStarted = false;


                // The HitTest result (column, row) picks the mode: a data cell starts
                // drag-scrolling, a header column edge starts resizing, and a fixed-column row
                // starts a row drag. The corner and the outside start nothing.
                Point p = HitTest(e.X, e.Y);

                if (p.X > 0 && p.Y > 0)
                {
                    dragScrollDown = new Point(e.X, e.Y);
                }
                else if (p.X > 0 && p.Y == 0 && allowColumnResizing)
                {
                    // Resizing starts only within the small tolerance around a column's right edge
                    // that CanColumnResize checks.
                    columnResize = CanColumnResize(e.X);
                    if (columnResize > -1)
                    {
                        columnResizeDown = new Point(e.X, e.Y);
                        Cursor.Current = Cursors.VSplit;
                    }
                }
                else if (p.Y > 0 && p.X == 0 && allowRowDrag)
                {
                    dragRow = p.Y;
                    dragRowDestination = -1;
                }
            }
        }

        /// <summary>
		/// Fires off events for scrolling the view around
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			Cursor newCursor = Cursors.Default;

			if (e.Button == MouseButtons.Left)
			{
				if (dragScrollDown != null)
				{
					//single click scroll
					int yp = e.Y - dragScrollDown.Value.Y;
					int xp = e.X - dragScrollDown.Value.X;
					
					if (yp != 0 || xp != 0)
					{
						// The anchor stays at the press point until movement along either axis
						// exceeds dragSensitivity, so small movements add up toward that
						// threshold.
						if (!dragStarted)
						{
							//Keep it simple, we can start click and drag from any location
							if (Math.Abs(yp) > dragSensitivity ||
								Math.Abs(xp) > dragSensitivity)
								dragStarted = true;
						}

						if (dragStarted)
						{
							// Adding the pointer delta to the offset makes the content follow the
							// pointer: dragging down by 10 raises topY by 10. The anchor then
							// moves, so each event applies only its own delta.
							ViewPosition = new Point(topX + xp, topY + yp);
							dragScrollDown = new Point(e.X, e.Y);
						}
					}
				}
				else if (dragRow > -1)
				{
					// A row drag starts once the vertical distance from the press point reaches
					// dragSensitivity.
					if (!dragStarted)
					{
						//Keep it simple, we can start click and drag from column 0
						if (Math.Abs(e.Y - mouseDown.Value.Y) >= dragSensitivity)
							dragStarted = true;
					}

					if (dragStarted)
					{
						newCursor = Cursors.HSplit;

						Point p = HitTest(e.X, e.Y);

						//Determine dragRowDestination
						int dragInt = p.Y;

						// The header, the corner, the outside and the space below the last row all
						// give a Y below 1.
						if (dragInt < 1)
							dragInt = -1;

						// With the pointer above or below ViewArea, the destination steps one row
						// toward it on each mouse move, and EnsureVisible below scrolls to it,
						// which produces auto-scrolling.
						if (dragInt == -1 && dragRowDestination > -1)
						{
							dragInt = dragRowDestination;

							Rectangle bounds = ViewArea;
							if (e.Y < bounds.Top && dragInt > 1)
							{
								dragInt = dragInt - 1;
							}
							else if (e.Y > bounds.Bottom && dragInt < totalRows - 1)
							{
								dragInt = dragInt + 1;
							}
						}

						if (dragInt != dragRowDestination)
						{
							dragRowDestination = dragInt;
							// EnsureVisible repaints by moving the view; when no move was needed,
							// the indicator is redrawn explicitly.
							if (!EnsureVisible(dragInt, 0))
							{
								Invalidate(FixedColumnArea);
								Invalidate(DataArea);
								Update();
							}
						}
					}
				}
				else if (columnResizeDown != null)
				{
					// The pointer delta is added to the stored 96-DPI width, with 1 as the
					// minimum: a width of 10 dragged 15 pixels left becomes 1. The anchor then
					// moves to the pointer.
					newCursor = Cursors.VSplit;

					//column resize happening
					int wd = e.X - columnResizeDown.Value.X;
					//store new size of displaywidth
					columnWidths[columnResize] = (columnWidths[columnResize] + wd > 1) ? columnWidths[columnResize] + wd : 1;
					columnResizeDown = new Point(e.X, e.Y);

					// Recomputing columns changes MinX, so the scrollbars are refitted; the header
					// and data area are repainted synchronously.
					CalculateColumns();

					UpdateScrollbars();

                    if (showFixedRow)
                        Invalidate(FixedRowArea);

					Invalidate(DataArea);
					Update();

					try
					{
						// Called on every move during a resize; any exception it throws is
						// ignored.
						ColumnResizingNotify(columnResize);
					}
					catch
					{
					}
				}
			}
			else if (e.Button == MouseButtons.None)
			{
				Point p = HitTest(e.X, e.Y);
				// Hovering over a header column edge shows the split cursor; the IsEmpty check
				// excludes points outside ViewArea and the corner cell.
				if (!p.IsEmpty && p.Y == 0)
				{
					int resizeHit = CanColumnResize(e.X);
					if (resizeHit > -1)
					{
						newCursor = Cursors.VSplit;
					}
				}

				base.OnMouseMove(e);
			}
			
			if (newCursor != Cursor.Current)
				Cursor.Current = newCursor;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
                // A press counts as a click only if no drag-scroll actually moved, no column
                // resize was active and no row drag began.
                bool cancelClick = ((dragStarted && dragScrollDown != null) || columnResizeDown != null ||
                    (dragRow > -1 && dragStarted)) ? true : false;

				dragStarted = false;
				dragScrollDown = null;

				// Signals the end of a resize once, on release.
				if (cancelClick && columnResize > -1)
				{
					try
					{
						this.ColumnResizedNotify(columnResize);
					}
					catch
					{
					}
				}

				columnResize = -1;
				columnResizeDown = null;

                if (cancelClick && dragRowDestination > -1 && dragRow > -1)
				{
					if (dragRow != dragRowDestination)
						RowPositionChangeRequest(dragRow, dragRowDestination);

					// With a 1-pixel border, the indicator above row 1 can sit on the header's
					// last pixel row, which lies in FixedRowArea, so that area is repainted too.
					if (dragRowDestination == 1 && showFixedRow)
                        Invalidate(FixedRowArea);

					dragRow = -1;
					dragRowDestination = -1;

                    if (showFixedCol)
                        Invalidate(FixedColumnArea);
                    Invalidate(DataArea);
				}

				dragRow = -1;
				dragRowDestination = -1;

				if (cancelClick)
					return;

				if (mouseDown != null)
				{
					Point msClick1 = this.HitTest(mouseDown.Value.X, mouseDown.Value.Y);
					Point msClick2 = this.HitTest(e.X, e.Y);

					bool cancel = false;

					// Press and release must hit the same cell. HitTest gives (column, row), which
					// is passed on as row then column.
					if (msClick1.X == msClick2.X && msClick1.Y == msClick2.Y && msClick2.X >= 0 && msClick2.Y >= 0)
						this.CellClicked(msClick2.Y, msClick2.X, e.X, e.Y, ref cancel);
				}
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Only right-button releases reach the base method and its MouseUp event;
                // left-button releases do not call it.
                base.OnMouseUp(e);
            }
		}

		/// <summary>
		/// Fires off events that scroll the view through mouse wheel movements.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Clearing mouseDown means a release that follows wheeling, without a new press,
			// raises no CellClicked.
			if (mouseDown != null)
				mouseDown = null;

			// Delta is positive when the wheel turns away from the user, commonly 120 per notch,
			// so each such notch moves the view 120 pixels up, clamped by ViewPosition.
			this.ViewPosition = new Point(topX, topY + e.Delta);
		}

		/// <summary>
		/// Determines if a column is within 2 dpi-scaled pixels of the current cursor point
		/// </summary>
		/// <param name="MouseX"></param>
		/// <returns></returns>
		private int CanColumnResize(int MouseX)
		{
			// Returns the column whose right edge lies within findPixel of the pointer: 2 pixels
			// at 96 DPI, 3 at 144. Example: an edge at 140 and a pointer at virtual x 139 select
			// that column.
			if (!allowColumnResizing)
				return -1;

			int size = columnWidths.Length;
			int x = MouseX - topX - border;

			int findPixel = Convert.ToInt32(2 * (DisplayDPI.Width / 96));

			for (int i = 1; i < size; i++)
			{
				// The extended column and hidden columns never offer a resize edge.
				if (columnVisible[i] && i != extendedColumn)
				{
					int l = columnLefts[i] + columnDisplayWidths[i];
					if (Math.Abs(l - x) <= findPixel)
						return i;
					else if (l > x)
						break;
				}
			}

			return -1;
		}

		/// <summary>
		/// Updates columns and scrollbars if the grid control is resized.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnResize(EventArgs e)
		{
			// The extended column's width follows ViewArea, so it is recomputed. The scrollbars
			// are then refitted and the whole control repainted; the buffer is rebuilt at the next
			// paint because DataArea's size changes.
			if (extendedColumn != -1)
			{
				CalculateColumns();
			}

			UpdateScrollbars();

			Invalidate();

			base.OnResize(e);
		}

        #endregion
    }
}
