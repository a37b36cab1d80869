/*
 * Edits the configuration of a workflow action that fills a grid step, in a modal Windows Forms
 * dialog. The constructor reads a PopulateGridConfig from the workflow's Parameters, and
 * RefreshScreen pushes it into the controls. The three query modes are stored as QueryMode 0
 * (wizard: object, criteria, column mappings and sort), 1 (custom query, optionally over an
 * external connection) and 2 (comma-separated text). EnableControls recomputes visibility after
 * each state change. On OK, RealizeData validates the controls and writes them back into config,
 * which is then serialized into the workflow's Parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.Help;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Workflow
{
	public class frmPopulateGrid : Form
	{
		LibraryWorkflow workflow;
		/// <summary>
		/// Read once in the constructor and changed in place by RealizeData; it reaches the
		/// workflow only through SaveToBytes in btnOK_Click, so cancelling discards changes.
		/// </summary>
		PopulateGridConfig config;

		/// <summary>
		/// Both editors start empty and are refilled by UpdateLists. columnEditor holds the
		/// database object's columns for mapping column 1, and gridColumnEditor holds the grid
		/// step's columns for mapping column 2.
		/// </summary>
		GridComboColumnEditor<string> columnEditor;
		GridComboColumnEditor<string> gridColumnEditor;

		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private MFHelpButton btnMFHelp;
		private Button btnOK;
		private Button btnCancel;
		private CheckBox chkClear;
		private TableLayoutPanel tableLayoutPanel2;
		private CheckBox chkSort;
		private CheckBox chkRemote;
		private ComboBox cmbSort;
		private CommonExternalConnectionSummary externalConnectionSummary;
		private CheckBox chkConnectionString;
		private CommonCriteriaEditor ccWizard;
		private TableLayoutPanel tableLayoutPanel3;
		private CommonStepCombo cmbGridStep;
		private Label label2;
		private RadioButton radioCustom;
		private RadioButton radioWizard;
		private Panel pnlWizard;
		private Panel pnlCustomQuery;
		private CommonSQLConfigure sql;
		private GeneralDesktopList gridColumnMappings;
		private Label label1;
		private RadioButton radioCSV;

        /// <summary>
        /// The editors must be attached before RefreshScreen, because it calls UpdateLists, which
        /// pushes values into both editors.
        /// </summary>
        public frmPopulateGrid(LibraryWorkflow Workflow)
		{
			InitializeComponent();

			this.workflow = Workflow;
			this.config = PopulateGridConfig.GetConfig(Workflow.Parameters);

            // Only steps whose result type is MultiValueGrid are offered as targets.
            cmbGridStep.Bind(Workflow.TaskDesigner, new ResultType[] {ResultType.MultiValueGrid}, null);
			externalConnectionSummary.EnableConnectionHistory(Workflow.DBConnection);

			columnEditor = new GridComboColumnEditor<string>(false, new List<ListEntry<string>>(), false);
			gridColumnEditor = new GridComboColumnEditor<string>(false, new List<ListEntry<string>>(), false);

			// Mapping rows are four-element arrays: index 1 is the database column, index 2 the
			// grid column, and indexes 0 and 3 are left null.
			this.gridColumnMappings.AddEditor(1, this.columnEditor);
			this.gridColumnMappings.AddEditor(2, this.gridColumnEditor);
			this.gridColumnMappings.AddEditor(3, new GridColumnDeleteButton());

			this.RefreshScreen();
		}

		protected override void Dispose(bool disposing)
		{
			// The workflow reference is released only when components exist, which
			// InitializeComponent always creates.
			if(disposing && components != null) 
			{
				workflow = null;
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void RefreshScreen()
		{
			try
			{
				// An empty stored step defaults to the first step in the combo. If setting
				// StepName throws, the exception is swallowed and the combo keeps its current
				// selection.
				if(config.GridStep == null || config.GridStep.Length == 0)
				{
					if (cmbGridStep.Items.Count > 0) cmbGridStep.SelectedIndex = 0;
				}
				else cmbGridStep.StepName = config.GridStep;
			}
			catch {}
			// Binding happens before the mode branch so that ccWizard.ObjectName is available to
			// the wizard code below.
			ccWizard.Bind(workflow.DBConnection, workflow.TaskDesigner, true, false, config.SearchCriteria, null);
			sql.Bind(config.SQL, workflow.DBConnection, workflow.TaskDesigner);

			if(config.QueryMode == 0)
			{
				radioWizard.Checked = true;
				List<object[]> rows = new List<object[]>();
				// Must run before rows are built and before the sort lookup, since it fills
				// cmbSort and the column editors.
				UpdateLists();
				
				// Wizard query mode
				if(cmbGridStep.StepName != null && ccWizard.ObjectName != null && ccWizard.ObjectName.Length > 0)
				{
					GridDefinition gridDefinition = workflow.ParentTask.LibrarySteps[cmbGridStep.StepName].Attributes.GridDefinition;
					ObjectInfo oi = workflow.DBConnection.GetObjectInfo(ccWizard.ObjectName, true);

					List<string> dbcolumns = config.RetrievalColumns;
					List<string> gridcolumns = config.GridColumns;

					// RetrievalColumns and GridColumns are parallel lists. Pair i is restored only
					// if both columns still exist. Example: [A,B] to [X,Y] with B dropped from the
					// object yields the single row A→X.
					for(int i = 0; i < dbcolumns.Count; i++)
					{
						string dbcolumn = dbcolumns[i];
						string gridcolumn = gridcolumns[i];

						if(oi.HasColumn(dbcolumn) && gridDefinition.HasColumn(gridcolumn))
						{
							rows.Add(new object[] {null, dbcolumn, gridcolumn, null});
						}
					}
				}
				else rows.Clear();

				this.gridColumnMappings.ChangeData(rows);
				if(config.SortColumn != null && config.SortColumn.Length > 0)
				{
					// cmbSort holds ColumnInfo objects added by UpdateLists, matched here by
					// ColumnName.
					foreach(ColumnInfo columnInfo in cmbSort.Items)
					{
						if(columnInfo.ColumnName == config.SortColumn)
						{
							cmbSort.SelectedItem = columnInfo;
							break;
						}
					}
				}

				// Sorting shows as enabled only if the stored sort column was found among the
				// current columns.
				chkSort.Checked = cmbSort.SelectedIndex >= 0;
				chkRemote.Enabled = true;
			}
			else if(config.QueryMode == 1)
			{
				radioCustom.Checked = true;
				if(config.ExternalConnection != null)
				{
					chkConnectionString.Checked = true;
					externalConnectionSummary.Connection = config.ExternalConnection;
				}
				else chkConnectionString.Checked = false;
				chkRemote.Enabled = true;
			}
			else if(config.QueryMode == 2)
			{
				radioCSV.Checked = true;
			}

			chkClear.Checked = config.ClearFirst;
			chkRemote.Checked = config.RemoteQuery;
			
			EnableControls();
		}

		/// <summary>
		/// Rebuilds the choice lists from the selected grid step and the selected database object.
		/// Lookup failures are swallowed and leave that source null, which produces an empty list.
		/// </summary>
		private void UpdateLists()
		{
			GridDefinition gridDefinition = null;
			ObjectInfo oi = null;

			try
			{
				if(cmbGridStep.StepName != null)
				{
					gridDefinition = workflow.ParentTask.LibrarySteps[cmbGridStep.StepName].Attributes.GridDefinition;
				}
				if(ccWizard.ObjectName != null && ccWizard.ObjectName.Length > 0) oi = workflow.DBConnection.GetObjectInfo(ccWizard.ObjectName, true);
			}
			catch {}

			List<ListEntry<string>> gridColumns = new List<ListEntry<string>>();
			List<ListEntry<string>> objectColumns = new List<ListEntry<string>>();

			// Clearing drops any sort selection, so RefreshScreen re-selects the stored column
			// after this call.
			cmbSort.Items.Clear();

			if(oi != null)
			{
                try
                {
                    // EndUpdate sits in finally so that redrawing resumes even if reading a column
                    // throws.
                    cmbSort.BeginUpdate();
                    for (int i = 0; i < oi.ColumnCount; i++)
                    {
                        // The display name is shown, while the underlying column name is the
                        // stored value.
                        objectColumns.Add(new ListEntry<string>(oi[i].DisplayName, oi[i].ColumnName));
                        cmbSort.Items.Add(oi[i]);
                    }
                }
                finally
                {
                    cmbSort.EndUpdate();
                }
			}

			if(gridDefinition != null)
			{

				for(int i = 0; i < gridDefinition.Count; i++)
				{
					// Toggle-type grid columns are never offered as mapping targets.
					if(gridDefinition[i].DataType != ResultType.Toggle)
					{
						gridColumns.Add(new ListEntry<string>(gridDefinition[i].ColumnName, gridDefinition[i].ColumnName));
					}
				}
			}

			columnEditor.ChangeValues(objectColumns);
			gridColumnEditor.ChangeValues(gridColumns);
		}

		/// <summary>
		/// Derives every visibility and enabled state from the radio buttons and checkboxes.
		/// </summary>
		private void EnableControls()
		{
			this.pnlWizard.Visible = this.radioWizard.Checked;
			// Custom-query and CSV modes share the same text editor, and only its prompt differs.
			this.pnlCustomQuery.Visible = this.radioCustom.Checked || this.radioCSV.Checked;

			// The wizard controls stay disabled until a grid step is chosen.
			this.pnlWizard.Enabled = this.cmbGridStep.StepName != null;

			if(this.radioCustom.Checked)  this.sql.Prompt = "Custom query:";
			else if(this.radioCSV.Checked)  this.sql.Prompt = "Populate the grid from this comma-separated text:";

			this.externalConnectionSummary.Visible = this.radioCustom.Checked;
			this.chkConnectionString.Visible = this.radioCustom.Checked;
			this.externalConnectionSummary.Enabled = this.chkConnectionString.Checked;

			this.sql.ShowColumnButton = !this.chkConnectionString.Checked && !this.radioCSV.Checked;
			this.chkSort.Visible = this.radioWizard.Checked;
			this.cmbSort.Visible = this.radioWizard.Checked;
			this.cmbSort.Enabled = this.chkSort.Checked;

			// A custom connection string always populates on the server; CSV population never runs on the server.
			this.chkRemote.Enabled = workflow.WorkflowType != WorkflowEventType.ForeignEntry && !chkConnectionString.Checked && !this.radioCSV.Checked;
		}

		/// <summary>
		/// Validates the controls and copies them into config. Validation errors are thrown as
		/// Exception with a user-facing message, and btnOK_Click displays it. Fields assigned
		/// before a throw remain changed in config but are not saved.
		/// </summary>
		private void RealizeData()
		{
			bool canRunOnServer = true;
			if(cmbGridStep.StepName == null) throw new Exception ("Please select the step containing the grid to populate.");
			if(chkConnectionString.Checked && externalConnectionSummary.Connection == null) throw new Exception("Please configure the data source.");

			config.GridStep = cmbGridStep.StepName;
			#region Wizard
            if (radioWizard.Checked)
            {
                if (ccWizard.Criteria == null) throw new Exception("The criteria is invalid.");

                config.QueryMode = 0;
                config.SearchCriteria = ccWizard.Criteria;
                AuthoringUtility.ConfirmCriteria(config.SearchCriteria, this.workflow.ParentTask);

                config.GridColumns.Clear();
                config.RetrievalColumns.Clear();

                Dictionary<string, string> dictChosen = new Dictionary<string, string>();
                Dictionary<string, string> dictGridChosen = new Dictionary<string, string>();
                List<string> columnList = new List<string>();
                List<string> gridColumnList = new List<string>();

                // Scan the list of mapped columns.

                for (int i = 0; i < gridColumnMappings.TotalRows - 1; i++)
                {
                    object[] rowData = gridColumnMappings.GetRowDataAt(i);

                    // Rows with either side empty are ignored rather than rejected.
                    if (rowData[1] != null && rowData[2] != null)
                    {
                        string column = (string)rowData[1];
                        string gridColumn = (string)rowData[2];

                        // The dictionaries serve only duplicate detection, with null values.
                        // Example: mappings A→X then A→Y fail on the second row. For the error
                        // text, the column's display name is looked up again.
                        if (dictChosen.ContainsKey(column)) throw new Exception("You've used the column \"" + workflow.DBConnection.GetObjectInfo(ccWizard.ObjectName, true)[column].DisplayName + "\" more than once.  You can only use each column once.");
                        if (dictGridChosen.ContainsKey(gridColumn)) throw new Exception("You've used the grid column \"" + gridColumn + "\" more than once.  You can only populate each grid column once.");

                        dictChosen.Add(column, null);
                        dictGridChosen.Add(gridColumn, null);

                        columnList.Add(column);
                        gridColumnList.Add(gridColumn);
                    }
                }

                // These are new lists; the Clear calls above emptied the previous ones.
                config.RetrievalColumns = columnList;
                config.GridColumns = gridColumnList;

                if (chkSort.Checked && cmbSort.SelectedIndex >= 0)
                {
                    config.SortColumn = ((ColumnInfo)cmbSort.SelectedItem).ColumnName;
                }
                else config.SortColumn = null;
            }
			#endregion
			
			#region CustomQuery
            else if (radioCustom.Checked)
            {
			config.QueryMode = 1;
			config.SQL = sql.SQL;
			// Checks the step references inside the SQL against the parent task.
			AuthoringUtility.ConfirmStepReferences(config.SQL, this.workflow.ParentTask, true);

            if (chkConnectionString.Checked)
            {
                config.ExternalConnection = this.externalConnectionSummary.Connection;
                AuthoringUtility.ValidateExternalDBConnectionInfo(config.ExternalConnection, this.workflow.ParentTask);
            }
            else config.ExternalConnection = null;
            }
			#endregion

			#region CSV Query
            else if (radioCSV.Checked)
            {
			config.QueryMode = 2;

			// The text is trimmed only when the trimmed text is a step reference. Otherwise the
			// surrounding whitespace is kept as part of the data.
			string sqlTrimmed = sql.SQL;
			if(Utility.IsStep(sqlTrimmed.Trim()))
			{
				sqlTrimmed = sqlTrimmed.Trim();
			}

			config.SQL = sqlTrimmed;
			AuthoringUtility.ConfirmStepReferences(config.SQL, this.workflow.ParentTask, true);

			canRunOnServer = false;
			}
			#endregion

			config.ClearFirst = chkClear.Checked;
			// A custom connection forces server population unless CSV mode has cleared
			// canRunOnServer. Example: CSV mode with chkRemote checked still stores false.
			config.RemoteQuery = canRunOnServer && (this.chkConnectionString.Checked || chkRemote.Checked);
		}

		#region User Interface Event Handlers
		/// <summary>
		/// Grid columns differ per step, so existing mappings are discarded.
		/// </summary>
		private void cmbGridStep_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.gridColumnMappings.ChangeData(null);
			UpdateLists();
			EnableControls();
		}

		/// <summary>
		/// Auto-maps each object column whose name also exists in the grid definition. If nothing
		/// matches, the list stays empty. Errors are swallowed, but the lists and control states
		/// are still refreshed.
		/// </summary>
		private void ccWizard_ObjectSelected(object sender, EventArgs e)
		{
			this.gridColumnMappings.ChangeData(null);
			
			try
			{
				if(this.ccWizard.ObjectName != null)
				{
					ObjectInfo oi = null;
					GridDefinition gridDefinition = null;
					
					if(cmbGridStep.StepName != null)
					{
						gridDefinition = workflow.ParentTask.LibrarySteps[cmbGridStep.StepName].Attributes.GridDefinition;
					}

					// The metadata lookup on the shared connection is serialized with a lock on
					// the connection object.
					lock(workflow.DBConnection)
					{
						oi = workflow.DBConnection.GetObjectInfo(this.ccWizard.ObjectName, true);
					}
                    List<object[]> rows = new List<object[]>();

					if(gridDefinition != null && oi != null)
					{
                        for (int i = 0, j = oi.ColumnCount; i < j; i++)
						{
							ColumnInfo colInfo = oi[i];
							if(gridDefinition.HasColumn(colInfo.ColumnName)) rows.Add(new object[] {null, colInfo.ColumnName, gridDefinition[colInfo.ColumnName].ColumnName, null});	
						}
					}
					if(rows.Count > 0) this.gridColumnMappings.ChangeData(rows);
				}
			}
			catch {}
			UpdateLists();
			EnableControls();
		}

		/// <summary>
		/// Row arrives offset by one relative to GetRowDataAt, but is passed unchanged to
		/// ChangeCellValue. When only one side of a row is filled, this fills the other with the
		/// first match. A match is a case-insensitive name match, or an exact match on the display
		/// name with spaces removed. Example: display "Customer Name" becomes "CustomerName".
		/// </summary>
		private void gridColumnMappings_AfterEditCell(InfoGrid Grid, int Row, int Column)
		{
			object[] rowData = Grid.GetRowDataAt(Row-1);
			
			string objectName = this.ccWizard.ObjectName;
			if(objectName != null)
			{
				if(Column == 1 && string.IsNullOrEmpty((string)rowData[2]))
				{
					string choiceVal = (string)rowData[1];
					string displayVal = this.columnEditor.GetDisplayValueOfEntry(choiceVal).Replace(" ", "");

					if(choiceVal != null && choiceVal.Length > 0)
					{
						// See if columns in grid match.
						for(int i = 0; i < this.gridColumnEditor.Count; i++)
						{
							string gridColumnName = this.gridColumnEditor.GetItemAt(i).Value;
							if(String.Compare(gridColumnName, choiceVal, true) == 0 || String.Compare(gridColumnName, displayVal) == 0)
							{
								Grid.ChangeCellValue(Row, 2, gridColumnName);
								return;
							}
						}
					}
				}
				if(Column == 2 && string.IsNullOrEmpty((string)rowData[1]))
				{
					string choiceVal = (string)rowData[2];
					string displayVal = this.gridColumnEditor.GetDisplayValueOfEntry(choiceVal).Replace(" ", "");

					if(choiceVal != null && choiceVal.Length > 0)
					{
						// See if columns in grid match.
						for(int i = 0; i < this.columnEditor.Count; i++)
						{
							string columnName = this.columnEditor.GetItemAt(i).Value;
							if(String.Compare(columnName, choiceVal, true) == 0 || String.Compare(columnName, displayVal) == 0)
							{
								Grid.ChangeCellValue(Row, 1, columnName);
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Also handles chkSort and all three radio buttons. Checking the custom connection forces
		/// server population; otherwise the stored RemoteQuery value is restored.
		/// </summary>
		private void chkConnectionString_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
			if(chkConnectionString.Checked) chkRemote.Checked = true;
			else chkRemote.Checked = config.RemoteQuery;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				this.RealizeData();
				// Parameters are replaced only after RealizeData succeeds. On an exception the
				// dialog stays open with the error shown.
				workflow.Parameters = config.SaveToBytes();
				
				externalConnectionSummary.EnableConnectionHistory(null);

				this.DialogResult = DialogResult.OK;
				this.Close();
			}
			catch(Exception ex)
			{
				Err.ShowError(this, "This configuration cannot be saved because of an error:  " + ex.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		private void frmPopulateGrid_Load(object sender, EventArgs e)
		{
			// Form settings are restored on load and saved on closing, keyed by the user login of
			// the task's connection.
			UserInterface.FormUI.RetrieveFormSettings(workflow.TaskDesigner.Task.DBConnection.UserLogin, this);
		}

		private void frmPopulateGrid_FormClosing(object sender, FormClosingEventArgs e)
		{
			UserInterface.FormUI.SaveFormSettings(workflow.TaskDesigner.Task.DBConnection.UserLogin, this);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// The event wiring here connects the handlers above, including the shared
		/// chkConnectionString_CheckedChanged handler for chkSort and the radio buttons.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.btnMFHelp = new MFHelpButton();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.chkClear = new CheckBox();
			this.chkRemote = new CheckBox();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.chkConnectionString = new CheckBox();
			this.externalConnectionSummary = new CommonExternalConnectionSummary();
			this.cmbSort = new ComboBox();
			this.chkSort = new CheckBox();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this.cmbGridStep = new CommonStepCombo();
			this.label2 = new Label();
			this.radioCustom = new RadioButton();
			this.radioWizard = new RadioButton();
			this.pnlWizard = new Panel();
			this.gridColumnMappings = new GeneralDesktopList();
			this.label1 = new Label();
			this.ccWizard = new CommonCriteriaEditor();
			this.pnlCustomQuery = new Panel();
			this.sql = new CommonSQLConfigure();
			this.radioCSV = new RadioButton();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.pnlWizard.SuspendLayout();
			this.pnlCustomQuery.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.btnMFHelp, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 0, 1);
			this.tableLayoutPanel1.Dock = DockStyle.Right;
			this.tableLayoutPanel1.Location = new Point(576, 7);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new Size(84, 513);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// btnMFHelp
			// 
			this.btnMFHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnMFHelp.AutoSize = true;
			this.btnMFHelp.BackColor = SystemColors.Control;
			this.btnMFHelp.HelpID = "WF_AUTOPOPULATE_GRID";
			this.btnMFHelp.Location = new Point(8, 56);
			this.btnMFHelp.Margin = new Padding(3, 0, 0, 3);
			this.btnMFHelp.Name = "btnMFHelp";
			this.btnMFHelp.Size = new Size(76, 25);
			this.btnMFHelp.TabIndex = 9;
			this.btnMFHelp.Text = "&Help";
			this.btnMFHelp.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnOK.AutoSize = true;
			this.btnOK.Location = new Point(8, 0);
			this.btnOK.Margin = new Padding(3, 0, 0, 3);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(76, 25);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnCancel.AutoSize = true;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(8, 28);
			this.btnCancel.Margin = new Padding(3, 0, 0, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(76, 25);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// chkClear
			// 
			this.chkClear.Anchor = AnchorStyles.Left;
			this.chkClear.AutoSize = true;
			this.chkClear.Checked = true;
			this.chkClear.CheckState = CheckState.Checked;
			this.tableLayoutPanel2.SetColumnSpan(this.chkClear, 2);
			this.chkClear.Location = new Point(0, 90);
			this.chkClear.Margin = new Padding(0, 2, 3, 2);
			this.chkClear.Name = "chkClear";
			this.chkClear.Size = new Size(120, 19);
			this.chkClear.TabIndex = 4;
			this.chkClear.Text = "&Clear the grid first";
			// 
			// chkRemote
			// 
			this.chkRemote.Anchor = AnchorStyles.Left;
			this.chkRemote.AutoSize = true;
			this.tableLayoutPanel2.SetColumnSpan(this.chkRemote, 2);
			this.chkRemote.Location = new Point(0, 113);
			this.chkRemote.Margin = new Padding(0, 2, 3, 2);
			this.chkRemote.Name = "chkRemote";
			this.chkRemote.Size = new Size(306, 19);
			this.chkRemote.TabIndex = 5;
			this.chkRemote.Text = "Populate from &server (requires persistent connection)";
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.chkConnectionString, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.externalConnectionSummary, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.cmbSort, 1, 2);
			this.tableLayoutPanel2.Controls.Add(this.chkSort, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.chkClear, 0, 3);
			this.tableLayoutPanel2.Controls.Add(this.chkRemote, 0, 4);
			this.tableLayoutPanel2.Dock = DockStyle.Bottom;
			this.tableLayoutPanel2.Location = new Point(7, 386);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 5;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.Size = new Size(569, 134);
			this.tableLayoutPanel2.TabIndex = 6;
			// 
			// chkConnectionString
			// 
			this.chkConnectionString.Anchor = AnchorStyles.Left;
			this.chkConnectionString.AutoSize = true;
			this.tableLayoutPanel2.SetColumnSpan(this.chkConnectionString, 2);
			this.chkConnectionString.Location = new Point(0, 3);
			this.chkConnectionString.Margin = new Padding(0, 3, 3, 3);
			this.chkConnectionString.Name = "chkConnectionString";
			this.chkConnectionString.Size = new Size(395, 19);
			this.chkConnectionString.TabIndex = 7;
			this.chkConnectionString.Text = "&Use a custom connection string to a different data source  (Advanced)";
			this.chkConnectionString.Visible = false;
			this.chkConnectionString.CheckedChanged += new EventHandler(this.chkConnectionString_CheckedChanged);
			// 
			// externalConnectionSummary
			// 
			this.externalConnectionSummary.AllowDirect = true;
			this.externalConnectionSummary.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.externalConnectionSummary.AutoSize = true;
			this.tableLayoutPanel2.SetColumnSpan(this.externalConnectionSummary, 2);
			this.externalConnectionSummary.Connection = null;
			this.externalConnectionSummary.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.externalConnectionSummary.Location = new Point(0, 25);
			this.externalConnectionSummary.Margin = new Padding(0, 0, 3, 3);
			this.externalConnectionSummary.Name = "externalConnectionSummary";
			this.externalConnectionSummary.Size = new Size(566, 29);
			this.externalConnectionSummary.TabIndex = 7;
			this.externalConnectionSummary.Visible = false;
			// 
			// cmbSort
			// 
			this.cmbSort.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cmbSort.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbSort.FormattingEnabled = true;
			this.cmbSort.Location = new Point(144, 63);
			this.cmbSort.Margin = new Padding(3, 6, 0, 2);
			this.cmbSort.Name = "cmbSort";
			this.cmbSort.Size = new Size(425, 23);
			this.cmbSort.TabIndex = 7;
			// 
			// chkSort
			// 
			this.chkSort.Anchor = AnchorStyles.Left;
			this.chkSort.AutoSize = true;
			this.chkSort.Location = new Point(0, 65);
			this.chkSort.Margin = new Padding(0, 6, 3, 2);
			this.chkSort.Name = "chkSort";
			this.chkSort.Size = new Size(138, 19);
			this.chkSort.TabIndex = 7;
			this.chkSort.Text = "&Sort by this column...";
			this.chkSort.UseVisualStyleBackColor = true;
			this.chkSort.CheckedChanged += new EventHandler(this.chkConnectionString_CheckedChanged);
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.AutoSize = true;
			this.tableLayoutPanel3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.ColumnCount = 2;
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel3.Controls.Add(this.cmbGridStep, 1, 3);
			this.tableLayoutPanel3.Controls.Add(this.label2, 0, 3);
			this.tableLayoutPanel3.Controls.Add(this.radioCustom, 0, 1);
			this.tableLayoutPanel3.Controls.Add(this.radioWizard, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.radioCSV, 0, 2);
			this.tableLayoutPanel3.Dock = DockStyle.Top;
			this.tableLayoutPanel3.Location = new Point(7, 7);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 4;
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.Size = new Size(569, 105);
			this.tableLayoutPanel3.TabIndex = 8;
			// 
			// cmbGridStep
			// 
			this.cmbGridStep.AllowCustomValues = false;
			this.cmbGridStep.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cmbGridStep.DrawMode = DrawMode.OwnerDrawFixed;
			this.cmbGridStep.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cmbGridStep.FormattingEnabled = true;
			this.cmbGridStep.Location = new Point(273, 78);
			this.cmbGridStep.Name = "cmbGridStep";
			this.cmbGridStep.ShowStepContextMenu = true;
			this.cmbGridStep.Size = new Size(293, 24);
			this.cmbGridStep.StepName = null;
			this.cmbGridStep.TabIndex = 9;
			this.cmbGridStep.Value = null;
			this.cmbGridStep.SelectedIndexChanged += new EventHandler(this.cmbGridStep_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Anchor = AnchorStyles.Left;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(0, 82);
			this.label2.Margin = new Padding(0, 0, 3, 0);
			this.label2.Name = "label2";
			this.label2.Size = new Size(145, 15);
			this.label2.TabIndex = 9;
			this.label2.Text = "Populate the grid in &step...";
			// 
			// radioCustom
			// 
			this.radioCustom.Anchor = AnchorStyles.Left;
			this.radioCustom.AutoSize = true;
			this.radioCustom.Location = new Point(0, 28);
			this.radioCustom.Margin = new Padding(0, 3, 3, 3);
			this.radioCustom.Name = "radioCustom";
			this.radioCustom.Size = new Size(233, 19);
			this.radioCustom.TabIndex = 10;
			this.radioCustom.Text = "Populate the grid using a c&ustom query";
			this.radioCustom.CheckedChanged += new EventHandler(this.chkConnectionString_CheckedChanged);
			// 
			// radioWizard
			// 
			this.radioWizard.Anchor = AnchorStyles.Left;
			this.radioWizard.AutoSize = true;
			this.radioWizard.Checked = true;
			this.radioWizard.Location = new Point(0, 3);
			this.radioWizard.Margin = new Padding(0, 3, 3, 3);
			this.radioWizard.Name = "radioWizard";
			this.radioWizard.Size = new Size(205, 19);
			this.radioWizard.TabIndex = 9;
			this.radioWizard.TabStop = true;
			this.radioWizard.Text = "Populate the grid using the &wizard";
			this.radioWizard.CheckedChanged += new EventHandler(this.chkConnectionString_CheckedChanged);
			// 
			// pnlWizard
			// 
			this.pnlWizard.Controls.Add(this.gridColumnMappings);
			this.pnlWizard.Controls.Add(this.label1);
			this.pnlWizard.Controls.Add(this.ccWizard);
			this.pnlWizard.Dock = DockStyle.Fill;
			this.pnlWizard.Location = new Point(7, 112);
			this.pnlWizard.Name = "pnlWizard";
			this.pnlWizard.Size = new Size(569, 274);
			this.pnlWizard.TabIndex = 9;
			// 
			// gridColumnMappings
			// 
			this.gridColumnMappings.AddNewRowPrompt = "(Click here to add a new column mapping)";
			this.gridColumnMappings.AllowAddNewRow = true;
			this.gridColumnMappings.AllowDeleteWithKeyboard = true;
			this.gridColumnMappings.AllowRowDrag = true;
			this.gridColumnMappings.ColumnSetup = new InfoGridColumns("AQQAAAATAAAABAEIQ29sdW1uIDAWAAAAAQABACQAAAAEARlSZXRyaWV2ZSB0aGVzZSBjb2x1bW5zLi4u+gAAAAEAAQAlAAAABAEaLi4uaW50byB0aGVzZSBncmlkIGNvbHVtbnNgAAAAAQABAAsAAAAEAQAYAAAAAQABAA==");
			this.gridColumnMappings.Dock = DockStyle.Fill;
			this.gridColumnMappings.ExtendedColumn = 2;
			this.gridColumnMappings.Font = new Font("Segoe UI", 9F);
			this.gridColumnMappings.Location = new Point(0, 133);
			this.gridColumnMappings.Name = "gridColumnMappings";
			this.gridColumnMappings.Size = new Size(569, 141);
			this.gridColumnMappings.TabIndex = 8;
			this.gridColumnMappings.Text = "generalDesktopList1";
			this.gridColumnMappings.TotalRows = 1;
			this.gridColumnMappings.AfterEditCell += new GeneralDesktopList.AfterEditCellHandler(this.gridColumnMappings_AfterEditCell);
			// 
			// label1
			// 
			this.label1.Dock = DockStyle.Top;
			this.label1.Location = new Point(0, 127);
			this.label1.Name = "label1";
			this.label1.Size = new Size(569, 6);
			this.label1.TabIndex = 9;
			// 
			// ccWizard
			// 
			this.ccWizard.AllowCustomCriteria = false;
			this.ccWizard.CustomSQLHint = "Hint: Enter the sql";
			this.ccWizard.Dock = DockStyle.Top;
			this.ccWizard.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.ccWizard.Location = new Point(0, 0);
			this.ccWizard.Name = "ccWizard";
			this.ccWizard.ObjectCaption = "Select these items...";
			this.ccWizard.ObjectName = null;
			this.ccWizard.ShowColumnButton = false;
			this.ccWizard.ShowStepButton = false;
			this.ccWizard.Size = new Size(569, 127);
			this.ccWizard.TabIndex = 7;
			this.ccWizard.ObjectSelected += new EventHandler(this.ccWizard_ObjectSelected);
			// 
			// pnlCustomQuery
			// 
			this.pnlCustomQuery.Controls.Add(this.sql);
			this.pnlCustomQuery.Dock = DockStyle.Fill;
			this.pnlCustomQuery.Location = new Point(7, 112);
			this.pnlCustomQuery.Name = "pnlCustomQuery";
			this.pnlCustomQuery.Size = new Size(569, 274);
			this.pnlCustomQuery.TabIndex = 10;
			this.pnlCustomQuery.Visible = false;
			// 
			// sql
			// 
			this.sql.Dock = DockStyle.Fill;
			this.sql.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.sql.Location = new Point(0, 0);
			this.sql.Margin = new Padding(3, 0, 3, 3);
			this.sql.MaxLength = int.MaxValue;
			this.sql.Multiline = true;
			this.sql.Name = "sql";
			this.sql.ObjectName = null;
			this.sql.Prompt = "&Enter your custom query:";
			this.sql.Size = new Size(569, 274);
			this.sql.SQL = "";
			this.sql.SQLFont = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.sql.TabIndex = 0;
			// 
			// radioCSV
			// 
			this.radioCSV.Anchor = AnchorStyles.Left;
			this.radioCSV.AutoSize = true;
			this.radioCSV.Location = new Point(0, 53);
			this.radioCSV.Margin = new Padding(0, 3, 3, 3);
			this.radioCSV.Name = "radioCSV";
			this.radioCSV.Size = new Size(267, 19);
			this.radioCSV.TabIndex = 10;
			this.radioCSV.Text = "Populate the grid from comma-separated text";
			this.radioCSV.CheckedChanged += new EventHandler(this.chkConnectionString_CheckedChanged);
			// 
			// frmPopulateGrid
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(667, 527);
			this.ControlBox = false;
			this.Controls.Add(this.pnlWizard);
			this.Controls.Add(this.pnlCustomQuery);
			this.Controls.Add(this.tableLayoutPanel3);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.MinimumSize = new Size(627, 494);
			this.Name = "frmPopulateGrid";
			this.Padding = new Padding(7);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Populate Grid";
			this.FormClosing += new FormClosingEventHandler(this.frmPopulateGrid_FormClosing);
			this.Load += new EventHandler(this.frmPopulateGrid_Load);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.pnlWizard.ResumeLayout(false);
			this.pnlCustomQuery.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
