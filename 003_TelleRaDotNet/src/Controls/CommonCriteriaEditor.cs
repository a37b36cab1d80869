/*
 * Builds the criteria that select items of one database object, entered either as condition rows
 * or as custom SQL. Bind stores the connection and task designer, loads the object list, and fills
 * the rows or the SQL editor from an existing MFCriteria. UpdateMode then shows the panel that
 * matches the radio choice. Reading Criteria builds a new MFCriteria from the current rows or SQL
 * each time. Changing the object refills every row's column list and passes the name to the SQL
 * editor before ObjectSelected is raised. Call Bind first, because the Criteria getter, the column
 * lookups and the rows' step buttons all use the connection and designer it stores.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Edits the criteria that select items of one object: the object, then either conditions
	/// (column, operator, value or step) or, when allowed, a custom SQL query. Criteria is null
	/// while the entry is not valid.
	/// </summary>
	public class CommonCriteriaEditor : UserControl
	{
		/// <summary>
		/// Raised after a change of object, once the rows and the SQL editor have taken the new
		/// object.
		/// </summary>
		public event EventHandler ObjectSelected;

		/// <summary>
		/// Set by Bind. While it is null, Criteria returns null and new rows get an empty column
		/// list.
		/// </summary>
		private DBConnection connection;
		private TaskDesigner taskDesigner;
		private Label lblObject;
		private ObjectDropdown cmbObject;
		private RadioButton rbConditions, rbCustom;
		private FlowLayoutPanel pnlConditions;
		private LinkLabel lnkAdd;
		private CommonSQLConfigure sqlCustom;
		/// <summary>
		/// When false, both radio buttons are hidden and custom mode is ignored, even if rbCustom
		/// is checked.
		/// </summary>
		private bool allowCustomCriteria = true;
		/// <summary>
		/// Also read by each ConditionRow when it is built, so a later change reaches the SQL
		/// editor but not rows that already exist.
		/// </summary>
		private bool showStepButton = true;
		private bool showColumnButton = true;
		private string customSQLHint = "";

		public CommonCriteriaEditor()
		{
			lblObject = new Label();
			lblObject.AutoSize = true;
			lblObject.Location = new Point(0, 6);
			lblObject.Text = "Object:";

			cmbObject = new ObjectDropdown();
			cmbObject.Location = new Point(140, 2);
			cmbObject.Width = 220;
			cmbObject.SelectedIndexChanged += cmbObject_SelectedIndexChanged;

			rbConditions = new RadioButton();
			rbConditions.Text = "Items &matching:";
			rbConditions.AutoSize = true;
			rbConditions.Location = new Point(0, 32);
			rbConditions.Checked = true;
			// Only this button is hooked: the two radio buttons share a container and uncheck each
			// other, so this event fires on a change either way.
			rbConditions.CheckedChanged += delegate { UpdateMode(); };
			rbCustom = new RadioButton();
			rbCustom.Text = "&Custom query";
			rbCustom.AutoSize = true;
			rbCustom.Location = new Point(140, 32);

			lnkAdd = new LinkLabel();
			lnkAdd.Text = "Add condition";
			lnkAdd.AutoSize = true;
			lnkAdd.Location = new Point(280, 34);
			// A new row starts with no column, so Criteria stays null until a column is picked.
			lnkAdd.LinkClicked += delegate { AddConditionRow(null, "==", ""); };

			pnlConditions = new FlowLayoutPanel();
			pnlConditions.FlowDirection = FlowDirection.TopDown;
			pnlConditions.WrapContents = false;
			pnlConditions.AutoScroll = true;
			pnlConditions.Location = new Point(0, 56);
			pnlConditions.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Bottom;

			sqlCustom = new CommonSQLConfigure();
			// Takes the condition panel's place; UpdateMode shows only one of the two.
			sqlCustom.Location = pnlConditions.Location;
			sqlCustom.Anchor = pnlConditions.Anchor;
			sqlCustom.Visible = false;

			Controls.AddRange(new Control[] { lblObject, cmbObject, rbConditions, rbCustom, lnkAdd, pnlConditions, sqlCustom });
			Size = new Size(480, 130);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Skips layout while the panel has not been created yet.
			if (pnlConditions == null)
				return;
			// The panel fills the width and the height below its top, clamped at zero. For
			// example, 480×130 with Top 56 gives 480×74.
			pnlConditions.Size = new Size(Math.Max(0, Width), Math.Max(0, Height - pnlConditions.Top));
			sqlCustom.Size = pnlConditions.Size;
		}

		/// <summary>
		/// Shows Criteria for editing; with no criteria DefaultObjectName (if any) is selected.
		/// </summary>
		public void Bind(DBConnection Connection, TaskDesigner TaskDesigner, bool UseDesktopStyling, bool UsePluralName, MFCriteria Criteria, string DefaultObjectName)
		{
			connection = Connection;
			taskDesigner = TaskDesigner;
			cmbObject.Bind(Connection, UseDesktopStyling, UsePluralName);
			// The object of the existing criteria wins over DefaultObjectName. A name that is not
			// in the list leaves no object selected.
			cmbObject.ObjectName = (Criteria != null ? Criteria.ObjectName : DefaultObjectName);

			pnlConditions.Controls.Clear();
			// Custom criteria bound while custom mode is disallowed are not shown: the SQL editor
			// gets an empty query and no rows are added.
			bool custom = Criteria != null && Criteria.IsCustom && allowCustomCriteria;
			sqlCustom.Bind(custom ? Criteria.CustomSQL : "", Connection, TaskDesigner);
			// Set here as well, because the selection event fires only when the index actually
			// changes.
			sqlCustom.ObjectName = cmbObject.ObjectName;
			// Rows are added after the object is selected, so each row's column list belongs to
			// that object.
			if (Criteria != null && !Criteria.IsCustom)
				for (uint i = 0; i < Criteria.Count; i++)
					AddConditionRow(Criteria.GetColumnName(i), Criteria.GetOperator(i), Criteria.GetValue(i));
			rbCustom.Checked = custom;
			rbConditions.Checked = !custom;
			// Called directly, because setting the radio buttons to their current state raises no
			// CheckedChanged.
			UpdateMode();
		}

		public string ObjectName
		{
			get { return cmbObject.ObjectName; }
			set { cmbObject.ObjectName = value; }
		}

		public string ObjectCaption
		{
			get { return lblObject.Text; }
			set { lblObject.Text = value; }
		}

		public bool AllowCustomCriteria
		{
			get { return allowCustomCriteria; }
			// Reapplies the visibility of the radio buttons and panels at once.
			set { allowCustomCriteria = value; UpdateMode(); }
		}

		public string CustomSQLHint
		{
			get { return customSQLHint; }
			set { customSQLHint = value; sqlCustom.Prompt = value; }
		}

		public bool ShowStepButton
		{
			get { return showStepButton; }
			set { showStepButton = value; sqlCustom.ShowStepButton = value; }
		}

		public bool ShowColumnButton
		{
			get { return showColumnButton; }
			set { showColumnButton = value; sqlCustom.ShowColumnButton = value; }
		}

		/// <summary>
		/// The criteria as entered, or null when no object is chosen or a condition has no column.
		/// </summary>
		public MFCriteria Criteria
		{
			// Builds a new object on each read, so changes to the returned criteria never reach
			// the editor.
			get
			{
				string objectName = cmbObject.ObjectName;
				if (objectName == null || connection == null)
					return null;
				// A checked rbCustom counts only while custom criteria are allowed; otherwise the
				// rows are used.
				if (rbCustom.Checked && allowCustomCriteria)
				{
					MFCriteria custom = new MFCriteria(connection, objectName, true);
					custom.CustomSQL = sqlCustom.SQL;
					return custom;
				}
				MFCriteria criteria = new MFCriteria(connection, objectName, false);
				// The panel holds only the rows added by AddConditionRow.
				foreach (ConditionRow row in pnlConditions.Controls)
				{
					// A single row without a column makes the whole result null. With no rows at
					// all, criteria without conditions are returned.
					if (row.ColumnName == null)
						return null;
					criteria.AddCondition(row.ColumnName, row.Operator, row.Value);
				}
				return criteria;
			}
		}

		private void UpdateMode()
		{
			// Without custom criteria, the conditions are shown whatever rbCustom says.
			rbConditions.Visible = allowCustomCriteria;
			rbCustom.Visible = allowCustomCriteria;
			bool custom = allowCustomCriteria && rbCustom.Checked;
			sqlCustom.Visible = custom;
			pnlConditions.Visible = !custom;
			lnkAdd.Visible = !custom;
		}

		private void AddConditionRow(string ColumnName, string Operator, string Value)
		{
			ConditionRow row = new ConditionRow(this);
			// Columns are looked up again for each new row.
			row.Fill(ObjectColumns(), ColumnName, Operator, Value);
			pnlConditions.Controls.Add(row);
		}

		private List<string> ObjectColumns()
		{
			List<string> columns = new List<string>();
			string objectName = cmbObject.ObjectName;
			// Returns an empty list when there is no connection, no object, or the connection does
			// not know the object.
			if (connection != null && objectName != null && connection.HasObject(objectName))
			{
				ObjectInfo info = connection.GetObjectInfo(objectName, true);
				for (int i = 0; i < info.ColumnCount; i++)
					columns.Add(info[i].ColumnName);
			}
			return columns;
		}

		private void cmbObject_SelectedIndexChanged(object sender, EventArgs e)
		{
			List<string> columns = ObjectColumns();
			// The arguments are read before Fill clears the list, so each row keeps its operator
			// and value. The column survives only if the new object has a column with exactly the
			// same name.
			foreach (ConditionRow row in pnlConditions.Controls)
				row.Fill(columns, row.ColumnName, row.Operator, row.Value);
			sqlCustom.ObjectName = cmbObject.ObjectName;
			if (ObjectSelected != null)
				ObjectSelected(this, EventArgs.Empty);
		}

		/// <summary>
		/// One condition: column, operator and value, with a step button and a remove button.
		/// </summary>
		private class ConditionRow : FlowLayoutPanel
		{
			private CommonCriteriaEditor parent;
			private ComboBox cmbColumn = new ComboBox();
			private ComboBox cmbOperator = new ComboBox();
			private TextBox txtValue = new TextBox();
			private Button btnStep = new Button();
			private Button btnRemove = new Button();
			/// <summary>
			/// Created on the first click, reused afterwards, and disposed with the row.
			/// </summary>
			private StepContextMenu stepMenu;

			public ConditionRow(CommonCriteriaEditor Parent)
			{
				parent = Parent;
				AutoSize = true;
				WrapContents = false;
				Margin = new Padding(0);
				cmbColumn.DropDownStyle = ComboBoxStyle.DropDownList;
				cmbColumn.Width = 150;
				cmbOperator.DropDownStyle = ComboBoxStyle.DropDownList;
				cmbOperator.Width = 110;
				// Each entry shows the operator's display name and holds the operator string
				// itself.
				foreach (string op in MFOperators.GetOperators())
					cmbOperator.Items.Add(new ListEntry<string>(MFOperators.GetDisplayName(op), op));
				txtValue.Width = 130;
				btnStep.Text = "...";
				btnStep.Width = 28;
				// Decided once, when the row is built.
				btnStep.Visible = parent.showStepButton && parent.taskDesigner != null;
				btnStep.Click += delegate
				{
					if (stepMenu == null)
					{
						stepMenu = new StepContextMenu(parent.taskDesigner, false);
						// A picked step replaces the value box's text with the step reference.
						stepMenu.StepClicked += delegate(string StepName, bool NewStep) { txtValue.Text = Utility.MakeStepName(StepName); };
					}
					stepMenu.Show(btnStep, new Point(0, btnStep.Height));
				};
				btnRemove.Text = "X";
				btnRemove.Width = 28;
				// Taken out of the panel first, so later reads of Criteria no longer include this
				// row.
				btnRemove.Click += delegate { parent.pnlConditions.Controls.Remove(this); Dispose(); };
				Controls.AddRange(new Control[] { cmbColumn, cmbOperator, txtValue, btnStep, btnRemove });
			}

			public void Fill(List<string> Columns, string ColumnName, string Operator, string Value)
			{
				cmbColumn.Items.Clear();
				foreach (string column in Columns)
					cmbColumn.Items.Add(column);
				// When ColumnName is null or not among Columns, the list was just cleared, so no
				// column stays selected.
				cmbColumn.SelectedItem = ColumnName;
				ListEntry<string>.SelectItemInCombo(cmbOperator, Operator, true);
				txtValue.Text = Value;
			}

			public string ColumnName
			{
				get { return cmbColumn.SelectedItem as string; }
			}

			public string Operator
			{
				// Falls back to "==" when no operator entry is selected.
				get { return (cmbOperator.SelectedItem is ListEntry<string>) ? ((ListEntry<string>)cmbOperator.SelectedItem).Value : "=="; }
			}

			public string Value
			{
				get { return txtValue.Text; }
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && stepMenu != null)
					stepMenu.Dispose();
				base.Dispose(disposing);
			}
		}
	}
}
