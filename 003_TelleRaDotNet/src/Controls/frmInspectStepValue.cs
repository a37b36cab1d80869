/*
 * Shows a single step value in a modal window, choosing the view by the value's runtime type:
 * picture blobs and bitmaps go to an image display, result grids to a list, and anything else to a
 * read-only text box, with a bottom label summarizing size. ShowStepValue is the entry point;
 * non-picture blobs skip the window and are written to a temp file that is then opened as a
 * document. Double-clicking a grid cell calls ShowStepValue again for that cell's value, so nested
 * grids and blobs can be drilled into one level at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
  public class frmInspectStepValue : System.Windows.Forms.Form
  {
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Never null after construction; it is reused as the prefix of drill-down titles.
    /// </summary>
    private string stepName;
    GeneralDesktopList gridValues;
    MFTextBox txt;
    MFImageDisplay picValue;
    System.Windows.Forms.Label lblAdditionalInformation;
    
    /// <summary>
    /// Private, so windows are built only through ShowStepValue; all four viewers start hidden and
    /// only the chosen one is docked to fill and made visible.
    /// </summary>
    private frmInspectStepValue(string StepName, object Value)
    {
      this.InitializeComponent();
      stepName = StepName == null ? "" : StepName;
      if (stepName.Length > 0)
        this.Text += " (" + stepName + ")";
      // Picture blobs are checked before plain bitmaps and grids; a blob that is not a picture
      // falls through to the text view here, though ShowStepValue normally diverts such blobs
      // before this point.
      if ((Value is ResultBlobValue) && ((ResultBlobValue)Value).IsPictureType)
      {
        Bitmap bmp = ((ResultBlobValue)Value).GetAsBitmap();
        picValue.Image = bmp;
        picValue.Dock = DockStyle.Fill;
        picValue.Visible = true;
        lblAdditionalInformation.Text = UI.BytesToText(((ResultBlobValue)Value).Length) + " (" + bmp.Width.ToString() + " X " + bmp.Height.ToString() + ")";
        lblAdditionalInformation.Visible = true;
      }
      else if (Value is Bitmap)
      {
        picValue.Image = (Bitmap)Value;
        picValue.Dock = DockStyle.Fill;
        picValue.Visible = true;
        lblAdditionalInformation.Text = "(" + picValue.Image.Width.ToString() + " X " + picValue.Image.Height.ToString() + ")";
        lblAdditionalInformation.Visible = true;
      }
      else if (Value is ResultGrid)
      {
        ResultGrid grid = (ResultGrid)Value;
        GridDefinition d = grid.GridDefinition;
        List<string> cols = new List<string>();
        List<bool> colsClickable = new List<bool>();
        List<int> colsWidths = new List<int>();
        // Column 0 is an unnamed, non-clickable slot, so data columns start at index 1, matching
        // the 1-based column numbers GetRowValue takes.
        cols.Add(null);
        colsClickable.Add(false);
        colsWidths.Add(96);
        for (int i = 0; i < d.Count; i++)
        {
          cols.Add(d[i].ColumnName);
          colsClickable.Add(true);
          colsWidths.Add(96);
        }
        gridValues.ColumnSetup = new InfoGridColumns(cols.ToArray(), colsWidths.ToArray(), colsClickable.ToArray()); 
        List<object[]> x = new List<object[]>();
        int colCount = d.Count;
        for (int row = 0; row < grid.Count; row++)
        {
          // Slot 0 stays null to line up with the extra leading column; rows are fetched 1-based,
          // so row 0 of the list holds grid row 1.
          object[] values = new object[colCount + 1];
          for (int col = 1; col <= colCount; col++)
            values[col] = grid.GetRowValue(row + 1, col);
          x.Add(values);
        }
        gridValues.ChangeData(x);
        for (int i = 1; i < gridValues.ColumnSetup.Count; i++)
          gridValues.AutoSizeColumn(i, 0.5, 2, false);
        gridValues.Dock = DockStyle.Fill;
        gridValues.Visible = true;
        // For example, 1 row and 3 columns gives "1 row, 3 columns".
        lblAdditionalInformation.Text = grid.Count.ToString() + (grid.Count == 1 ? " row, " : " rows, ") + d.Count.ToString() + (d.Count == 1 ? " column" : " columns");
        lblAdditionalInformation.Visible = true;
      }
      else
      {
        if (Value == null)
          txt.Text = "(No Value)";
        else
          txt.Text = Value.ToString();
        txt.Dock = DockStyle.Fill;
        txt.Visible = true;
        if (Value is string)
        {
          lblAdditionalInformation.Text = txt.Text.Length.ToString() + (txt.Text.Length == 1 ? " character" : " characters");
          lblAdditionalInformation.Visible = true;
        }
        else
          lblAdditionalInformation.Visible = false;
      }
    }

    private void frmInspectStepValue_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      FormUI.DrawBackground(this, e.Graphics);
    }

    /// <summary>
    /// Returning false for the fixed header row or column leaves those cells to the grid's own
    /// drawing; for data cells, ResultValue wrappers are unwrapped and nested grids and blobs are
    /// drawn underlined in blue to show they can be double-clicked.
    /// </summary>
    private bool gridValues_DrawGridCell(InfoGrid Grid, System.Drawing.Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed)
    {
      if ((Row < 1) || (Col < 1))
        return false;
      object x = gridValues.GetRowDataAt(Row - 1)[Col];
      if (x is ResultValue)
        x = ((ResultValue)x).GetValueAsObject();
      InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, Grid.BackColor, Grid.FixedBackColorStart, Grid.FixedBackColorEnd);
      if ((x is ResultGrid) || (x is ResultBlobValue))
      {
        using (System.Drawing.Font f = new System.Drawing.Font(Grid.Font, FontStyle.Underline))
            Graphics.DrawString(x.ToString(), f, GraphicCache.GetBrush(Color.Blue), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
      }
      else if (x == null)
        Graphics.DrawString("(null)", Grid.Font, GraphicCache.GetBrush(Color.Gray), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
      else
        Graphics.DrawString(x.ToString(), Grid.Font, GraphicCache.GetBrush(Grid.ForeColor), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);

      InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, Grid.ShowHorizontalGridLines, Grid.ShowVerticalGridLines, Grid.GridLineColor, Grid.GridLineFixedColor);
      return true;
    }

    private void gridValues_DoubleClick(object sender, System.EventArgs e)
    {
      System.Drawing.Point p = gridValues.PointToClient(Cursor.Position);
      Point hitTestResult = gridValues.HitTest(p.X, p.Y);
      // HitTest yields X as column and Y as row in grid coordinates; zero means the header, which
      // is ignored.
      if ((hitTestResult.Y > 0) && (hitTestResult.X > 0))
      {
        object x = gridValues.GetRowDataAt(hitTestResult.Y - 1)[hitTestResult.X];
        if (x is ResultValue)
          x = ((ResultValue)x).GetValueAsObject();
        string stepDesc = stepName + " (Row " + hitTestResult.Y.ToString() + ", Column " + hitTestResult.X.ToString() + ") -> ";
        stepDesc += x == null ? "(null)" : x.ToString();
        // The title carries the parent step name, the cell position and the value's text; the
        // connection is passed as null.
        ShowStepValue(this, stepDesc, x, null);
      }
    }

    public static void ShowStepValue(System.Windows.Forms.IWin32Window Parent, string StepName, object Value, DBConnection UserConnection)
    {
      // Non-picture blobs are written to a file named after the blob in the temp folder,
      // overwriting any file of the same name, and then handed to Utility.OpenDocument.
      if ((Value is ResultBlobValue) && !((ResultBlobValue)Value).IsPictureType)
      {
        ResultBlobValue blobValue = (ResultBlobValue)Value;
        string outf = BlobTempFileName(blobValue.FullFileName);
        string src = System.IO.Path.Combine(System.IO.Path.GetTempPath(), outf);
        System.IO.FileStream s = null;
        try
        {
          s = new System.IO.FileStream(src, System.IO.FileMode.Create, System.IO.FileAccess.Write);
          byte[] b = blobValue.GetData();
          s.Write(b, 0, b.Length);
        }
        catch (Exception ex)
        {
          // The cast assumes the parent window is a Form.
          TelleRa.DotNet.Err.ShowError((System.Windows.Forms.Form)Parent, "Error displaying value for blob value \"" + src + "\": " + ex.Message);
        }
        finally
        {
          if (s != null)
          {
            s.Close();
            s = null;
          }
        }
        Utility.OpenDocument(src, null);
      }
      else
        using (frmInspectStepValue f = new frmInspectStepValue(StepName, Value))
          f.ShowDialog(Parent);
    }

    /// <summary>
    /// Keeps only the part after the last backslash, slash or colon, then drops trailing dots and
    /// spaces; for example "C:\data\report.pdf. " becomes "report.pdf", and null becomes "".
    /// </summary>
    private static string BlobTempFileName(string fileName)
    {
      string name = fileName == null ? "" : fileName;
      int i = name.LastIndexOfAny(new char[] { '\\', '/', ':' });
      if (i >= 0)
        name = name.Substring(i + 1);
      return name.TrimEnd('.', ' ');
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.gridValues = new GeneralDesktopList();
      this.txt = new MFTextBox();
      this.picValue = new MFImageDisplay();
      this.lblAdditionalInformation = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // gridValues
      // 
      this.gridValues.AllowCopyToClipboard = true;
      this.gridValues.AllowSaveToDisk = true;
      this.gridValues.BackColor = System.Drawing.SystemColors.Window;
      this.gridValues.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQMAAAATAAAABAEIQ29sdW1uIDBgAAAAAQABABMAAAAEAQhDb2x1bW4gMWAAAAABAAEAEwAAAAQBCENvbHVtbiAyYAAAAAEAAQA=");
      this.gridValues.Font = new System.Drawing.Font("Segoe UI", 9F);
      this.gridValues.Location = new System.Drawing.Point(13, 49);
      this.gridValues.Name = "gridValues";
      this.gridValues.SaveToDiskTitle = "Export Grid Values";
      this.gridValues.Size = new System.Drawing.Size(339, 216);
      this.gridValues.TabIndex = 0;
      this.gridValues.Text = "Inspect Step Value Grid";
      this.gridValues.Visible = false;
      this.gridValues.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridValues_DrawGridCell);
      this.gridValues.DoubleClick += new System.EventHandler(this.gridValues_DoubleClick);
      // 
      // txt
      // 
      this.txt.BackColor = System.Drawing.Color.White;
      this.txt.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txt.Location = new System.Drawing.Point(300, 170);
      this.txt.Multiline = true;
      this.txt.Name = "txt";
      this.txt.ReadOnly = true;
      this.txt.Size = new System.Drawing.Size(100, 108);
      this.txt.TabIndex = 2;
      this.txt.Visible = false;
      // 
      // picValue
      // 
      this.picValue.AllowChanging = false;
      this.picValue.BackColor = System.Drawing.Color.White;
      this.picValue.Image = null;
      this.picValue.Location = new System.Drawing.Point(300, 104);
      this.picValue.Name = "picValue";
      this.picValue.ShowBorder = false;
      this.picValue.ShowTelleRaLogoIfEmpty = false;
      this.picValue.Size = new System.Drawing.Size(100, 60);
      this.picValue.TabIndex = 3;
      this.picValue.Text = "mfImageDisplay1";
      this.picValue.Visible = false;
      // 
      // lblAdditionalInformation
      // 
      this.lblAdditionalInformation.AutoSize = true;
      this.lblAdditionalInformation.BackColor = System.Drawing.Color.Transparent;
      this.lblAdditionalInformation.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.lblAdditionalInformation.Location = new System.Drawing.Point(7, 312);
      this.lblAdditionalInformation.Name = "lblAdditionalInformation";
      this.lblAdditionalInformation.Size = new System.Drawing.Size(38, 15);
      this.lblAdditionalInformation.TabIndex = 4;
      this.lblAdditionalInformation.Text = "label1";
      this.lblAdditionalInformation.Visible = false;
      // 
      // frmInspectStepValue
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.ClientSize = new System.Drawing.Size(482, 334);
      this.Controls.Add(this.picValue);
      this.Controls.Add(this.txt);
      this.Controls.Add(this.gridValues);
      this.Controls.Add(this.lblAdditionalInformation);
      this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmInspectStepValue";
      this.Padding = new System.Windows.Forms.Padding(7);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Inspect Step Value";
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmInspectStepValue_Paint);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
  }
}
