/*
 * Provides a dialog that edits one StyleInfo through a name box and a property grid. Each grid row
 * lists a property the set type supports, whether it is set, and its value. The constructor fills
 * the grid through RefreshScreen. The grid's events then draw each value by its type, choose an
 * editor for the value column, and write font or image picks straight into the row data. Only the
 * OK handler copies rows back into the StyleInfo, through RealizeChanges, and it keeps a clone to
 * restore from if that fails. A null set type means the default style: every common property is
 * listed, and the color and font ones cannot be unset.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TelleRa.DotNet;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;
using TelleRa.ScreenDesign;
using TelleRa.ScreenDesign.LabelAlignments;


namespace TelleRa.DotNet.ScreenDesign {
   public class frmStyleEditor : Form {

      /// <summary>
      /// Default editor for the value column (column 3). It is registered in the constructor and
      /// put back after every edit, so a type-specific editor never stays on the column.
      /// </summary>
      private GridTextColumnEditor textEditor = new GridTextColumnEditor(false);
      /// <summary>
      /// Created the first time a boolean value is edited, then reused.
      /// </summary>
      private GridComboColumnEditor<bool> booleanEditor;
      private GridComboColumnEditor<LabelAlignment> labelAlignmentEditor;
      private GridComboColumnEditor<LabelPosition>  labelPositionEditor;
      /// <summary>
      /// Shared by double values and the integer row-height value. BeforeEditCell resets its range,
      /// step and decimals through ChangeProperties before each use, so these starting values are
      /// overwritten.
      /// </summary>
      private GridNumericColumnEditor numberEditor = new GridNumericColumnEditor(0, 100, .25, 2);
      private GridNumericSetColumnEditor numericSetEditor;
      /// <summary>
      /// The style being edited. Rows are copied back into it only by RealizeChanges.
      /// </summary>
      private StyleInfo styleInfo;
      /// <summary>
      /// Null selects default-style mode, which checks this field in several places.
      /// </summary>
      private SetType setType;
      /// <summary>
      /// When null, window settings are neither restored on load nor saved on closing.
      /// </summary>
      private string userLogin;

      private IContainer components;
      private TableLayoutPanel tableLayoutPanel1;
      private Label label1;
      private MFTextBox txtName;
      private GeneralDesktopList gridProperties;
      private SectionHeader sectionHeader1;
      private TableLayoutPanel tableLayoutPanel2;
      private Button btnOK;
      private Button btnCancel;
      private TelleRa.Help.MFHelpButton mfHelpButton1;


      /// <summary>
      /// Rejects a null style before building any controls. The text editor must be registered on
      /// column 3 before RefreshScreen fills the grid, so the first edit has an editor.
      /// </summary>
      public frmStyleEditor(SetType SetType, StyleInfo StyleInfo, string UserLogin) {
         if(StyleInfo == null) throw (new Exception("The style information must be specified."));
         InitializeComponent();
         this.styleInfo = StyleInfo;
         this.setType = SetType;
         if(setType == null)
            this.Text = "Edit Default Control Style";
         // Row height is a quarter inch at the current DPI: 96 DPI gives 24 pixels, 120 DPI gives
         // 30.
         gridProperties.DataRowHeight = Convert.ToInt32(UI.CurrentDPI.Height * 0.25);
         userLogin = UserLogin;
         gridProperties.AddEditor(3, textEditor);
         RefreshScreen();
         }

      private void frmStyleEditor_Load(object sender, EventArgs e) {
         if(userLogin != null) TelleRa.DotNet.UserInterface.FormUI.RetrieveFormSettings(userLogin, this);
         }

      private void frmStyleEditor_FormClosing(object sender, FormClosingEventArgs e) {
         if(userLogin != null) TelleRa.DotNet.UserInterface.FormUI.SaveFormSettings(userLogin, this);
         }

      private void frmStyleEditor_Paint(object sender, PaintEventArgs e) {
         FormUI.DrawBackground(this, e.Graphics);
         }

      // this amazing method returns all of the StyleInfo properties supported by ANY set type in the most common groups
      private Dictionary<string, object> GetAllSupportedProperties() {
         // return combined keys from: totally identical, press effect, disabled, focus, screen label
         // the overwhelming size of the totally identical group means the others are treated as subgroups to it
         // the dialog box itself indicates what is actually supported based on the set type
         Dictionary<string, object> dict = StyleInfo.GetSupportedProperties(new SetType(ControlType.Step, StepStyle.TotallyIdentical, ShapeStyle.Rectangle));
         // Returns the union of property names supported by a step style with the totally
         // identical, press effect, disabled and focus styles, plus a totally identical shape.
         List<SetType> subSets = new List<SetType>();
         subSets.AddRange(new SetType[] {
                          new SetType(ControlType.Step, StepStyle.PressEffect, ShapeStyle.Rectangle),
                          new SetType(ControlType.Step, StepStyle.Disabled, ShapeStyle.Rectangle),
                          new SetType(ControlType.Step, StepStyle.Focus, ShapeStyle.Rectangle),
                          new SetType(ControlType.Shape, StepStyle.TotallyIdentical, ShapeStyle.Rectangle),
                          });
         Dictionary<string, object> subSetDict;
         // Keys are added only when missing, so for a name found in several sets, the default
         // value from the first set containing it wins, and the base set is checked first.
         foreach(SetType subSet in subSets) {
            subSetDict = StyleInfo.GetSupportedProperties(subSet);
            foreach(string key in subSetDict.Keys) {
               if(!dict.ContainsKey(key)) dict.Add(key, subSetDict[key]);
               }
            }
         return dict;
         }

      private void RefreshScreen() {
         txtName.Text = styleInfo.Name;
         // Default-style mode shows the name but does not let it be changed.
         if(setType == null)  txtName.Enabled = false;
         Dictionary<string, object> supportedProps = null;
         if(setType == null) {
            supportedProps = GetAllSupportedProperties();
            }
         else
            supportedProps = StyleInfo.GetSupportedProperties(setType);
         // Each row is built as [unused placeholder, property name, is-set flag, value]. The draw,
         // edit and save code all read columns 1 to 3 by these positions.
         string[] propList = new string[supportedProps.Keys.Count];
         supportedProps.Keys.CopyTo(propList, 0);
         List<object[]> listData = new List<object[]>();
         bool hasProp;
         foreach (string propName in propList) {
            // A set property shows its stored value, with the supported default passed in as a
            // fallback. An unset property shows the default value, so its row still has a typed
            // value to pick an editor from once it is checked.
            hasProp = styleInfo.HasProperty(propName);
            listData.Add(new object[] { 
                                        null, 
                                        propName, 
                                        hasProp, 
                                        hasProp ? styleInfo.GetProperty(propName, supportedProps[propName]) : supportedProps[propName] 
                                        });
            }
         gridProperties.ChangeData(listData);
         gridProperties.AutoSizeColumn(1, .5, 0, false);
         }

      private void RealizeChanges() {
         // The name is copied first, then each row either adds or updates its property or queues
         // it for removal.
         styleInfo.Name = txtName.Text;
         List<string> indicesToRemove = new List<string>();
         for(int i = 0, rows = gridProperties.TotalRows; i < rows; i++) {
            object[] row = gridProperties.GetRowDataAt(i);
            string propName = (string)row[1];
            bool propIsSet = (bool)row[2];
            // In default-style mode, the four protected properties (BACKCOLOR, BACKCOLORBLEND,
            // FORECOLOR, FONT) are always saved, even if their checkbox reads unset.
            if(setType == null) {
               // on the default form, don't allow default control color and font props to be unset, not supported for most controls
               if(";BACKCOLOR;BACKCOLORBLEND;FORECOLOR;FONT;".IndexOf(propName.ToUpper()) >= 0) {
                  propIsSet = true;
                  }
               }
            if(propIsSet)
               styleInfo.AddOrUpdateProperty(propName, row[3]);
            else
               indicesToRemove.Add(propName);
            }
         // Removals run after the row loop ends, so the style is not changed while rows are still
         // being read.
         foreach(string indexToRemove in indicesToRemove) {
            styleInfo.RemoveProperty(indexToRemove);
            }
         }

      /// <summary>
      /// Returns true when this method has fully drawn the cell, and false to let the grid draw it.
      /// Data rows start at grid row 1 because row 0 is the fixed header, hence the Row - 1 offset
      /// into the row data.
      /// </summary>
      private bool gridProperties_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed) {
         if(Fixed == false && Col == 1) {
            InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, Grid.BackColor, Grid.FixedBackColorStart, Grid.FixedBackColorEnd);
            // Column 1 draws the property name, or "(null)" when the name is missing.
            object propName = Grid.GetRowDataAt(Row - 1)[1];
            Graphics.DrawString((propName == null ? "(null)" : propName.ToString()), Grid.Font, GraphicCache.GetBrush(Grid.ForeColor), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
            InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, true, false, Grid.GridLineColor, Grid.GridLineFixedColor);
            return true;
            }
         else if(Fixed == false && Col == 3) {
            bool isProvided = (bool)Grid.GetRowDataAt(Row - 1)[2];
            object propValue = Grid.GetRowDataAt(Row - 1)[3];
            InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, Grid.BackColor, Grid.FixedBackColorStart, Grid.FixedBackColorEnd);
            string propName = (string)Grid.GetRowDataAt(Row - 1)[1];
            propName = propName.ToUpper();
            // Unset values are drawn with ForeColor at alpha 180, so they look dimmed. The four
            // protected properties read "(Use defaults)" instead of "(Unset)".
            if(isProvided == false) {
               string unsetString = "(Unset)";
               if(propName == "FONT" || propName == "BACKCOLOR" || propName == "BACKCOLORBLEND" || propName == "FORECOLOR")
                  unsetString = "(Use defaults)";
               Graphics.DrawString(unsetString, Grid.Font, GraphicCache.GetBrush(Color.FromArgb(180, Grid.ForeColor)), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
               }
            else {
               if(propValue == null) {
                  Graphics.DrawString("(null)", Grid.Font, GraphicCache.GetBrush(Color.FromArgb(180, Grid.ForeColor)), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
                  }
               else {
                  string valueToDisplay = null;
                  // For a Font, the text is built from its parts, for example "Segoe UI, 9pt,
                  // Bold, Italic".
                  if(propValue is Font) {
                     Font fnt = (Font)propValue;
                     valueToDisplay = fnt.Name + ", " + fnt.SizeInPoints.ToString() + "pt";
                     if(fnt.Bold) valueToDisplay += ", Bold";
                     if(fnt.Underline) valueToDisplay += ", Underline";
                     if(fnt.Italic) valueToDisplay += ", Italic";
                     if(fnt.Strikeout) valueToDisplay += ", Strikeout";
                     }
                  else if(propValue is bool) {
                     valueToDisplay = ((bool)propValue) ? "True" : "False";
                     }
                  else if(propValue is Color) {
                     // The swatch is half an inch wide (48 pixels at 96 DPI) with a 2-pixel inset.
                     // The color name is drawn in the space left after it plus a 6-pixel gap.
                     Rectangle swatchRect = new Rectangle(DisplayRectangle.Left + 2, DisplayRectangle.Top + 2, Convert.ToInt32(UI.CurrentDPI.Width * 0.5), DisplayRectangle.Height - 4);
                     MFColorSwatch.DrawSwatch(Graphics, (Color)propValue, swatchRect, false);
                     swatchRect = new Rectangle(DisplayRectangle.Left + swatchRect.Width + 6, DisplayRectangle.Top, DisplayRectangle.Width - swatchRect.Width - 6, DisplayRectangle.Height);
                     Graphics.DrawString(MFColorSwatch.GetColorName((Color)propValue, null), Grid.Font, GraphicCache.GetBrush(Grid.ForeColor), swatchRect, GraphicCache.LeftCenterSingleLineFormat);
                     }
                  else if(propValue is Bitmap) {
                     Rectangle imgRect = new Rectangle(DisplayRectangle.Left + 1, DisplayRectangle.Top + 1, DisplayRectangle.Width - 2, DisplayRectangle.Height - 3);
                     UI.DrawPictureZoomed(Graphics, (Bitmap)propValue, imgRect, StringAlignment.Near, StringAlignment.Center, 1, false);
                     }
                  else if(propName == "GRIDSTYLE-DATAROWHEIGHT") {
                     valueToDisplay = (Convert.ToDouble(propValue) / 96).ToString("0.00") + " in";
                     }
                  else {
                     valueToDisplay = propValue.ToString();
                     }
                  if(valueToDisplay != null)
                     Graphics.DrawString(valueToDisplay, Grid.Font, GraphicCache.GetBrush(Grid.ForeColor), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
                  }
               }
            InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, true, false, Grid.GridLineColor, Grid.GridLineFixedColor);
            return true;
            }
         else if(Fixed == true) {
            if(Col == 2 || Col == 3) {
               InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, true, Color.Empty, Grid.FixedBackColorStart, Grid.FixedBackColorEnd);
               if(Col == 3) {
                  Rectangle fixedTextRect = gridProperties.GetCellRectOnScreen(0, 2);
                  Rectangle lastColRect = gridProperties.GetCellRectOnScreen(0, 3);
                  fixedTextRect = new Rectangle(fixedTextRect.Left, DisplayRectangle.Top, fixedTextRect.Width + lastColRect.Width, DisplayRectangle.Height);
                  Graphics.DrawString("Specified Style Values", gridProperties.Font, GraphicCache.GetBrush(Grid.FixedTextColor), fixedTextRect, GraphicCache.LeftCenterSingleLineFormat);
                  }
               InfoGrid.DrawFixedBorder(Graphics, DisplayRectangle, true, Col == 3, Grid.GridLineFixedColor);
               return true;
               }
            }
         return false;
         }

      private void btnOK_Click(object sender, EventArgs e) {
         // The clone lets a failed save restore every property as it was, so the style is not left
         // half-updated. The dialog still closes with OK afterwards.
         StyleInfo origStyleInfo = styleInfo.Clone();
         try {
            RealizeChanges();
            }
         catch(Exception ex) {
            styleInfo.ReplaceProperties(origStyleInfo);
            Err.ShowError(this, "Unexpected error saving style changes: " + ex.Message);
            }
         DialogResult = DialogResult.OK;
         Close();
         }

      private void btnCancel_Click(object sender, EventArgs e) {
         DialogResult = DialogResult.Cancel;
         Close();
         }

      #region Grid Content Editing

      /// <summary>
      /// Runs before a value cell (column 3) opens. Unset rows cannot be edited. For inline types,
      /// the type of the current value picks which editor is registered on column 3. Color, font
      /// and image values open their own pickers and set Cancel, so the grid's inline editor never
      /// opens for them.
      /// </summary>
      private void gridProperties_BeforeEditCell(int Row, ref int Column, ref bool Cancel) {
         if(Row > 0 && Column == 3) {
            object[] rowData = gridProperties.GetRowDataAt(Row - 1);
            string propName = rowData[1].ToString().ToUpper();
            bool isProvided = (bool)rowData[2];
            object propValue = rowData[3];
            if(isProvided == false) {
               Cancel = true;
               return;
               }
            Rectangle editorRect = gridProperties.GetCellRectOnScreen(Row, Column);
            if(propValue is bool) {
               if(booleanEditor == null) {
                  List<ListEntry<bool>> boolList = new List<ListEntry<bool>>() { 
                                                                     new ListEntry<bool>(true.ToString(), true), 
                                                                     new ListEntry<bool>(false.ToString(), false) 
                                                                  };
                  booleanEditor = new GridComboColumnEditor<bool>(false, boolList, true);
                  }
               // Combo editors are created once with their fixed choices and then only
               // re-registered.
               gridProperties.AddEditor(3, booleanEditor);
               }
            else if(propValue is Color) {
               MFColorPopup popup = new MFColorPopup();
               bool anyAlpha = false, emptyAllowed = false;
               MFColorEdit.IsAlphaOrEmptyColorAllowed(propName, false, ref anyAlpha, ref emptyAllowed);
               // The grid, row and column are passed along with the popup. Empty colors are
               // allowed only when MFColorEdit reports them allowed for this property name.
               popup.ShowColorChooserDropDown(gridProperties, new Point(editorRect.Right, editorRect.Bottom), (Color)propValue, new object[] { gridProperties, Row, Column }, emptyAllowed, emptyAllowed);
               Cancel = true;
               }
            else if(propValue is string) {
               gridProperties.AddEditor(3, textEditor);
               }
            else if(propValue is Font) {
               // A chosen font goes straight into the row data and the row is redrawn. The
               // StyleInfo itself changes only on OK.
               using(TelleRa.DotNet.Controls.frmFontEditor fontEditor = new Controls.frmFontEditor((Font)propValue, "Select Font")) {
                  if(fontEditor.ShowDialog(this) == DialogResult.OK) {
                     rowData[3] = fontEditor.SelectedFont;
                     gridProperties.InvalidateRow(Row, true);
                     }
                  }
               Cancel = true;
               }
            else if(propValue is Bitmap || propValue is NoImage) {
               try {
                  using(OpenFileDialog opnDlg = new OpenFileDialog()) {
                     opnDlg.Title = "Change Image";
                     if(opnDlg.ShowDialog(this) == DialogResult.OK) {
                        // load the image
                        Bitmap img = new Bitmap(opnDlg.FileName);
                        rowData[3] = img;
                        gridProperties.InvalidateRow(Row, true);
                        }
                     }
                  }
               catch(Exception ex) {
                  Err.ShowError(this, "Unexpected error while setting image property: " + ex.Message, MessageBoxIcon.Warning);
                  }
               Cancel = true;
               }
            else if(propValue is LabelPosition) {
               if(labelPositionEditor == null) {
                  List<ListEntry<LabelPosition>> labelPositionList = new List<ListEntry<LabelPosition>>();
                  labelPositionList.Add(new ListEntry<LabelPosition>(LabelPosition.Left.ToString(), LabelPosition.Left));
                  labelPositionList.Add(new ListEntry<LabelPosition>(LabelPosition.Right.ToString(), LabelPosition.Right));
                  labelPositionList.Add(new ListEntry<LabelPosition>(LabelPosition.Top.ToString(), LabelPosition.Top));
                  labelPositionList.Add(new ListEntry<LabelPosition>(LabelPosition.Below.ToString(), LabelPosition.Below));
                  labelPositionEditor = new GridComboColumnEditor<LabelPosition>(false, labelPositionList, true);
                  }
               gridProperties.AddEditor(3, labelPositionEditor);
               }
            else if(propValue is LabelAlignment) {
               if(labelAlignmentEditor == null) {
                  List<ListEntry<LabelAlignment>> labelAlignmentList = new List<ListEntry<LabelAlignment>>();
                  labelAlignmentList.Add(new ListEntry<LabelAlignment>(LabelAlignment.Left.ToString(), LabelAlignment.Left));
                  labelAlignmentList.Add(new ListEntry<LabelAlignment>(LabelAlignment.Center.ToString(), LabelAlignment.Center));
                  labelAlignmentList.Add(new ListEntry<LabelAlignment>(LabelAlignment.Right.ToString(), LabelAlignment.Right));
                  labelAlignmentEditor = new GridComboColumnEditor<LabelAlignment>(false, labelAlignmentList, true);
                  }
               gridProperties.AddEditor(3, labelAlignmentEditor);
               }
            else if(propValue is double) {
               // Doubles default to the range 0 to 25 in steps of 0.25 with 2 decimals.
               // CORNERWIDTH uses 0 to 6 in sixteenths (0.0625), which needs 4 decimals to show
               // exactly.
               double maxValue = 25, increment = 0.25;
               int decPlaces = 2;
               bool hideUnit = false;
               if(propName == "CORNERWIDTH") {
                  maxValue = 6;
                  increment = 0.0625;
                  decPlaces = 4;
                  }
               numberEditor.ChangeProperties(0, maxValue, increment, decPlaces, hideUnit);
               gridProperties.AddEditor(3, numberEditor);
               }
            else if(propValue is int && propName == "GRIDSTYLE-DATAROWHEIGHT") {
               numberEditor.ChangeProperties(0, 25, .25, 2, true);
               gridProperties.AddEditor(3, numberEditor);
               }
            else if((propValue is Size) || (propValue is Point)) {
               // One two-part editor serves both sizes and points, with its labels switched to
               // Width/Height or Left/Top before each use.
               if(numericSetEditor == null) {
                  numericSetEditor = new GridNumericSetColumnEditor("Width:", "Height:", ",", true);
                  }
               if(propValue is Size) {
                  numericSetEditor.ChangeOptions("Width:", "Height:", ",");
                  }
               else if(propValue is Point) {
                  numericSetEditor.ChangeOptions("Left:", "Top:", ",");
                  }
               else {
                  numericSetEditor.ChangeOptions("X:", "Y:", ",");
                  }
               gridProperties.AddEditor(3, numericSetEditor);
               }
            else {
               Cancel = true;
               }
            }
         }

      private void gridProperties_AfterEditCell(InfoGrid Grid, int Row, int Column) {
         // Puts the text editor back after every edit, so the next edit starts from the default
         // editor again.
         gridProperties.AddEditor(3, textEditor);
         }

      // used to disable editing on default colors and control fonts as such values would be incomplete
      private bool gridProperties_CanEditCell(object sender, int Row, int Column) {
         // Only the is-set checkbox (column 2) is blocked, and only for the four protected
         // properties. Their values in column 3 can still be edited.
         if( setType == null && 
             Row > 0 && 
             Column == 2) {  // don't edit checkbox for protected default style properties
            object[] rowData = gridProperties.GetRowDataAt(Row - 1);
            string propName = rowData[1].ToString().ToUpper();
            if(";BACKCOLOR;BACKCOLORBLEND;FORECOLOR;FONT;".IndexOf(propName) >= 0) return false;
            }
         return true;
         }

      #endregion

      #region Windows Form Designer generated code

      protected override void Dispose( bool disposing ) {
         // Disposes the components container when there is one, then lets the base form release
         // the rest.
         if( disposing && components != null ) components.Dispose();
         base.Dispose( disposing );
         }

      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this.label1 = new System.Windows.Forms.Label();
         this.txtName = new TelleRa.DotNet.Controls.MFTextBox();
         this.gridProperties = new TelleRa.DotNet.Controls.GeneralDesktopList();
         this.sectionHeader1 = new TelleRa.DotNet.Controls.SectionHeader();
         this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
         this.btnOK = new System.Windows.Forms.Button();
         this.btnCancel = new System.Windows.Forms.Button();
         this.mfHelpButton1 = new TelleRa.Help.MFHelpButton();
         this.tableLayoutPanel1.SuspendLayout();
         this.tableLayoutPanel2.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel1
         // 
         this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
         this.tableLayoutPanel1.ColumnCount = 2;
         this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
         this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
         this.tableLayoutPanel1.Controls.Add(this.txtName, 1, 0);
         this.tableLayoutPanel1.Controls.Add(this.gridProperties, 0, 2);
         this.tableLayoutPanel1.Controls.Add(this.sectionHeader1, 0, 1);
         this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
         this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 7);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         this.tableLayoutPanel1.RowCount = 3;
         this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
         this.tableLayoutPanel1.Size = new System.Drawing.Size(366, 423);
         this.tableLayoutPanel1.TabIndex = 0;
         // 
         // label1
         // 
         this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(3, 7);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(42, 15);
         this.label1.TabIndex = 0;
         this.label1.Text = "&Name:";
         // 
         // txtName
         // 
         this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.txtName.Location = new System.Drawing.Point(51, 3);
         this.txtName.Name = "txtName";
         this.txtName.Size = new System.Drawing.Size(312, 23);
         this.txtName.TabIndex = 1;
         // 
         // gridProperties
         // 
         this.gridProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
         this.gridProperties.BackColor = System.Drawing.SystemColors.Window;
         this.gridProperties.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQQAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABAA8AAAAEAQROYW1lYAAAAAEAAQALAAAABAEAGAAAAAEAAQEQAAAABAEFVmFsdWVgAAAAAQABAA==");
         this.tableLayoutPanel1.SetColumnSpan(this.gridProperties, 2);
         this.gridProperties.ExtendedColumn = 3;
         this.gridProperties.Font = new System.Drawing.Font("Segoe UI", 9F);
         this.gridProperties.Location = new System.Drawing.Point(3, 57);
         this.gridProperties.Name = "gridProperties";
         this.gridProperties.ShowVerticalGridLines = false;
         this.gridProperties.Size = new System.Drawing.Size(360, 363);
         this.gridProperties.TabIndex = 3;
         this.gridProperties.Text = "Style Properties Grid";
         this.gridProperties.BeforeEditCell += new TelleRa.DotNet.Controls.GeneralDesktopList.BeforeEditCellHandler(this.gridProperties_BeforeEditCell);
         this.gridProperties.AfterEditCell += new TelleRa.DotNet.Controls.GeneralDesktopList.AfterEditCellHandler(this.gridProperties_AfterEditCell);
         this.gridProperties.CanEditCell += new TelleRa.DotNet.Controls.InfoGrid.CellCapabilitiesHandler(this.gridProperties_CanEditCell);
         this.gridProperties.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridProperties_DrawGridCell);
         // 
         // sectionHeader1
         // 
         this.sectionHeader1.AllowClicking = false;
         this.sectionHeader1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
         this.tableLayoutPanel1.SetColumnSpan(this.sectionHeader1, 2);
         this.sectionHeader1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F);
         this.sectionHeader1.Location = new System.Drawing.Point(3, 37);
         this.sectionHeader1.Margin = new System.Windows.Forms.Padding(3, 8, 3, 1);
         this.sectionHeader1.Name = "sectionHeader1";
         this.sectionHeader1.Size = new System.Drawing.Size(360, 16);
         this.sectionHeader1.TabIndex = 2;
         this.sectionHeader1.Text = "Properties";
         // 
         // tableLayoutPanel2
         // 
         this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
         this.tableLayoutPanel2.ColumnCount = 1;
         this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
         this.tableLayoutPanel2.Controls.Add(this.btnOK, 0, 0);
         this.tableLayoutPanel2.Controls.Add(this.btnCancel, 0, 1);
         this.tableLayoutPanel2.Controls.Add(this.mfHelpButton1, 0, 2);
         this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Right;
         this.tableLayoutPanel2.Location = new System.Drawing.Point(373, 7);
         this.tableLayoutPanel2.Name = "tableLayoutPanel2";
         this.tableLayoutPanel2.RowCount = 4;
         this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.tableLayoutPanel2.Size = new System.Drawing.Size(83, 423);
         this.tableLayoutPanel2.TabIndex = 1;
         // 
         // btnOK
         // 
         this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnOK.AutoSize = true;
         this.btnOK.BackColor = System.Drawing.SystemColors.Control;
         this.btnOK.Location = new System.Drawing.Point(8, 0);
         this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
         this.btnOK.Name = "btnOK";
         this.btnOK.Size = new System.Drawing.Size(75, 25);
         this.btnOK.TabIndex = 0;
         this.btnOK.Text = "OK";
         this.btnOK.UseVisualStyleBackColor = false;
         this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
         // 
         // btnCancel
         // 
         this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.btnCancel.AutoSize = true;
         this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
         this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btnCancel.Location = new System.Drawing.Point(8, 28);
         this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(75, 25);
         this.btnCancel.TabIndex = 1;
         this.btnCancel.Text = "Cancel";
         this.btnCancel.UseVisualStyleBackColor = false;
         this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
         // 
         // mfHelpButton1
         // 
         this.mfHelpButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.mfHelpButton1.AutoSize = true;
         this.mfHelpButton1.BackColor = System.Drawing.SystemColors.Control;
         this.mfHelpButton1.HelpID = "THEMES_EDITSTYLE";
         this.mfHelpButton1.Location = new System.Drawing.Point(8, 56);
         this.mfHelpButton1.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
         this.mfHelpButton1.Name = "mfHelpButton1";
         this.mfHelpButton1.Size = new System.Drawing.Size(75, 25);
         this.mfHelpButton1.TabIndex = 2;
         this.mfHelpButton1.Text = "&Help";
         this.mfHelpButton1.UseVisualStyleBackColor = false;
         // 
         // frmStyleEditor
         // 
         this.AcceptButton = this.btnOK;
         this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
         this.CancelButton = this.btnCancel;
         this.ClientSize = new System.Drawing.Size(463, 437);
         this.ControlBox = false;
         this.Controls.Add(this.tableLayoutPanel1);
         this.Controls.Add(this.tableLayoutPanel2);
         this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.MinimumSize = new System.Drawing.Size(412, 411);
         this.Name = "frmStyleEditor";
         this.Padding = new System.Windows.Forms.Padding(7);
         this.ShowIcon = false;
         this.ShowInTaskbar = false;
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Edit Style";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmStyleEditor_FormClosing);
         this.Load += new System.EventHandler(this.frmStyleEditor_Load);
         this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmStyleEditor_Paint);
         this.tableLayoutPanel1.ResumeLayout(false);
         this.tableLayoutPanel1.PerformLayout();
         this.tableLayoutPanel2.ResumeLayout(false);
         this.tableLayoutPanel2.PerformLayout();
         this.ResumeLayout(false);

         }

      #endregion

      }

   }
