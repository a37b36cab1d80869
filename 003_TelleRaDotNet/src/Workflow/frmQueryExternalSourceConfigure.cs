/*
 * A dialog that edits the stored parameters of a workflow step that runs a SQL statement against
 * an external data source. On Load it decodes the workflow's parameter bytes into a
 * QueryExternalSourceConfig and fills the SQL editor, the connection summary and the step pickers.
 * It also selects one of three return modes: no values, one value into a step, or one record
 * spread over several steps. On OK, RealizeChanges reads the controls back, checks them and writes
 * the re-encoded bytes to workflow.Parameters. Any exception it throws is shown as an error
 * message, and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.Help;

namespace TelleRa.DotNet.Workflow
{
	///<summary>
	///Provides an interface to configure a workflow step for the QueryExternalSource block.
	///</summary>
	public class frmQueryExternalSourceConfigure : Form
	{
		/// <summary>
		/// Read on Load and overwritten on OK; it also supplies the database connection, the task
		/// designer and the parent task used for checks.
		/// </summary>
		private LibraryWorkflow workflow;

		private IContainer components;
		private Label lblGrid;
		private TableLayoutPanel tableLayoutPanel2;
		private CommonSQLConfigure sql;
		private Label label2;
		private NumericUpDown udCols;
		private RadioButton rdoManyRecords;
		private SectionHeader sectionHeader1;
		private RadioButton rdoOneRecord;
		private RadioButton rdoNoRecords;
		private CommonStepCombo cmbStep;
		private GeneralDesktopList gridSteps;
		private CommonExternalConnectionSummary externalConn;
		private Label label1;
		private TableLayoutPanel tableLayoutPanel1;
		private MFHelpButton btnMFHelp;
		private Button btnOK;
		private Button btnCancel;
		private Label lblHint;

		public frmQueryExternalSourceConfigure(LibraryWorkflow Workflow)
		{
			InitializeComponent();
			workflow = Workflow;
		}

		/// <summary>
		/// The combo box is active only in single-value mode, the grid and column count only in
		/// record mode, and all three are off for no values.
		/// </summary>
		private void EnableControls()
		{
			cmbStep.Enabled = rdoOneRecord.Checked;
			gridSteps.Enabled = rdoManyRecords.Checked;
			udCols.Enabled = rdoManyRecords.Checked;
		}

		/// <summary>
		/// Every check throws before the last line, so workflow.Parameters changes only when all of
		/// them pass.
		/// </summary>
		private void RealizeChanges()
		{
			//*** Retrieve parameters and map data onto them ***
			QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(workflow.Parameters);
			config.SQLStatement = sql.SQL;
			AuthoringUtility.ConfirmStepReferences(config.SQLStatement, workflow.ParentTask, true);

			//*** Retrieve workflow's steps that will store return values ***
			if(rdoNoRecords.Checked)
			{
				config.ReturnType = ReturnType.None;
				// An empty list, not null, so no step names from an earlier mode stay in the saved
				// config.
				config.StepNames = new List<string>();
			}
			else if(rdoOneRecord.Checked)
			{
				config.ReturnType = ReturnType.SingleRecord;
				if(cmbStep.StepName == null) throw new Exception("Please choose the step to put the returned value into.");
				config.StepNames = new List<string>(new string[] { cmbStep.StepName });
			}
			else if(rdoManyRecords.Checked)
			{
				config.ReturnType = ReturnType.MultipleRecords;
				List<string> stepNames = new List<string>();
				// Only column 1 of each row holds a step; blank or non-step cells are skipped, so
				// three rows with one left empty yield two step names.
				for(int i = 0, iMax = gridSteps.TotalRows; i < iMax; i++)
				{
					object value = gridSteps.GetRowDataAt(i)[1];
					if(value is string && Utility.IsStep(value.ToString()))
					{
						// Stored names pass through ConvertStepName here, while Load passes them
						// through MakeStepName before showing them.
						stepNames.Add(Utility.ConvertStepName(value.ToString()));
					}
				}
				if(stepNames.Count == 0) throw new Exception("Please choose the steps in which to return the record column values.");
				foreach(string stepName in stepNames)
				{
					AuthoringUtility.ConfirmStepReference(stepName, workflow.ParentTask, false);
				}
				config.StepNames = stepNames;
			}			

			//*** Retrieve external connection information ***
			if(externalConn.Connection == null) throw new Exception("Please specify the data soure connection information.");
			config.ExternalConnection = externalConn.Connection;
			// The connection is checked against the parent task only after it has been put into
			// the config.
			AuthoringUtility.ValidateExternalDBConnectionInfo(config.ExternalConnection, workflow.ParentTask);

			//*** Reset parameters ***
			workflow.Parameters = config.SaveToBytes();
		}

		/// <summary>
		/// All three radio buttons share this handler.
		/// </summary>
		private void rdoNoRecords_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		private void udCols_ValueChanged(object sender, EventArgs e)
		{
			// The column count sets the number of grid rows; its minimum of 1 keeps at least one
			// row.
			gridSteps.TotalRows = Convert.ToInt32(udCols.Value);
			EnableControls();
		}

		private void frmQueryExternalSourceConfigure_Load(object sender, EventArgs e)
		{
			//*** Restore dialog state ***
			FormUI.RetrieveFormSettings(workflow.DBConnection.UserLogin, this);

			//*** Read workflow parameters ***
			QueryExternalSourceConfig config = QueryExternalSourceConfig.GetConfig(workflow.Parameters);

			//*** Bind controls ***
			sql.Bind(config.SQLStatement, workflow.DBConnection, workflow.TaskDesigner);
			cmbStep.Bind(workflow.TaskDesigner, null, new ResultType[] { ResultType.Identifier, ResultType.Table, ResultType.Integer });
			gridSteps.AddEditor(1, new GridColumnStepDropdown(workflow.TaskDesigner, false, true, false, false, false));
			List<string> stepNames = config.StepNames;
			// In record mode, setting udCols.Value below fires udCols_ValueChanged, which resizes
			// the grid before ChangeData fills it.
			gridSteps.TotalRows = 1;

			//*** Map parameter data onto controls ***
			if(config.ReturnType == ReturnType.MultipleRecords)
			{
				//*** Update list of record steps ***
				rdoManyRecords.Checked = true;
				udCols.Value = stepNames.Count;
				List<object[]> colValues = new List<object[]>();
				// Column 0 is left null; column 1 matches the editor added above and the column
				// RealizeChanges reads.
				foreach(string stepName in stepNames) colValues.Add(new object[] { null, Utility.MakeStepName(stepName) });
				gridSteps.ChangeData(colValues);
			}
			else if(config.ReturnType == ReturnType.SingleRecord)
			{
				//*** Update choice field ***
				rdoOneRecord.Checked = true;
				// Only the first stored name is shown in single-value mode.
				if(stepNames.Count > 0) cmbStep.StepName = stepNames[0];
			}
			else
			{
				//*** No record returned ***
				rdoNoRecords.Checked = true;
			}
			externalConn.EnableConnectionHistory(workflow.DBConnection);
			externalConn.Connection = config.ExternalConnection;
			// Called last so the enabled states match whichever mode was restored.
			EnableControls();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				// Runs before validation, so layout settings are kept even when RealizeChanges
				// throws.
				FormUI.SaveFormSettings(workflow.DBConnection.UserLogin, this);
				RealizeChanges();
				DialogResult = DialogResult.OK;
				Close();
			}
			catch(Exception exc)
			{
				Err.ShowError(this, exc.Message);
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Closes without touching workflow.Parameters.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// OK is the AcceptButton, so Enter also runs validation, and Cancel is the CancelButton.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			lblGrid = new Label();
			sql = new CommonSQLConfigure();
			label2 = new Label();
			udCols = new NumericUpDown();
			tableLayoutPanel1 = new TableLayoutPanel();
			btnMFHelp = new MFHelpButton();
			btnOK = new Button();
			btnCancel = new Button();
			rdoManyRecords = new RadioButton();
			sectionHeader1 = new SectionHeader();
			rdoOneRecord = new RadioButton();
			rdoNoRecords = new RadioButton();
			cmbStep = new CommonStepCombo();
			gridSteps = new GeneralDesktopList();
			tableLayoutPanel2 = new TableLayoutPanel();
			externalConn = new CommonExternalConnectionSummary();
			label1 = new Label();
			lblHint = new Label();
			((ISupportInitialize)udCols).BeginInit();
			tableLayoutPanel1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			SuspendLayout();

			//*** lblGrid ***
			lblGrid.Anchor = AnchorStyles.Left;
			lblGrid.AutoSize = true;
			tableLayoutPanel2.SetColumnSpan(lblGrid, 3);
			lblGrid.Location = new Point(0, 279);
			lblGrid.Margin = new Padding(0, 4, 3, 0);
			lblGrid.Name = "lblGrid";
			lblGrid.Padding = new Padding(0, 0, 0, 2);
			lblGrid.Size = new Size(338, 17);
			lblGrid.TabIndex = 9;
			lblGrid.Text = "Put the column &values of the returned record into these steps...";
			lblGrid.TextAlign = ContentAlignment.BottomLeft;

			//*** sql ***
			sql.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel2.SetColumnSpan(sql, 3);
			sql.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			sql.Location = new Point(0, 53);
			sql.Margin = new Padding(0, 3, 0, 3);
			sql.MaxLength = int.MaxValue;
			sql.Multiline = true;
			sql.Name = "sql";
			sql.ObjectName = null;
			sql.Prompt = "... and &execute this SQL statement...";
			sql.ShowColumnButton = false;
			sql.ShowPromptArea = true;
			sql.ShowStepButton = true;
			sql.Size = new Size(520, 115);
			sql.SQL = "";
			sql.SQLFont = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			sql.TabIndex = 2;
			sql.TextBoxEnabled = true;

			//*** label2 ***
			label2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			label2.AutoSize = true;
			label2.Location = new Point(206, 253);
			label2.Name = "label2";
			label2.Size = new Size(311, 15);
			label2.TabIndex = 8;
			label2.Text = "column(s)";

			//*** udCols ***
			udCols.Location = new Point(156, 249);
			udCols.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			udCols.Name = "udCols";
			udCols.Size = new Size(44, 23);
			udCols.TabIndex = 7;
			udCols.Value = new decimal(new int[] { 1, 0, 0, 0 });
			udCols.ValueChanged += new EventHandler(udCols_ValueChanged);

			//*** tableLayoutPanel1 ***
			tableLayoutPanel1.ColumnCount = 1;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
			tableLayoutPanel1.Controls.Add(btnMFHelp, 0, 2);
			tableLayoutPanel1.Controls.Add(btnOK, 0, 0);
			tableLayoutPanel1.Controls.Add(btnCancel, 0, 1);
			tableLayoutPanel1.Dock = DockStyle.Right;
			tableLayoutPanel1.Location = new Point(527, 7);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 4;
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle());
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20f));
			tableLayoutPanel1.Size = new Size(85, 395);
			tableLayoutPanel1.TabIndex = 1;

			//*** btnMFHelp ***
			btnMFHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnMFHelp.AutoSize = true;
			btnMFHelp.BackColor = SystemColors.Control;
			btnMFHelp.HelpID = "WF_QUERYEXTSOURCE";
			btnMFHelp.Location = new Point(9, 56);
			btnMFHelp.Margin = new Padding(3, 0, 0, 3);
			btnMFHelp.Name = "btnMFHelp";
			btnMFHelp.Size = new Size(76, 25);
			btnMFHelp.TabIndex = 2;
			btnMFHelp.Text = "&Help";
			btnMFHelp.UseVisualStyleBackColor = true;

			//*** btnOK ***
			btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOK.AutoSize = true;
			btnOK.BackColor = SystemColors.Control;
			btnOK.Location = new Point(9, 0);
			btnOK.Margin = new Padding(3, 0, 0, 3);
			btnOK.Name = "btnOK";
			btnOK.Size = new Size(76, 25);
			btnOK.TabIndex = 0;
			btnOK.Text = "OK";
			btnOK.UseVisualStyleBackColor = false;
			btnOK.Click += new EventHandler(btnOK_Click);

			//*** btnCancel ***
			btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnCancel.AutoSize = true;
			btnCancel.BackColor = SystemColors.Control;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(9, 28);
			btnCancel.Margin = new Padding(3, 0, 0, 3);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(76, 25);
			btnCancel.TabIndex = 1;
			btnCancel.Text = "Cancel";
			btnCancel.UseVisualStyleBackColor = false;
			btnCancel.Click += new EventHandler(btnCancel_Click);

			//*** rdoManyRecords ***
			rdoManyRecords.Anchor = AnchorStyles.Left;
			rdoManyRecords.AutoSize = true;
			rdoManyRecords.Location = new Point(0, 251);
			rdoManyRecords.Margin = new Padding(0, 3, 3, 3);
			rdoManyRecords.Name = "rdoManyRecords";
			rdoManyRecords.Size = new Size(121, 19);
			rdoManyRecords.TabIndex = 6;
			rdoManyRecords.Text = "A single &record of ";
			rdoManyRecords.CheckedChanged += new EventHandler(rdoNoRecords_CheckedChanged);

			//*** sectionHeader1 ***
			sectionHeader1.AllowClicking = false;
			sectionHeader1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel2.SetColumnSpan(sectionHeader1, 3);
			sectionHeader1.Font = new Font("Segoe UI", 9f);
			sectionHeader1.Location = new Point(0, 174);
			sectionHeader1.Margin = new Padding(0, 3, 3, 3);
			sectionHeader1.Name = "sectionHeader1";
			sectionHeader1.Size = new Size(517, 17);
			sectionHeader1.TabIndex = 2;
			sectionHeader1.Text = "The statement will return...";

			//*** rdoOneRecord ***
			rdoOneRecord.Anchor = AnchorStyles.Left;
			rdoOneRecord.AutoSize = true;
			rdoOneRecord.Location = new Point(0, 223);
			rdoOneRecord.Margin = new Padding(0, 3, 3, 3);
			rdoOneRecord.Name = "rdoOneRecord";
			rdoOneRecord.Size = new Size(150, 19);
			rdoOneRecord.TabIndex = 4;
			rdoOneRecord.Text = "A &single value into step ";
			rdoOneRecord.CheckedChanged += new EventHandler(rdoNoRecords_CheckedChanged);

			//*** rdoNoRecords ***
			rdoNoRecords.Anchor = AnchorStyles.Left;
			rdoNoRecords.AutoSize = true;
			rdoNoRecords.Location = new Point(0, 197);
			rdoNoRecords.Margin = new Padding(0, 3, 3, 3);
			rdoNoRecords.Name = "rdoNoRecords";
			rdoNoRecords.Size = new Size(77, 19);
			rdoNoRecords.TabIndex = 3;
			rdoNoRecords.Text = "&No values";
			rdoNoRecords.CheckedChanged += new EventHandler(rdoNoRecords_CheckedChanged);

			//*** cmbStep ***
			cmbStep.AllowCustomValues = false;
			cmbStep.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			tableLayoutPanel2.SetColumnSpan(cmbStep, 2);
			cmbStep.DrawMode = DrawMode.OwnerDrawFixed;
			cmbStep.DropDownStyle = ComboBoxStyle.DropDownList;
			cmbStep.FormattingEnabled = true;
			cmbStep.Location = new Point(156, 222);
			cmbStep.Margin = new Padding(3, 3, 0, 3);
			cmbStep.Name = "cmbStep";
			cmbStep.ShowStepContextMenu = true;
			cmbStep.Size = new Size(364, 24);
			cmbStep.StepName = null;
			cmbStep.TabIndex = 5;
			cmbStep.Value = null;

			//*** gridSteps ***
			gridSteps.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			gridSteps.ColumnSetup = new InfoGridColumns("AQIAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABABMAAAAEAQhDb2x1bW4gMWAAAAABAAEA");
			tableLayoutPanel2.SetColumnSpan(gridSteps, 3);
			gridSteps.ExtendedColumn = 1;
			gridSteps.Font = new Font("Segoe UI", 9f);
			gridSteps.Location = new Point(0, 299);
			gridSteps.Margin = new Padding(0, 3, 0, 2);
			gridSteps.Name = "gridSteps";
			gridSteps.ShowFixedRow = false;
			gridSteps.Size = new Size(520, 94);
			gridSteps.TabIndex = 10;
			gridSteps.Text = "generalDesktopList1";

			//*** tableLayoutPanel2 ***
			tableLayoutPanel2.ColumnCount = 3;
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			tableLayoutPanel2.Controls.Add(lblGrid, 0, 7);
			tableLayoutPanel2.Controls.Add(sql, 0, 2);
			tableLayoutPanel2.Controls.Add(label2, 2, 6);
			tableLayoutPanel2.Controls.Add(udCols, 1, 6);
			tableLayoutPanel2.Controls.Add(rdoManyRecords, 0, 6);
			tableLayoutPanel2.Controls.Add(sectionHeader1, 0, 3);
			tableLayoutPanel2.Controls.Add(rdoOneRecord, 0, 5);
			tableLayoutPanel2.Controls.Add(rdoNoRecords, 0, 4);
			tableLayoutPanel2.Controls.Add(cmbStep, 1, 5);
			tableLayoutPanel2.Controls.Add(gridSteps, 0, 8);
			tableLayoutPanel2.Controls.Add(externalConn, 0, 1);
			tableLayoutPanel2.Controls.Add(label1, 0, 0);
			tableLayoutPanel2.Dock = DockStyle.Fill;
			tableLayoutPanel2.Location = new Point(7, 7);
			tableLayoutPanel2.Margin = new Padding(0);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.RowCount = 9;
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 55.20362f));
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle());
			tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 44.79638f));
			tableLayoutPanel2.Size = new Size(520, 395);
			tableLayoutPanel2.TabIndex = 0;

			//*** externalConn ***
			externalConn.AllowDirect = true;
			externalConn.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			externalConn.AutoSize = true;
			tableLayoutPanel2.SetColumnSpan(externalConn, 3);
			externalConn.Connection = null;
			externalConn.Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			externalConn.Location = new Point(0, 18);
			externalConn.Margin = new Padding(0, 3, 0, 3);
			externalConn.Name = "externalConn";
			externalConn.Size = new Size(520, 29);
			externalConn.TabIndex = 1;

			//*** label1 ***
			label1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			label1.AutoSize = true;
			tableLayoutPanel2.SetColumnSpan(label1, 3);
			label1.Location = new Point(0, 0);
			label1.Margin = new Padding(0);
			label1.Name = "label1";
			label1.Size = new Size(520, 15);
			label1.TabIndex = 0;
			label1.Text = "&Connect to this data source...";

			//*** lblHint ***
			lblHint.AutoSize = true;
			lblHint.Dock = DockStyle.Bottom;
			lblHint.ForeColor = SystemColors.ControlDarkDark;
			lblHint.Location = new Point(7, 402);
			lblHint.Name = "lblHint";
			lblHint.Padding = new Padding(0, 2, 0, 0);
			lblHint.Size = new Size(465, 17);
			lblHint.TabIndex = 7;
			lblHint.Text = "Hint: When used in client-side workflow, this function requires a persistent connection.";

			//*** Form ***
			AcceptButton = btnOK;
			AutoScaleMode = AutoScaleMode.None;
			CancelButton = btnCancel;
			ClientSize = new Size(619, 426);
			ControlBox = false;
			Controls.Add(tableLayoutPanel2);
			Controls.Add(tableLayoutPanel1);
			Controls.Add(lblHint);
			Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			MinimumSize = new Size(512, 379);
			Name = "frmQueryExternalSourceConfigure";
			Padding = new Padding(7);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Query An External Data Source";
			Load += new EventHandler(frmQueryExternalSourceConfigure_Load);
			((ISupportInitialize)udCols).EndInit();
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
