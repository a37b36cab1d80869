/*
 * Hosts an editable SQL text area under a prompt row with two drop-down buttons that insert step
 * references or table and column names into the text. Bind supplies the initial text, the database
 * connection and the task that feeds the step menu, so it should run before the buttons are used.
 * The step menu is built in Bind, while the table/column menu is built on the first button click
 * and rebuilt after ObjectName changes. Edits in the text area surface through this control's own
 * TextChanged event, and the two insertion events are raised with null event arguments.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
	public class CommonSQLConfigure : UserControl
	{
		public event EventHandler TextChanged;
		public event EventHandler NewStepAdded;
		public event EventHandler NewTableColumnAdded;

		private StepContextMenu stepMenu = null;
		private TableColumnContextMenu tableColumnMenu = null;

		private string objectName;
		/// <summary>
		/// Set only by Bind, read when the table/column menu is first built; it is cleared on
		/// dispose without being disposed here.
		/// </summary>
		private DBConnection conn;

		/// <summary>
		/// Read only when the table/column menu is constructed, so a change after the first click
		/// does not reach a menu that already exists.
		/// </summary>
		private bool tablesOnly = false;

		private IContainer components = null;
		private TableLayoutPanel tableLayoutPanel1;
		private DropDownButton btnSteps;
		private DropDownButton btnColumns;
		private Label lblCaption;
		private MFRichEdit sql;

		#region Designer Generated Code
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.btnColumns = new TelleRa.DotNet.Controls.DropDownButton();
			this.btnSteps = new TelleRa.DotNet.Controls.DropDownButton();
			this.lblCaption = new System.Windows.Forms.Label();
			this.sql = new TelleRa.DotNet.Controls.MFRichEdit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.btnColumns, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnSteps, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblCaption, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(431, 30);
			this.tableLayoutPanel1.TabIndex = 1;
			// 
			// btnColumns
			// 
			this.btnColumns.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnColumns.AutoSize = true;
			this.btnColumns.BackColor = System.Drawing.SystemColors.Control;
			this.btnColumns.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnColumns.Location = new System.Drawing.Point(171, 0);
			this.btnColumns.Margin = new System.Windows.Forms.Padding(3, 0, 0, 1);
			this.btnColumns.Name = "btnColumns";
			this.btnColumns.Size = new System.Drawing.Size(158, 29);
			this.btnColumns.TabIndex = 1;
			this.btnColumns.Text = "Insert &Table / Column";
			this.btnColumns.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnColumns.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.btnColumns.UseVisualStyleBackColor = false;
			// 
			// btnSteps
			// 
			this.btnSteps.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSteps.AutoSize = true;
			this.btnSteps.BackColor = System.Drawing.SystemColors.Control;
			this.btnSteps.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnSteps.Location = new System.Drawing.Point(332, 0);
			this.btnSteps.Margin = new System.Windows.Forms.Padding(3, 0, 0, 1);
			this.btnSteps.Name = "btnSteps";
			this.btnSteps.Size = new System.Drawing.Size(99, 29);
			this.btnSteps.TabIndex = 2;
			this.btnSteps.Text = "&Insert Step";
			this.btnSteps.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSteps.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.btnSteps.UseVisualStyleBackColor = false;
			// 
			// lblCaption
			// 
			this.lblCaption.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left))));
			this.lblCaption.AutoSize = true;
			this.lblCaption.Location = new System.Drawing.Point(1, 11);
			this.lblCaption.Margin = new System.Windows.Forms.Padding(1, 0, 3, 4);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(140, 15);
			this.lblCaption.TabIndex = 0;
			this.lblCaption.Text = "&Enter your custom query:";
			// 
			// sql
			// 
			this.sql.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.sql.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sql.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.sql.Location = new System.Drawing.Point(0, 30);
			this.sql.MaxLength = 2147483647;
			this.sql.Multiline = true;
			this.sql.Name = "sql";
			this.sql.Size = new System.Drawing.Size(431, 184);
			this.sql.TabIndex = 0;
			// 
			// CommonSQLConfigure
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.sql);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.Name = "CommonSQLConfigure";
			this.Size = new System.Drawing.Size(431, 214);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion Designer Generated Code

		public CommonSQLConfigure() : base()
		{
			InitializeComponent();

			this.sql.TextChanged += new EventHandler(sql_TextChanged);
			this.sql.MouseUp += new MouseEventHandler(sql_MouseUp);
			this.btnSteps.Click += new EventHandler(btnSteps_Click);
			this.btnColumns.Click += new EventHandler(btnColumns_Click);
		}

		/// <summary>
		/// Detaches this control's handlers from both menus before disposing them, and drops the
		/// connection reference.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.stepMenu != null)
				{
					this.stepMenu.StepClicked -= new StepContextMenu.StepClickedHandler(stepMenu_StepClicked);
					this.stepMenu.Dispose();
					this.stepMenu = null;
				}
				if (this.tableColumnMenu != null)
				{
					this.tableColumnMenu.TableColumnClicked -= new TableColumnBrowser.TableColumnClickedHandler(tableColumnMenu_TableColumnClicked);
					this.tableColumnMenu.Dispose();
					this.tableColumnMenu = null;
				}
				this.conn = null;
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Public interface

		[
		Description("If true the button to insert step references is displayed."),
		Browsable(true),
		DefaultValue(true)
		]
		public bool ShowStepButton
		{
			get
			{
				return this.btnSteps.Visible;
			}
			set
			{
				this.btnSteps.Visible = value;
			}
		}

		[
		Description("If true the button to insert table and/or column references is displayed."),
		Browsable(true),
		DefaultValue(true)
		]
		public bool ShowColumnButton
		{
			get
			{
				return this.btnColumns.Visible;
			}
			set
			{
				this.btnColumns.Visible = value;
			}
		}

		/// <summary>
		/// A different value disposes the cached table/column menu, so the next button click builds
		/// a new one for the new object; assigning the same value keeps it.
		/// </summary>
		public string ObjectName
		{
			get
			{
				return this.objectName;
			}
			set
			{
				if (this.objectName != value)
				{
					if (this.tableColumnMenu != null)
					{
						this.tableColumnMenu.TableColumnClicked -= new TableColumnBrowser.TableColumnClickedHandler(tableColumnMenu_TableColumnClicked);
						this.tableColumnMenu.Dispose();
						this.tableColumnMenu = null;
					}
					this.objectName = value;
				}
			}
		}

		[
		Description("The prompt above the SQL edit area"),
		Browsable(true)
		]
		public string Prompt
		{
			get
			{
				return this.lblCaption.Text;
			}
			set
			{
				this.lblCaption.Text = value;
			}
		}

		[
		Description("Shows or hides the prompt area above the SQL edit area."),
		Browsable(true),
		DefaultValue(true)
		]
		public bool ShowPromptArea
		{
			get
			{
				return this.tableLayoutPanel1.Visible;
			}
			set
			{
				this.tableLayoutPanel1.Visible = value;
			}
		}

		[
		Description("If true, only table names are displayed in the table drop down.  If false, the tables and columns are displayed."),
		Browsable(true),
		DefaultValue(false)
		]
		public bool ShowTablesOnly
		{
			get
			{
				return this.tablesOnly;
			}
			set
			{
				this.tablesOnly = value;
				if (this.tablesOnly == true)
					this.btnColumns.Text = "Insert &Table";
				else
					this.btnColumns.Text = "Insert &Table / Column";

			}
		}

		[Description("The maximum length of text in the SQL edit box.")]
		public int MaxLength
		{
			get
			{
				return sql.MaxLength;
			}
			set
			{
				sql.MaxLength = value;
			}
		}

		[Description("Controls whether the text of the edit control can span more than one line.")]
		public bool Multiline
		{
			get
			{
				return sql.Multiline;
			}
			set
			{
				sql.Multiline = value;
			}
		}

		[
		Description("Indicates whether the text box is enabled."),
		Browsable(true),
		DefaultValue(true)
		]
		public bool TextBoxEnabled
		{
			get
			{
				return this.sql.Enabled;
			}
			set
			{
				this.sql.Enabled = value;
			}
		}

		public Font SQLFont
		{
			get
			{
				return this.sql.Font;
			}
			set
			{
				this.sql.Font = value;
			}
		}

		public void Bind(string SQL, DBConnection Connection, TelleRa.DotNet.Authoring.TaskDesigner TargetTask)
		{
			this.Bind(SQL, Connection, TargetTask, false);
		}

		/// <summary>
		/// The step menu is created only when a task is given; with a null task the step button is
		/// hidden and right-clicking the editor shows nothing.
		/// </summary>
		public void Bind(string SQL, DBConnection Connection, TelleRa.DotNet.Authoring.TaskDesigner TargetTask, bool ShowOnlyNumericSteps)
		{
			this.sql.Text = SQL;
			conn = Connection;

			if (TargetTask != null)
			{
				stepMenu = new StepContextMenu(TargetTask, ShowOnlyNumericSteps);
				stepMenu.StepClicked += new StepContextMenu.StepClickedHandler(stepMenu_StepClicked);
			}
			else
				btnSteps.Visible = false;
		}

		[Browsable(false)]
		public string SQL
		{
			get
			{
				return sql.Text;
			}
			set
			{
				sql.Text = value;
			}
		}

		public void AddStep(string StepName)
		{
			this.sql.AddStep(StepName);
		}

		public void AddStep(string StepName, bool AppendSpaceAfter)
		{
			this.sql.AddStep(StepName, AppendSpaceAfter);
		}

		public void InsertText(string Text, string PutCursorAtToken = null)
		{
			sql.InsertText(Text, PutCursorAtToken);
		}

		#endregion

		#region User Interface Implementation

		/// <summary>
		/// With a multiline editor holding focus, Return is turned into an inserted CRLF and
		/// reported as handled, so base key processing never sees it; single-line editors fall
		/// through.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData) 
		{
			if (keyData == Keys.Return && this.sql.Multiline == true && this.sql.ContainsFocus)
			{
				this.sql.InsertText("\r\n");
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// Raises the control's own TextChanged event, which sql_TextChanged triggers on every edit
		/// in the editor.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			if (TextChanged != null)
				TextChanged(this, e);
		}

		#endregion

		#region Events

		/// <summary>
		/// The step is inserted without a trailing space and focus returns to the editor;
		/// NewStepAdded fires only when the menu reports the step as new.
		/// </summary>
		void stepMenu_StepClicked(string StepName, bool NewStep)
		{
			sql.AddStep(StepName, false);
			sql.Focus();
			if (NewStep)
			{
				if (NewStepAdded != null)
					NewStepAdded(this, null);
			}
		}

		/// <summary>
		/// A column is inserted as its parent object and column name in upper case, e.g. object
		/// "orders" and column "id" give "ORDERS.ID"; with no column only the object name is
		/// inserted, e.g. "ORDERS".
		/// </summary>
		void tableColumnMenu_TableColumnClicked(ObjectInfo ObjectClicked, ColumnInfo ColumnClicked)
		{
			if (ColumnClicked != null)
				sql.InsertText(ColumnClicked.ParentObject.ObjectName.ToUpper() + "." + ColumnClicked.ColumnName.ToUpper());
			else
				sql.InsertText(ObjectClicked.ObjectName.ToUpper());

			if (NewTableColumnAdded != null)
				NewTableColumnAdded(this, null);

			sql.Focus();
		}

		private void sql_TextChanged(object sender, EventArgs e)
		{
			this.OnTextChanged(e);
		}

		/// <summary>
		/// Right-click opens the step menu at the click point in editor coordinates; any exception
		/// from showing it is swallowed.
		/// </summary>
		private void sql_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				try
				{
					if (stepMenu != null)
						stepMenu.Show(this.sql, new Point(e.X, e.Y));
				}
				catch
				{}
			}
		}

		/// <summary>
		/// The menu is built lazily from the connection, object name and tables-only flag, with a
		/// wait cursor shown while it is constructed, and it is reused on later clicks.
		/// </summary>
		void btnColumns_Click(object sender, EventArgs e)
		{
			if (tableColumnMenu == null)
			{
				Cursor.Current = Cursors.WaitCursor;
				tableColumnMenu = new TableColumnContextMenu(conn, this.objectName, false, this.tablesOnly);
				Cursor.Current = Cursors.Default;
				tableColumnMenu.TableColumnClicked += new TableColumnBrowser.TableColumnClickedHandler(tableColumnMenu_TableColumnClicked);
			}

			tableColumnMenu.Show(this.btnColumns);
		}

		/// <summary>
		/// Does nothing when Bind was never given a task.
		/// </summary>
		void btnSteps_Click(object sender, EventArgs e)
		{
			if (stepMenu != null)
				stepMenu.Show(this.btnSteps);
		}

		#endregion
	}
}
