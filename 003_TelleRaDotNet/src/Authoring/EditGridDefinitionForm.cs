/*
 * Lets an author define the columns of a multi-value grid step, one grid row per column holding
 * its name, result type, input mechanism and linked step. The constructor installs a cell editor
 * for each grid column and loads rows from the step's attributes. Grid events (BeforeEditCell,
 * CanEditCell, ValidateUserEditedValue, AfterEditCell, NewRowAdded) keep each row's type,
 * mechanism and link cells consistent and its names unique. After edits, Checkpoint rebuilds a
 * GridDefinition from the rows and appends it to gridChanges when it differs from the last one;
 * callers read that list through GridChanges. The OK button checks each row's type, mechanism and
 * link, then closes with DialogResult.OK after a final checkpoint.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Controls;
using TelleRa.AppRuntime;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// Summary description for EditGridDefinitionForm.
    /// </summary>
    public class EditGridDefinitionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Snapshots of the grid definition in the order they were taken; Checkpoint appends only
        /// when the definition differs from the last entry, and the constructor clears the list
        /// after loading.
        /// </summary>
        private List<GridDefinition> gridChanges = new List<GridDefinition>();
        /// <summary>
        /// Attributes of the step being edited; when its GridDefinition is not null, it seeds the
        /// rows in RefreshScreen.
        /// </summary>
        private StepAttributes attributes;

        private TaskDesigner taskDesigner;
        private LibraryStep step;

        /// <summary>
        /// Editor for the link-step cell (column 4); BeforeEditCell switches its GridLinkMode
        /// between list and function links, and its BeforeNewStep event is served by
        /// linkStepEditor_BeforeNewStep.
        /// </summary>
        private GridColumnStepDropdown linkStepEditor;

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Label label3;
        /// <summary>
        /// Each row's data array is laid out as [1] name, [2] ResultType, [3] ResultInputMechanism,
        /// [4] link step name, [5] delete button cell. Its last row is the add-new prompt, so real
        /// rows number TotalRows - 1. Event handlers receive 1-based row numbers, while
        /// GetRowDataAt takes 0-based indexes.
        /// </summary>
        private GeneralDesktopList gridColumnDefs;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private TelleRa.Help.MFHelpButton mfHelpButton1;
        private CustomLabel customLabel1;

        /// <summary>
        /// Create a new EditGridDefinitionForm based on the Step information provided.
        /// </summary>
        /// <param name="Step">Library step needed to create this form.</param>
        public EditGridDefinitionForm(LibraryStep Step, TaskDesigner Task)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            attributes = Step.Attributes;
            taskDesigner = Task;
            step = Step;

            // Editor indexes match the row-data indexes, so column 1 (the name) gets a plain text
            // editor.
            gridColumnDefs.AddEditor(1, new GridTextColumnEditor(false));

            // Type choices for column 2; RawData gets the literal label "Raw Data", the same text
            // GetDisplayValue shows for it.
            List<ListEntry<ResultType>> columnDefDataTypes = new List<ListEntry<ResultType>>();
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.String), ResultType.String));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.EmailAddress), ResultType.EmailAddress));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.PhoneNumber), ResultType.PhoneNumber));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.Currency), ResultType.Currency));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.Percentage), ResultType.Percentage));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.TimeOfDay), ResultType.TimeOfDay));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.DateTime), ResultType.DateTime));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.Hours), ResultType.Hours));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.Minutes), ResultType.Minutes));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.Integer), ResultType.Integer));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.Double), ResultType.Double));
            columnDefDataTypes.Add(new ListEntry<ResultType>("Raw Data", ResultType.RawData));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.DigitalSignature), ResultType.DigitalSignature));
            columnDefDataTypes.Add(new ListEntry<ResultType>(EnumDescription<ResultType>.GetDisplayName(ResultType.Function), ResultType.Function));

            gridColumnDefs.AddEditor(2, new GridComboColumnEditor<ResultType>(false, columnDefDataTypes, true));

            // Starts empty: BeforeEditCell replaces these values each time a mechanism cell is
            // edited, because the allowed choices depend on the row's type.
            List<ListEntry<ResultInputMechanism>> inputMechanisms = new List<ListEntry<ResultInputMechanism>>();
            gridColumnDefs.AddEditor(3, new GridComboColumnEditor<ResultInputMechanism>(false, inputMechanisms, true));

            linkStepEditor = new GridColumnStepDropdown(taskDesigner, false, true, false, false, true);
            linkStepEditor.BeforeNewStep += new GridColumnStepDropdown.BeforeNewStepHandler(linkStepEditor_BeforeNewStep);
            gridColumnDefs.AddEditor(4, linkStepEditor);
            
            gridColumnDefs.AddEditor(5, new GridColumnDeleteButton());

            // Loads the rows from the step's current grid definition before the change list is
            // reset below.
            RefreshScreen();

            // Starts GridChanges empty, whatever the load above may have recorded, so it reflects
            // only the user's edits.
            gridChanges.Clear();
        }

        /// <summary>
        /// The editor for linking step is allowing the selection of a (new) step to be linked to the grid column, which needs to be
        /// a list or function.  Therefore have to give editor a way to provide what step to work off of and the type of step that 
        /// this grid column is looking for.
        /// </summary>		
        private LibraryStep linkStepEditor_BeforeNewStep(int GridRow, int GridColumn, ref bool Cancel)
        {
            // GridRow is 1-based, so one is subtracted for GetRowDataAt.
            object[] gridRow = this.gridColumnDefs.GetRowDataAt(GridRow - 1);

            // A new step is created only when the row already holds both an input mechanism and a
            // type; otherwise the editor is told to cancel.
            if (gridRow[3] == null || !(gridRow[3] is ResultInputMechanism))
            {
                Cancel = true;
                return null;
            }
            else if (gridRow[2] == null || !(gridRow[2] is ResultType))
            {
                Cancel = true;
                return null;
            }
            
            LibraryStep Step = null;
            try
            {
                // Adds a fresh library step to the task and gives it the row's type and mechanism,
                // so the new step matches what the column expects.
                Step = taskDesigner.Task.LibrarySteps.Add();

                ResultInputMechanism inputMech = (ResultInputMechanism)gridRow[3];
                ResultType resultType = (ResultType)gridRow[2];

                Step.InputType = resultType;
                Step.InputMechanism = inputMech;

                return Step;
            }
            catch (Exception ex)
            {
                // If the step was added before the failure, it is marked deleted so no
                // half-configured step stays in the task.
                if (Step != null)
                {
                    Step.MarkAsDeleted();
                }
                Cancel = true;
                Err.ShowError(this, "Unexpected error when creating step: " + ex.Message);
                return null;
            }
        }

        private void RefreshScreen()
        {
            // With no stored definition a single String row named "Column1" is shown. Types
            // without in-cell editing load with null mechanism and link cells, e.g. an Integer
            // column becomes { null, name, Integer, null, null, null }.
            List<object[]> rows = new List<object[]>();
            if (attributes.GridDefinition == null)
            {
                rows.Add(new object[] { null, "Column1", ResultType.String, ResultInputMechanism.NotSpecified, null });
            }
            else
            {
                for (int idx = 0; idx < attributes.GridDefinition.Count; idx++)
                {
                    GridColumnDefinition col = attributes.GridDefinition[idx];

                    if (IsInCellEditingAllowed(col.DataType))
                        rows.Add(new object[] { null, col.ColumnName, col.DataType, col.InputMechanism, Utility.MakeStepName(col.LinkStepName), null });
                    else
                        rows.Add(new object[] { null, col.ColumnName, col.DataType, null, null, null });
                }
            }

            this.gridColumnDefs.ChangeData(rows);
            this.gridColumnDefs.AutoSizeColumn(1, 0.5, 2);

            EnableControls();
        }

        private void EnableControls()
        {
        }

        /// <summary>
        /// Reports whether a column's mechanism and link cells may be edited: false for DateTime,
        /// Hours, Minutes, Integer, Double, RawData and DigitalSignature, and true for every other
        /// type, such as String, EmailAddress or Function.
        /// </summary>
        private bool IsInCellEditingAllowed(ResultType ResultType)
        {
            if (ResultType == ResultType.DateTime ||
                ResultType == ResultType.Hours ||
                ResultType == ResultType.Minutes ||
                ResultType == ResultType.Integer ||
                ResultType == ResultType.Integer ||
                ResultType == ResultType.Double ||
                ResultType == ResultType.RawData ||
                ResultType == ResultType.DigitalSignature)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return the current GridDefinition from the editor controls
        /// </summary>
        private GridDefinition CurrentGridDefinition
        {
            get
            {
                // Builds a new GridDefinition from the real rows each time it is read. Names are
                // also made unique and written back into the grid, so reading this property can
                // change cell values.
                GridDefinition aGrid = new GridDefinition();

                // idx is TotalRows - 1, so the loop stops before the add-new prompt row.
                for (int idx = gridColumnDefs.TotalRows - 1, i = 0; i < idx; i++)
                {
                    ResultType dataType = ResultType.String;
                    ResultInputMechanism inputMech = ResultInputMechanism.NotSpecified;
                    string listStepName;

                    string columnName = "Column";

                    object[] rd = gridColumnDefs.GetRowDataAt(i);
                    // Rows with an empty name are left out of the definition entirely.
                    if (rd[1] != null && rd[1].ToString().Length > 0)
                    {
                        columnName = rd[1].ToString();

                        // A repeated name takes its position instead: with rows "Qty", "Qty", the
                        // second (i = 1) becomes "Column2", or "Column_" plus a new guid if
                        // "Column2" is already taken.
                        if (aGrid.HasColumn(columnName))
                        {
                            columnName = "Column" + (i + 1).ToString();
                            if (aGrid.HasColumn(columnName))
                            {
                                columnName = "Column_" + Utility.CreateGuid(true);
                            }
                        }

                        // ChangeCellValue takes a 1-based row, hence i + 1.
                        gridColumnDefs.ChangeCellValue(i + 1, 1, columnName);

                        if (rd[2] != null)
                            dataType = (ResultType)rd[2];
                        if (rd[3] != null)
                            inputMech = (ResultInputMechanism)rd[3];
                        // A link name is kept only for mechanisms that use one; NotSpecified and
                        // MultilineTextBox always store an empty link.
                        if (rd[4] == null || inputMech == ResultInputMechanism.NotSpecified || inputMech == ResultInputMechanism.MultilineTextBox)
                            listStepName = "";
                        else
                            listStepName = Utility.ConvertStepName(rd[4].ToString());

                        GridColumnDefinition colDef = new GridColumnDefinition(columnName, dataType, inputMech, listStepName);
                        aGrid.AddColumn(colDef);
                    }
                }
                return aGrid;
            }
        }

        /// <summary>
        /// Create a checkpoint of the grid definition 
        /// </summary>
        private void Checkpoint()
        {
            GridDefinition currDef = CurrentGridDefinition;
            // Skips when Equals reports the newest snapshot matches, so repeated events for the
            // same state do not add entries.
            if (gridChanges.Count > 0 && gridChanges[gridChanges.Count - 1].Equals(currDef))
                return;		//no change

            gridChanges.Add(currDef);
        }

        /// <summary>
        /// Return the list of grids that depicts the changes that were made to the grid definition
        /// </summary>
        public List<GridDefinition> GridChanges
        {
            // Returns the form's own list rather than a copy.
            get { return gridChanges; }
        }


        private void EditGridDefinitionForm_Paint(object sender, PaintEventArgs e)
        {
            // Paints the form background on every Paint event through the shared FormUI helper.
            FormUI.DrawBackground(this, e.Graphics);
        }

        /// <summary>
        /// Prepare the input mechanism and link step editors before a cell is edited.
        /// </summary>
        private void gridColumnDefs_BeforeEditCell(int Row, ref int Column, ref bool Cancel)
        {
            // Row 0 or below is never edited.
            if (Row <= 0) { Cancel = true; return; }

            object[] rowData = gridColumnDefs.GetRowDataAt(Row - 1);

            if (Column == 3)  //Mech
            {
                // A missing type is treated as String when choosing the mechanism list.
                ResultType resultType = ((rowData[2] == null) ? ResultType.String : (ResultType)rowData[2]);

                List<ListEntry<ResultInputMechanism>> inputMechList = new List<ListEntry<ResultInputMechanism>>();

                // Function columns may only use FunctionButton. Other types get NotSpecified,
                // TextBox and "Combo Box", and EmailAddress also gets MultilineTextBox.
                if (resultType == ResultType.Function)
                {
                    inputMechList.Add(new ListEntry<ResultInputMechanism>(EnumDescription<ResultInputMechanism>.GetDisplayName(ResultInputMechanism.FunctionButton), ResultInputMechanism.FunctionButton));
                }
                else
                {
                    inputMechList.Add(new ListEntry<ResultInputMechanism>(EnumDescription<ResultInputMechanism>.GetDisplayName(ResultInputMechanism.NotSpecified), ResultInputMechanism.NotSpecified));
                    inputMechList.Add(new ListEntry<ResultInputMechanism>(EnumDescription<ResultInputMechanism>.GetDisplayName(ResultInputMechanism.TextBox), ResultInputMechanism.TextBox));
                    inputMechList.Add(new ListEntry<ResultInputMechanism>("Combo Box", ResultInputMechanism.ComboBox));

                    if (resultType == ResultType.EmailAddress)
                        inputMechList.Add(new ListEntry<ResultInputMechanism>(EnumDescription<ResultInputMechanism>.GetDisplayName(ResultInputMechanism.MultilineTextBox), ResultInputMechanism.MultilineTextBox));
                }

                // Types without in-cell editing cancel here, after the list is built, so the
                // editor keeps its previous values.
                if (!IsInCellEditingAllowed(resultType))
                {
                    Cancel = true; return;
                }

                (gridColumnDefs.GetEditor(3) as GridComboColumnEditor<ResultInputMechanism>).ChangeValues(inputMechList);
            }
            else if (Column == 4) //LinkStep
            {
                if (rowData[3] == null)  //no input mech
                {
                    // On the add-new prompt row (Row == TotalRows), an edit that starts in the
                    // link column is redirected to the name column by changing the ref Column,
                    // rather than cancelled.
                    if (Row == gridColumnDefs.TotalRows)    //last one?
                    {
                        Column = 1;
                        return;
                    }
                    Cancel = true;
                    return;
                }
                ResultInputMechanism inputMech = (ResultInputMechanism)rowData[3];
                // TextBox and ComboBox link to a list step, and FunctionButton links to a function
                // step; any other mechanism cancels the edit.
                if ((inputMech == ResultInputMechanism.TextBox) || (inputMech == ResultInputMechanism.ComboBox))
                {
                    linkStepEditor.GridLinkMode = GridLinkStepMode.ListLink;
                    return;
                }
                if (inputMech == ResultInputMechanism.FunctionButton)
                {
                    linkStepEditor.GridLinkMode = GridLinkStepMode.FunctionLink;
                }
                else
                {
                    Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Locate the name of a grid column and return its RowPosition in the Grid above.
        /// return -1 if there isn't one.
        /// </summary>
        private int FindColumnName(string ColumnName, int IgnoreColumnIndex)
        {
            // Returns the 0-based index of the first real row whose name equals ColumnName
            // exactly. It skips the 0-based row given as IgnoreColumnIndex (-1 skips none) and
            // returns -1 when nothing matches.
            for (int maxRows = gridColumnDefs.TotalRows - 1, row = 0; row < maxRows; row++)
            {
                if (IgnoreColumnIndex == -1 || IgnoreColumnIndex != row)
                {
                    object[] rd = gridColumnDefs.GetRowDataAt(row);
                    if (rd[1] != null && rd[1].ToString() == ColumnName)
                    {
                        return row;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Validate the editing of a column name and return the valid value.
        /// Column names have to be unique.
        /// </summary>
        private object gridColumnDefs_ValidateUserEditedValue(InfoGrid Grid, int Row, int Column, object NewValue)
        {
            // Only name edits (column 1) on rows above 0 are altered; every other value is
            // returned unchanged.
            if (Row > 0)
            {
                if (Column == 1)
                {
                    // An empty entry becomes "Column1", since Column is always 1 here; any other
                    // entry has its spaces removed.
                    string enteredName = ((NewValue == null || NewValue.ToString().Length == 0) ? ("Column" + Column.ToString()) : NewValue.ToString().Replace(" ", ""));
                    // The edited row itself is skipped, so re-entering its own name does not count
                    // as a clash.
                    int index = FindColumnName(enteredName, Row - 1);
                    if (index == -1)
                    {
                        return enteredName;
                    }
                    else
                    {
                        // The edited row keeps the entered name and the clashing row is renamed.
                        // With rows "Name", "Qty", setting row 2 to "Name" finds index 0, so row 1
                        // becomes "Column1" (or "Column_" plus a guid if some row already has
                        // "Column1") and row 2 takes "Name".
                        string checkName = "Column" + (index + 1).ToString();
                        if (FindColumnName(checkName, -1) == -1)
                        {
                            gridColumnDefs.ChangeCellValue(index + 1, 1, checkName);
                        }
                        else
                        {
                            checkName = "Column_" + Utility.CreateGuid(true);
                            gridColumnDefs.ChangeCellValue(index + 1, 1, checkName);
                        }
                        // Records the rename of the other row right away.
                        Checkpoint();
                        return enteredName;
                    }
                }
            }
            return NewValue;
        }

        /// <summary>
        /// The number, type or name of a column has changed.
        /// Adjust the data types, column name (remove spaces) appropriately
        /// </summary>
        private void gridColumnDefs_AfterEditCell(InfoGrid Grid, int Row, int Column)
        {
            try
            {
                // Row is 1-based here, as in the other edit events.
                object[] rd = gridColumnDefs.GetRowDataAt(Row - 1);
                if (Column == 1)
                {
                    // Removes spaces again and records the change; the name column is resized to
                    // fit.
                    gridColumnDefs.ChangeCellValue(Row, 1, rd[1].ToString().Replace(" ", ""));
                    gridColumnDefs.AutoSizeColumn(1, 0.5, 2);
                    Checkpoint();
                }
                else if (Column == 2)
                {
                    // A type change brings the mechanism cell back in line with the new type.
                    ResultType resultType = (ResultType)rd[2];

                    if (!IsInCellEditingAllowed(resultType))
                    {
                        // Types without in-cell editing lose both mechanism and link, matching how
                        // RefreshScreen loads them.
                        gridColumnDefs.ChangeCellValue(Row, 3, null);
                        gridColumnDefs.ChangeCellValue(Row, 4, null);
                    }
                    else if (resultType == ResultType.Function)
                    {
                        // Function columns are forced to FunctionButton, the only mechanism
                        // BeforeEditCell offers for them.
                        gridColumnDefs.ChangeCellValue(Row, 3, ResultInputMechanism.FunctionButton);
                    }
                    else if (resultType != ResultType.Function && rd[3] is ResultInputMechanism && (ResultInputMechanism)rd[3] == ResultInputMechanism.FunctionButton)
                    {
                        // Leaving Function resets a FunctionButton mechanism to NotSpecified,
                        // since other types do not offer it.
                        gridColumnDefs.ChangeCellValue(Row, 3, ResultInputMechanism.NotSpecified);
                    }
                    else if (rd[3] == null)
                    {
                        // Fills an empty mechanism, e.g. after switching from Integer back to
                        // String.
                        gridColumnDefs.ChangeCellValue(Row, 3, ResultInputMechanism.NotSpecified);
                    }
                    Checkpoint();
                }
                else if (Column == 3)
                {
                    // Redraws the row, because the link cell's display depends on the mechanism.
                    gridColumnDefs.InvalidateRow(Row, true);
                }
            }
            catch (Exception ex)
            {
                // Failures, such as a null name on a column 1 edit, are reported and not rethrown.
                Err.ShowError(this, "An error has occurred while making this change: " + ex.Message);
            }
        }

        private void gridColumnDefs_AfterRowPositionChange(int OldRowPosition, int CurrentPosition)
        {
            Checkpoint();
        }

        private void gridColumnDefs_NewRowAdded(object sender, EventArgs e)
        {
            // TotalRows - 2 is the 0-based index of the row just added, just above the prompt; its
            // 1-based number, TotalRows - 1, is the one passed to ChangeCellValue below.
            object[] rd = gridColumnDefs.GetRowDataAt(gridColumnDefs.TotalRows - 2);    //New data type is automatic
            if (rd[1] == null || rd[1].ToString().Length == 0)
            {
                // A row added with no name, type or mechanism is removed again.
                if (rd[2] == null && rd[3] == null)
                {
                    gridColumnDefs.RemoveRow(gridColumnDefs.TotalRows - 1);
                    Checkpoint();
                    return;
                }
                // Otherwise a missing name comes from the row's position, e.g. the third real row
                // (TotalRows 4) becomes "Column3".
                gridColumnDefs.ChangeCellValue(gridColumnDefs.TotalRows - 1, 1, "Column" + (gridColumnDefs.TotalRows - 1).ToString());
            }
            object resultType = ResultType.String;
            if (rd[2] != null)
                resultType = rd[2];
            // Writes the type (String by default) and runs the type-change logic so the mechanism
            // is set to match.
            gridColumnDefs.ChangeCellValue(gridColumnDefs.TotalRows - 1, 2, resultType);
            gridColumnDefs_AfterEditCell(gridColumnDefs, gridColumnDefs.TotalRows - 1, 2);
            Checkpoint();
        }

        private void gridColumnDefs_RowDeleted(object sender, EventArgs e)
        {
            Checkpoint();
        }

        private bool gridColumnDefs_CanEditCell(object sender, int Row, int Column)
        {
            // The add-new prompt row is editable in every column, so a new column can be started
            // from any cell.
            if (Row == gridColumnDefs.TotalRows) return true;

            // The mechanism cell needs a type and a type that allows in-cell editing.
            if (Column == 3 && Row > 0)
            {
                object[] rd = gridColumnDefs.GetRowDataAt(Row - 1);
                if (rd[2] == null)
                    return false;   //No datatype
                ResultType resultType = (ResultType)rd[2];
                List<ListEntry<ResultInputMechanism>> inputMechList = new List<ListEntry<ResultInputMechanism>>();

                return IsInCellEditingAllowed(resultType);
            }

            // The link cell is editable only for mechanisms that take a linked step.
            if (Column == 4)  //LinkStep
            {
                object[] rd = gridColumnDefs.GetRowDataAt(Row - 1);
                if (rd[3] == null)
                    return false;   //no input mech
                ResultInputMechanism inputMech = (ResultInputMechanism)rd[3];
                if (inputMech == ResultInputMechanism.TextBox || inputMech == ResultInputMechanism.ComboBox || inputMech == ResultInputMechanism.FunctionButton)
                    return true;   
                return false;
            }
            return true;
        }

        private string gridColumnDefs_GetDisplayValue(int Row, int Column, object CellValue)
        {
            // The link is shown blank for NotSpecified and MultilineTextBox even when a value is
            // stored.
            if (Column == 4)    //LinkStep, hidden when the input mechanism has no linked step
            {
                object inputMech = gridColumnDefs.GetRowDataAt(Row)[3];
                if (inputMech is ResultInputMechanism)
                {
                    if ((ResultInputMechanism)inputMech == ResultInputMechanism.NotSpecified || (ResultInputMechanism)inputMech == ResultInputMechanism.MultilineTextBox)
                        return "";
                }

                // A stored link name is shown through Utility.ConvertStepName.
                if (CellValue != null) return Utility.ConvertStepName(CellValue.ToString());
                return "";
            }

            if (CellValue == null) return "";

            // RawData and ComboBox get the same labels as in the combo editors' lists; other enum
            // values use their display names.
            if (CellValue is ResultType)
            {
                if ((ResultType)CellValue == ResultType.RawData)
                    return "Raw Data";
                return EnumDescription<ResultType>.GetDisplayName((ResultType)CellValue);
            }
            if (CellValue is ResultInputMechanism)
            {
                if ((ResultInputMechanism)CellValue == ResultInputMechanism.ComboBox)
                    return "Combo Box";
                return EnumDescription<ResultInputMechanism>.GetDisplayName((ResultInputMechanism)CellValue);
            }
            return CellValue.ToString();
        }

        /// <summary>
        /// Process the OK button to validate and accept the grid definition.
        /// </summary>		
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The add-new prompt row is not counted.
                int rowCount = gridColumnDefs.TotalRows - 1;	//no add new item 
                if (rowCount == 0)
                {
                    throw new Exception("A multi-value grid step must have at least one column defined.");
                }

                for (int row = 0; row < rowCount; row++)
                {
                    string columnName = "Column " + row.ToString();
                    ResultType dataType = ResultType.String;
                    ResultInputMechanism inputMechanism = ResultInputMechanism.NotSpecified;
                    string listStepName = null;

                    object[] rd = gridColumnDefs.GetRowDataAt(row);
                    // Any failure while reading, such as a null name cell, keeps the defaults
                    // above for that field and those after it; row 0 with a null name is then
                    // checked as "Column 0" of type String with no mechanism.
                    try
                    {
                        columnName = rd[1].ToString();
                        if (rd[2] != null)
                            dataType = (ResultType)rd[2];
                        if (rd[3] != null)
                            inputMechanism = (ResultInputMechanism)rd[3];
                        listStepName = Utility.ConvertStepName((string)rd[4]);
                    }
                    catch { }

                    // A Function column needs a FunctionButton mechanism and a linked function
                    // step.
                    if (dataType == ResultType.Function)
                    {
                        if (inputMechanism != ResultInputMechanism.FunctionButton)
                        {
                            throw new Exception("The column \"" + columnName + "\" has been defined as a function button column but the input mechanism isn't a push button.");
                        }
                        if (listStepName == null || listStepName.Length == 0)
                        {
                            throw new Exception("The column \"" + columnName + "\" has been defined as a function button column but no function step has been linked to it.");
                        }
                    }

                    // TextBox and ComboBox columns need a linked list step.
                    if (inputMechanism == ResultInputMechanism.TextBox || inputMechanism == ResultInputMechanism.ComboBox)
                    {
                        if (listStepName == null || listStepName.Length == 0)
                        {
                            throw new Exception("The column \"" + columnName + "\" has been defined to use a list but no list step has been linked to it.");
                        }
                    }
                }
                // After this, the last entry of GridChanges matches the accepted rows.
                Checkpoint();

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // Any failed check shows its message and leaves the dialog open for correction.
                Err.ShowError(this, "An error occurred in saving this configuration.  " + ex.Message);
            }
        }

        /// <summary>
        /// Process the Cancel button.
        /// </summary>		    
        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Closes without checking the rows.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on explicit disposal, not from a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditGridDefinitionForm));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.gridColumnDefs = new TelleRa.DotNet.Controls.GeneralDesktopList();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.mfHelpButton1 = new TelleRa.Help.MFHelpButton();
            this.customLabel1 = new TelleRa.DotNet.Controls.CustomLabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.AutoSize = true;
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.Location = new System.Drawing.Point(6, 0);
            this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.TabIndex = 5;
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
            this.btnCancel.Location = new System.Drawing.Point(6, 28);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Location = new System.Drawing.Point(7, 7);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(0, 0, 0, 3);
            this.label3.Size = new System.Drawing.Size(593, 20);
            this.label3.TabIndex = 4;
            this.label3.Text = "The &columns of the multiple value grid should have these properties....";
            this.label3.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // gridColumnDefs
            // 
            this.gridColumnDefs.AddNewRowPrompt = "(Click here to add a new column)";
            this.gridColumnDefs.AllowAddNewRow = true;
            this.gridColumnDefs.AllowRowDrag = true;
            this.gridColumnDefs.BackColor = System.Drawing.SystemColors.Window;
            this.gridColumnDefs.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns(resources.GetString("gridColumnDefs.ColumnSetup"));
            this.gridColumnDefs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridColumnDefs.ExtendedColumn = 4;
            this.gridColumnDefs.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.gridColumnDefs.Location = new System.Drawing.Point(7, 27);
            this.gridColumnDefs.Name = "gridColumnDefs";
            this.gridColumnDefs.Size = new System.Drawing.Size(593, 276);
            this.gridColumnDefs.TabIndex = 5;
            this.gridColumnDefs.Text = "Columns Grid";
            this.gridColumnDefs.TotalRows = 1;
            this.gridColumnDefs.GetDisplayValue += new TelleRa.DotNet.Controls.GeneralDesktopList.GetValueInfoHandler(this.gridColumnDefs_GetDisplayValue);
            this.gridColumnDefs.ValidateUserEditedValue += new TelleRa.DotNet.Controls.GeneralDesktopList.ValidateUserEditedValueHandler(this.gridColumnDefs_ValidateUserEditedValue);
            this.gridColumnDefs.NewRowAdded += new System.EventHandler(this.gridColumnDefs_NewRowAdded);
            this.gridColumnDefs.RowDeleted += new System.EventHandler(this.gridColumnDefs_RowDeleted);
            this.gridColumnDefs.BeforeEditCell += new TelleRa.DotNet.Controls.GeneralDesktopList.BeforeEditCellHandler(this.gridColumnDefs_BeforeEditCell);
            this.gridColumnDefs.AfterEditCell += new TelleRa.DotNet.Controls.GeneralDesktopList.AfterEditCellHandler(this.gridColumnDefs_AfterEditCell);
            this.gridColumnDefs.CanEditCell += new TelleRa.DotNet.Controls.InfoGrid.CellCapabilitiesHandler(this.gridColumnDefs_CanEditCell);
            this.gridColumnDefs.AfterRowPositionChange += new TelleRa.DotNet.Controls.InfoGrid.RowPositionChangedHandler(this.gridColumnDefs_AfterRowPositionChange);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnOK, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.mfHelpButton1, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(600, 7);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(81, 296);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // mfHelpButton1
            // 
            this.mfHelpButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.mfHelpButton1.AutoSize = true;
            this.mfHelpButton1.BackColor = System.Drawing.SystemColors.Control;
            this.mfHelpButton1.HelpID = "GRIDDEFINITION";
            this.mfHelpButton1.Location = new System.Drawing.Point(6, 56);
            this.mfHelpButton1.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
            this.mfHelpButton1.Name = "mfHelpButton1";
            this.mfHelpButton1.Size = new System.Drawing.Size(75, 25);
            this.mfHelpButton1.TabIndex = 7;
            this.mfHelpButton1.Text = "&Help";
            this.mfHelpButton1.UseVisualStyleBackColor = false;
            // 
            // customLabel1
            // 
            this.customLabel1.AlignmentCenterCenter = false;
            this.customLabel1.AlignmentTopCenter = false;
            this.customLabel1.AutoSize = true;
            this.customLabel1.CornerWidthInches = 0D;
            this.customLabel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.customLabel1.ForeColorAlpha = ((byte)(180));
            this.customLabel1.Image = null;
            this.customLabel1.Location = new System.Drawing.Point(7, 303);
            this.customLabel1.Name = "customLabel1";
            this.customLabel1.ShowBorder = false;
            this.customLabel1.Size = new System.Drawing.Size(674, 17);
            this.customLabel1.TabIndex = 8;
            this.customLabel1.Text = "Hint: You can delete a column by highlighting it and pressing Delete on your keyb" +
    "oard.";
            // 
            // EditGridDefinitionForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(688, 327);
            this.ControlBox = false;
            this.Controls.Add(this.gridColumnDefs);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.customLabel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.MinimumSize = new System.Drawing.Size(670, 300);
            this.Name = "EditGridDefinitionForm";
            this.Padding = new System.Windows.Forms.Padding(7);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Multiple Value Grid Definition";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EditGridDefinitionForm_Paint);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
