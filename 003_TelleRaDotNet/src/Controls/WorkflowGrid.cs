using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Controls {
  /// <summary>
  /// This shows a grid of workflow lines and their associated configuration.
  /// </summary>
  public class WorkflowGrid : InfoGrid {
    //
    // These values are all set when information is bound to the control
    private WorkflowDesignTimeEngine workflowEngine;
    private TaskDesigner task;

    [Browsable(true)]
    [Description("Raise when the current selection in the grid has changed.")]
    public event EventHandler SelectionChanged;

    //
    // Track the current single set of selected indexes
    private List<int> selection = new List<int>();

    //
    // Highlight filters
    private string highlightStep;
    private string highlightObject;
    private string highlightFunctionID;

    /// <summary>
    /// This control shows a grid of workflow
    /// </summary>
    public WorkflowGrid() {
      //
      // Setup the column structure
      ColumnSetup = new InfoGridColumns(
        new String[] {            // The display names
          null,                   //  This column represents the ordinal number    
          "Operation",            //  This column represents the collapsing indentation description and any applicable icon...
          "Description",          //  This column represents off-line configuration summary
          ""                      //  This column represents the peek icon, which is drawn and nothing is done in an actual cell
        },
        new Int32[] {             // The initial size of the columns
          30,                     //  The ordinal size
          150,                    //  The operation column
          150,                    //  The extended description column
          24                      //  Peek column width
        },
        new Boolean[] {           // Fixed column widths
          true,                   //  ordinal is fixed, users shouldn't need to adjust that
          true,                   //  operation is fixed, there should be no need to use the middle section of a horizontal scrool bar to shrink an operation description out of view
          true,                   //  extended is fixed, there should be no need to fudge with this, it is not the free column
          true                    //  peek is fixed, no need to play with it!
        }
      );
      // Column 2 is the column the base grid stretches to fill the remaining width. The summary
      // row heights are recomputed from its width.
      ExtendedColumn = 2; // WorkflowGrid will force resize descriptions to fill the initial width
      AllowColumnResizing = false;
      AllowRowDrag = true;

  
      // These formats are static and shared by every instance, so the first constructor creates
      // them and later instances reuse them.
      if (wfformat == null) {
        wfformat = new StringFormat();
        wfformat.Alignment = StringAlignment.Near;
        wfformat.LineAlignment = StringAlignment.Center;
        // MeasureTrailingSpaces keeps a measured " " from reading as zero width, and NoWrap keeps
        // each piece on one line. The parser does all wrapping itself.
        wfformat.FormatFlags = StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
      }
      if (drawFormat == null) {
        drawFormat = new StringFormat();
        drawFormat.FormatFlags = StringFormatFlags.NoWrap;
      }
    }

    /// <summary>
    /// Show a set of workflow lines.
    /// </summary>
    public void Bind(List<LibraryWorkflow> WorkflowList, TaskDesigner Task) {
      //
      // Get open the workflow engine, which we must use to access per-function configuration
      workflowEngine = Task.WorkflowDesignEngine;
      task = Task;

      //
      // Make sure the swatches get cleared out
      ChangePeekHoverCell(Point.Empty, false);

      //
      // Fill the new structure
      List<object[]> actualData = new List<object[]>(WorkflowList.Count);

      //
      // Create a list of initially collapsed items while we're at it
      List<int> collapsedToggle = new List<int>();

      int indent = 0;
      int maxIndent = 0;
      int operationWidth;
      // The operation column width starts at half the DPI width (48 pixels at 96 DPI) and only
      // grows to fit the widest display name.
      int carriageOffset = Convert.ToInt32(UI.CurrentDPI.Width * 0.5);

      using (Graphics G = CreateGraphics()) {
        for (int i = 0; i < WorkflowList.Count; ++i) {
          LibraryWorkflow currentWorkflow = WorkflowList[i];
          WorkflowLineInfo currentInfo = null;

          //
          // Get the function, if the workflow engine knows it; native steps are not listed in the workflowEngine,
          //  so a 'Missing function id' error will be reported if there is an issue referencing a native function
          MFFunctionInterface currentFunction = workflowEngine.HasFunctionID(currentWorkflow.FunctionID) ? workflowEngine[currentWorkflow.FunctionID] : null;;

          //
          // Make up the WorkflowLineInfo set
          if (currentFunction == null) {
            // An unknown function leaves the indent unchanged and is never a group, so the rows
            // after it keep the current nesting level.
            currentInfo = new WorkflowLineInfo(i + 1, indent, "(Unknown)", null);
          }
          else {
            //
            // If this works like a marker or other indention-affecting usability control, then update our indent level
            if (currentFunction is MFFunctionUsabilityInterface) {
              // The pre-indent change is applied before this line's info is built, so a
              // group-closing marker can move itself back out to its parent's level.
              indent = ((MFFunctionUsabilityInterface)currentFunction).ChangePreIndentLevel(indent);
            }

            currentInfo = new WorkflowLineInfo(i + 1, indent, currentFunction.DisplayName, currentFunction.Icon);
            if (indent > maxIndent)
              maxIndent = indent;

            //
            // Measure the operation column 
            SizeF operationSize = G.MeasureString(currentInfo.DisplayName, this.Font);
            Size operationSizeRounded = operationSize.ToSize();

            //
            // Update widths, for this column
            operationWidth = operationSizeRounded.Width;
            if (operationWidth > carriageOffset)
              carriageOffset = operationWidth;

            //
            // Update the indent for the next row, if it is needed
            if (currentFunction is MFFunctionUsabilityInterface) {
              // The post-indent change applies to the following rows only; this line keeps the
              // level it was built with.
              indent = ((MFFunctionUsabilityInterface)currentFunction).ChangePostIndentLevel(indent);
            }

            //
            // If our indent level increases in the next row, our current workflow is a group start (makes the usability code easier to read,
            //  so we don't have to handle IsGroup and Marker identically as the same condition everywhere in the grid class here)
            if (currentInfo.IndentLevel < indent) {
              currentInfo.IsGroup = true;
            }
          }

          //
          // If the workflow is currently collapsed, we need to toggle its visibility and children visibility after we bind the data
          // Schedule the toggle:
          if (currentWorkflow.Collapsed) {
            // The ordinal (i + 1) is stored here, not the zero-based index, so the loop after
            // ChangeData subtracts 1 to get back to the data row.
            collapsedToggle.Add(i + 1);
          }

          // Each row holds four slots: the workflow line in slot 0 and its WorkflowLineInfo in
          // slot 1. The other two stay null because columns 2 and 3 are drawn from slots 0 and 1,
          // not from stored cell values. Every GetRowDataAt(...)[0] and [1] cast in this class
          // depends on this layout.
          actualData.Add(new object[4] { currentWorkflow, currentInfo, null, null } );
        }

        Graphics G2 = G;
        string measurePadding = "000000000";
        // The ordinal column is sized from as many zeros as the row count has digits. For example,
        // 250 rows measures "000". The substring cannot go past nine digits.
        int ordinalWidth = G2.MeasureString(measurePadding.Substring(0, WorkflowList.Count.ToString().Length), Font).ToSize().Width;
        if (ordinalWidth < 16)
          ordinalWidth = 16;

        //
        // Set the column sizes
        SetColumnWidth(0, ordinalWidth + 6 + 18);
        // The operation width leaves 20 for the group toggle, the widest name, the deepest indent,
        // 18 for the icon and 6 of padding. For example, 48 + 2 levels * 19 + 44 = 130 at 96 DPI
        // with a 19-pixel indent.
        SetColumnWidth(1, 20 + carriageOffset + maxIndent * indentSize + 18 + 6);
      }

      //
      // Set the actual data, disconnected from the underlying tables
      selection.Clear();
      ChangeData(actualData);

      // Collapsing happens after ChangeData because GetRowVisibilityForGroup reads rows back
      // through GetRowDataAt. It reads each line's stored Collapsed flag only for nested groups,
      // so the flag itself is not toggled here.
      if (collapsedToggle.Count > 0) {
        //
        // Show the group header as a collapsed group:
        foreach (int i in collapsedToggle) {
          List<int> rows = new List<int>();
          List<bool> vis = new List<bool>();

          // Get the child row ids and their new states
          GetRowVisibilityForGroup(i - 1, rows, vis, false);
          // 
          // Set the new visibility, toggling the "Collapsed" attribute in the LibraryFunction line object includes this:
          SetRowVisibility(rows.ToArray(), vis.ToArray());
        }
      }

      //
      // Re-size all rows based on width and etc.
      // 
      // This behavior might be altered on things like wheather being 
      // bound or not and others, in case these change dynamically.
      AutoSizeRowHeights();
    }

    /// <summary>
    /// Unbind the contents from the grid. Normally the control will not
    /// be able to free it's memory because someone else holds the original
    /// handle to the data structure we gave it when we bound.
    /// 
    /// Note: Sorting that changes the rows in the data structure will
    /// disconnect it from no longer being what you gave the control so this
    /// behavior might be changed in the future.
    /// </summary>
    public void Unbind() {
      //
      // Dump the current set of data
      workflowEngine = null;
      task = null;
      selection.Clear();
      ChangeData(new List<object[]>());
    }

    /// <summary>
    /// Clear or re-set the highlight filter. This will clear all non-null strings.
    /// </summary>
    /// <param name="StepName">Step to highlight.</param>
    /// <param name="ObjectName">Object to highlight.</param>
    /// <param name="FunctionID">Function id to highlight.</param>
    public void SetHighlightFilter(string StepName, string ObjectName, string FunctionID) {
      // The grid is redrawn only when one of the three filters actually changes.
      if (highlightStep != StepName || highlightObject != ObjectName || highlightFunctionID != FunctionID) {
        highlightStep = StepName;
        highlightObject = ObjectName;
        highlightFunctionID = FunctionID;
        //
        // Just redraw the entire thing, the overhead is minimal unless someone loads a ridiculously big list of valid fucntions
        Invalidate();
      }
    }

    /// <summary>
    /// Works out whether a workflow line matches the current highlight filter.
    /// </summary>
    /// <param name="WorkflowLine">The workflow line to check.</param>
    private Boolean IsHighlighted(LibraryWorkflow WorkflowLine) {
      if (highlightObject == null && highlightStep == null && highlightFunctionID == null)
        return false;

      //
      // If the tag ID is set, we look for that only
      if (highlightFunctionID != null && highlightFunctionID == WorkflowLine.FunctionID)
        return true;

      //
      // Get function and info
      if (!workflowEngine.HasFunctionID(WorkflowLine.FunctionID))
        return false;

      MFFunctionInterface theFunction = workflowEngine[WorkflowLine.FunctionID];
      if (!(theFunction is MFFunctionReferences))
        return false;

      //
      // Get module reference collection
      TaskReferences refs = new TaskReferences(WorkflowLine.ParentTask);
      ((MFFunctionReferences)theFunction).GetReferences(WorkflowLine, refs);

      // When a step filter is set it decides the result alone, and the object filter is ignored.
      if (highlightStep != null) {
        return refs.GetStepsReferenced().Contains(highlightStep);
      }
      else {
        return highlightObject != null && refs.ContainsReferenceToObject(highlightObject);
      }
    }

    public override void DrawFixedCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle) {
      if (Col == 0) {
        //
        // Header, just draw the drag column indicator
        if (Row == 0) {	// Means my starting point is zero, if the parent class chooses to offset my coordinates
          // Do the base class background
          DrawDefaultBackground(Graphics, DisplayRectangle, true, this.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);

          // Inset the drag icon display area by 2 to borders
          Rectangle tempDisplayArea = DisplayRectangle;
          tempDisplayArea.Inflate(-2, -2);

          // Adjust for the grid line at the bottom drawing under us - but only if gridlines will really be drawn in the end
          if (ShowHorizontalGridLines)
            tempDisplayArea.Height -= 1;

          UI.DrawPictureZoomed(Graphics, GraphicCache.ImageDragArrow, tempDisplayArea, StringAlignment.Center, StringAlignment.Center, 1.0, false);
        }
        else {
          LibraryWorkflow line = (LibraryWorkflow)GetRowDataAt(Row - 1)[0];
          WorkflowLineInfo lineinfo = (WorkflowLineInfo)GetRowDataAt(Row - 1)[1];

          //
          // Draw this line as 'highlit' if it matches the filter
          if (IsHighlighted(line)) {
            Graphics.FillRectangle(GraphicCache.GetBrush(Color.MistyRose), DisplayRectangle);

            //
            // Ordinal
            using (Font ordinalFont = new Font(Font.Name + " Semibold", Font.SizeInPoints, FontStyle.Regular)) {
              Graphics.DrawString(lineinfo.Ordinal.ToString(), ordinalFont, GraphicCache.GetBrush(Color.Red), DisplayRectangle, GraphicCache.RightCenterFormat);
            }

            //
            // Draw the line border
            {
              Color red = Color.FromArgb(150, Color.Red);
              Graphics.FillRectangle(GraphicCache.GetBrush(red), new Rectangle(DisplayRectangle.Left, DisplayRectangle.Top, DisplayRectangle.Width, 1));
              Graphics.FillRectangle(GraphicCache.GetBrush(red), new Rectangle(DisplayRectangle.Left, DisplayRectangle.Bottom - 1, DisplayRectangle.Width, 1));
              Graphics.FillRectangle(GraphicCache.GetBrush(red), new Rectangle(DisplayRectangle.Left, DisplayRectangle.Top, 1, DisplayRectangle.Height));
            }

            // A highlighted ordinal returns early. It draws its own red border and skips the
            // breakpoint icon and the default borders.
            return;
          }

          //
          // Draw the background, desaturated for disabled lines
          if (line.Disabled) {
            //
            // Desaturate the color
            MFHSLColor fixedColor = new MFHSLColor(this.FixedBackColorStart);
            // Disabled lines use the fixed colour with 80% saturation and 98% luminosity, and the
            // ordinal is drawn at alpha 80.
            fixedColor.Saturation = fixedColor.Saturation * 0.8;
            fixedColor.Luminosity = fixedColor.Luminosity * 0.98;

            Color desaturatedTextColor = Color.FromArgb(80, GraphicCache.TertiaryTextColor);

            Graphics.FillRectangle(GraphicCache.GetBrush(fixedColor.ToRGB()), DisplayRectangle);
            Graphics.DrawString(lineinfo.Ordinal.ToString(), this.Font, GraphicCache.GetBrush(desaturatedTextColor), DisplayRectangle, GraphicCache.RightCenterFormat);
          }
          else {
            DrawDefaultBackground(Graphics, DisplayRectangle, true, this.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
            Graphics.DrawString(lineinfo.Ordinal.ToString(), this.Font, GraphicCache.GetBrush(GraphicCache.TertiaryTextColor), DisplayRectangle, GraphicCache.RightCenterFormat);
          }

          //
          // Draw a breakpoint, if there is one (draw the breakpoint after the ordinal)
          if (line.Breakpoint) {
            DrawBreakpointIcon(Graphics, DisplayRectangle, line.Disabled);
          }
        }

        DrawDefaultBorders(Graphics, DisplayRectangle, true, this.ShowHorizontalGridLines, this.ShowVerticalGridLines, this.GridLineColor, this.GridLineFixedColor);
      }
      else {
        DrawDefaultBackground(Graphics, DisplayRectangle, true, this.BackColor, this.FixedBackColorStart, this.FixedBackColorEnd);
        DrawDefaultContents(Graphics, DisplayRectangle, ColumnSetup[Col].DisplayName, this.Font, this.ForeColor, true, this.FixedTextColor, ColumnSetup[Col]);

        //
        // Draw the border using the base class method
        if (Col == 2) {
          // The description header gets no vertical divider, because it is the stretched column.
          DrawFixedBorder(Graphics, DisplayRectangle, this.ShowHorizontalGridLines, false, this.GridLineFixedColor);
        }
        else {
          DrawDefaultBorders(Graphics, DisplayRectangle, true, this.ShowHorizontalGridLines, this.ShowVerticalGridLines, this.GridLineColor, this.GridLineFixedColor);
        }
      }
    }

    /// <summary>
    /// Draw a single cell.
    /// </summary>
    public override void DrawCell(Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle) {
      // Before anything is bound there is nothing to look up, so data cells stay blank.
      if (workflowEngine == null)
        return;

      LibraryWorkflow line = (LibraryWorkflow)GetRowDataAt(Row - 1)[0];
      WorkflowLineInfo lineinfo = (WorkflowLineInfo)GetRowDataAt(Row - 1)[1];
      MFFunctionInterface func = (workflowEngine.HasFunctionID(line.FunctionID) ? workflowEngine[line.FunctionID]: null);

      // Get the style of the cell
      Color bgColor = this.BackColor;
      Color textColor = this.ForeColor;
      Boolean bold = false;
      // Only usability functions can restyle a row. Their style sets the background, the summary
      // text colour and bold.
      if (func is MFFunctionUsabilityInterface) {
        UsabilityStyle style = ((MFFunctionUsabilityInterface)func).GetStyle(line);
        if (style != null) {
          bgColor = style.BackgroundColor;
          textColor = style.TextColor;
          bold = style.Bold;
        }
      }

      // Normal background drawing (you can overide this background drawing, it will cease to alternate, color, etc)
      DrawDefaultBackground(Graphics, DisplayRectangle, false, bgColor, this.FixedBackColorStart, this.FixedBackColorEnd);

      if (Col == 1) {
        //
        // Drawing the description column
        Rectangle contentArea = new Rectangle(DisplayRectangle.Left + 2, DisplayRectangle.Top + 1, DisplayRectangle.Width - 4, DisplayRectangle.Height - 2);

        //
        // Draw the colapsable icon and update the content area
        Rectangle actual = lineinfo.GetGroupRect(contentArea);
        if (lineinfo.IsGroup) {
          UI.DrawPictureZoomed(
            Graphics,
            line.Collapsed ? GraphicCache.ImageCollapsedArrow : GraphicCache.ImageExpandedArrow,
            actual, 
            StringAlignment.Center, StringAlignment.Center,
            1.0, false);
        }

        // The content area starts 2 pixels to the right of the group toggle area. This happens
        // whether or not a toggle is drawn, so names line up across indent levels.
        contentArea = new Rectangle(actual.Right + 2, contentArea.Top, contentArea.Width - (actual.Right - contentArea.Left) - 2, contentArea.Height);
        if(lineinfo.Icon != null) {
          UI.DrawPictureZoomed(
            Graphics,
            lineinfo.Icon,
            new Rectangle(contentArea.Left, contentArea.Top + 1, 16, 16),
            StringAlignment.Near, StringAlignment.Center,
            1.0, false);
        }

        // 
        // Draw the other portion of the column (this is shifted over to 'after' the display icon...)
        contentArea = new Rectangle(contentArea.Left + 20, contentArea.Top, contentArea.Width - 20, contentArea.Height);
        
        Graphics.DrawString(lineinfo.DisplayName, this.Font, GraphicCache.GetBrush(this.ForeColor), contentArea);
      }
      else if (Col == 2) {
        //
        // Drawing the configuration summary column
        Rectangle textRect = new Rectangle(DisplayRectangle.Left + 2, DisplayRectangle.Top + 1, DisplayRectangle.Width - 4, DisplayRectangle.Height - 2);

        // 
        // Handle a missing function id
        if(func == null) {
          Graphics.DrawString("Missing function id: " + line.FunctionID, this.Font, GraphicCache.GetBrush(GraphicCache.AttentionTextColor), textRect);
        }
        else {
          // Summary text comes from the function itself. If it throws, the error message is shown
          // in the cell instead, so one line cannot break painting of the whole grid.
          try {
            DrawWorkflowConfigurationSummary(Graphics, this.Font, textRect, func.GetConfigSummary(line), textColor, bgColor, bold, false);
          }
          catch (Exception e) {
            Graphics.DrawString("Error getting configuration: " + e.Message, this.Font, GraphicCache.GetBrush(Color.Red), textRect);
          }
        }
      }
      else if (Col == 3) {
        // The peek icon is drawn only on the hovered row. While the preview is showing, the icon
        // is shrunk by 2 pixels on each side so it looks pressed.
        if (peekHoverCell.Y == Row) {
          Bitmap bmp = GraphicCache.ImagePeek;
          Rectangle area = UI.CalculateZoomedRect(DisplayRectangle, bmp.Width, bmp.Height, StringAlignment.Center, StringAlignment.Center, 1.0);
          if (peekOn)
            area.Inflate(-2, -2);
          UI.DrawPictureZoomed(Graphics, bmp, area, StringAlignment.Center, StringAlignment.Center, 1.0, false);
        }
      }
      else {
        base.DrawCell(Graphics, Row, Col, DisplayRectangle);
      }

      //
      // Add the desaturate overlay for disabled lines
      if (line.Disabled) {
        // A 200-alpha wash of the row's own background, drawn over the finished contents, mutes
        // disabled lines.
        Graphics.FillRectangle(GraphicCache.GetBrush(Color.FromArgb(200, bgColor)), DisplayRectangle);
      }

      // Horizontal lines are needed to seperate sets of configuration lines
      DrawDefaultBorders(Graphics, DisplayRectangle, false, true, false, this.GridLineColor, this.GridLineFixedColor);

      //
      // Finally, draw highlight if this row is current...
      if (selection.Contains(Row - 1)) {
        Graphics.FillRectangle(UI.TransparentHighlight, DisplayRectangle);
      }

      //
      // If the highlight is active on this line, draw it
      if (Col == 1 && IsHighlighted(line)) {
        Point[] triangle = new Point[] {
          DisplayRectangle.Location,
          new Point(DisplayRectangle.Left + DisplayRectangle.Height / 2, DisplayRectangle.Top + DisplayRectangle.Height / 2),
          new Point(DisplayRectangle.Left, DisplayRectangle.Bottom)
        };

        Graphics.FillPolygon(GraphicCache.GetBrush(Color.MistyRose), triangle);
        // These smoothing modes are left set on the Graphics after this cell has been drawn.
        Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

        // Outside left border
        Graphics.DrawLine(GraphicCache.GetPen(Color.FromArgb(200, Color.Red)), triangle[0], triangle[1]);
        Graphics.DrawLine(GraphicCache.GetPen(Color.FromArgb(200, Color.Red)), triangle[2], triangle[1]);

        // Shadow Outside Left Border
        triangle[0].Offset(0, 1);
        triangle[1].Offset(-1, 0);
        triangle[2].Offset(0, -1);
        Graphics.DrawLine(GraphicCache.GetPen(Color.FromArgb(100, Color.Red)), triangle[0], triangle[1]);
        Graphics.DrawLine(GraphicCache.GetPen(Color.FromArgb(100, Color.Red)), triangle[2], triangle[1]);
      }
    }

    //
    // This is the ued mainly to keep track of the available wrap width and keep terms and color swatches from getting split (since
    // the following alogrightm is a per word split method, we cannot allow a string to split within a color swatch or between a
    // key value pair...
    private class WorkflowSummaryInfoPiece {
      public String Text;
      public Rectangle DisplayRectangle;
      public Boolean IsStep;
      public Boolean IsColor;

      public WorkflowSummaryInfoPiece(String Text, Rectangle DisplayRectangle, Boolean IsStep, Boolean IsColor) {
        this.Text = Text;
        this.DisplayRectangle = DisplayRectangle;
        this.IsStep = IsStep;
        this.IsColor = IsColor;
      }

      //
      // The swatch color of a color reference piece
      public Color Color {
        // Colour pieces hold their text as "#RRGGBB", which FromHtml parses. For example,
        // "#FF0000" gives red.
        get { return IsColor ? ColorTranslator.FromHtml(Text) : Color.Empty; }
      }
    }

    /// <summary>
    /// Center pieces if they are shorter than the total height of available space, and if each row is center-able in it's own consideration
    /// </summary>
    private static List<WorkflowSummaryInfoPiece> CenterPieces(List<WorkflowSummaryInfoPiece> Pieces, Rectangle TextRect) {
      // An empty list is returned unchanged. After that the method relies on pieces being ordered
      // row by row, left to right.
      if (Pieces.Count == 0)
        return Pieces;

      // Get the actual piece height
      WorkflowSummaryInfoPiece topLeft = Pieces[0];
      WorkflowSummaryInfoPiece bottomRight = Pieces[Pieces.Count - 1];
      Rectangle pieceSpaceRectangle = new Rectangle(
        topLeft.DisplayRectangle.Left, topLeft.DisplayRectangle.Top,
        bottomRight.DisplayRectangle.Right - topLeft.DisplayRectangle.Left,
        bottomRight.DisplayRectangle.Bottom - topLeft.DisplayRectangle.Top
      );

      // Get the object lift/lower to match teh vertical space needed
      int liftLower = (TextRect.Height - pieceSpaceRectangle.Height) / 2;
      foreach (WorkflowSummaryInfoPiece piece in Pieces) { 
        piece.DisplayRectangle.Y += liftLower;
      }

      // Individual piece center checks
      int currentRowTop = Pieces[0].DisplayRectangle.Top;
      List<List<WorkflowSummaryInfoPiece>> splitPieces = new List<List<WorkflowSummaryInfoPiece>>();
      splitPieces.Add(new List<WorkflowSummaryInfoPiece>());
      foreach (WorkflowSummaryInfoPiece piece in Pieces) {
        // Rows are grouped by equal Top values, so every piece on one line must share a Y. The
        // parser always places pieces at the current Y offset, which keeps this true.
        if (piece.DisplayRectangle.Top == currentRowTop) {
          splitPieces[splitPieces.Count - 1].Add(piece);
        }
        else {
          splitPieces.Add(new List<WorkflowSummaryInfoPiece>());
          splitPieces[splitPieces.Count - 1].Add(piece);
          currentRowTop = piece.DisplayRectangle.Top;
        }
      }

      foreach (List<WorkflowSummaryInfoPiece> list in splitPieces) {
        WorkflowSummaryInfoPiece first = list[0];
        WorkflowSummaryInfoPiece last = list[list.Count - 1];

        int width = last.DisplayRectangle.Right - first.DisplayRectangle.Left;
        // The division is already integer division, so a line that is 7 pixels short moves right
        // by 3.
        int offset = Convert.ToInt32((TextRect.Width - width) / 2);

        foreach (WorkflowSummaryInfoPiece piece in list) {
          piece.DisplayRectangle.X += offset;
        }
      }

      return Pieces;
    }

    /// <summary>
    /// Method for workflow line configuration summary which obeys highlights for step references and color swatches.
    /// 
    /// Step references must be in the forms:
    /// 
    ///   Step Reference: {S:0-27-4}
    ///   Color Reference: {C:#FF0000}.
    ///   
    /// Any length is accepted by forms other than:
    ///     (len == 7 && format[0] == '#') - for color references.
    /// 
    /// This method does not do any managment of or checking of any of the whites phases/steps/colors! It is the caller's
    /// responsibility to ssure required markup has been included.
    /// 
    /// This is an efficient run once method to parse and convert the step references into colored text.
    /// </summary>
    /// <param name="Graphics">Graphics object used to draw.</param>
    /// <param name="Font">The font to use with no style</param>
    /// <param name="TextRect">The section to write into.</param>
    /// <param name="ConfigurationText">Text to write there.</param>
    /// <param name="TextColor">Text Color, not normal step color.</param>
    /// <param name="BackColor">Back color for normal step reference text.</param>
    /// <param name="BoldFont">Draw the text in bold.</param>
    /// <param name="DrawCentered">Center the text in the section.</param>
    public static void DrawWorkflowConfigurationSummary(Graphics Graphics, Font Font, Rectangle TextRect, String ConfigurationText, Color TextColor, Color BackColor, Boolean BoldFont, Boolean DrawCentered) {
      using (Font BoldFont_ = new Font(Font, BoldFont ? FontStyle.Bold : FontStyle.Regular)) {
        // The wrap width is 4 pixels narrower than the area, leaving a margin on the right.
        List<WorkflowSummaryInfoPiece> pieces = ParseWorkflowConfigurationSummary(Graphics, ConfigurationText, TextRect.Width - 4, BoldFont_);
        if (DrawCentered)
          pieces = CenterPieces(pieces, TextRect);

        foreach (WorkflowSummaryInfoPiece piece in pieces) {
          Rectangle where = piece.DisplayRectangle;
          if (!piece.IsColor) {
            //
            // Maintains a little bit of space at the end.
            //
            // It was asked for that each storage group produce it's own line, and we did
            // not want to allow any wrapping - so we enocde every required new line at 
            // the end of each storage group, however the textWidth might not have allowed
            // a whole line for each piece to be wrapped NoWrap - this little method of 
            // clipping the draw rect appropriatly (no color checks when NoWrap is used!)
            int newWidth = where.Width > TextRect.Width ? TextRect.Width : TextRect.Width + 2 - where.Left;
            where = new Rectangle(TextRect.Left + where.Left, TextRect.Top + where.Top, newWidth, TextRect.Height);
          }
          else{
            //
            // If it is a color, it will have room for the 
            // sliver... which needs to be removed for some strings, and retained for color...
            where = new Rectangle(TextRect.Left + where.Left + 3, TextRect.Top + where.Top, where.Width - 6, where.Height);
          }

          //
          // Check for a vertical scroll issue... and just exit if needbe.
          if (!where.IntersectsWith(TextRect))
            return;

          if (piece.IsStep) {
            Graphics.DrawString(piece.Text, BoldFont_, GraphicCache.GetBrush(GraphicCache.LinkTextColor), where, drawFormat);
          }
          else if (piece.IsColor) {
            MFColorSwatch.DrawSwatch(Graphics, piece.Color, where, false);
          }
          else {
            Graphics.DrawString(piece.Text, BoldFont_, GraphicCache.GetBrush(TextColor), where, drawFormat);
          }
        }
      }
    }

    /// <summary>
    /// Gets a text block's measured size.
    /// </summary>
    private static Size GetTextSize(Graphics G, String Text, Rectangle rect, Font DrawFont) {
      return UI.CalculateDrawTextSize(G, Text, rect, DrawFont, wfformat);
    }

    /// <summary>
    /// Gets a color swatch's measured size; equal to two text chars horizontally, and the height of one Xj_ test size.
    /// </summary>
    private static Size GetColorSize(Graphics G, Font DrawFont) {
      // The swatch size is static and calculated only once, from the first font passed in. Later
      // calls reuse it whatever font they pass.
      if (colorSwatchSize.IsEmpty) {
        int height = GetTextSize(G, "Xj_", new Rectangle(0, 0, 500, 500), DrawFont).Height;
        // A swatch is twice as wide as a text line is high. For example, a 15-pixel line gives a
        // 30 x 15 swatch.
        colorSwatchSize = new Size(height * 2, height);
      }

      return colorSwatchSize;
    }

    private static List<WorkflowSummaryInfoPiece> ParseWorkflowConfigurationSummary(Graphics Graphics, String ConfigurationText, int MaxWidth, Font DrawFont) {
      // Walk the text string and make a list of the text that needs to be drawn 
      // and the specifics about the bounding rectangle it was drawn in
      List<WorkflowSummaryInfoPiece> result = new List<WorkflowSummaryInfoPiece>();

      string configString = ConfigurationText;
      int currentOffsetX = 0;
      int currentOffsetY = 0;

      int currentStringEndPosition = 0;
      int currentStringEndLine = configString.Length;

      //
      // Measure the width of a space and the height of a line of text
      int spaceWidth = GetTextSize(Graphics, " ", new Rectangle(0, 0, MaxWidth, -1), DrawFont).Width - 1;
      int textHeight = GetTextSize(Graphics, "Xj_", new Rectangle(0, 0, MaxWidth, 1000), DrawFont).Height;

      //
      // Parse for color references and step references (and a bit of formatting...)
      String[] cSteps = Utility.GetStepReferences(configString.Replace("{C:#", "{S:#"));
      for(int i = 0; i < cSteps.Length; ++i) {
        if (cSteps[i].Length == 7 && cSteps[i][0] == '#')
          cSteps[i] = "{C:" + cSteps[i] + "}";
        else
          cSteps[i] = "{S:" + cSteps[i] + "}";
      }

      //
      // Get the position that color and steps are at...
      //
      // Make sure we are accounting for duplicates, this is the position where
      // we found the first instance, so we remove the instance (the replace isn't really
      // perfectly clean).
      Dictionary<int, String> cSteps_Index = new Dictionary<int, string>();
      for (int i = 0; i < cSteps.Length; ++i) {
        // Each search starts after the previous match. Repeated references therefore map to
        // successive positions, and the dictionary keys stay unique.
        int index = configString.IndexOf(cSteps[i], currentStringEndPosition);
        if (index != -1) {
          cSteps_Index.Add(index, cSteps[i]);

          //
          // Continue searching after the whole reference
          currentStringEndPosition = index + cSteps[i].Length;
        }
      }

      //
      // Split each word on to a tuple, and write it down with a specific rectangle, wrap chars as needed
      currentStringEndPosition = 0;
      // The text is cut into words. A word ends at a space, a newline, a hyphen (which stays with
      // the word), the last character, or the edges of a reference.
      for (int i = 0; i < currentStringEndLine; ++i) {
        char endingChar = configString[i];
        if (endingChar == ' ' || endingChar == '\n' || endingChar == '-' || i == currentStringEndLine - 1 || cSteps_Index.ContainsKey(i) || cSteps_Index.ContainsKey(i + 1)) {
          //
          // Get this worrd
          Boolean isStep = false;
          Boolean isColor = false;
          string word;
          // Text just before a reference is also cut off here, without its last character, when
          // that character is a space or newline.
          if (endingChar == ' ' || endingChar == '\n') {
            word = configString.Substring(currentStringEndPosition, i - currentStringEndPosition);
          }
          else if (cSteps_Index.ContainsKey(i + 1)) {
            word = configString.Substring(currentStringEndPosition, i + 1 - currentStringEndPosition);
          }
          else if (i == currentStringEndLine - 1) {
            word = configString.Substring(currentStringEndPosition, currentStringEndLine - currentStringEndPosition);
          }
          else if (cSteps_Index.ContainsKey(i)) {
            //
            // Clip
            word = cSteps_Index[i].Substring(3, cSteps_Index[i].Length - 4);

            // Determine the type
            if (word.Length == 7 && word[0] == '#') {
              isColor = true;
            }
            else {
              isStep = true;
            }

            //
            // Adjust i
            i = i + word.Length + 3;
          }
          else {
            word = configString.Substring(currentStringEndPosition, i - currentStringEndPosition + 1);
          }


          //
          // If there is an empty space, and it doesn't wrap, add the space though
          if (word.Length == 1 && word[0] == ' ') {
            if (currentOffsetX > 0) {
              currentOffsetX += spaceWidth;
            }
          }
          else if (word == "\r" && endingChar == '\n' || word == "\r\n") {
            // Move the current X & Y coordinates, which become relative to the new display field
            currentOffsetX = 0;
            currentOffsetY += textHeight;
          }
          else {
            //
            // Trim the string before adjusting the rectangle sizes (eat up the difference against the
            // text values, but a full drawing rectangle is left for the cSteps (which has been stripped
            // of it's surrounding formatting and disconnected from the string)
            word = word.Trim();
            
            if (word.Length > 0) {
              //
              // If the word is a color reference, assign the standard color swatch size, however, we need
              // to measure the font first.
              Size wordSize = isColor ? GetColorSize(Graphics, DrawFont) : GetTextSize(Graphics, word, new Rectangle(0, 0, MaxWidth, 1000), DrawFont);

              //
              // Don't allow a word to split off into a sub part of the enclosing rectangle, it
              // would no longer be clickable or render in the correct areas, or detectable via
              // the color method below
              if (currentOffsetX + wordSize.Width > MaxWidth) {
                currentOffsetX = 0;
                currentOffsetY += wordSize.Height;
              }


              // Trim the word width to ensure a good union to the enclosing width
              // (the drawing code would add a sliver using the flag 'NoWrap', but we
              //  need the spot to calculate the position for a lot of things... So we 
              //  create it here in this way instead and adjust the sliver).
              Rectangle where = new Rectangle(currentOffsetX, currentOffsetY, wordSize.Width > MaxWidth ? MaxWidth : wordSize.Width , wordSize.Height);
              currentOffsetX += wordSize.Width;

              //
              // Store the word
              result.Add(new WorkflowSummaryInfoPiece(word, where, isStep, isColor));
            }

            //
            // Wrap preserving data after wrapping each text or step element
            // no string returned for this result (we maintain a currentOffsetY
            // row count!)
            if (endingChar == '\n') {
              currentOffsetX = 0;
              currentOffsetY += textHeight;
            } 
            else if(endingChar == ' ' && currentOffsetX + spaceWidth < MaxWidth){
                currentOffsetX += spaceWidth;
            }
          }

          //
          // Atleast don't allow a space to occur on the far right
          if (MaxWidth - currentOffsetX < spaceWidth) {
            currentOffsetX = 0;
            currentOffsetY += textHeight;
          }

          currentStringEndPosition = i + 1;
        }
      }

      //
      // Manage vertical alignment against an early wrap for the things like collapsing steps, etc. if the last line ends
      // with a collapsed step, it will be shy by the absencse of a terminating space or linefeed char.
      if (result.Count == 0 || result[result.Count - 1].DisplayRectangle.Bottom != currentOffsetY + textHeight) {
        result.Add(new WorkflowSummaryInfoPiece("", new Rectangle(currentOffsetX, currentOffsetY, 0 , textHeight), false, false));
      }

      return result;
    }


    /// <summary>
    /// Draw the breakpoint indicator into a cell.
    /// </summary>
    public static void DrawBreakpointIcon(Graphics Graphics, Rectangle DisplayRectangle, Boolean IsDisabled) {
      Bitmap bp = GraphicCache.ImageBreakpoint;
      // The bottom is inset by 3 pixels and the left by 1, and the icon is placed against the left
      // edge of the ordinal cell.
      Rectangle where = new Rectangle(DisplayRectangle.Left + 1, DisplayRectangle.Top + 1, DisplayRectangle.Width, DisplayRectangle.Height - 3);

      Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      System.Drawing.Drawing2D.PixelOffsetMode originalPixelMode = Graphics.PixelOffsetMode;
      Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

      where = UI.CalculateZoomedRect(where, bp.Width, bp.Height, StringAlignment.Near, StringAlignment.Center, 1.0);
      if (IsDisabled) {
        Graphics.DrawImage(bp, where, 0, 0, bp.Width, bp.Height, GraphicsUnit.Pixel, GraphicCache.Attributes25Transparent);
      }
      else {
        Graphics.DrawImage(bp, where, 0, 0, bp.Width, bp.Height, GraphicsUnit.Pixel);
      }

      // Only the pixel offset mode is restored, not the interpolation mode.
      Graphics.PixelOffsetMode = originalPixelMode;
    }

    /// <summary>
    /// Invalidate the line (and any breakpoint indicator to the left)
    /// </summary>
    public void InvalidateRow(int RowNumber) {
      // The data row and the ordinal cell are joined, so a breakpoint or selection change repaints
      // both.
      Rectangle primary = GetDataRowRectOnScreen(RowNumber, true);
      Rectangle secondary = GetCellRectOnScreen(RowNumber, 0);

      if (!primary.IsEmpty && !secondary.IsEmpty)
        primary = Rectangle.Union(primary, secondary);

      if(!primary.IsEmpty)
        Invalidate(primary);
    }

    private void AutoSizeRowHeights() {
      using (Graphics G = CreateGraphics()) {
        // The current default height is the floor, so variable rows never shrink below it.
        int minHeight = DisplayRowHeight;

        for (int row = 0; row < TotalRows; ++row) {
          LibraryWorkflow workflow = (LibraryWorkflow)GetRowDataAt(row)[0];
          bool needConfigHeight =
            workflowEngine[workflow.FunctionID] is MFFunctionUsabilityInterface &&
            ((MFFunctionUsabilityInterface)workflowEngine[workflow.FunctionID]).UseVariableRowHeight;

          if (needConfigHeight) {
            MFFunctionUsabilityInterface function = (MFFunctionUsabilityInterface)workflowEngine[workflow.FunctionID];
            String configSummary = workflowEngine[workflow.FunctionID].GetConfigSummary(workflow);
            Boolean bold = function.GetStyle(workflow) != null ? function.GetStyle(workflow).Bold : false;

            int requiredHeightForText = -1;
            using (Font Font_ = new Font(this.Font, bold ? FontStyle.Bold : FontStyle.Regular)) {
              // Width - 8 gives the same wrap width as drawing, which trims 4 for textRect and
              // another 4 inside DrawWorkflowConfigurationSummary, so measured and drawn lines
              // match.
              List<WorkflowSummaryInfoPiece> pieces = ParseWorkflowConfigurationSummary(G, configSummary, ColumnDisplayWidths[2] - 8, Font_);
              if (pieces.Count > 0) 
                requiredHeightForText = pieces[pieces.Count - 1].DisplayRectangle.Bottom + 4;
            }

            //
            // Don't allow the row to get smaller than it already is, this would just be annoying!
            SetRowHeight(row, requiredHeightForText > minHeight ? requiredHeightForText : minHeight);
          }
        }
      }
    }

    /// <summary>
    /// Gets/set the currently selected set of indexes. These values are zero based.
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual List<int> CurrentSelection {
      set {
        // The rows that lose their selection are repainted first, then the new set.
        lock (this){
          // Unselect these lines
          foreach (int line in selection) {
            InvalidateRow(line + 1);
          }
          selection.Clear();

          int count = TotalRows;
          if (value != null) {
            foreach (int line in value) {
              // Out-of-range and duplicate indexes are dropped without error, and null clears the
              // selection.
              if (line >= 0 && line < count && !selection.Contains(line)) {
                selection.Add(line);
              }
            }
          }

          foreach (int line in selection) {
            InvalidateRow(line + 1);
          }

          // Handler exceptions are swallowed, so a failing subscriber cannot stop the selection
          // from changing.
          try {
            //
            // Pass this native event on, so people can delegate it
            if (SelectionChanged != null)
              SelectionChanged(this, null);
          }
          catch { }
        }
      }

      get {
        return selection;
      }
    }

    /// <summary>
    /// Gets/Sets the current row.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
    public int CurrentRow {
      set {
        // Setting the same single row again does nothing and does not raise SelectionChanged.
        if (selection.Count == 1 && selection[0] == value)
          return;
        
        int max = TotalRows - 1;
        if (value < 0 || value > max) {
          // Any value out of range clears the selection, including -1.
          CurrentSelection = null;
        }
        else {
          CurrentSelection = new List<int> { value };
        }
      }

      get {
        if (this.selection.Count == 0) {
          return -1;
        }
        // The most recently added index counts as current, so Shift+click ranges start from the
        // last row clicked.
        return this.selection[this.selection.Count - 1];
      }
    }

    public LibraryWorkflow GetWorkflowLineAt(int Row) {
      if (Row < 0 || Row > TotalRows - 1)
        return null;

      return (LibraryWorkflow)GetRowDataAt(Row)[0];
    }

    /// <summary>
    /// Gets the currently selected items.
    /// </summary>
    public List<LibraryWorkflow> SelectedWorkflow {
      get {
        List<LibraryWorkflow> workflows = new List<LibraryWorkflow>();
        foreach (int line in this.selection) {
          workflows.Add((LibraryWorkflow)GetRowDataAt(line)[0]);
        }
        return workflows;
      }
    }

    /// <summary>
    /// Get the indent level infomrmation for the workflow line
    /// </summary>
    internal WorkflowLineInfo GetLineInfo(int RowIndex) {
      return (WorkflowLineInfo)GetRowDataAt(RowIndex)[1];
    }

    private void ExpandCollapseWorkflowGroupLine(int Row, Boolean Expand) {
      WorkflowLineInfo info = ((WorkflowLineInfo)GetRowDataAt(Row - 1)[1]);
      LibraryWorkflow workflow = (LibraryWorkflow)GetRowDataAt(Row - 1)[0];
      if (!info.IsGroup)
        return;
      if (workflow.Collapsed == !Expand)
        return;

      List<int> rows = new List<int>();
      List<Boolean> vis = new List<Boolean>();

      // Get the child row ids and their new states
      GetRowVisibilityForGroup(Row - 1, rows, vis, Expand);

      //
      // If collapsing, remove the hidden rows from the currently selected list, but restore the rest of the selection
      if (!Expand) {
        List<int> newSelection = new List<int>();
        foreach (int index in rows) {
          if (selection.Contains(index)) {
            newSelection.Add(index);
          }
        }

        if (newSelection.Count > 0) {
          List<int> newRealSelection = new List<int>();
          newRealSelection.AddRange(selection);
          foreach (int toRemove in newSelection) {
            newRealSelection.Remove(toRemove);
          }
          CurrentSelection = newRealSelection;
        }
      }

      //
      // Set the new visibility, toggling the "Collapsed" attribute in the LibraryFunction line object includes this:
      SetRowVisibility(rows.ToArray(), vis.ToArray());
      // The group flag is set after the child rows are hidden or shown. Nested groups keep their
      // own flag.
      workflow.Collapsed = !Expand;
      InvalidateRow(Row);
    }

    private void GetRowVisibilityForGroup(int GroupRow, List<int> Rows, List<Boolean> Visibility, Boolean Expand) {
      WorkflowLineInfo info = (WorkflowLineInfo)GetRowDataAt(GroupRow)[1];
      if (!info.IsGroup)
        return;

      //
      // We work out the game from the line following the one we are modifying:
      int rows = TotalRows;
      for (int row = GroupRow + 1; row < rows; ++row) {
        WorkflowLineInfo currentInfo = (WorkflowLineInfo)GetRowDataAt(row)[1];
        LibraryWorkflow currentWorkflow = (LibraryWorkflow)GetRowDataAt(row)[0];

        //
        // If this line matches our indent level again, the group has ended, drop out now.
        if (currentInfo.IndentLevel == info.IndentLevel) 
          return;

        //
        // Map and de-or-activate the current line's visibility state
        Rows.Add(row);
        Visibility.Add(Expand);

        //
        // Expand or collapse any groups while we're at it, by finding them we save
        // the entire finding functions from being specified - all we need is the virtual
        // call to change it's state, and we will represent the change in the collapsing
        // attribute
        if (currentInfo.IsGroup) {
          // When expanding, a nested group shows its own rows only if it is not collapsed itself.
          // When collapsing, every level is hidden.
          GetRowVisibilityForGroup(row, Rows, Visibility, Expand ? !currentWorkflow.Collapsed : false);
          // This skips the rows the nested call has already handled. If the nested group added
          // none, this is the nested row itself.
          row = Rows[Rows.Count - 1];
        }
      }
    }

    protected override Boolean IsInputKey(Keys keyData) {
      if (keyData == Keys.Up || keyData == Keys.Down) {
        // Up and Down are claimed so the form does not use them to move focus.
        return true;
      }

      return base.IsInputKey(keyData);
    }

    /// <summary>
    /// decends or ascends view position
    /// </summary>
    public int GetNextVisiblePosition(int StartingRow, Boolean Backwards) {
      int startRow = StartingRow;
      int totalRows = TotalRows;
      int i = startRow + (Backwards ? -1 : 1);
      while (i >= 0 && i < totalRows) {
        // A row whose height is zero is hidden inside a collapsed group and is skipped. -1 means
        // there is no visible row in that direction.
        if (GetRowDisplayHeight(i) != 0) {
          return i;
        }
		i += Backwards ? -1 : 1;
      }
      return -1;
    }

    protected override void OnKeyDown(KeyEventArgs e) {
      if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up) {
        int cRow = CurrentRow;
        e.Handled = true;

        // Get the next suitable position:
        if (e.KeyCode == Keys.Down) {
          cRow = GetNextVisiblePosition(cRow, false);
        }
        else if (e.KeyCode == Keys.Up) {
          cRow = GetNextVisiblePosition(cRow, true);
        }
        else {
          return;
        }

        if (cRow == -1)
          return;

        //
        // -1 returns if the current selection is the only one visible - the first/last group member in a group that is collapsed
        if (cRow != CurrentRow)
          CurrentSelection = new List<int>() { cRow };

        //
        // Update and make sure we are focused...
        Update();
        // EnsureVisible counts the header row, hence the +1.
        if (selection.Count > 0)
          EnsureVisible(selection[0] + 1);
      }
      else if (e.KeyCode == Keys.Delete) {
        int cRow = CurrentRow;
        e.Handled = true;

        // The Delete key never removes the last row, and does nothing when no row is selected.
        if (cRow > -1 && cRow < TotalRows - 1) {
          this.RemoveRow(cRow);
        }
      }
      else {
        base.OnKeyDown(e);
      }
    }

    private void ChangePeekHoverCell(Point NewCell, Boolean IsOn) {
      // Only cells in the peek column count as hovered. Anything else becomes empty.
      if (NewCell.X != 3)
        NewCell = Point.Empty;

      if (peekHoverCell == NewCell && IsOn == peekOn)
        return;

      Point prevHover = peekHoverCell;
      peekHoverCell = NewCell;

      if (!IsOn && peekOn) {
        peekOn = IsOn;
        frmWorkflowConfigViewer.HideWorkflowConfig();
      }
      else if (IsOn && !peekOn) {
        peekOn = IsOn;
        try {
          Cursor = System.Windows.Forms.Cursors.AppStarting;
          // Row - 1 maps the hovered grid row to its data row.
          LibraryWorkflow tempWorkflow = (LibraryWorkflow)GetRowDataAt(peekHoverCell.Y - 1)[0];
          Control hostControl = this.FindForm();

          Rectangle screenRect = hostControl.RectangleToScreen(hostControl.ClientRectangle);
          // The preview is placed just past the right edge of the form, adding half of the border
          // width.
          int x = screenRect.Right + 1 + (hostControl.Bounds.Width - hostControl.ClientRectangle.Width) / 2;

          Rectangle cellScreenRect = GetCellRectOnScreen(peekHoverCell.Y, peekHoverCell.X);
          // If the cell is off screen, the preview is centred on the primary screen's working area
          // instead.
          if (cellScreenRect.IsEmpty)
            cellScreenRect = Screen.PrimaryScreen.WorkingArea;
          else
            cellScreenRect = RectangleToScreen(cellScreenRect);

          int y = cellScreenRect.Top + cellScreenRect.Height / 2;
          AuthoringUtility.ShowWorkflowConfigImage(tempWorkflow, task, new Point(x, y));
        }
        catch { }
        finally {
          Cursor = System.Windows.Forms.Cursors.Default;
        }
      }

      //
      // Just redraw the entire column of icons - even though it might actually be 
      // only one cell...
      if (!prevHover.IsEmpty) {
        Rectangle prevHoverCellRect = GetCellRectOnScreen(prevHover.Y, prevHover.X);
        Invalidate(prevHoverCellRect);
      }

      //
      // ... and the new cell
      if (!peekHoverCell.IsEmpty) {
        Rectangle newHoverCellRect = GetCellRectOnScreen(peekHoverCell.Y, peekHoverCell.X);
        Invalidate(newHoverCellRect);
      }
    }

    protected override void OnMouseDown(MouseEventArgs e) {
      Point spot = this.HitTest(e.X, e.Y);

      //
      // When mousedown outside the rows or on the header, we cancel the current selection, so people can then right click to paste...
      if (spot.Y == -1 || spot.Y == 0) {
        this.CurrentSelection = null;
      }
      //
      // When the user right-clicks an item, we make the current view reflect it, this makes the grid act more intuatively
      // to the user (people would generally otherwise be caught off gaurd that the row they intended to modify is not
      // part of the current selection)
      else if (e.Button == MouseButtons.Right) {
        //
        // Trailer row
        if (spot.Y == TotalRows) {
          Rectangle bottomRect = GetCellRectOnScreen(spot.Y, spot.X);
          // In the trailer row, a right click in its lower 40% clears the selection instead of
          // selecting that row.
          if (e.Y >= bottomRect.Y + (bottomRect.Height * 0.6))
            CurrentSelection = null;
          else
            CurrentSelection = new List<int>() { spot.Y - 1 };
        }
        else {
          CurrentSelection = new List<int>() { spot.Y - 1 };
        }
      }

      //
      // If they clicked an ordinal, without ctrl or shift, also trigger an invalidation reset (it'll be drawn as highlit
      // the next portion of the code via the called delegate).
      else if (e.Button == MouseButtons.Left && spot.Y > 0 && spot.X == 0) {
        // Virtual keys 17 and 16 are Ctrl and Shift. A negative state means the key is held down.
        bool ctrl = RawWindows.GetKeyState(17) < 0;
        bool shift = RawWindows.GetKeyState(16) < 0;

        //
        // If the current selection contains the row we are clicking... already we don't have to do anything - we need
        // to allow people to MouseDown, drag and decide at the moment of MouseDown if they want to keep things at the 
        // current selection or if they wish to drag the item somewhere...
        if (!ctrl && !shift) {
          // A plain click on a row that is already selected keeps the selection, so several rows
          // can be dragged together.
          if (!selection.Contains(spot.Y - 1))
            CurrentSelection = new List<int>(1) { spot.Y - 1 };
        }
      }
      else if (e.Button == MouseButtons.Left && spot.X == 3) {
        // A press on the peek icon opens the preview and returns early, which skips focus and the
        // base handling.
        ChangePeekHoverCell(spot, true);
        return;
      }
      Focus();
      base.OnMouseDown(e);
    }

    public override void CellClicked(int Row, int Column, int MouseX, int MouseY, ref bool Cancel) {
      //
      // Do not let the user mess with the fixed row
      if (Row == 0) {
        return;
      }
      else if (RawWindows.GetKeyState(17) < 0) {
        lock (this) {
          if (!selection.Contains(Row - 1)) {
            selection.Add(Row - 1);
          }
          else {
            selection.Remove(Row - 1);
          }
          // A Ctrl+click toggles the row in or out of the selection without clearing the other
          // rows.
          InvalidateRow(Row); // Only this row changed.
        }

        try {
          //
          // Pass this native event on, so people can delegate it
          if (SelectionChanged != null)
            SelectionChanged(this, null);
        }
        catch { }
      }
      else if (RawWindows.GetKeyState(16) < 0) {
        lock (this) {
          // Some lines were already set
          int startIndex = this.CurrentRow;
          int endIndex = Row - 1;

          // When the selection is not empty, CurrentRow cannot be negative, so this branch does
          // not run.
          if (startIndex < 0 && selection.Count > 0) {
            startIndex = 0;
          }

          // Shift+click with nothing selected does nothing.
          if (startIndex == -1) {
            return;
          }

          if (endIndex < startIndex) {
            // Flip the list if user dragged up
            int temp = endIndex;
            endIndex = startIndex;
            startIndex = temp;
          }

          // Add the items between the starting and end index to the selection that are not there already
          // currently, selects all of the items that were not already currently selected
          for (int i = startIndex; i <= endIndex; ++i) {
            if (!selection.Contains(i)) {
              selection.Add(i);
              InvalidateRow(i + 1);
            }
          }
        }

        try {
          //
          // Pass this native event on, so people can delegate it
          if (SelectionChanged != null)
            SelectionChanged(this, null);
        }
        catch { }
      }
      // Check for a click on the collapse/expand image, don't change
      // the selection possibilities by clicking on this because you can't drag on a cell that takes a signle click other than
      // the Expanded embelishment... (basically dropping it shouldn't work, the code to do so would be complex or not possible
      // as it is now...)
      else if (Column == 1 && ((WorkflowLineInfo)GetRowDataAt(Row - 1)[1]).IsGroup) {
        Rectangle cellRect = GetCellRectOnScreen(Row, 1);
        Rectangle detailRect = new Rectangle(cellRect.Left + 2, cellRect.Top, cellRect.Width - 4, cellRect.Height - 4);

        WorkflowLineInfo info = (WorkflowLineInfo)GetRowDataAt(Row - 1)[1];
        LibraryWorkflow workflow = (LibraryWorkflow)GetRowDataAt(Row - 1)[0];
        Rectangle toggleRect = info.GetGroupRect(detailRect);
        if (toggleRect.Contains(MouseX, MouseY)) {
          // Passing the current Collapsed flag as Expand toggles the group.
          this.ExpandCollapseWorkflowGroupLine(Row, workflow.Collapsed);
        }
        else {
          //
          // Complete implementation of base class, overlaoding
          lock (this) {
            base.CellClicked(Row, Column, MouseX, MouseY, ref Cancel);

            if (!Cancel) {
              this.CurrentSelection = new List<int>() { Row - 1 };
            }
          }
        }
      }
      //
      // Don't allow people to deselect the last cell in the selection if it is already a singple select (down click and up click cycle)
      // if the user intends to just 'not click' on the last row to accept/select that last function as it were, it would be unintutitive to us
      // that we select the row, and intuative to us that we unselect it: this inconsistant.
      //
      else if (Column > 0 && Row == TotalRows && CurrentSelection.Count == 1 && CurrentSelection[0] == Row - 1) {
        Rectangle bottomRect = GetCellRectOnScreen(Row, Column);
        // A click in the lower 40% of an already selected last row clears the selection.
        if (MouseY >= bottomRect.Y + (bottomRect.Height * 0.6)) {
          lock (this) {
            //
            // Complete implementation of base class, overlaoding
            base.CellClicked(Row, Column, MouseX, MouseY, ref Cancel);

            if (!Cancel) {
              this.CurrentSelection = null;
            }
          }
        }
      }
      else {
        lock (this) {
          //
          // Complete implementation of base class, overlaoding
          base.CellClicked(Row, Column, MouseX, MouseY, ref Cancel);

          if (!Cancel) {
            this.CurrentSelection = new List<int>() { Row - 1 };
          }
        }
        //
        // Don't call the double-click event in the line, we don't need it, the management of
        // CurrentRow change events will accomodate any specific line handling for a workflow change
      }
    }

    /// <summary>
    /// We try to let the user edit groups by suspending the double-click behavior, then
    /// this method handles the call to the base implementation by default. We use this
    /// method because we don't know HitTest works for the double click event published
    /// in the control API, which propagates this event.
    /// </summary>
    protected override void OnDoubleClick(EventArgs e) {
      // The cursor is hit-tested here because this event carries no mouse coordinates.
      Point mousePosition = PointToClient(System.Windows.Forms.Cursor.Position);
      Point hit = this.HitTest(mousePosition.X, mousePosition.Y);

      if (hit.Y > 0 && hit.X == 1) {
        Rectangle cellRect = GetCellRectOnScreen(hit.Y, 1);
        Rectangle detailRect = new Rectangle(cellRect.Left + 2, cellRect.Top, cellRect.Width - 4, cellRect.Height - 4);

        WorkflowLineInfo info = (WorkflowLineInfo)GetRowDataAt(hit.Y - 1)[1];
        // Double-clicks on the group toggle or the peek column are swallowed, so fast toggling
        // does not also raise the base double-click.
        if (info.GetGroupRect(detailRect).Contains(mousePosition)) {
          return;
        }
      }
      else if (hit.X == 3) {
        return;
      }

      base.OnDoubleClick(e);
    }

    protected override void OnMouseMove(MouseEventArgs e) {
      base.OnMouseMove(e);

      //
      // Hover tracker
      Point potentialCell = HitTest(e.X, e.Y);
      if (potentialCell.X == 3) {
        // Moving onto another peek cell while the preview is open closes it.
        if (!peekOn || (peekOn && potentialCell != peekHoverCell)) {
          ChangePeekHoverCell(potentialCell, false);
        }
      }
      else {
        ChangePeekHoverCell(Point.Empty, false);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e) {
      base.OnMouseUp(e);

      if (e.Button == MouseButtons.Left) {
        // Releasing the left button closes the preview but keeps the hover cell, so the icon stays
        // drawn.
        ChangePeekHoverCell(peekHoverCell, false);
      }
    }

    protected override void OnMouseLeave(EventArgs e) {
      base.OnMouseLeave(e);
      ChangePeekHoverCell(Point.Empty, false);
    }

    private static StringFormat wfformat = null;
    private static StringFormat drawFormat = null;
    /// <summary>
    /// This is one indent step in pixels: 20% of the DPI width, which is 19 at 96 DPI.
    /// </summary>
    internal static int indentSize = Convert.ToInt32(UI.CurrentDPI.Width * 0.2);
    private static Size colorSwatchSize = Size.Empty;

    private int lastWidth = -1;

    protected override void OnResize(EventArgs e) {
      base.OnResize(e);

      //
      // If the width has changed, re-adjust the row heights
      if (lastWidth != Width) {
        AutoSizeRowHeights();
        lastWidth = Width;
      }
    }

    private Point peekHoverCell = Point.Empty;
    private Boolean peekOn = false;
  }
}
