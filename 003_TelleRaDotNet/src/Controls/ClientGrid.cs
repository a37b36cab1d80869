/*
 * Shows one app step's grid in a CustomGrid-derived control and turns user input into
 * GridActionRequest calls on a step handler, which is the parent or grandparent control. Bind
 * finds that handler and loads the column definition, the style and the row counts: sample data at
 * design time, live step display info otherwise. SetupGrid then sizes the columns and restores the
 * scroll position that Unbind saved as a "GridState" step property. Every painted cell asks the
 * handler, or the style over the sample data, for its display info. Server-side changes arrive
 * through NotifyCurrentAppValueChanged, which repaints or rebuilds the affected area.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Web;

using TelleRa.AppRuntime;
using GridDefinition = TelleRa.DotNet.AppRuntime.GridDefinition;
using ResultBlobValue = TelleRa.DotNet.AppRuntime.ResultBlobValue;
using ResultGrid = TelleRa.DotNet.AppRuntime.ResultGrid;
using ResultValue = TelleRa.DotNet.AppRuntime.ResultValue;
using GridActionRequest = TelleRa.DotNet.AppRuntime.GridActionRequest;
using GridChangeInfo = TelleRa.DotNet.AppRuntime.GridChangeInfo;
using GridDisplayInfo = TelleRa.DotNet.ScreenDesign.GridDisplayInfo;
using GridStyle = TelleRa.DotNet.ScreenDesign.GridStyle;
using GridColumnStyle = TelleRa.DotNet.ScreenDesign.GridColumnStyle;
using StepDisplayInfo = TelleRa.DotNet.ScreenDesign.StepDisplayInfo;
using MFControl = TelleRa.DotNet.ScreenDesign.MFControl;
using LibraryTask = TelleRa.DotNet.Authoring.LibraryTask;
using GridColumnDefinition = TelleRa.DotNet.AppRuntime.GridColumnDefinition;
using GridCellEditStyle = TelleRa.DotNet.ScreenDesign.GridCellEditStyle;
using MFSerializer = TelleRa.DotNet.Serialization.MFSerializer;
using RunningListEntry = TelleRa.DotNet.AppRuntime.RunningListEntry;
using ControlType = TelleRa.ScreenDesign.ControlType;
using UI = TelleRa.DotNet.UserInterface.UI;

namespace TelleRa.DotNet.Controls {
	/// <summary>
	/// TelleRa grid client control.
	/// </summary>
	[ToolboxItem(false)]
	public class ClientGrid : CustomGrid {

		/// <summary>
		/// The style this control owns and disposes in Dispose; the GridStyle setter stores a clone
		/// rather than the caller's object.
		/// </summary>
		private GridStyle _Style = null;
		/// <summary>
		/// Column definitions indexed by grid column minus one, because grid column 0 is the
		/// row-drag handle.
		/// </summary>
		private GridDefinition _Definition = null;
		private string _StepName;
		private string _SessionID;
		/// <summary>
		/// Sample rows used only when bound in design mode; the draw methods read cell display info
		/// from it through the style.
		/// </summary>
		private ResultGrid _FakeData = null;
		/// <summary>
		/// While true the GridStyle setter skips SetupGrid, so a style assigned during attribute
		/// copying in Bind does not lay out the grid before Bind calls SetupGrid itself.
		/// </summary>
		private bool _InBinding;
		private bool _IsDesignMode;
		/// <summary>
		/// Grid coordinates: row 0 is the header and column 0 the drag handle, so data cells start
		/// at row 1, column 1.
		/// </summary>
		private int _CurrentCol = 0;
		private int _CurrentRow = 0;
		/// <summary>
		/// Cell under edit, with X as column and Y as row; reset to Empty when the editor closes.
		/// </summary>
		private System.Drawing.Point _EditCell = Point.Empty;
		/// <summary>
		/// Step handler; null means unbound or design mode, and most input methods return early on
		/// it.
		/// </summary>
		private IClientStepEventHandler _Parent;
		/// <summary>
		/// Live in-place editor; non-null exactly while Editing reports true.
		/// </summary>
		private System.Windows.Forms.Control _Editor;
		/// <summary>
		/// Shared by every ClientGrid instance and keyed by blob DataUniqueID; all access locks on
		/// this dictionary.
		/// </summary>
		private static Dictionary<string, Bitmap> bitmaps = new Dictionary<string, Bitmap>();
		/// <summary>
		/// Environment.TickCount of each cached bitmap's last use, read to find the entry to evict.
		/// </summary>
		private static Dictionary<string, int> cacheAge = new Dictionary<string, int>();

		/// <summary>
		/// Cell pressed by the mouse (X column, Y row); the draw methods render that cell pressed,
		/// and Empty means none.
		/// </summary>
		private System.Drawing.Point _FunctionCellDown = System.Drawing.Point.Empty;

		/// <summary>
		/// Previous editor, held until the next QueueDisposeEditor call disposes it.
		/// </summary>
		private Control _OldEditor;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ClientGrid() {
		}

		/// <summary>
		/// Unbind this grid from the data binding.
		/// </summary>
		public void Unbind() {
			// Cancel any open edit first, so nothing is committed to the handler being detached.
			this.FinishEditing(true);
			if (!_IsDesignMode && this._Parent != null) {
				// Stays -1 if the step display value can't be read; the saved state then restores
				// scrolling only if a later bind also sees revision -1.
				int dataRevision = -1;
				try {
					dataRevision = this._Parent.GetStepDisplayValue(_SessionID, _StepName).GridDataRevision;
				} catch {
					;
				}
				// Pairing the scroll position with the data revision lets SetupGrid restore the
				// position only when the data has not changed since.
				this._Parent.SetStepProperty(_SessionID, _StepName, "GridState", MFSerializer.Serialize(new GridState(this.ViewPosition, dataRevision)));
			}
			_Parent = null;
			_SessionID = null;
			_StepName = null;
			_Definition = null;
			_Style = null;
			_FakeData = null;
		}

		/// <summary>
		/// Binds this control to a step from a client app runtime. After calling this method,
		/// the grid will be fully functional for the client user.
		/// </summary>
		public void Bind(string SessionID, string StepName, TelleRa.DotNet.ScreenDesign.MFControl Control, bool DesignTime) {
			// A pending edit belongs to the previous binding, so it is cancelled, not committed.
			this.FinishEditing(true);
			// A null Control is allowed; only a non-grid element is rejected.
			if (Control != null && Control.ControlType != ControlType.Grid) {
				throw new Exception("Cannot bind non-grid screen elements to a client grid control.");
			}
			_StepName = StepName;
			_Definition = null;
			this.Name = _StepName;
			_SessionID = SessionID;
			_IsDesignMode = DesignTime;
			_FakeData = null;
			// SessionID must be non-null because its Length is read; an empty session leaves the
			// grid without a handler.
			if (this.Parent is IClientStepEventHandler && _SessionID.Length > 0) {
				_Parent = (IClientStepEventHandler) this.Parent;
			}
			else if (this.Parent != null && this.Parent.Parent is IClientStepEventHandler && _SessionID.Length > 0) {
				_Parent = (IClientStepEventHandler) this.Parent.Parent;
			}
			else {
				_Parent = null;
			}
			// Defaults used by the design branch; dataRevision stays -1 there, so no saved scroll
			// state applies.
			uint totalRows = 0;
			int dataRevision = -1;
			uint currentRow = 0;
			if (_IsDesignMode) {
				try {
					LibraryTask task = null;
					// The task comes from a designer host that is either the handler itself or the
					// handler's Container; if neither matches, null is passed to CreateSampleData.
					if (this._Parent is TelleRa.DotNet.ScreenDesign.IMFDesignerHost) {
						task = ((TelleRa.DotNet.ScreenDesign.IMFDesignerHost) _Parent).Task;
					}
					else if (this._Parent is System.Windows.Forms.Control && ((System.Windows.Forms.Control) _Parent).Container is TelleRa.DotNet.ScreenDesign.IMFDesignerHost) {
						task = ((TelleRa.DotNet.ScreenDesign.IMFDesignerHost) ((System.Windows.Forms.Control) _Parent).Container).Task;
					}
					// Any failure, including a bad cast, is rethrown as a plain Exception carrying
					// only the inner message.
					_FakeData = (ResultGrid) TelleRa.DotNet.Authoring.AuthoringUtility.CreateSampleData(task, _StepName);
				} catch (Exception e) {
					throw new Exception ("The design-time sample data was not retrieved due to an unexpected error: " + e.Message);
				}
				// With no sample data the grid gets an empty definition and zero rows, but a
				// default style is still built from the definition below.
				if (_FakeData == null) {
					totalRows = 0;
					currentRow = 0;
					_Definition = new GridDefinition();
				} else {
					totalRows = (uint) _FakeData.Count;
					currentRow = (uint) _FakeData.CurrentRow;
					_Definition = _FakeData.GridDefinition.Clone();
				}
				// Without a stored style a default is built from the definition; otherwise the
				// stored style is cloned and adapted to the current definition.
				if (Control == null || Control.GridStyle == null) {
					this._Style = new GridStyle(_Definition);
				}
				else {
					MFControl.CopyAttributesToControl(Control, this);
					this._Style = TelleRa.DotNet.Authoring.AuthoringUtility.EnsureGridStyleCompatible(Control.GridStyle.Clone(), null, _Definition);
				}
			}
			else {
				// At run time every display value comes from the handler, so binding fails without
				// one.
				if (_Parent == null) {
					throw new Exception("The grid cannot be bound because there is no client handler.");
				}
				StepDisplayInfo gsi = _Parent.GetStepDisplayValue(_SessionID, _StepName);
				if (!gsi.IsGrid) {
					throw new Exception("The grid control for \"" + _StepName + "\" does not have a valid grid step associated to it.  Please use the Screen Designer to remove any screen controls that no longer have associated app steps.");
				}
				totalRows = gsi.GridRowCount;
				currentRow = gsi.GridCurrentSelectedRow;
				dataRevision = gsi.GridDataRevision;
				this._Definition = gsi.GridDefinition;
				try {
					// CopyAttributesToControl may assign GridStyle; the flag keeps that assignment
					// from running SetupGrid before the row counts below are applied.
					this._InBinding = true;
					TelleRa.DotNet.ScreenDesign.MFControl.CopyAttributesToControl(Control, this);
				} finally {
					this._InBinding = false;
					// Keeps gsi reachable until attribute copying is done.
					System.GC.KeepAlive(gsi);
				}
			}
			// At run time _Style keeps whatever was last assigned through GridStyle, because this
			// branch never builds one.
			SetupGrid(totalRows, currentRow, dataRevision);
		}

		/// <summary>
		/// Turns the style into per-column widths and visibility for the base grid, then restores
		/// the current row and, when the data revision matches, the saved scroll position.
		/// </summary>
		private void SetupGrid(uint TotalRows, uint CurrentSelectedRow, int DataRevision) {
			GridState gstate = null;
			if (!this._IsDesignMode && this._Parent != null) {
				try {
					// A missing or unreadable saved state is ignored; the grid then only scrolls
					// the current row into view.
					gstate = (GridState) this._Parent.GetStepProperty(_SessionID, _StepName, "GridState");
				} catch {
					;
				}
			}
			if (this._Style != null) {
				uint colCounter;
				// One extra slot for the drag column: a style with 3 columns gives arrays of
				// length 4, where index 0 is the handle and 1 to 3 map to style columns 0 to 2.
				uint numCols = this._Style.ColumnCount + 1;
				int[] gridColWidths = new int[numCols];
				bool[] gridColVis = new bool[numCols];
				// The handle is 16 pixels wide and visible only with row dragging; otherwise slot
				// 0 keeps width 0 and hidden.
				if (_Style.AllowRowDragging) {
					gridColWidths[0] = 16;
					gridColVis[0] = true;
				}
				for (colCounter = 1; colCounter < numCols; colCounter++) {
					GridColumnStyle gstyle = _Style.GetGridColumnStyle(colCounter - 1);
					gridColWidths[colCounter] = gstyle.Width;
					gridColVis[colCounter] = !gstyle.Hidden;
				}
				// OnKeyDown treats rows 1 to TotalRows - 1 as data rows, and the GridStyle setter
				// passes TotalRows - 1 back in, so the count given here leaves out the header row.
				this.SetupGrid(gridColWidths, gridColVis, (int) TotalRows, _Style.DataRowHeight, System.Drawing.Color.DimGray, _Style.UnusedAreaColor, _Style.ExtendedColumn, _Style.ShowBorder,  _Style.ShowHeader, _Style.AllowColumnResizing, _Style.AllowRowDragging);
			}
			else {
				// Placeholder layout with one hidden 50-pixel column, one row and no header, used
				// when no style exists.
				int[] gridColWidths = new int[] {50};
				bool[] gridColVis = {false};
				this.SetupGrid(gridColWidths, gridColVis, 1, -1, System.Drawing.Color.DimGray, System.Drawing.Color.DimGray, -1, true, false, false, false);
			}
			// The scroll position is restored only if the saved revision equals the current one:
			// saved 7 and current 7 restores it, while saved 7 and current 8 only scrolls the
			// current row into view.
			this._CurrentRow = (int) CurrentSelectedRow;
			if (this._CurrentRow > 0) {
				try {
					if (gstate != null && gstate.DataRevision == DataRevision) {
						this.ViewPosition = gstate.VirtualLocation;
					}
				} catch {
					;
				}
				this.EnsureVisible(this._CurrentRow);
			}
		}

		/// <summary>
		/// Sets the control's style.
		/// </summary>
		[Description("Sets the visual styling and features of the grid")]
		[Category("Appearance")]
		[Browsable(true)]
		public GridStyle GridStyle {
			get {
				return _Style;
			}
			set {
				// value must be non-null because it is cloned. With TotalRows at 11 the grid is
				// rebuilt through SetupGrid(10, ...).
				_Style = value.Clone();
				// Revision -1 means a saved scroll position applies only if it was also saved with
				// -1.
				if (!_InBinding) SetupGrid((uint) (this.TotalRows - 1), (uint) this._CurrentRow, -1);
			}
		}

		/// <summary>
		/// Retrieves the associated grid definition.  This method
		/// exists primarily for internal use but is left available for
		/// development purposes.
		/// </summary>
		[Browsable(false)]
		public GridDefinition GridDefinition {
			get {
				return _Definition;
			}
		}

		/// <summary>
		/// Gets or sets the Anchor value (how the control will resize when its parent is resized)
		/// </summary>
		[Editor(typeof(MFAnchoringEdit),typeof(UITypeEditor))]
		[DefaultValue(typeof(AnchorStyles), "Left, Top")]
		[Browsable(true)]
		public override AnchorStyles Anchor {
			get {
				return base.Anchor;
			}
			set {
				base.Anchor = value;
			}
		}

		/// <summary>
		/// Gets or sets the current selected column.  This property is mostly informational, but
		/// can also be set to set focus to a particular column of the grid.
		/// </summary>
		[Browsable(false)]
		public int CurrentColumn {
			get {
				return _CurrentCol;
			}
			set {
				int oldCurrentColumn = _CurrentCol;
				// Values outside 1..ColumnLefts.Length fall back to column 1, so setting 0 selects
				// the first data column.
				if (value < 1 || value > this.ColumnLefts.Length) {
					_CurrentCol = 1;
				} else {
					_CurrentCol = value;
				}

				// Focus is only drawn with ShowCellFocus, so only then are the old and new cells
				// repainted; Update paints them at once.
				if (oldCurrentColumn != _CurrentCol && _Style != null && _Style.ShowCellFocus) {

					Rectangle oldRect = GetCellRectOnScreen(this._CurrentRow, oldCurrentColumn);
					if (!oldRect.IsEmpty) Invalidate(oldRect);

					Rectangle newRect = GetCellRectOnScreen(this._CurrentRow, this._CurrentCol);
					if (!newRect.IsEmpty) Invalidate(newRect);

					if (!newRect.IsEmpty || !oldRect.IsEmpty) Update();

				}
			}
		}

		#region Internal APIs
		/// <summary>
		/// Notifies the grid that the value of the associated step on the server has
		/// changed, indicating that it must scan the cache for any changes to display on
		/// itself.  This method is not for external use.
		/// </summary>
		public void NotifyCurrentAppValueChanged(TaskChangeType ChangeType, GridChangeInfo GridChangeDetails) {

			// Any open edit is cancelled, because the data under it may have changed.
			this.FinishEditing(true);

			if (this._Parent == null || this._IsDesignMode) {
				return;
			}
			// GridChangeDetails must be non-null for this change type. Without AllData no later
			// branch matches, so only the row count grows.
			if (ChangeType == TaskChangeType.GridRowAdded) {
				this.TotalRows += 1;
				if (GridChangeDetails.AllData) {
					Invalidate();
					return;
				}
			}
			// A whole step value change re-reads the display info and lays the grid out again.
			if (ChangeType == TaskChangeType.StepValueChanged) {
				StepDisplayInfo ip = this._Parent.GetStepDisplayValue(this._SessionID, this._StepName);
				SetupGrid(ip.GridRowCount, ip.GridCurrentSelectedRow, ip.GridDataRevision);
				System.GC.KeepAlive(ip);
				return;
			}
			if (ChangeType == TaskChangeType.GridRowRemoved || ChangeType == TaskChangeType.GridDataChanged) {
				// Data changes and bulk removals rebuild the layout; a removal naming one row or
				// cell repaints just that area.
				if (ChangeType == TaskChangeType.GridDataChanged || GridChangeDetails == null || GridChangeDetails.AllData) {
					StepDisplayInfo ip = this._Parent.GetStepDisplayValue(this._SessionID, this._StepName);
					SetupGrid(ip.GridRowCount, ip.GridCurrentSelectedRow, ip.GridDataRevision);
					System.GC.KeepAlive(ip);
					return;
				}
				Rectangle rect = Rectangle.Empty;
				if (GridChangeDetails.EntireRow) {
					rect = GetDataRowRectOnScreen((int) GridChangeDetails.Row, true);
				} else {
					rect = GetCellRectOnScreen((int) GridChangeDetails.Row, (int) GridChangeDetails.Column);
				}
				if (!rect.IsEmpty) Invalidate(rect);
			}
			// Old and new current rows are repainted; when this runs off the UI thread, Update is
			// marshalled through Invoke. A hidden grid only records the new row.
			if (ChangeType == TaskChangeType.GridCurrentRowChanged) {
				if (this.Visible) {
					Rectangle oldRect = GetDataRowRectOnScreen(this._CurrentRow, true);
					if (!oldRect.IsEmpty) this.Invalidate(oldRect);
					this._CurrentRow = (int) GridChangeDetails.Row;
					Rectangle newRect = GetDataRowRectOnScreen(this._CurrentRow, true);
					if (!newRect.IsEmpty) this.Invalidate(newRect);
					if (!newRect.IsEmpty || !oldRect.IsEmpty) {
						if (this.InvokeRequired) {
							Invoke(new UserInterface.GenericHandler(Update), null);
						} else {
							Update();
						}
					}
					EnsureVisible(this._CurrentRow);
				} else {
					this._CurrentRow = ((int) GridChangeDetails.Row);
				}
			}
		}

		/// <summary>
		/// Converts a grid alignment to a .NET string format.  This method exists primarily for
		/// internal use and is left available for development purposes.
		/// </summary>
		public static StringFormat ConvertAlignmentToStringFormat(byte GridAlignment) {
			// The tens digit picks the vertical position (0 top, 1 center, 2 bottom) and the units
			// digit the horizontal one, so 12 gives right-center; unknown codes give left-center.
			switch (GridAlignment) {
				case 0 : return GraphicCache.LeftTopFormat;
				case 1 : return GraphicCache.CenterTopFormat;
				case 2 : return GraphicCache.RightTopFormat;
				case 10 : return GraphicCache.LeftCenterFormat;
				case 11 : return GraphicCache.CenterCenterFormat;
				case 12 : return GraphicCache.RightCenterFormat;
				case 20 : return GraphicCache.LeftBottomFormat;
				case 21 : return GraphicCache.CenterBottomFormat;
				case 22 : return GraphicCache.RightBottomFormat;
				default : return GraphicCache.LeftCenterFormat;
			}
		}

		/// <summary>
		/// Fits the cell image into the cell by its alignment and ImageMaxZoom, returning Empty
		/// when the cell has no image; CellClicked uses the same rectangle as the picture's hit
		/// area.
		/// </summary>
		private static Rectangle GetImageAreaRectangle(GridDisplayInfo DisplayInfo, Rectangle CellRectangle) {
			Bitmap bmp = DisplayInfo.ImageContent;
			if (bmp != null) {
				int width = bmp.Width;
				int height = bmp.Height;
				StringFormat fmt = ConvertAlignmentToStringFormat(DisplayInfo.Alignment);
				// The default checkbox is forced square at 0.1875 inch, which is 18 by 18 pixels
				// at 96 DPI.
				if (DisplayInfo.IsDefaultTelleRaCheckbox) {
					width = Convert.ToInt32(UI.CurrentDPI.Width * 0.1875);
					height = width;
				}
				return UI.CalculateZoomedRect(CellRectangle, width, height, fmt.Alignment, fmt.LineAlignment, DisplayInfo.ImageMaxZoom);
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// Returns the content of a grid display info object, using the provided style.  This
		/// method exists primarily for internal use and is left available for development
		/// purposes.
		/// </summary>
		public static void DrawGridDisplayInfo(System.Drawing.Graphics g, Font DefaultGridFont, GridDisplayInfo DisplayInfo, bool IsPressed, Rectangle DisplayRectangle, GridStyle GridStyle) {
			Rectangle textArea = DisplayRectangle;
			// Insets about 0.02083 inch per side, which is 2 pixels at 96 DPI, so a 100 by 20 cell
			// gets a 96 by 16 text area.
			textArea.Inflate(-1 * Convert.ToInt32(UI.CurrentDPI.Width * 0.02083), -1 * Convert.ToInt32(UI.CurrentDPI.Height * 0.02083));
			StringFormat fmt = ConvertAlignmentToStringFormat(DisplayInfo.Alignment);
			// Content kinds are tested in order and only the first match is drawn; grid lines are
			// added afterwards for every kind.
			if (DisplayInfo.IsFixedContent) {
				TelleRa.DotNet.UserInterface.UI.DrawVerticalGradient(g, DisplayRectangle, DisplayInfo.FixedBackColorLight, DisplayInfo.FixedBackColorDark);
				if (DisplayInfo.FixedTextContent.Length > 0) {
					g.DrawString(DisplayInfo.FixedTextContent, DefaultGridFont, GraphicCache.GetBrush(DisplayInfo.TextColor), textArea, fmt);
				}
			} else if (DisplayInfo.IsTextContent) {
				// Draw Text
				g.FillRectangle(GraphicCache.GetBrush(DisplayInfo.BackgroundColor), DisplayRectangle);
				if (DisplayInfo.TextContent.Length > 0) {
					UI.DrawFancyText(g, DefaultGridFont, DisplayInfo.TextColor, fmt, DisplayInfo.TextContent, textArea, false);
				}
			} else if (DisplayInfo.IsImageContent) {
				// Draw Picture
				g.FillRectangle(GraphicCache.GetBrush(DisplayInfo.BackgroundColor), DisplayRectangle);
				Bitmap bmp = DisplayInfo.ImageContent;
				if (bmp != null) {
					Rectangle bounds = GetImageAreaRectangle(DisplayInfo, textArea);
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					System.Drawing.Drawing2D.PixelOffsetMode pom = g.PixelOffsetMode;
					g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
					g.DrawImage(bmp, bounds, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel);
					g.PixelOffsetMode = pom;
				}
			} else if (DisplayInfo.IsButtonContent) {
				// Draw Button
				g.FillRectangle(GraphicCache.GetBrush(DisplayInfo.BackgroundColor), DisplayRectangle);
				if (DisplayInfo.IsTelleRaButton) {
					// The themed button is drawn with rounded corners only when IsRoundedButton is
					// set.
					ClientStep.DrawButton(g, textArea, IsPressed, false, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.Silver, System.Drawing.Color.DimGray, DisplayInfo.IsRoundedButton ? 0.0625f : 0, 0.0078125f);
				} else {
					// textArea becomes the rectangle the button image was drawn into, so the label
					// below is centered over the image, not over the cell.
					textArea = TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(g, IsPressed ? DisplayInfo.ButtonImageDown : DisplayInfo.ButtonImage, textArea, fmt.Alignment, fmt.LineAlignment, 1.0f, false);
				}
				if (DisplayInfo.ButtonLabelText.Length > 0) {
					TelleRa.DotNet.UserInterface.UI.DrawFancyText(g, DisplayInfo.ButtonFont, DisplayInfo.ButtonTextColor, GraphicCache.CenterCenterFormat, DisplayInfo.ButtonLabelText, textArea, false);
				}
			}
			// Grid lines take the last pixel row and column inside the cell, which is why
			// DrawFocus and EditCell shrink their rectangles by one.
			if (GridStyle != null) {
				if (GridStyle.ShowHorizontalGridLines) {
					g.FillRectangle(GraphicCache.GetBrush(GridStyle.GridLinesColor), new Rectangle(DisplayRectangle.Left, DisplayRectangle.Bottom - 1, DisplayRectangle.Width, 1));
				}
				if (GridStyle.ShowVerticalGridLines) {
					g.FillRectangle(GraphicCache.GetBrush(GridStyle.GridLinesColor), new Rectangle(DisplayRectangle.Right - 1, DisplayRectangle.Top, 1, DisplayRectangle.Height));
				}
			}
		}

		#endregion

		/// <summary>
		/// Draws a fixed cell of the control.  This method exists primarily for internal use
		/// and is left available for development purposes.
		/// </summary>
		public override void DrawFixedCell(Graphics g, int Row, int Col, Rectangle DisplayRectangle) {
			// Display info comes from the sample data at design time and from the handler at run
			// time; an unbound grid draws default blanks. Any failure paints "???" instead of
			// throwing out of the paint.
			try {
				GridDisplayInfo gdi = null;
				if (_IsDesignMode) {
					gdi = _Style.GetDisplayInfo(_FakeData, (uint) Row, (uint) Col);
				} else if (this._Parent != null) {
					gdi = _Parent.GetGridCellDisplayInfo(_SessionID, _StepName, _Style, Row, Col);
				} else {
					InfoGrid.DrawDefaultBackground(g, DisplayRectangle, true, System.Drawing.Color.White, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.Gainsboro);
					InfoGrid.DrawDefaultContents(g, DisplayRectangle, "", Font, System.Drawing.Color.Black, true, System.Drawing.Color.Black, null);
					InfoGrid.DrawDefaultBorders(g, DisplayRectangle, true, true, true, System.Drawing.Color.Gainsboro, System.Drawing.SystemColors.ControlDark);
					return;
				}
				// True only for the cell recorded by OnMouseDown; only button content uses this
				// flag.
				bool pressed = !_FunctionCellDown.IsEmpty && _FunctionCellDown.Y == Row && _FunctionCellDown.X == Col;
				DrawGridDisplayInfo(g, Font, gdi, pressed, DisplayRectangle, _Style);
			} catch {
				g.FillRectangle(GraphicCache.GetBrush(System.Drawing.Color.Gainsboro), DisplayRectangle);
				g.DrawString("???", Font, GraphicCache.GetBrush(System.Drawing.Color.DimGray), DisplayRectangle, GraphicCache.CenterCenterFormat);
			}
		}

		/// <summary>
		/// Draws a cell of the control.  This method exists primarily for internal use
		/// and is left available for development purposes.
		/// </summary>
		public override void DrawCell(System.Drawing.Graphics g, int Row, int Col, Rectangle DisplayRectangle) {
			try {
				GridDisplayInfo gdi = null;
				if (_IsDesignMode) {
					gdi = _Style.GetDisplayInfo(_FakeData, (uint) Row, (uint) Col);
				} else if (this._Parent != null) {
					gdi = this._Parent.GetGridCellDisplayInfo(_SessionID, _StepName, _Style, Row, Col);
				} else {
					InfoGrid.DrawDefaultBackground(g, DisplayRectangle, false, System.Drawing.Color.White, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.Gainsboro);
					InfoGrid.DrawDefaultContents(g, DisplayRectangle, "", Font, System.Drawing.Color.Black, false, System.Drawing.Color.Black, null);
					InfoGrid.DrawDefaultBorders(g, DisplayRectangle, false, true, true, System.Drawing.Color.Empty, System.Drawing.Color.Empty);
					return;
				}
				bool pressed = !_FunctionCellDown.IsEmpty && _FunctionCellDown.Y == Row && _FunctionCellDown.X == Col;
				DrawGridDisplayInfo(g, Font, gdi, pressed, DisplayRectangle, _Style);
				// Focus is drawn only on the current cell while the control holds focus, and only
				// if that cell is editable.
				if (_Style != null && _Style.ShowCellFocus && this.ContainsFocus && this._CurrentCol == Col && this._CurrentRow == Row && gdi.EditStyle != GridCellEditStyle.GridEditNone) {
					DrawFocus(g, DisplayRectangle, gdi.EditStyle);
				}
			} catch {
				g.FillRectangle(GraphicCache.GetBrush(System.Drawing.Color.Gainsboro), DisplayRectangle);
				g.DrawString("???", Font, GraphicCache.GetBrush(System.Drawing.Color.DimGray), DisplayRectangle, GraphicCache.CenterCenterFormat);
			}
		}

		private void DrawFocus(Graphics Graphics, Rectangle DisplayRectangle, GridCellEditStyle EditStyle) {
			// The focus rectangle is pulled inside any grid line drawn on the cell's right or
			// bottom edge.
			RawWindows.RECT area = new RawWindows.RECT(DisplayRectangle.Left, DisplayRectangle.Top, DisplayRectangle.Right, DisplayRectangle.Bottom);
			if (_Style.ShowVerticalGridLines) {
				area.right = area.right - 1;
			}
			if (_Style.ShowHorizontalGridLines) {
				area.bottom = area.bottom - 1;
			}
			// Drop-down cells get an arrow button 0.125 inch wide (12 pixels at 96 DPI); a
			// narrower cell gets width minus one, so a cell 8 wide gets 7, and cells 4 pixels or
			// narrower get no arrow.
			if (EditStyle == GridCellEditStyle.GridEditDropDownList || EditStyle == GridCellEditStyle.GridEditComboBox) {
				System.Drawing.Bitmap pic = Utility.ImageDropDownArrow;
				int imageWidth = Convert.ToInt32(0.125 * UI.CurrentDPI.Width);
				if (DisplayRectangle.Width < imageWidth) {
					if (DisplayRectangle.Width > 4) {
						imageWidth = DisplayRectangle.Width - 1;
					} else {
						imageWidth = 0;
					}
				}
				if (imageWidth > 0) {
					Rectangle pickArea = new Rectangle(DisplayRectangle.Right - imageWidth - (_Style.ShowVerticalGridLines ? 1 : 0), DisplayRectangle.Top, imageWidth, DisplayRectangle.Height - (_Style.ShowHorizontalGridLines ? 1 : 0));
					ClientStep.DrawButton(Graphics, pickArea, false, false, Color.Empty, Color.Empty, Color.Empty, 0.0f, 0.0078125f);
					TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(Graphics, pic, pickArea, StringAlignment.Center, StringAlignment.Center, 1.0f, true);
					// The focus rectangle ends where the arrow button begins.
					area.right = pickArea.Right - imageWidth;
				}
			}
			// The Graphics must not be drawn on between GetHdc and ReleaseHdc, so the native focus
			// rectangle is the only call in between.
			IntPtr hdc = Graphics.GetHdc();
			RawWindows.DrawFocusRect(hdc, ref area);
			Graphics.ReleaseHdc(hdc);
		}

		/// <summary>
		/// OnMouseDown.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			// The HitTest result stays recorded even for cells that are not function buttons.
			base.OnMouseDown(e);
			if (_Definition == null) return;
			_FunctionCellDown = HitTest(e.X, e.Y);
			// X > 0 skips the drag column; only function columns that are not read-only go on to
			// the press check.
			if (_FunctionCellDown.X > 0 && _Definition[_FunctionCellDown.X - 1].DataType == ResultType.Function && !_Style.GetGridColumnStyle((uint) (_FunctionCellDown.X - 1)).ReadOnly) {
				Rectangle r = GetCellRectOnScreen(_FunctionCellDown.Y, _FunctionCellDown.X);
				r.Inflate(-1 * Convert.ToInt32(UI.CurrentDPI.Width * 0.02083), -1 * Convert.ToInt32(UI.CurrentDPI.Height * 0.02083));
				GridColumnStyle style = _Style.GetGridColumnStyle((uint) (_FunctionCellDown.X - 1));
				StringFormat fmt;
				// For image buttons the press only counts inside the zoomed image, not the whole
				// cell.
				if (style.ButtonStyle != null && style.ButtonStyle.Image != null) {
					fmt = ConvertAlignmentToStringFormat(style.Alignment);
					r = UI.CalculateZoomedRect(r, style.ButtonStyle.Image.Width, style.ButtonStyle.Image.Height, fmt.Alignment, fmt.LineAlignment, 1.0f);
				}
				// A press outside the button area clears the pressed state so nothing draws
				// pressed.
				if (!r.Contains(e.Location)) {
					_FunctionCellDown = Point.Empty;
					return;
				}
				Rectangle down = GetCellRectOnScreen(_FunctionCellDown.Y, _FunctionCellDown.X);
				if (!down.IsEmpty) Invalidate(down);
			}
		}

		/// <summary>
		/// OnMouseUp.  This method exists primarily for internal use and is left available for
		/// development purposes.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			// The state is cleared before invalidating, so the repaint draws the cell unpressed;
			// failures are ignored and the state is cleared anyway.
			base.OnMouseUp(e);
			try {
				if (!_FunctionCellDown.IsEmpty) {
					Rectangle up = GetCellRectOnScreen(_FunctionCellDown.Y, _FunctionCellDown.X);
					if (!up.IsEmpty) {
						_FunctionCellDown = Point.Empty;
						Invalidate(up);
					}
				}
			} catch {
				;
			}
			_FunctionCellDown = Point.Empty;
		}

		/// <summary>
		/// CellClicked.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		public override void CellClicked(int Row, int Column, int MouseX, int MouseY, ref bool Cancel) {
			// A click commits any open edit before it is handled.
			this.FinishEditing(false);
			// Clicks need a handler, a style, a definition, a data column and enabled input;
			// otherwise they are ignored.
			if (_Parent == null || _Style == null || _Definition == null || Column <= 0 || Row < 0 || !_Parent.InputEnabled) {
				return;
			}
			// A header click asks the handler to sort by that column when sorting is allowed.
			if (Row == 0) {
				if (_Style.AllowSorting && Column > 0) {
					_Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.UserSort, 0, (uint) Column, null));
				}
				return;
			}

			GridColumnDefinition col = _Definition[Column - 1];
			GridColumnStyle style = _Style.GetGridColumnStyle((uint) (Column - 1));
			// In function-button columns a click inside the button or picture sends that action; a
			// click elsewhere in the cell only asks for the row to become current.
			if (col.InputMechanism == ResultInputMechanism.FunctionButton) {
				GridDisplayInfo info = _Parent.GetGridCellDisplayInfo(this._SessionID, _StepName, _Style, Row, Column);
				if (info == null) return;
				if (info.EditStyle != GridCellEditStyle.GridEditFunctionButton && info.EditStyle != GridCellEditStyle.ButtonPicture) {
					_Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.CurrentRowChange, (uint) Row, 0, null));
				} else {
					StringFormat fmt = ConvertAlignmentToStringFormat(style.Alignment);
					Rectangle cellRect = GetCellRectOnScreen(Row, Column);
					cellRect.Inflate(-1 * Convert.ToInt32(UI.CurrentDPI.Width * 0.02083), -1 * Convert.ToInt32(UI.CurrentDPI.Height * 0.02083));
					if (info.EditStyle == GridCellEditStyle.GridEditFunctionButton && info.ButtonImage != null) {
						// DrawPictureZoomed is called with a null Graphics, and the rectangle it
						// returns is used as the hit area.
						cellRect = TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(null, info.ButtonImage, cellRect, fmt.Alignment, fmt.LineAlignment, 1.0f, false);
					} else if (info.EditStyle == GridCellEditStyle.ButtonPicture) {
						cellRect = GetImageAreaRectangle(info, cellRect);
					}
					if (!style.ReadOnly && !style.Hidden && cellRect.Contains(MouseX, MouseY)) {
						_Parent.GridActionRequest(this._SessionID, _StepName, new GridActionRequest(info.EditStyle == GridCellEditStyle.ButtonPicture ? GridActionRequestType.PictureInImage : GridActionRequestType.FunctionButtonClick, (uint) Row, (uint) Column, null));
					} else {
						_Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.CurrentRowChange, (uint) Row, 0, null));
					}
				}
				return;
			}

			// The first click on a cell makes it current; a second click on the current cell opens
			// the editor. _CurrentRow itself changes only when the handler reports
			// GridCurrentRowChanged.
			if (Column != this._CurrentCol || Row != this._CurrentRow) {
				this.CurrentColumn = Column;
				if (Row != this._CurrentRow) {
					_Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.CurrentRowChange, (uint) Row, 0, null));
				}
			} else {
				this.EditCell(Row, Column);
			}
		}

		/// <summary>
		/// RowPositionChangeRequest.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		public override void RowPositionChangeRequest(int Row, int NewRowPosition) {
			// A dragged row ends any edit and sends its new position as an integer value.
			this.FinishEditing(true);
			if (_Parent != null) _Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.RowPositionChange, (uint) Row, 0, new ResultValue(NewRowPosition, ResultType.Integer)));
		}

		/// <summary>
		/// ViewPositionChanged.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		public override void ViewPositionChanged() {
			// After scrolling, a pressed cell is released and repainted, and the open edit is
			// committed, because the editor does not move with the content.
			if (_FunctionCellDown != System.Drawing.Point.Empty) {
				Rectangle down = GetCellRectOnScreen(_FunctionCellDown.Y, _FunctionCellDown.X);
				this._FunctionCellDown = Point.Empty;
				if (!down.IsEmpty) {
					Invalidate(down);
					Update();
				}
			}
			this.FinishEditing(false);
		}

		/// <summary>
		/// Opens a typed editor over a cell. Column must be at least 1 because definitions are
		/// indexed by Column - 1.
		/// </summary>
		private void EditCell(int Row, int Column) {
			if (_Parent == null || _Definition == null || Row < 0 || Column < 0 || !_Parent.InputEnabled) {
				return;
			}
			this.FinishEditing(false);
			this.EnsureVisible(Row, Column);
			GridColumnDefinition d = _Definition[Column - 1];
			GridColumnStyle s = _Style.GetGridColumnStyle((uint) (Column - 1));
			// Read-only or hidden columns and types other than string, integer, double and
			// function cannot be edited.
			if (s.ReadOnly || s.Hidden || (d.DataType != ResultType.String && d.DataType != ResultType.Integer && d.DataType != ResultType.Double && d.DataType != ResultType.Function)) {
				return;
			}
			GridDisplayInfo gdi = _Parent.GetGridCellDisplayInfo(this._SessionID, this._StepName, this._Style, Row, Column);
			if (gdi == null) return;
			Rectangle rect = GetCellRectOnScreen(Row, Column);
			// The editor covers the cell but not its grid lines.
			rect = new Rectangle(rect.Left, rect.Top, rect.Width - (_Style.ShowVerticalGridLines ? 1 : 0), rect.Height - (_Style.ShowHorizontalGridLines ? 1 : 0));
			switch (d.InputMechanism) {
				// A borderless multiline TextBox; if the font needs a taller box than the cell,
				// the editor rectangle grows to fit it.
				case ResultInputMechanism.TextBox:
					this._Editor = new TextBox();
					_Editor.Text = (gdi.EditValue == null ? "" : gdi.EditValue.ToString());
					_Editor.Font = Font;
					_Editor.Height = rect.Height;
					((TextBox)_Editor).BorderStyle = BorderStyle.None;
					if (rect.Height < _Editor.Height) {
						rect = new Rectangle(rect.Left, rect.Top, rect.Width, _Editor.Height);
					}
					((TextBox)_Editor).Multiline = true;
					break;
				case ResultInputMechanism.ComboList :
				case ResultInputMechanism.ComboBox :
					this._Editor = new ComboBox();
					((ComboBox) _Editor).DropDownStyle = (d.InputMechanism == ResultInputMechanism.ComboList ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown);
					RunningListEntry selected = null;
					// Items come from the step named by LinkStepName; the item whose Value equals
					// the cell's edit value is preselected, and a null value matches a null item.
					List<RunningListEntry> listItems = _Parent.GetStepListValues(this._SessionID, d.LinkStepName);
					try {
						((ComboBox) _Editor).BeginUpdate();
						foreach (RunningListEntry item in listItems) {
							((ComboBox) this._Editor).Items.Add(item);
							if ((item.Value == null && gdi.EditValue == null) || (item.Value != null && item.Value.Equals(gdi.EditValue))) {
								selected = item;
							}
						}
					} finally {
						((ComboBox) _Editor).EndUpdate();
					}
					if (selected != null) {
						((ComboBox) _Editor).SelectedItem = selected;
					} else if (d.InputMechanism == ResultInputMechanism.ComboBox) {
						_Editor.Text = gdi.TextContent;
					}
					((ComboBox) _Editor).SelectedIndexChanged += new EventHandler(editor_SelectedIndexChanged);
					break;
				case ResultInputMechanism.FunctionButton :
					// Function buttons open no editor: the action is sent, CellClicked is replayed
					// at the cell's corner, and the method returns.
					if (_Parent != null) _Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(gdi.EditStyle == GridCellEditStyle.ButtonPicture ? GridActionRequestType.PictureInImage : GridActionRequestType.FunctionButtonClick, (uint) Row, (uint) Column, null));
					bool isCancel = false;
					CellClicked(Row, Column, rect.Left, rect.Top, ref isCancel);
					return;
				default :
					return;
			}
			// The editor is placed while hidden, then shown and focused; the cell is recorded only
			// after that.
			_Editor.BackColor = _Style.BackgroundColor;
			_Editor.ForeColor = _Style.TextColor;
			_Editor.Visible = false;
			_Editor.Parent = this;
			// Cells narrower than 10 pixels get a 50-pixel-wide editor so it stays usable.
			if (rect.Width < 10) {
				rect = new Rectangle(rect.Left, rect.Top, 50, rect.Height);
			}
			_Editor.Bounds = rect;
			_Editor.Font = Font;
			_Editor.LostFocus += new EventHandler(editor_LostFocus);
			_Editor.KeyPress += new KeyPressEventHandler(editor_KeyPress);
			_Editor.KeyDown += new KeyEventHandler(editor_KeyDown);
			_Editor.Visible = true;
			_Editor.BringToFront();
			_Editor.Focus();
			_EditCell = new Point(Column, Row);
			if (this._Editor is ComboBox) {
				// CB_SHOWDROPDOWN with wParam 1 opens the list as soon as editing starts.
				RawWindows.SendMessage(this._Editor.Handle, RawWindows.CB_SHOWDROPDOWN, new IntPtr(1), new IntPtr(0));
			}
		}

		/// <summary>
		/// Up or Down commits a TextBox edit. In a ComboBox the selection is moved by hand, and the
		/// "MANUALSET" tag keeps SelectedIndexChanged from committing on each step.
		/// </summary>
		private void editor_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) {
				if (_Editor is TextBox) {
					this.FinishEditing(false);
					e.Handled = true;
					e.SuppressKeyPress = true;
					return;
				}
				else if (_Editor is ComboBox) {
					e.Handled = true;
					e.SuppressKeyPress = true;
					int oldSelectedIndex = ((ComboBox) _Editor).SelectedIndex;
					if (e.KeyCode == Keys.Up && oldSelectedIndex > 0) {
						try {
							this._Editor.Tag = "MANUALSET";
							((ComboBox) _Editor).SelectedIndex = oldSelectedIndex - 1;
						} finally {
							this._Editor.Tag = null;
						}
					} else if (e.KeyCode == Keys.Down && oldSelectedIndex < ((ComboBox) _Editor).Items.Count - 1) {
						try {
							this._Editor.Tag = "MANUALSET";
							((ComboBox) _Editor).SelectedIndex = oldSelectedIndex + 1;
						} finally {
							this._Editor.Tag = null;
						}
					}
				}
			}
		}

		private void editor_SelectedIndexChanged(object sender, EventArgs e) {
			// Only a selection not made by arrow keys, where Tag is null, commits the edit.
			if (this._Editor.Tag == null) {
				FinishEditing(false);
			}
		}
	
		private void editor_KeyPress(object sender, KeyPressEventArgs e) {
			// Escape (27) cancels; Return (13) commits.
			if (e.KeyChar == (char) 27) { // esc
				FinishEditing(true);
				e.Handled = true;
				return;
			}
			if (e.KeyChar == (char) 13) { // return key
				FinishEditing(false);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Leaving the editor commits it, so clicking elsewhere keeps the typed value.
		/// </summary>
		private void editor_LostFocus(object sender, EventArgs e) {
			FinishEditing(false);
		}

		/// <summary>
		/// Retrieves a boolean that indicates whether the grid is currently in edit mode.
		/// </summary>
		public bool Editing {
			get {
				return _Editor != null;
			}
		}

		/// <summary>
		/// Ends any editing of cell contents that might be currently active, either committing
		/// or canceling the edited value.
		/// </summary>
		public void FinishEditing(bool Cancel) {
			// The selection is read before teardown. _Editor is cleared before anything else, so a
			// reentrant call, such as from this.Focus(), returns at once.
			if (_Editor == null) return;
			RunningListEntry selected = null;
			if (this._Editor is ComboBox && ((ComboBox) _Editor).SelectedItem != null) {
				selected = (RunningListEntry) ((ComboBox) this._Editor).SelectedItem;
			}
			Control tempEditor = _Editor;
			_Editor = null;
			try {
				tempEditor.LostFocus -= new EventHandler(editor_LostFocus);
				tempEditor.KeyPress -= new KeyPressEventHandler(editor_KeyPress);
				if (tempEditor is ComboBox) {
					((ComboBox) tempEditor).SelectedIndexChanged -= new EventHandler(editor_SelectedIndexChanged);
				}
				tempEditor.Visible = false;
				// Moving focus back to the grid; the editor's LostFocus handler was detached just
				// above, so this does not commit again.
				this.Focus();
			} catch {
				;
			}
			// The cell is captured before _EditCell is reset below.
			uint row = (uint) _EditCell.Y;
			uint column = (uint) _EditCell.X;
			Object obj = null;
			if (!Cancel) {
				if (tempEditor is TextBox) {
					obj = tempEditor.Text;
				} else {
					// A ComboBox commits the selected item's Value, or its typed text for a
					// free-text combo; a drop-down list with no selection commits null.
					GridColumnDefinition d = _Definition[_EditCell.X - 1];
					if (selected != null) {
						obj = selected.Value;
					} else if (d.InputMechanism == ResultInputMechanism.ComboBox) {
						obj = tempEditor.Text;
					}
					((ComboBox) tempEditor).Items.Clear();
				}
			}
			try {
				// Disposal is deferred through QueueDisposeEditor and not done here.
				QueueDisposeEditor(tempEditor);
			} finally  {
				tempEditor = null;
				_EditCell = Point.Empty;
			}
			try {
				if (!Cancel && _Parent != null) {
					// The committed value is typed by the column's DataType; handler failures are
					// swallowed so finishing an edit never throws.
					_Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.GridCellEdit, row, column, new ResultValue(obj, _Definition[((int) column) - 1].DataType)));
				}
			} catch {
				;
			}
		}

		/// <summary>
		/// Moves the current column left or right past read-only and hidden columns and reports
		/// whether it moved. Going back from column 3 with column 2 read-only lands on 1; if every
		/// column to the left is skipped, nothing moves.
		/// </summary>
		private bool SetNextEditableColumn(bool Backwards) {
			int col = _CurrentCol;
			if (_Style == null || _Definition == null) {
				return false;
			}
			try {
				if (Backwards && col > 1) {
					col--;
					while (col > 0 && (_Style.GetGridColumnStyle((uint) (col - 1)).ReadOnly || _Style.GetGridColumnStyle((uint) (col - 1)).Hidden)) col--;
					if (col > 0) {
						this.CurrentColumn = col;
						this.EnsureVisible(_CurrentRow, CurrentColumn);
						return true;
					}
					return false;
				} else if (!Backwards && col <= _Definition.Count) {
					col++;
					while (col < _Definition.Count && (_Style.GetGridColumnStyle((uint) (col - 1)).ReadOnly || _Style.GetGridColumnStyle((uint) (col - 1)).Hidden)) col++;
					if (col <= _Definition.Count) {
						this.CurrentColumn = col;
						this.EnsureVisible(_CurrentRow, CurrentColumn);
						return true;
					}
					return false;
				}
				return false;
			} catch {
				return false;
			}
		}

	    /// <summary>
	    /// OnGotFocus.  This method exists primarily for internal use and is left available
	    /// for development purposes.
	    /// </summary>
		protected override void OnGotFocus(EventArgs e) {
			// The handler is told which step gained focus, and the focus cell is repainted so its
			// rectangle appears.
			base.OnGotFocus(e);
			try {
				if (this._Parent != null) this._Parent.FocusChanged(this._SessionID, this._StepName);
			} catch {
				;
			}
			if (_Style != null && _Style.ShowCellFocus && _CurrentCol > 0 && _CurrentRow > 0) {
				Rectangle newRect = GetCellRectOnScreen(this._CurrentRow, this._CurrentCol);
				if (!newRect.IsEmpty) Invalidate(newRect);
			}
		}

	    /// <summary>
	    /// OnLostFocus.  This method exists primarily for internal use and is left available
	    /// for development purposes.
	    /// </summary>
		protected override void OnLostFocus(EventArgs e) {
			base.OnLostFocus(e);
			if (_Style != null && _Style.ShowCellFocus && _CurrentCol > 0 && _CurrentRow > 0) {
				Rectangle newRect = GetCellRectOnScreen(this._CurrentRow, this._CurrentCol);
				if (!newRect.IsEmpty) Invalidate(newRect);
			}
		}

		/// <summary>
		/// OnResize.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		protected override void OnResize(EventArgs e) {
			// If the current row was on screen before the resize, it is kept visible after it.
			Rectangle highlight = Rectangle.Empty;
			if (_Style != null && _Style.ShowHighlightedRow) {
				highlight = GetDataRowRectOnScreen(_CurrentRow, true);
			}
			base.OnResize(e);
			if (!highlight.IsEmpty) {
				EnsureVisible(_CurrentRow);
			}
		}

		/// <summary>
		/// ProcessCmdKey.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
			// With an editor open, Tab or Shift+Tab commits and moves to the next or previous
			// editable column. Without one, Shift+Tab is offered to the handler first, and
			// anything it leaves unhandled goes to the base.
			bool shift = ((keyData & Keys.Shift) == Keys.Shift);
			bool isTabKey = (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift));
			if (isTabKey) {
				if (_Editor != null) {
					FinishEditing(false);
					SetNextEditableColumn(shift);
					return true;
				} else if (shift) {
					if (this._Parent != null) {
						KeyEventArgs e = new KeyEventArgs(keyData);
						this._Parent.KeyNavigation(this, e);
						if (e.Handled) return true;
					}
				}
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		/// <summary>
		/// IsInputKey.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		protected override bool IsInputKey(Keys keyData) {
			// Arrow keys are claimed as input keys so OnKeyDown receives them instead of dialog
			// focus navigation.
			switch(keyData) {
				case Keys.Left:
					return true;
				case Keys.Up:
					return true;
				case Keys.Right:
					return true;
				case Keys.Down:
					return true;
			}
			return base.IsInputKey (keyData);
		}

		/// <summary>
		/// OnKeyDown.  This method exists primarily for internal use and is left available
		/// for development purposes.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			// Up and Down ask the handler to move the current row; the grid updates when the
			// handler reports GridCurrentRowChanged. At the first or last data row, and for Tab,
			// the key is passed to the handler's KeyNavigation.
			try {
				if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Tab) {
					if (e.KeyCode == Keys.Up && _CurrentRow > 1) {
						if (_Parent != null) {
							_Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.CurrentRowChange, (uint) (_CurrentRow - 1), 0, null));
							e.Handled = true;
							return;
						}
					} else if (e.KeyCode == Keys.Down && _CurrentRow < this.TotalRows - 1) {
						if (_Parent != null) {
							_Parent.GridActionRequest(this._SessionID, this._StepName, new GridActionRequest(GridActionRequestType.CurrentRowChange, (uint) (_CurrentRow + 1), 0, null));
							e.Handled = true;
							return;
						}
					} else {
						try {
							if (this._Parent != null) this._Parent.KeyNavigation(this, e);
						} catch {
							;
						}
					}
				} else if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Right) { // useful with keyboard readers
					// Left and Right move between editable columns, which suits keyboard readers;
					// at either end the handler gets the key.
					bool success = this.SetNextEditableColumn(e.KeyCode == Keys.Left);
					if (success) {
						e.Handled = true;
					} else {
						try {
							if (this._Parent != null) this._Parent.KeyNavigation(this, e);
						} catch {
							;
						}
					}
				} else if (e.KeyCode == Keys.Space || e.KeyCode == Keys.Return || (e.KeyCode > Keys.Space && e.KeyCode <= Keys.Z)) {
					if (_CurrentRow > 0 && CurrentColumn > 0 && !_Style.GetGridColumnStyle((uint)(CurrentColumn-1)).ReadOnly) {
						this.EditCell(_CurrentRow, CurrentColumn);
						if (this._Editor is TextBox) {
							if (e.KeyCode == Keys.Return) {
								((TextBox)this._Editor).SelectAll();
							} else if (e.KeyCode == Keys.Delete) {
								((TextBox)this._Editor).Text = "";
							} else {
								try {
									string s = Convert.ToChar(e.KeyCode).ToString();
									if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z && !e.Shift) {
										s = s.ToLower();
									}
									((TextBox)this._Editor).Text = s;
								} catch {
									;
								}
								((TextBox)this._Editor).SelectionStart = ((TextBox)this._Editor).Text.Length;
								((TextBox)this._Editor).SelectionLength = 0;
							}
						}
						e.Handled = true;
						return;
					}
				}
			} finally {
				// The base grid sees only keys this method did not handle.
				if (!e.Handled) base.OnKeyDown (e);
			}
		}

		/// <summary>
		/// Bitmap cache for blob values: an empty blob gives null. Once more than 10 entries exist,
		/// the one with the smallest last-use tick is disposed before a new one is added, so at
		/// most 11 remain. Any failure empties the whole cache and returns null.
		/// </summary>
		private Bitmap GetPictureValue(ResultBlobValue rbv) {
			if (rbv.Length == 0) return null;
			string id = rbv.DataUniqueID;
			lock (bitmaps) {
				try {
					if (!bitmaps.ContainsKey(id)) {
						if (bitmaps.Count > 10) {
							string oldest = null;
							int age = -1;
							int currentAge;
							foreach (string item in cacheAge.Keys) {
								currentAge = cacheAge[item];
								if (oldest == null || currentAge < age) {
									oldest = item;
									age = currentAge;
								}
							}
							if (oldest != null) {
								bitmaps[oldest].Dispose();
								bitmaps.Remove(oldest);
								cacheAge.Remove(oldest);
							} else {
								ClearCaches();
							}
						}
						bitmaps.Add(id, rbv.GetAsBitmap());
					}
					cacheAge[id] = Environment.TickCount;
					return bitmaps[id];
				} catch {
					ClearCaches();
				}
			}
			return null;
		}

		/// <summary>
		/// Releases memory used by the control's internal caches.
		/// </summary>
		public static void ClearCaches() {
			// Locks the same dictionary as GetPictureValue and disposes each cached bitmap before
			// clearing both maps.
			lock (bitmaps) {
				foreach (Bitmap b in bitmaps.Values) {
					b.Dispose();
				}
				bitmaps.Clear();
				cacheAge.Clear();
			}
		}

		/// <summary>
		/// Disposes the previously held editor and keeps this one for the next call; Dispose passes
		/// null so the last held editor is released too.
		/// </summary>
		private void QueueDisposeEditor(Control Editor) {
			// In .NET 4 the comboboxes crash during garbage collection if disposed and cleaned up
			// synchronously, so we need to hold it until the next editor is instantiated to get
			// it cleaned up...
			try {
				if (this._OldEditor != null) {
					this._OldEditor.Dispose();
					this._OldEditor = null;
				}
				this._OldEditor = Editor;
			} catch {
				;
			}
		}

		/// <summary>
		/// Dispose method of this control.  This method exists primarily for internal use and
		/// is left available for development purposes.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// Owned style and definition are disposed, an open edit is cancelled without being
			// sent, and the held editor is released.
			if (disposing) {
				if (_Style != null) {
					_Style.Dispose();
					_Style = null;
				}
				if (_Definition != null) {
					_Definition.Dispose();
					_Definition = null;
				}
				this.FinishEditing(true);
				QueueDisposeEditor(null);
				_StepName = null;
				_SessionID = null;
				_FakeData = null;
			}
			base.Dispose(disposing);
		}

	}
}
