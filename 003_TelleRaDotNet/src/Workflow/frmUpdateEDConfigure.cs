/*
 * Edits the update-or-create settings stored in a workflow's parameter bytes. RefreshScreen parses
 * those bytes into config and fills the criteria editor, the column-mapping grid and the option
 * checkboxes. cc_ObjectSelected rebuilds the column choices and pre-fills mappings whenever the
 * target object changes. On OK, RealizeChanges validates the controls, copies them into the same
 * config object and writes it back to workflow.Parameters. Each grid row is an object array: slot
 * 1 holds the column name and slot 2 holds a step reference or a literal value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TelleRa.DotNet;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Database;

using System.Drawing;

namespace TelleRa.DotNet.Workflow
{
    public partial class frmUpdateEDConfigure : Form
    {

        /// <summary>
        /// Supplies the parameters, database connection and task designer, and receives the saved
        /// bytes from RealizeChanges.
        /// </summary>
        private LibraryWorkflow workflow;
        /// <summary>
        /// Loaded once in RefreshScreen and changed in place by RealizeChanges, so any settings
        /// this form does not touch keep their loaded values.
        /// </summary>
        private UpdateEDConfig config;

        /// <summary>
        /// The grid editors must be added after InitializeComponent and after workflow is set,
        /// because the step dropdown needs workflow.TaskDesigner.
        /// </summary>
        public frmUpdateEDConfigure(LibraryWorkflow Workflow)
        {
            InitializeComponent();
            this.workflow = Workflow;

            // Column 1's combo starts with no choices; cc_ObjectSelected fills it with the chosen
            // object's columns.
            gridColumns.AddEditor(1, new GridComboColumnEditor<string>(false, null, false));
            gridColumns.AddEditor(2, new GridColumnStepDropdown(workflow.TaskDesigner, true, true, false, false, false));
            gridColumns.AddEditor(3, new GridColumnDeleteButton());

            RefreshScreen();
        }

        private void RefreshScreen()
        {
            
            // cc.Bind with the saved criteria sets cc.ObjectName, which the object lookup below
            // relies on.
            config = UpdateEDConfig.GetConfig(workflow.Parameters, workflow.DBConnection);
            cc.Bind(workflow.DBConnection, workflow.TaskDesigner, true, false, config.Criteria, null);

            List<object[]> cols = new List<object[]>();
            List<string> names = config.ColumnNames;
            List<string> vals = config.ColumnValues;

            ObjectInfo obj = null;
            // Calls on the shared connection are made while holding a lock on it;
            // cc_ObjectSelected locks it the same way.
            lock (workflow.DBConnection)
            {
                if (workflow.DBConnection.HasObject(cc.ObjectName)) obj = workflow.DBConnection.GetObjectInfo(cc.ObjectName, true);
            }
            for (int i = 0; i < names.Count; i++)
            {
                bool use = true;
                // A saved mapping is dropped if its value names a step that is no longer in the
                // library steps, or if the object or the column no longer exists. For example,
                // with names ["Name","Age"] and Age mapped to a deleted step, only the Name row is
                // shown.
                if (Utility.IsStep(vals[i]) && !workflow.TaskDesigner.Task.LibrarySteps.HasStepName(Utility.ConvertStepName(vals[i]))) use = false;
                // Slots 0 and 3 stay null; column 3 only carries the delete button editor.
                if (use && obj != null && obj.HasColumn(names[i])) cols.Add(new object[] { null, names[i], vals[i], null });
                
            }

            gridColumns.ChangeData(cols);
            chkInsert.Checked = config.InsertIfNotFound;
            chkNewIDStep.Checked = config.ReturnNewID;
            // The saved target step is restored only when returning the new ID is switched on.
            if (config.ReturnNewID) cmbNewIDStep.StepName = config.ReturnNewIDToStep;
            chkMultipleItems.Checked = config.AllowMultipleUpdates;

            // For local execute-next workflows, the remote option is forced off and disabled, so
            // RealizeChanges will save it as false.
            if (workflow.WorkflowType == WorkflowEventType.LocalExecuteNext)
            {
                chkRemoteQuery.Checked = false;
                chkRemoteQuery.Enabled = false;
            }
            else
            {
                chkRemoteQuery.Checked = config.RemoteQuery;
                chkRemoteQuery.Enabled = true;
            }

            EnableControls();
        }

        /// <summary>
        /// The new-ID checkbox is usable only when insert is checked, and the step combo only when
        /// both are checked. The designer wires both checkboxes to chkInsert_CheckedChanged, which
        /// calls this method.
        /// </summary>
        private void EnableControls()
        {
            chkNewIDStep.Enabled = chkInsert.Checked;
            cmbNewIDStep.Enabled = chkInsert.Checked && chkNewIDStep.Checked;
        }

        /// <summary>
        /// Every check throws an Exception whose message is shown to the user by btnOK_Click, and
        /// the dialog stays open. The checks all run before config is changed.
        /// </summary>
        private void RealizeChanges()
        {
            
            if (cc.ObjectName == null) throw new Exception("Please choose the object in which you want to create or update an item.");
            // Empty criteria are accepted only when multiple updates or insert-if-not-found is
            // checked.
            if (cc.Criteria == null || cc.Criteria.IsEmpty)
            {
                if (!chkMultipleItems.Checked && !chkInsert.Checked) throw new Exception("Please specify some criteria to find the item to update or choose the option to insert a new item if no existing item was found.");
            }
            if (chkInsert.Checked && chkNewIDStep.Checked && cmbNewIDStep.StepName == null) throw new Exception("Please choose a step to put the id of the new item into.");

            List<string> names = new List<string>();
            List<string> vals = new List<string>();
            // The loop stops one row short of TotalRows.
            for (int i = 0, count = gridColumns.TotalRows - 1; i < count; i++)
            {
                string s1 = (string)gridColumns.GetRowDataAt(i)[1];
                string s2 = (string)gridColumns.GetRowDataAt(i)[2];
                // Rows with no value or an empty column name are skipped, but an empty-string
                // value is kept; the grid draws it as "(blank)".
                if (s2 != null && s1 != null && s1.Length > 0)
                {
                    names.Add(s1);
                    vals.Add(s2);
                }
            }
            if (names.Count == 0) throw new Exception("Please choose the attributes you want to update.");

            config.Criteria = cc.Criteria;
            AuthoringUtility.ConfirmCriteria(config.Criteria, workflow.ParentTask);
            config.InsertIfNotFound = chkInsert.Checked;
            config.ReturnNewID = chkNewIDStep.Checked;
            // The step name is cleared to an empty string when the new ID is not returned.
            if (config.ReturnNewID) config.ReturnNewIDToStep = cmbNewIDStep.StepName;
            else config.ReturnNewIDToStep = "";
            config.AllowMultipleUpdates = chkMultipleItems.Checked;
            config.RelateItem = false;
            config.SetColumnMappings(names, vals);
            // Remote updating is saved only if the box is both checked and enabled.
            if (chkRemoteQuery.Checked && chkRemoteQuery.Enabled) config.RemoteQuery = true;
            else config.RemoteQuery = false;
            workflow.Parameters = config.SaveToBytes();
        }

        #region GUI
        /// <summary>
        /// Resets the grid, the column choices and the allowed type for the new-ID step, then
        /// pre-fills mappings for the newly chosen object.
        /// </summary>
        private void cc_ObjectSelected(object sender, EventArgs e)
        {

            string objectname = cc.ObjectName;
            ObjectInfo oi = null;
            lock (workflow.DBConnection)
            {
                if (workflow.DBConnection.HasObject(objectname)) oi = workflow.DBConnection.GetObjectInfo(objectname, true);
            }

            List<ListEntry<string>> columns = new List<ListEntry<string>>();
            ResultType[] types = new ResultType[]{};

            if (oi != null)
            {
                // The new-ID step must accept a Guid or an Integer to match the object's primary
                // key. With no object found, the type list stays empty.
                if (oi.UsesGUIDPrimaryKey) types = new ResultType[] { ResultType.Guid};
                else types = new ResultType[] { ResultType.Integer};
                for (int i = 0, count = oi.ColumnCount; i < count; i++)
                {
                    columns.Add(new ListEntry<string>(oi[i].DisplayName, oi[i].ColumnName));
                }
            }

            cmbNewIDStep.Bind(workflow.TaskDesigner, types, null);

            // The grid is cleared first, so mappings from the previous object never survive.
            gridColumns.ChangeData(null);
            ((GridComboColumnEditor<string>)gridColumns.GetEditor(1)).ChangeValues(columns);

            try
            {
                List<object[]> data = new List<object[]>();
                if (oi != null)
                {
                    for (int i = 0, count = oi.ColumnCount; i < count; i++)
                    {
                        // A visible, non-ID column is pre-mapped when a step named
                        // ObjectName_ColumnName exists. For example, object "Customer" and column
                        // "Email" look for step "Customer_Email".
                        if (oi[i].Visible && oi[i].ColumnName != "ID")
                        {
                            string step = oi.ObjectName + "_" + oi[i].ColumnName;
                            if (workflow.TaskDesigner.Task.LibrarySteps.HasStepName(step)) data.Add(new object[] { null, oi[i].ColumnName, Utility.MakeStepName(step) });
                        }
                    }
                    // The cleared grid is left empty when no matching step is found.
                    if (data.Count > 0) gridColumns.ChangeData(data);
                }
            }
            catch { }
        }

        /// <summary>
        /// The dialog closes with OK only if RealizeChanges finishes without throwing.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                RealizeChanges();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Err.ShowError(this, ex.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
            }
            
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void chkInsert_CheckedChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        /// <summary>
        /// Draws value cells (column 2) in data rows itself and returns true; otherwise it returns
        /// false so the grid draws the cell normally. Row 0 is skipped, and Row - 1 indexes the
        /// data. Step references are drawn as their converted name in blue underline, empty strings
        /// as "(blank)" and nulls as "(unset)". Any other literal value falls through to default
        /// drawing.
        /// </summary>
        private bool gridColumns_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed)
        {
            if (Col == 2 && Row > 0)
            {
                object obj = Grid.GetRowDataAt(Row - 1)[Col];
                if (obj != null && Utility.IsStep(obj.ToString()))
                {
                    InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, gridColumns.BackColor, gridColumns.FixedBackColorStart, gridColumns.FixedBackColorEnd);
                    // The derived underline font is disposed right after drawing each cell.
                    using (Font font = new Font(gridColumns.Font, FontStyle.Underline))
                    {
                        InfoGrid.DrawDefaultContents(Graphics, DisplayRectangle, Utility.ConvertStepName(obj.ToString()), font, Color.Blue, Fixed, Color.Blue, null);
                    }
                    InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, gridColumns.ShowHorizontalGridLines, gridColumns.ShowVerticalGridLines, gridColumns.GridLineColor, gridColumns.GridLineFixedColor);
                    return true;
                }
                else if (obj != null && obj.ToString().Length == 0)
                {
                    InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, gridColumns.BackColor, gridColumns.FixedBackColorStart, gridColumns.FixedBackColorEnd);
                    InfoGrid.DrawDefaultContents(Graphics, DisplayRectangle, "(blank)", Grid.Font, Color.DimGray, Fixed, gridColumns.FixedTextColor, null);
                    InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, gridColumns.ShowHorizontalGridLines, gridColumns.ShowVerticalGridLines, gridColumns.GridLineColor, gridColumns.GridLineFixedColor);
                    return true;
                }
                else if (obj == null)
                {
                    InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed, gridColumns.BackColor, gridColumns.FixedBackColorStart, gridColumns.FixedBackColorEnd);
                    InfoGrid.DrawDefaultContents(Graphics, DisplayRectangle, "(unset)", Grid.Font, Color.DimGray, Fixed, gridColumns.FixedTextColor, null);
                    InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed, gridColumns.ShowHorizontalGridLines, gridColumns.ShowVerticalGridLines, gridColumns.GridLineColor, gridColumns.GridLineFixedColor);
                    return true;
                }
            }
            return false;
        }

        private void frmUpdateEDConfigure_Load(object sender, EventArgs e)
        {
            // Form settings are kept per user login of the task's connection and are saved again
            // in FormClosing.
            FormUI.RetrieveFormSettings(this.workflow.TaskDesigner.Task.DBConnection.UserLogin, this);
        }

        private void frmUpdateEDConfigure_FormClosing(object sender, FormClosingEventArgs e)
        {
            FormUI.SaveFormSettings(this.workflow.TaskDesigner.Task.DBConnection.UserLogin, this);
        }

        /// <summary>
        /// After a column name is edited in a data row, an empty value cell is filled with the step
        /// named ObjectName_ColumnName if that step exists. A value that was already entered is
        /// never overwritten.
        /// </summary>
        private void gridColumns_AfterEditCell(InfoGrid Grid, int Row, int Column)
        {
            try
            {
                
                if (Row > 0 && Column == 1)
                {
                    string obj = cc.ObjectName;
                    string col = (string) gridColumns.GetRowDataAt(Row - 1)[1];
                    string val = (string) gridColumns.GetRowDataAt(Row - 1)[2];
                    if (val == null || val.Length == 0)
                    {
                        string step = obj + "_" + col;
                        if (workflow.TaskDesigner.Task.LibrarySteps.HasStepName(step)) gridColumns.ChangeCellValue(Row, 2, Utility.MakeStepName(step));
                    }
                }
            }
            catch { }
        }
        #endregion
    }
}
