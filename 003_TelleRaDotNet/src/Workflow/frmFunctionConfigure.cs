using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Base of the smaller function configuration dialogs: captioned fields in a two-column table
	/// above OK and Cancel. OK calls RealizeChanges, which writes the workflow's parameters or
	/// throws with the message to show, and the dialog then stays open.
	/// </summary>
	public class frmFunctionConfigure : Form
	{
		protected LibraryWorkflow workflow;
		private FlowLayoutPanel pnlLayout;
		private TableLayoutPanel tableFields;
		private FlowLayoutPanel pnlButtons;
		private Button btnOK;
		private Button btnCancel;

		protected frmFunctionConfigure(LibraryWorkflow Workflow, string Title)
		{
			InitializeComponent();
			workflow = Workflow;
			Text = Title;
		}

		/// <summary>
		/// Writes the dialog's values into the workflow's parameters, or throws when one is not
		/// acceptable.
		/// </summary>
		protected virtual void RealizeChanges()
		{
		}

		/// <summary>
		/// Adds a field under a caption; with a null caption the field takes the whole row.
		/// </summary>
		protected T AddField<T>(string Caption, T Field) where T : Control
		{
			int row = tableFields.RowCount++;
			tableFields.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			if (Caption == null)
			{
				tableFields.Controls.Add(Field, 0, row);
				tableFields.SetColumnSpan(Field, 2);
			}
			else
			{
				Label label = new Label();
				label.AutoSize = true;
				label.Anchor = AnchorStyles.Left;
				label.Text = Caption;
				tableFields.Controls.Add(label, 0, row);
				tableFields.Controls.Add(Field, 1, row);
				if (Field.Width < 320)
					Field.Width = 320;
			}
			return Field;
		}

		/// <summary>
		/// A list of the app's steps of the given types (all types when none are given).
		/// </summary>
		protected CommonStepCombo AddStep(string Caption, string StepName, params ResultType[] ShowTypes)
		{
			CommonStepCombo combo = AddField(Caption, new CommonStepCombo());
			combo.Bind(workflow.TaskDesigner, ShowTypes, null);
			combo.StepName = StepName;
			return combo;
		}

		/// <summary>
		/// A value that is either typed or a step reference ({S:name}).
		/// </summary>
		protected CommonStepCombo AddValue(string Caption, string Value)
		{
			CommonStepCombo combo = AddField(Caption, new CommonStepCombo());
			combo.AllowCustomValues = true;
			combo.Bind(workflow.TaskDesigner, null, null);
			combo.Value = Value == null ? "" : Value;
			return combo;
		}

		protected TextBox AddText(string Caption, string Text, bool Multiline)
		{
			TextBox text = AddField(Caption, new TextBox());
			text.Multiline = Multiline;
			if (Multiline)
			{
				text.AcceptsReturn = true;
				text.ScrollBars = ScrollBars.Vertical;
				text.Height = 90;
			}
			text.Text = Text == null ? "" : Text;
			return text;
		}

		protected CheckBox AddCheck(string Text, bool Checked)
		{
			CheckBox check = AddField(null, new CheckBox());
			check.AutoSize = true;
			check.Text = Text;
			check.Checked = Checked;
			return check;
		}

		protected NumericUpDown AddNumber(string Caption, decimal Value, decimal Minimum, decimal Maximum, int DecimalPlaces)
		{
			NumericUpDown number = AddField(Caption, new NumericUpDown());
			number.DecimalPlaces = DecimalPlaces;
			number.Minimum = Minimum;
			number.Maximum = Maximum;
			number.Value = Math.Max(Minimum, Math.Min(Maximum, Value));
			return number;
		}

		/// <summary>
		/// A button showing a colour, which it lets the user change.
		/// </summary>
		protected Button AddColor(string Caption, Color Value)
		{
			Button button = AddField(Caption, new Button());
			button.BackColor = Value;
			button.Click += new EventHandler(btnColor_Click);
			return button;
		}

		private void btnColor_Click(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			using (ColorDialog dialog = new ColorDialog())
			{
				dialog.Color = button.BackColor;
				if (dialog.ShowDialog(this) == DialogResult.OK)
					button.BackColor = dialog.Color;
			}
		}

		protected ComboBox AddChoice(string Caption)
		{
			ComboBox choice = AddField(Caption, new ComboBox());
			choice.DropDownStyle = ComboBoxStyle.DropDownList;
			return choice;
		}

		/// <summary>
		/// A list of rows whose columns each offer the values given to SetChoices, such as an
		/// attribute and the step it goes to.
		/// </summary>
		protected DataGridView AddList(params string[] Headers)
		{
			DataGridView grid = AddField(null, new DataGridView());
			grid.Size = new Size(460, 150);
			grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			grid.RowHeadersVisible = false;
			foreach (string header in Headers)
			{
				DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
				column.HeaderText = header;
				grid.Columns.Add(column);
			}
			// A stored value no longer offered keeps its cell instead of raising an error.
			grid.DataError += new DataGridViewDataErrorEventHandler(grid_DataError);
			return grid;
		}

		/// <summary>
		/// Adds one row per entry of the lists, which are given one per column.
		/// </summary>
		protected static void AddRows(DataGridView Grid, params List<string>[] Columns)
		{
			for (int c = 0; c < Columns.Length; c++)
				SetChoices(Grid, c, Columns[c], true);
			for (int r = 0; r < Columns[0].Count; r++)
			{
				object[] cells = new object[Columns.Length];
				for (int c = 0; c < Columns.Length; c++)
					cells[c] = r < Columns[c].Count ? Columns[c][r] : null;
				Grid.Rows.Add(cells);
			}
		}

		protected static void SetChoices(DataGridView Grid, int Column, IEnumerable<string> Values, bool Keep)
		{
			DataGridViewComboBoxColumn column = (DataGridViewComboBoxColumn)Grid.Columns[Column];
			if (!Keep)
				column.Items.Clear();
			foreach (string value in Values)
				if (value != null && !column.Items.Contains(value))
					column.Items.Add(value);
		}

		/// <summary>
		/// The rows whose cells are all filled, as one list per column.
		/// </summary>
		protected static List<string>[] GetRows(DataGridView Grid)
		{
			List<string>[] columns = new List<string>[Grid.Columns.Count];
			for (int c = 0; c < columns.Length; c++)
				columns[c] = new List<string>();
			foreach (DataGridViewRow row in Grid.Rows)
			{
				bool filled = !row.IsNewRow;
				foreach (DataGridViewCell cell in row.Cells)
					filled = filled && cell.Value != null && cell.Value.ToString().Length > 0;
				if (filled)
					for (int c = 0; c < columns.Length; c++)
						columns[c].Add(row.Cells[c].Value.ToString());
			}
			return columns;
		}

		/// <summary>
		/// Names of the app's steps, of the given types when any are given.
		/// </summary>
		protected List<string> StepNames(params ResultType[] Types)
		{
			List<string> names = new List<string>();
			foreach (LibraryStep step in workflow.ParentTask.LibrarySteps)
				if (!step.IsDeleted && (Types.Length == 0 || Array.IndexOf(Types, step.InputType) >= 0))
					names.Add(step.StepName);
			return names;
		}

		private void grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			e.ThrowException = false;
		}

		/// <summary>
		/// The chosen step's name, or "" when none is chosen.
		/// </summary>
		protected static string StepNameOf(CommonStepCombo Combo)
		{
			return Combo.StepName == null ? "" : Combo.StepName;
		}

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
				Err.ShowError(this, ex.Message);
			}
		}

		private void InitializeComponent()
		{
			this.pnlLayout = new FlowLayoutPanel();
			this.tableFields = new TableLayoutPanel();
			this.pnlButtons = new FlowLayoutPanel();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.pnlLayout.SuspendLayout();
			this.pnlButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlLayout
			// 
			this.pnlLayout.AutoSize = true;
			this.pnlLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnlLayout.FlowDirection = FlowDirection.TopDown;
			this.pnlLayout.WrapContents = false;
			this.pnlLayout.Location = new Point(7, 7);
			this.pnlLayout.Controls.Add(this.tableFields);
			this.pnlLayout.Controls.Add(this.pnlButtons);
			// 
			// tableFields
			// 
			this.tableFields.AutoSize = true;
			this.tableFields.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableFields.ColumnCount = 2;
			this.tableFields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableFields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableFields.RowCount = 0;
			// 
			// pnlButtons
			// 
			this.pnlButtons.Anchor = AnchorStyles.Right;
			this.pnlButtons.AutoSize = true;
			this.pnlButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
			this.pnlButtons.Controls.Add(this.btnCancel);
			this.pnlButtons.Controls.Add(this.btnOK);
			// 
			// btnOK
			// 
			this.btnOK.Size = new Size(76, 25);
			this.btnOK.Text = "&OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Size = new Size(76, 25);
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// frmFunctionConfigure
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleMode = AutoScaleMode.None;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.pnlLayout);
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Padding = new Padding(7);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.pnlButtons.ResumeLayout(false);
			this.pnlLayout.ResumeLayout(false);
			this.pnlLayout.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
