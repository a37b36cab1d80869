/*
 * Runs a modal dialog that edits a list definition in one of four source modes chosen by radio
 * buttons: a hand-typed list, columns of a database object, columns of a multi-value grid step, or
 * custom SQL. A fifth radio hides every panel and yields null. The constructor binds the pickers
 * and grid editors, RefreshScreen copies an existing definition into the controls, and
 * EnableControls shows the panel for the checked mode after radio, checkbox and picker changes.
 * The ListDefinition getter builds a new definition from the controls and throws with a
 * user-facing message when input is incomplete. btnOK_Click relies on that to validate before
 * closing with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Controls;
using Button = System.Windows.Forms.Button;
using Control = System.Windows.Forms.Control;
using Label = System.Windows.Forms.Label;
using MFTextBox = TelleRa.DotNet.Controls.MFTextBox;
using RadioButton = System.Windows.Forms.RadioButton;


namespace TelleRa.DotNet.Authoring
{
	public class EditListDefinitionForm : Form
	{
		/// <summary>
		/// Designer whose Task supplies the database connection and library steps that every lookup
		/// here uses.
		/// </summary>
		private TaskDesigner task;
		/// <summary>
		/// Definition passed in. It is only read, by RefreshScreen and RefreshFilters, because
		/// ListDefinition always builds a new object instead of changing this one.
		/// </summary>
		private Database.ListDefinition listDef;

		/// <summary>
		/// Pending auto-edit target, where X is the column and Y the one-based grid row. (-1,-1)
		/// means nothing is pending, and autoEditTimer_Tick acts only when X &gt;= 0 and Y &gt; 0.
		/// </summary>
		Point nextAutoEdit = new Point(-1, -1);
		/// <summary>
		/// Delays the next cell edit until the current AfterEditCell event has returned; it is
		/// started only by gridManualValues_AfterEditCell.
		/// </summary>
		Timer autoEditTimer = new Timer();

		public EditListDefinitionForm(Database.ListDefinition ListDefinition, TaskDesigner Task)
		{
			// The controls must exist before the Bind and AddEditor calls below.
			InitializeComponent();
			
			task = Task;
			listDef = ListDefinition;

			// Setup SQL configuration
			cbObjectName.Bind(task.Task.DBConnection, true, false);
			// Only steps producing a MultiValueGrid result are offered as grid sources.
			cbGridStep.Bind(task, new ResultType[] { ResultType.MultiValueGrid }, null);
			pnlSQL.Bind(null, task.Task.DBConnection, task);

			// Setup filter grid
			gridFilterValues.AddEditor(1, new GridComboColumnEditor<string>(false, new List<ListEntry<string>>(), true));
			// Filter column 1 starts with an empty choice list, which
			// gridFilterValues_BeforeEditCell fills for the current mode. Column 2 shows each
			// operator's display name and stores its code.
			List<string> operators = MFOperators.GetOperators();
			List<ListEntry<string>> ops = new List<ListEntry<string>>();
			foreach(string op in operators)
				ops.Add(new ListEntry<string>(MFOperators.GetDisplayName(op), op));
			gridFilterValues.AddEditor(2, new GridComboColumnEditor<string>(false, ops, true));

			// Column 3 holds a literal or a step reference, and column 4 deletes its row; column 0
			// is null in every row built in this form.
			gridFilterValues.AddEditor(3, new GridColumnStepDropdown(task, true, true, false, false, true));
			gridFilterValues.AddEditor(4, new GridColumnDeleteButton());

			// Setup manual list grid
			gridManualValues.AddEditor(1, new GridTextColumnEditor(false));
			// Column 2 of the manual grid is the database value, which EnableControls hides unless
			// advanced options are on.
			gridManualValues.AddEditor(2, new GridTextColumnEditor(false));

			// RefreshScreen runs first so that the radio it checks decides which panel
			// EnableControls shows.
			RefreshScreen();
			EnableControls();

			// The tick handler runs 80 ms after gridManualValues_AfterEditCell starts the timer.
			this.autoEditTimer.Tick += new System.EventHandler(this.autoEditTimer_Tick);
			this.autoEditTimer.Interval = 80;
		}

		/// <summary>
		/// Copies the incoming definition into the controls for its list type. A list type matching
		/// none of the four branches leaves the controls as InitializeComponent set them.
		/// </summary>
		private void RefreshScreen()
		{
			// If the ListDefinition is null, then default to the manual list
			if(listDef == null)
			{
				radioManual.Checked = true;
				this.txtAddValue.Focus();
				this.ActiveControl = this.txtAddValue;
				return;
			}

			// Populate the form with the list that's currently configured
			if(listDef.ListType == TelleRa.Database.ListType.Dynamic)
			{
				// Checking this radio raises radioED_CheckedChanged, which empties the filter grid
				// and unchecks chkFilter.
				radioED.Checked = true;

				cbObjectName.ObjectName = listDef.TableName;
				if(cbObjectName.ObjectName != null)
				{
					// Ensure that we have the object info available
					task.Task.DBConnection.GetObjectInfo(cbObjectName.ObjectName, true);

					ListEntry<string>.SelectItemInCombo(cbColumnName, listDef.DisplayNameColumn, false);
					ListEntry<string>.SelectItemInCombo(cbReturnName, listDef.DatabaseValueColumn, false);
				}

				// Filters are loaded only after the radio change above, which would otherwise wipe
				// them.
				if(listDef.FilterCount > 0)
				{
					chkFilter.Checked = true;
					RefreshFilters();
				}
				else
				{
					chkFilter.Checked = false;
				}
			}
			else if(listDef.ListType == TelleRa.Database.ListType.Grid)
			{
				radioGrid.Checked = true;

				// The grid column combos hold plain strings, so they are set through Text rather
				// than with ListEntry selection.
				cbGridStep.StepName = listDef.GridStepName;
				cbGridDisplayColumn.Text = listDef.DisplayNameColumn;
				cbGridDatabaseColumn.Text = listDef.DatabaseValueColumn;
				if(listDef.FilterCount > 0)
				{
					chkFilter.Checked = true;
					RefreshFilters();
				}
				else
				{
					chkFilter.Checked = false;
				}
			}
			else if(listDef.ListType == TelleRa.Database.ListType.CustomQuery)
			{
				radioSQL.Checked = true;
				this.pnlSQL.SQL = listDef.SQL;
			}
			else if(listDef.ListType == TelleRa.Database.ListType.Static)
			{
				radioManual.Checked = true;

				// Clear the grid and re-add all the values
				List<object[]> values = new List<object[]>();
				// Each row is {placeholder, display value, database value}, matching the layout
				// btnAdd_Click produces.
				for(int r=0; r<listDef.Count; ++r)
					values.Add(new object[] { null, listDef.GetDisplayName(r), listDef.GetDatabaseValue(r) });

				gridManualValues.ChangeData(values);

				// If this changes the check state, chkAdvanced_CheckedChanged re-runs
				// EnableControls, which shows or hides the database column.
				chkAdvanced.Checked = listDef.HasCustomDatabaseValues;
			}
		}

		/// <summary>
		/// Rebuilds the filter grid from listDef as {placeholder, column, operation, value, delete}
		/// rows. It is only called when listDef is non-null and has filters.
		/// </summary>
		private void RefreshFilters()
		{
			List<object[]> filters = new List<object[]>();

			if(listDef.FilterCount > 0)
				for(int f = 0; f < listDef.FilterCount; ++f)
					filters.Add(new object[] {
						null,
						listDef.GetFilterColumn(f),
						listDef.GetFilterOperation(f),
						listDef.GetFilterValue(f),
						null
					});

			gridFilterValues.ChangeData(filters);
		}

		/// <summary>
		/// Shows the panel for the checked radio and enables the dependent controls. With radioNone
		/// checked, panel stays null and all three panels are hidden.
		/// </summary>
		private void EnableControls()
		{
			// Determine what the focused panel is
			// and cascade through to show the appropriate controls
			Control panel = null; // default no panel selected
			if(radioSQL.Checked) panel = this.pnlSQL;
			else if(radioED.Checked)
			{
				panel = this.pnlDynamicInfo;
				this.pnlTable.Visible = true;
				this.pnlGrid.Visible = false;
				// The column pickers and the filter checkbox stay disabled until an object is
				// chosen, because the columns come from that object.
				this.cbColumnName.Enabled = cbObjectName.ObjectName != null;
				this.cbReturnName.Enabled = cbObjectName.ObjectName != null;
				this.chkFilter.Enabled = cbObjectName.ObjectName != null;
			}
			else if(radioGrid.Checked)
			{
				panel = this.pnlDynamicInfo;
				this.pnlTable.Visible = false;
				this.pnlGrid.Visible = true;
				this.cbGridDatabaseColumn.Enabled = cbGridStep.StepName != null;
				this.cbGridDisplayColumn.Enabled = cbGridStep.StepName != null;
				this.chkFilter.Enabled = cbGridStep.StepName != null;
			}
			else if(radioManual.Checked)
			{
				panel = this.pnlManualInfo;
				gridManualValues.SetColumnVisibility(2, chkAdvanced.Checked);
			}

			// Show the panel that has focus, hide others
			pnlSQL.Visible = pnlSQL == panel;
			pnlDynamicInfo.Visible = pnlDynamicInfo == panel;
			pnlManualInfo.Visible = pnlManualInfo == panel;

			// If a new panel was selected, bring it to the front
			if(panel != null)
			{
				panel.Dock = DockStyle.Fill;
				panel.BringToFront();
			}

			// The filter grid needs chkFilter to be both enabled and checked, so clearing the
			// source also disables filter editing.
			gridFilterValues.Enabled = this.chkFilter.Enabled && this.chkFilter.Checked;

			// If SQL/Manual are checked, then turn off the default button
			if(radioSQL.Checked || radioManual.Checked) this.AcceptButton = null;
			else this.AcceptButton = btnOK;

			// Set focus to the appropriate control
			if(pnlManualInfo.Enabled && pnlManualInfo.Visible) this.txtAddValue.Focus();
			else if(pnlSQL.Enabled && pnlSQL.Visible) this.pnlSQL.Focus();
		}

		/// <summary>
		/// Lists the chosen object's columns as display-name/column-name entries. The list is empty
		/// when no object is chosen.
		/// </summary>
		private List<ListEntry<string>> GetObjectColumns()
		{
			List<ListEntry<string>> cols = new List<ListEntry<string>>();

			// Get column info from the database
			if(cbObjectName.ObjectName != null)
			{
				Database.ObjectInfo objInfo = task.Task.DBConnection.GetObjectInfo(cbObjectName.ObjectName, true);
				for(int c = 0; c < objInfo.ColumnCount; ++c)
					cols.Add(new ListEntry<string>(objInfo[c].DisplayName, objInfo[c].ColumnName));
			}

			return cols;
		}

		/// <summary>
		/// Reloads both column pickers from the newly chosen object and preselects the display
		/// column named by ItemNameAttributeName. The finally block ends the updates and re-runs
		/// EnableControls even after an error message.
		/// </summary>
		private void cbObjectName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				cbColumnName.BeginUpdate();
				cbReturnName.BeginUpdate();

				cbColumnName.Items.Clear();
				cbReturnName.Items.Clear();

				List<ListEntry<string>> cols = GetObjectColumns();

				cbColumnName.Items.AddRange(cols.ToArray());
				cbReturnName.Items.AddRange(cols.ToArray());

				// A failure in preselection alone is ignored, so the column lists already loaded
				// are kept.
				try
				{
					// Set display column to the ObjectInfo's ItemNameAttributeName field
					if(cbObjectName.ObjectName != null)
					{
						Database.ObjectInfo objInfo = task.Task.DBConnection.GetObjectInfo(cbObjectName.ObjectName, false);
						ListEntry<string>.SelectItemInCombo(cbColumnName, objInfo.ItemNameAttributeName, false);
					}
				}
				catch
				{
					// Unable to change combo index, but that's okay
				}
			}
			catch(Exception ex)
			{
				Err.ShowError(this, "Unexpected error in getting column information: " + ex.Message);
			}
			finally
			{
				cbColumnName.EndUpdate();
				cbReturnName.EndUpdate();
				
				EnableControls();
			}
		}

		/// <summary>
		/// After a display column is picked, the return column defaults to the same column if none
		/// is selected yet. Any exception, such as one from an empty display selection, is ignored.
		/// </summary>
		private void cbColumnName_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if(cbReturnName.SelectedIndex == -1)
					ListEntry<string>.SelectItemInCombo(cbReturnName, ((ListEntry<string>)cbColumnName.SelectedItem).Value
						, false);
			}
			catch
			{}
		}

		/// <summary>
		/// Reads filter rows into three parallel lists. It always replaces the caller's lists, so
		/// they are empty rather than null when filtering is off. A missing operation becomes "=="
		/// and a missing value an empty string. A column that does not belong to the current source
		/// throws with a 1-based line number.
		/// </summary>
		private void GetFilterSet(ref List<string> FilterColumns, ref List<string> FilterOperations, ref List<string> FilterValues)
		{
			// The last grid row is left out of the count. With TotalRows at 3, the loop reads rows
			// 0 and 1.
			int rowCount = this.gridFilterValues.TotalRows - 1;
			FilterColumns = new List<string>();
			FilterOperations = new List<string>();
			FilterValues = new List<string>();
			if(this.chkFilter.Checked && rowCount > 0)
			{
				for(int r = 0; r < rowCount; ++r)
				{
					object[] gridRow = this.gridFilterValues.GetRowDataAt(r);
					string columnName = gridRow[1] == null ? null : gridRow[1].ToString();
					string operation = gridRow[2] == null ? "==" : gridRow[2].ToString();
					string value = gridRow[3] == null ? "" : gridRow[3].ToString();

					// Verify that the column name is valid
					if(radioED.Checked)
					{
						// Check if ED filter column is valid
						bool isValid = task.Task.DBConnection.HasObject(cbObjectName.ObjectName) && 
							 task.Task.DBConnection.GetObjectInfo(cbObjectName.ObjectName, true).HasColumn(columnName);
						if(!isValid) columnName = null;
					}
					else if(radioGrid.Checked)
					{
						// Check if grid filter column is valid
						if(!this.GetGridColumns().Contains(columnName))
							columnName = null;
					}

					if(columnName == null)
						throw new Exception("The filter criteria on line " + (r + 1).ToString() + " contains an invalid column.");

					FilterColumns.Add(columnName);
					FilterOperations.Add(operation);
					FilterValues.Add(value);
				}
			}
		}

		/// <summary>
		/// Builds a new definition from the controls on every read, branching on the checked radio.
		/// When no source radio is checked, it returns null.
		/// </summary>
		public Database.ListDefinition ListDefinition
		{
			get
			{
				if(radioSQL.Checked)
				{
					// SQL that is only whitespace counts as empty.
					if(this.pnlSQL.SQL.Trim().Length == 0)
						throw new Exception("Please enter the SQL to generate the list.");

					return new Database.ListDefinition(this.pnlSQL.SQL);
				}
				else if(radioED.Checked)
				{
					if(cbColumnName.SelectedItem == null || cbReturnName.SelectedItem == null)
						throw new Exception("Please choose the column to display and the value to return.");

					string tableName = cbObjectName.ObjectName;
					string displayNameColumn = ((ListEntry<string>)cbColumnName.SelectedItem).Value;
					string databaseValueColumn = ((ListEntry<string>)cbReturnName.SelectedItem).Value;

					List<string> filterCols = null;
					List<string> filterOps = null;
					List<string> filterValues = null;

					// An invalid filter column throws here, before the definition is built. The
					// last constructor argument is false here and true in the grid branch.
					GetFilterSet(ref filterCols, ref filterOps, ref filterValues);

					return new Database.ListDefinition(tableName, displayNameColumn, databaseValueColumn, filterCols, filterOps, filterValues, false);
				}
				else if(radioGrid.Checked)
				{
					LibraryStep step;
					
					try
					{
						// Any exception from this lookup, for instance when no step is chosen,
						// becomes a prompt to choose a step.
						step = task.Task.LibrarySteps[cbGridStep.StepName];
					}
					catch
					{
						throw new Exception("Please choose the grid step from which to generate the list.");
					}

					string displayColumn = cbGridDisplayColumn.Text;
					string databaseColumn = cbGridDatabaseColumn.Text;

					List<string> filterCols = null;
					List<string> filterOps = null;
					List<string> filterValues = null;

					// Filters are checked before the column choices, so a bad filter column is
					// reported first.
					GetFilterSet(ref filterCols, ref filterOps, ref filterValues);

					if(displayColumn.Trim().Length == 0 || databaseColumn.Trim().Length == 0)
						throw new Exception("Please choose the columns from the grid to use for the display and return values of the list.");

					return new Database.ListDefinition(step.StepName, displayColumn, databaseColumn, filterCols, filterOps, filterValues, true);
				}
				else if(radioManual.Checked)
				{
					List<string> displayValues = new List<string>();
					List<string> dbValues = new List<string>();

					// Every row is read here, unlike GetFilterSet, which leaves out the last row.
					int count = gridManualValues.TotalRows;
					for(int i = 0; i < count; ++i)
					{
						object[] rowData = gridManualValues.GetRowDataAt(i);
						displayValues.Add(rowData[1].ToString());
						dbValues.Add(rowData[2].ToString());
					}

					if(displayValues.Count == 0) throw new Exception("The list is empty.");

					// Remove database values if they're the same as the display values
					bool allEqual = true;
					// For example, display {A, B} with database {A, B} passes null for the
					// database values. Display {A, B} with database {A, 2} keeps both lists.
					for(int d = 0; d < dbValues.Count; ++d)
						if(!displayValues[d].Equals(dbValues[d])) { allEqual = false; break; }
					if(allEqual) dbValues = null;

					return new Database.ListDefinition(displayValues, dbValues);
				}

				return null;
			}
		}

		/// <summary>
		/// Returns the usable column names of the chosen grid step. The step name must exist in
		/// LibrarySteps, and only columns typed Unknown, Manual, Step, Filtered or String are
		/// included.
		/// </summary>
		private List<string> GetGridColumns()
		{
			List<string> columns = new List<string>();

			LibraryStep step = null;
			if (task.Task.LibrarySteps.HasStepName(cbGridStep.StepName))
			{
				step = task.Task.LibrarySteps[cbGridStep.StepName];
			}
			// Only a step whose input type is MultiValueGrid supplies columns. Any other step yields an
			// empty list.
			if (step != null && step.InputType != ResultType.MultiValueGrid)
			{
				step = null;
			}

			if (step != null)
			{
				TelleRa.DotNet.AppRuntime.GridDefinition grid = step.Attributes.GridDefinition;
				for (int c = 0; c < grid.Count; ++c)
				{
					if (grid[c].DataType == ResultType.Unknown || grid[c].DataType == ResultType.Manual ||
						grid[c].DataType == ResultType.Step || grid[c].DataType == ResultType.Filtered || grid[c].DataType == ResultType.String)
					{
						columns.Add(grid[c].ColumnName);
					}
				}
			}

			return columns;
		}

		/// <summary>
		/// Refills both grid column pickers for the new step. The finally block ends the updates
		/// and re-runs EnableControls even after an error message.
		/// </summary>
		private void cbGridStep_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try
			{
				cbGridDisplayColumn.BeginUpdate();
				cbGridDatabaseColumn.BeginUpdate();

				cbGridDisplayColumn.Items.Clear();
				cbGridDatabaseColumn.Items.Clear();

				List<string> columns = this.GetGridColumns();
				foreach (string col in columns)
				{
					cbGridDisplayColumn.Items.Add(col);
					cbGridDatabaseColumn.Items.Add(col);					
				}
			}
			catch (Exception ex)
			{
				Err.ShowError(this, "Unexpected error getting grid column information: " + ex.Message);
			}
			finally
			{
				cbGridDisplayColumn.EndUpdate();
				cbGridDatabaseColumn.EndUpdate();

				EnableControls();
			}
		}

		/// <summary>
		/// Handles CheckedChanged for all five radios, so it runs for both the radio losing the
		/// check and the one gaining it. Whenever ED or grid ends up checked, existing filters are
		/// dropped, because their column names belong to the previous source.
		/// </summary>
		private void radioED_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioGrid.Checked || this.radioED.Checked)
			{
				this.gridFilterValues.ChangeData(null);
				this.chkFilter.Checked = false;
			}
			
			EnableControls();
		}

		/// <summary>
		/// Also handles chkFilter, so toggling filtering enables or disables the filter grid
		/// through EnableControls.
		/// </summary>
		private void chkAdvanced_CheckedChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		/// <summary>
		/// Return adds the value only when there is text; Return in an empty box does nothing here.
		/// </summary>
		private void txtAddValue_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return && this.txtAddValue.Text.Length > 0)
			{
				e.Handled = true;
				this.btnAdd_Click(null, new EventArgs());
			}
		}

		/// <summary>
		/// Adds the value in the textbox to the grid
		/// </summary>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			string newText = txtAddValue.Text;

			// In simple mode the database value copies the display text, so adding Red stores
			// {null, Red, Red}. With advanced options on, the database value starts empty.
			gridManualValues.AddRow(new object[] { null, newText, chkAdvanced.Checked ? "" : newText });
			gridManualValues.Focus();
			// Selects the new last row before focus returns to the text box for the next entry.
			gridManualValues.CurrentRow = gridManualValues.TotalRows - 1;
			txtAddValue.Text = "";
			txtAddValue.Focus();
		}

		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			// A CurrentRow below 0 means no row is selected, so nothing is removed.
			if(gridManualValues.CurrentRow >= 0)
				gridManualValues.RemoveRow(gridManualValues.CurrentRow);
		}

		private void gridManualValues_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete removes the current row through btnRemove_Click, and the key is marked
			// handled.
			if(e.KeyCode == Keys.Delete)
			{
				e.Handled = true;
				btnRemove_Click(null, null);
			}
		}

		private void txtAddValue_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Swallows the carriage-return character that follows a Return KeyDown, so it does not
			// reach the text box after the value has been added.
			if(e.KeyChar == '\r')
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Set by gridManualValues_BeforeEditCell and read by gridManualValues_AfterEditCell,
		/// linking the two halves of one cell edit.
		/// </summary>
		bool replaceDBValue = false;
		/// <summary>
		/// Row is one above the GetRowDataAt index. In simple mode, a display edit on a row whose
		/// two values match flags the database value to follow the edit. For example, Red/Red
		/// edited to Crimson becomes Crimson/Crimson, while Red/R keeps R.
		/// </summary>
		private void gridManualValues_BeforeEditCell(int Row, ref int Column, ref bool Cancel)
		{
			replaceDBValue = false;
			if(Column == 1 && !chkAdvanced.Checked) // if the grid's on simple mode
			{
				// if the values of the row are the same, replace database value if display value is changed
				object[] data = gridManualValues.GetRowDataAt(Row - 1);
				if(data[1].ToString() == data[2].ToString())
					replaceDBValue = true;
			}
		}

		/// <summary>
		/// A negative GetKeyState means Return is still down, so the edit ended with Return. The
		/// same column of the next row is then queued, except on the last row, where Row equals
		/// TotalRows. For example, finishing row 2 of 4 queues Point(Column, 3).
		/// </summary>
		private void gridManualValues_AfterEditCell(InfoGrid Grid, int Row, int Column)
		{
			if(Column == 1 && !chkAdvanced.Checked && replaceDBValue)
			{
				gridManualValues.ChangeCellValue(Row, 2, gridManualValues.GetRowDataAt(Row - 1)[1]);
				replaceDBValue = false;
			}

			// Use the "Hack" callback timer to start editing the next cell if return was pressed
			if(RawWindows.GetKeyState(Convert.ToInt32(Keys.Return)) < 0 && Row < gridManualValues.TotalRows)
			{
				this.nextAutoEdit = new Point(Column, Row + 1);
				this.autoEditTimer.Start();
			}
		}


		/// <summary>
		/// Paints the shared form background behind the panels, whose BackColor is transparent.
		/// </summary>
		private void EditListDefinitionForm_Paint(object sender, PaintEventArgs e)
		{
			UserInterface.FormUI.DrawBackground(this, e.Graphics);
		}

		#region Workaround for auto edit
		/// <summary>
		/// Performs the queued edit by selecting data index Y - 1, beginning the edit at row Y and
		/// column X, then stopping the timer so it fires once. Grid errors are ignored.
		/// </summary>
		private void autoEditTimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if(this.nextAutoEdit.X >= 0 && this.nextAutoEdit.Y > 0)
				{
					gridManualValues.CurrentRow = this.nextAutoEdit.Y - 1;
					gridManualValues.BeginEdit(this.nextAutoEdit.Y, this.nextAutoEdit.X);
				}
				this.autoEditTimer.Stop();
			}
		    catch
		    {}
		}
		#endregion

		/// <summary>
		/// Before a column cell is edited, reloads its choices for the current source. ED mode gets
		/// object columns with their display names, and grid mode gets column names used as both
		/// text and value. Other modes get no choices.
		/// </summary>
		private void gridFilterValues_BeforeEditCell(int Row, ref int Column, ref bool Cancel)
		{
			if(Column == 1)
			{
				List<ListEntry<string>> columns = new List<ListEntry<string>>();
				if(this.radioED.Checked)
				{
					columns = this.GetObjectColumns();
				}
				else if(this.radioGrid.Checked)
				{
					List<string> gridColumns = this.GetGridColumns();
					foreach(string gridColumn in gridColumns)
						columns.Add(new ListEntry<string>(gridColumn, gridColumn));
				}

				((GridComboColumnEditor<string>)this.gridFilterValues.GetEditor(1)).ChangeValues(columns);
			}
		}

		/// <summary>
		/// Custom drawing for filter rows below row 0. Each branch that paints the background, text
		/// and borders returns true, and all other cells return false.
		/// </summary>
		private bool gridFilterValues_DrawGridCell(InfoGrid Grid, Graphics Graphics, int Row, int Col, Rectangle DisplayRectangle, bool Fixed)
		{
			if(Row > 0 && Col == 3)
			{
				// Data column
				object dataValue = this.gridFilterValues.GetRowDataAt(Row - 1)[3];
				// Step references in the value column are drawn underlined in blue under their
				// converted name.
				if(dataValue is string && Utility.IsStep((string)dataValue))
				{
					// this is a step string
					InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed,
						this.gridFilterValues.BackColor, this.gridFilterValues.FixedBackColorStart, this.gridFilterValues.FixedBackColorEnd);
					using(Font stepFont = new Font(this.gridFilterValues.Font, FontStyle.Underline))
						Graphics.DrawString(Utility.ConvertStepName(dataValue.ToString()), stepFont
							, GraphicCache.GetBrush(Color.Blue), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed
						, this.gridFilterValues.ShowHorizontalGridLines, this.gridFilterValues.ShowVerticalGridLines
						, this.gridFilterValues.GridLineColor, this.gridFilterValues.GridLineFixedColor);
					return true;
				}
				else if(dataValue == null || (dataValue is string && ((string)dataValue).Length == 0))
				{
					// An empty or null value is drawn as (blank) in the tertiary text colour.
					InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed,
						this.gridFilterValues.BackColor, this.gridFilterValues.FixedBackColorStart, this.gridFilterValues.FixedBackColorEnd);
					Graphics.DrawString("(blank)", this.gridFilterValues.Font
						, GraphicCache.GetBrush(GraphicCache.TertiaryTextColor), DisplayRectangle, GraphicCache.LeftCenterFormat);
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed
						, this.gridFilterValues.ShowHorizontalGridLines, this.gridFilterValues.ShowVerticalGridLines
						, this.gridFilterValues.GridLineColor, this.gridFilterValues.GridLineFixedColor);
					return true;
				}
				else
				{
					InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed,
						this.gridFilterValues.BackColor, this.gridFilterValues.FixedBackColorStart, this.gridFilterValues.FixedBackColorEnd);
					Graphics.DrawString(this.gridFilterValues.GetRowDataAt(Row - 1)[Col].ToString(), this.gridFilterValues.Font
						, GraphicCache.GetBrush(this.gridFilterValues.ForeColor), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed
						, this.gridFilterValues.ShowHorizontalGridLines, this.gridFilterValues.ShowVerticalGridLines
						, this.gridFilterValues.GridLineColor, this.gridFilterValues.GridLineFixedColor);
					return true;
				}
			}
			else if(Row > 0)
			{
				if(Col == 1 || Col == 2)
				{
					InfoGrid.DrawDefaultBackground(Graphics, DisplayRectangle, Fixed,
						this.gridFilterValues.BackColor, this.gridFilterValues.FixedBackColorStart, this.gridFilterValues.FixedBackColorEnd);
					// Convert.ToString turns a null cell into an empty string. Column 2 is drawn
					// with the operator's display name from MFOperators rather than its stored
					// code.
					string cellVal = Convert.ToString(this.gridFilterValues.GetRowDataAt(Row - 1)[Col]);
					if(Col == 2)
						cellVal = MFOperators.GetDisplayName(cellVal);
					Graphics.DrawString(cellVal, this.gridFilterValues.Font
						, GraphicCache.GetBrush(this.gridFilterValues.ForeColor), DisplayRectangle, GraphicCache.LeftCenterSingleLineFormat);
					InfoGrid.DrawDefaultBorders(Graphics, DisplayRectangle, Fixed
						, this.gridFilterValues.ShowHorizontalGridLines, this.gridFilterValues.ShowVerticalGridLines
						, this.gridFilterValues.GridLineColor, this.gridFilterValues.GridLineFixedColor);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// In ED mode, maps a stored column name in column 1 to the object's display name. It
		/// returns null for any other cell or for an unknown column.
		/// </summary>
		private string gridFilterValues_GetDisplayValue(int Row, int Column, object CellValue)
		{
			if(Column == 1 && CellValue is string && this.radioED.Checked && this.cbObjectName.ObjectName != null)
			{
				Database.ObjectInfo objInfo = this.task.Task.DBConnection.GetObjectInfo(cbObjectName.ObjectName, true);
				if(objInfo.HasColumn(CellValue.ToString()))
				{
					return objInfo[CellValue.ToString()].DisplayName;
				}
			}
			return null;
		}

		/// <summary>
		/// Supplies the text a filter cell starts editing with. A step string in column 2 goes
		/// through ConvertStepName, other values through ToString, and null becomes an empty
		/// string.
		/// </summary>
		private string gridFilterValues_GetEditValue(int Row, int Column, object CellValue)
		{
			if(Column == 2 && Row >= 0 && CellValue is string && Utility.IsStep(CellValue.ToString()))
			{
				return Utility.ConvertStepName(CellValue.ToString());
			}
			else if(CellValue != null)
			{
				return CellValue.ToString();
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Gives a new filter row the "==" operator, the same default GetFilterSet uses.
		/// ChangeCellValue takes the row number one above the CurrentRow index read here.
		/// </summary>
		private void gridFilterValues_NewRowAdded(object sender, EventArgs e)
		{
			// Set default operator on new row added for convenience
			object[] newRow = this.gridFilterValues.GetRowDataAt(this.gridFilterValues.CurrentRow);
			if(newRow[2] == null || (newRow[2].ToString().Length == 0))
				this.gridFilterValues.ChangeCellValue(gridFilterValues.CurrentRow + 1, 2, "==");
		}

		/// <summary>
		/// Reads ListDefinition only to validate it, and the built object is discarded. Any
		/// exception keeps the dialog open and shows a warning.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			try
			{
				Database.ListDefinition tempVal = ListDefinition;
			}
			catch(Exception ex)
			{
				Err.ShowError(this, "This list cannot be saved due to an error.  " + ex.Message, MessageBoxIcon.Warning);
				return;
			}

			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// btnCancel is also the form's CancelButton, so pressing Escape ends up here as well.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Container for designer components, which Dispose releases.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pnlListSelections;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private RadioButton radioManual;
		private RadioButton radioED;
		/// <summary>
		/// radioNone has no panel and no branch in ListDefinition, so choosing it yields a null
		/// definition.
		/// </summary>
		private RadioButton radioNone;
		private RadioButton radioGrid;
		private RadioButton radioSQL;
		private TelleRa.Help.MFHelpButton btnMFHelp;
		private Button btnCancel;
		private Button btnOK;
		private Label label1;
		private MFTextBox txtAddValue;
		private System.Windows.Forms.CheckBox chkAdvanced;
		private System.Windows.Forms.TableLayoutPanel pnlManualInfo;
		private MFButton btnAdd;
		private MFButton btnRemove;
		private GeneralDesktopList gridManualValues;
		private CommonSQLConfigure pnlSQL;
		private System.Windows.Forms.TableLayoutPanel pnlTable;
		private ObjectDropdown cbObjectName;
		private MFComboBox cbReturnName;
		private MFComboBox cbColumnName;
		private Label label5;
		private Label label3;
		private Label label2;
		private System.Windows.Forms.TableLayoutPanel pnlGrid;
		private MFComboBox cbGridDatabaseColumn;
		private MFComboBox cbGridDisplayColumn;
		private CommonStepCombo cbGridStep;
		private Label label8;
		private Label label7;
		private Label label6;
		private System.Windows.Forms.Panel pnlDynamicInfo;
		private GeneralDesktopList gridFilterValues;
		private System.Windows.Forms.CheckBox chkFilter;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;

		/// <summary>
		/// Builds the layout and wires events. All five radios share radioED_CheckedChanged,
		/// chkFilter shares chkAdvanced_CheckedChanged, and radioManual starts checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditListDefinitionForm));
			this.pnlListSelections = new System.Windows.Forms.Panel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.btnOK = new Button();
			this.btnMFHelp = new TelleRa.Help.MFHelpButton();
			this.btnCancel = new Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.radioManual = new RadioButton();
			this.radioED = new RadioButton();
			this.radioNone = new RadioButton();
			this.radioGrid = new RadioButton();
			this.radioSQL = new RadioButton();
			this.label1 = new Label();
			this.txtAddValue = new MFTextBox();
			this.chkAdvanced = new System.Windows.Forms.CheckBox();
			this.pnlManualInfo = new System.Windows.Forms.TableLayoutPanel();
			this.btnRemove = new MFButton();
			this.btnAdd = new MFButton();
			this.gridManualValues = new GeneralDesktopList();
			this.pnlTable = new System.Windows.Forms.TableLayoutPanel();
			this.cbObjectName = new ObjectDropdown();
			this.cbReturnName = new MFComboBox();
			this.cbColumnName = new MFComboBox();
			this.label5 = new Label();
			this.label3 = new Label();
			this.label2 = new Label();
			this.pnlGrid = new System.Windows.Forms.TableLayoutPanel();
			this.cbGridDatabaseColumn = new MFComboBox();
			this.cbGridDisplayColumn = new MFComboBox();
			this.cbGridStep = new CommonStepCombo();
			this.label8 = new Label();
			this.label7 = new Label();
			this.label6 = new Label();
			this.pnlDynamicInfo = new System.Windows.Forms.Panel();
			this.gridFilterValues = new GeneralDesktopList();
			this.chkFilter = new System.Windows.Forms.CheckBox();
			this.pnlSQL = new CommonSQLConfigure();
			this.pnlListSelections.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.pnlManualInfo.SuspendLayout();
			this.pnlTable.SuspendLayout();
			this.pnlGrid.SuspendLayout();
			this.pnlDynamicInfo.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlListSelections
			// 
			this.pnlListSelections.AutoSize = true;
			this.pnlListSelections.BackColor = Color.Transparent;
			this.pnlListSelections.Controls.Add(this.tableLayoutPanel2);
			this.pnlListSelections.Controls.Add(this.tableLayoutPanel1);
			this.pnlListSelections.Dock = DockStyle.Top;
			this.pnlListSelections.Location = new Point(7, 7);
			this.pnlListSelections.Name = "pnlListSelections";
			this.pnlListSelections.Size = new Size(493, 118);
			this.pnlListSelections.TabIndex = 0;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.tableLayoutPanel2.Controls.Add(this.btnOK, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.btnMFHelp, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.btnCancel, 0, 1);
			this.tableLayoutPanel2.Dock = DockStyle.Right;
			this.tableLayoutPanel2.Location = new Point(413, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 3;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel2.Size = new Size(80, 118);
			this.tableLayoutPanel2.TabIndex = 4;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnOK.AutoSize = true;
			this.btnOK.BackColor = SystemColors.Control;
			this.btnOK.Location = new Point(4, 0);
			this.btnOK.Margin = new Padding(3, 0, 0, 3);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(76, 25);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = false;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnMFHelp
			// 
			this.btnMFHelp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnMFHelp.AutoSize = true;
			this.btnMFHelp.BackColor = SystemColors.Control;
			this.btnMFHelp.HelpID = "LIST";
			this.btnMFHelp.Location = new Point(4, 56);
			this.btnMFHelp.Margin = new Padding(3, 0, 0, 3);
			this.btnMFHelp.Name = "btnMFHelp";
			this.btnMFHelp.Size = new Size(76, 25);
			this.btnMFHelp.TabIndex = 3;
			this.btnMFHelp.Text = "&Help";
			this.btnMFHelp.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnCancel.AutoSize = true;
			this.btnCancel.BackColor = SystemColors.Control;
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(4, 28);
			this.btnCancel.Margin = new Padding(3, 0, 0, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(76, 25);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = false;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.radioManual, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.radioED, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.radioNone, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.radioGrid, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.radioSQL, 0, 2);
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(302, 115);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// radioManual
			// 
			this.radioManual.AutoSize = true;
			this.radioManual.Checked = true;
			this.radioManual.Location = new Point(2, 2);
			this.radioManual.Margin = new Padding(2);
			this.radioManual.Name = "radioManual";
			this.radioManual.Size = new Size(167, 19);
			this.radioManual.TabIndex = 0;
			this.radioManual.TabStop = true;
			this.radioManual.Text = "I want to make my &own list";
			this.radioManual.CheckedChanged += new System.EventHandler(this.radioED_CheckedChanged);
			// 
			// radioED
			// 
			this.radioED.AutoSize = true;
			this.radioED.Location = new Point(2, 25);
			this.radioED.Margin = new Padding(2);
			this.radioED.Name = "radioED";
			this.radioED.Size = new Size(298, 19);
			this.radioED.TabIndex = 1;
			this.radioED.Text = "I want my list to &auto-populate from enterprise data";
			this.radioED.CheckedChanged += new System.EventHandler(this.radioED_CheckedChanged);
			// 
			// radioNone
			// 
			this.radioNone.AutoSize = true;
			this.radioNone.Location = new Point(2, 94);
			this.radioNone.Margin = new Padding(2);
			this.radioNone.Name = "radioNone";
			this.radioNone.Size = new Size(178, 19);
			this.radioNone.TabIndex = 4;
			this.radioNone.Text = "I want to &clear my current list";
			this.radioNone.CheckedChanged += new System.EventHandler(this.radioED_CheckedChanged);
			// 
			// radioGrid
			// 
			this.radioGrid.AutoSize = true;
			this.radioGrid.Location = new Point(2, 71);
			this.radioGrid.Margin = new Padding(2);
			this.radioGrid.Name = "radioGrid";
			this.radioGrid.Size = new Size(295, 19);
			this.radioGrid.TabIndex = 3;
			this.radioGrid.Text = "I want to create my list from a multi-value grid step";
			this.radioGrid.CheckedChanged += new System.EventHandler(this.radioED_CheckedChanged);
			// 
			// radioSQL
			// 
			this.radioSQL.AutoSize = true;
			this.radioSQL.Location = new Point(2, 48);
			this.radioSQL.Margin = new Padding(2);
			this.radioSQL.Name = "radioSQL";
			this.radioSQL.Size = new Size(265, 19);
			this.radioSQL.TabIndex = 2;
			this.radioSQL.Text = "I want to create my list from a database &query";
			this.radioSQL.CheckedChanged += new System.EventHandler(this.radioED_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Anchor = AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(0, 7);
			this.label1.Margin = new Padding(0, 0, 3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new Size(76, 15);
			this.label1.TabIndex = 0;
			this.label1.Text = "Value to add:";
			this.label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// txtAddValue
			// 
			this.txtAddValue.AcceptsReturn = true;
			this.txtAddValue.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.txtAddValue.Location = new Point(82, 3);
			this.txtAddValue.Name = "txtAddValue";
			this.txtAddValue.Size = new Size(143, 23);
			this.txtAddValue.TabIndex = 1;
			this.txtAddValue.KeyDown += new KeyEventHandler(this.txtAddValue_KeyDown);
			this.txtAddValue.KeyPress += new KeyPressEventHandler(this.txtAddValue_KeyPress);
			// 
			// chkAdvanced
			// 
			this.chkAdvanced.AutoSize = true;
			this.pnlManualInfo.SetColumnSpan(this.chkAdvanced, 3);
			this.chkAdvanced.ImageAlign = ContentAlignment.MiddleLeft;
			this.chkAdvanced.Location = new Point(3, 115);
			this.chkAdvanced.Name = "chkAdvanced";
			this.chkAdvanced.Padding = new Padding(0, 2, 0, 0);
			this.chkAdvanced.Size = new Size(152, 21);
			this.chkAdvanced.TabIndex = 5;
			this.chkAdvanced.Text = "Show advanced &options";
			this.chkAdvanced.CheckedChanged += new System.EventHandler(this.chkAdvanced_CheckedChanged);
			// 
			// pnlManualInfo
			// 
			this.pnlManualInfo.BackColor = Color.Transparent;
			this.pnlManualInfo.ColumnCount = 4;
			this.pnlManualInfo.ColumnStyles.Add(new ColumnStyle());
			this.pnlManualInfo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.pnlManualInfo.ColumnStyles.Add(new ColumnStyle());
			this.pnlManualInfo.ColumnStyles.Add(new ColumnStyle());
			this.pnlManualInfo.Controls.Add(this.label1, 0, 0);
			this.pnlManualInfo.Controls.Add(this.chkAdvanced, 0, 2);
			this.pnlManualInfo.Controls.Add(this.btnRemove, 3, 0);
			this.pnlManualInfo.Controls.Add(this.btnAdd, 2, 0);
			this.pnlManualInfo.Controls.Add(this.txtAddValue, 1, 0);
			this.pnlManualInfo.Controls.Add(this.gridManualValues, 0, 1);
			this.pnlManualInfo.Location = new Point(233, 211);
			this.pnlManualInfo.Name = "pnlManualInfo";
			this.pnlManualInfo.RowCount = 3;
			this.pnlManualInfo.RowStyles.Add(new RowStyle());
			this.pnlManualInfo.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
			this.pnlManualInfo.RowStyles.Add(new RowStyle());
			this.pnlManualInfo.Size = new Size(271, 139);
			this.pnlManualInfo.TabIndex = 2;
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.btnRemove.BackColor = Color.Transparent;
			this.btnRemove.Image = (Bitmap)resources.GetObject("btnRemove.Image");
			this.btnRemove.ImageOver = null;
			this.btnRemove.Location = new Point(251, 4);
			this.btnRemove.Margin = new Padding(1, 1, 0, 1);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new Size(20, 20);
			this.btnRemove.TabIndex = 3;
			this.btnRemove.Text = "mfButton2";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.btnAdd.BackColor = Color.Transparent;
			this.btnAdd.Image = (Bitmap)resources.GetObject("btnAdd.Image");
			this.btnAdd.ImageOver = null;
			this.btnAdd.Location = new Point(229, 4);
			this.btnAdd.Margin = new Padding(1);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new Size(20, 20);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "mfButton1";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// gridManualValues
			// 
			this.gridManualValues.AllowDeleteWithKeyboard = true;
			this.gridManualValues.AllowMultiSelect = false;
			this.gridManualValues.AllowRowDrag = true;
			this.gridManualValues.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.gridManualValues.BackColor = SystemColors.Window;
			this.gridManualValues.ColumnSetup = new InfoGridColumns("AQMAAAATAAAABAEIQ29sdW1uIDAWAAAAAQABABsAAAAEARBEaXNwbGF5IHZhbHVlIGFzYAAAAAEAAQAZAAAABAEORGF0YWJhc2UgdmFsdWWvAAAAAQABAA==");
			this.pnlManualInfo.SetColumnSpan(this.gridManualValues, 4);
			this.gridManualValues.ExtendedColumn = 1;
			this.gridManualValues.Font = new Font("Segoe UI", 9F);
			this.gridManualValues.GridLineColor = Color.Gainsboro;
			this.gridManualValues.Location = new Point(0, 29);
			this.gridManualValues.Margin = new Padding(0);
			this.gridManualValues.Name = "gridManualValues";
			this.gridManualValues.Size = new Size(271, 83);
			this.gridManualValues.TabIndex = 4;
			this.gridManualValues.Text = "Manual List Values Grid";
			this.gridManualValues.BeforeEditCell += new GeneralDesktopList.BeforeEditCellHandler(this.gridManualValues_BeforeEditCell);
			this.gridManualValues.AfterEditCell += new GeneralDesktopList.AfterEditCellHandler(this.gridManualValues_AfterEditCell);
			this.gridManualValues.KeyDown += new KeyEventHandler(this.gridManualValues_KeyDown);
			// 
			// pnlTable
			// 
			this.pnlTable.AutoSize = true;
			this.pnlTable.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnlTable.ColumnCount = 2;
			this.pnlTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.pnlTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.pnlTable.Controls.Add(this.cbObjectName, 1, 0);
			this.pnlTable.Controls.Add(this.cbReturnName, 1, 2);
			this.pnlTable.Controls.Add(this.cbColumnName, 1, 1);
			this.pnlTable.Controls.Add(this.label5, 0, 2);
			this.pnlTable.Controls.Add(this.label3, 0, 1);
			this.pnlTable.Controls.Add(this.label2, 0, 0);
			this.pnlTable.Dock = DockStyle.Top;
			this.pnlTable.Location = new Point(0, 90);
			this.pnlTable.Name = "pnlTable";
			this.pnlTable.RowCount = 3;
			this.pnlTable.RowStyles.Add(new RowStyle());
			this.pnlTable.RowStyles.Add(new RowStyle());
			this.pnlTable.RowStyles.Add(new RowStyle());
			this.pnlTable.Size = new Size(384, 88);
			this.pnlTable.TabIndex = 1;
			// 
			// cbObjectName
			// 
			this.cbObjectName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cbObjectName.DrawMode = DrawMode.OwnerDrawFixed;
			this.cbObjectName.DropDownHeight = 400;
			this.cbObjectName.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbObjectName.FormattingEnabled = true;
			this.cbObjectName.IntegralHeight = false;
			this.cbObjectName.ItemHeight = 22;
			this.cbObjectName.Location = new Point(195, 3);
			this.cbObjectName.Name = "cbObjectName";
			this.cbObjectName.ObjectName = null;
			this.cbObjectName.Size = new Size(186, 28);
			this.cbObjectName.TabIndex = 1;
			this.cbObjectName.SelectedIndexChanged += new System.EventHandler(this.cbObjectName_SelectedIndexChanged);
			// 
			// cbReturnName
			// 
			this.cbReturnName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cbReturnName.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbReturnName.Location = new Point(194, 63);
			this.cbReturnName.Margin = new Padding(2);
			this.cbReturnName.Name = "cbReturnName";
			this.cbReturnName.Size = new Size(188, 23);
			this.cbReturnName.TabIndex = 5;
			// 
			// cbColumnName
			// 
			this.cbColumnName.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cbColumnName.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbColumnName.Location = new Point(194, 36);
			this.cbColumnName.Margin = new Padding(2);
			this.cbColumnName.Name = "cbColumnName";
			this.cbColumnName.Size = new Size(188, 23);
			this.cbColumnName.TabIndex = 3;
			this.cbColumnName.SelectedIndexChanged += new System.EventHandler(this.cbColumnName_SelectedIndexChanged);
			// 
			// label5
			// 
			this.label5.Anchor = AnchorStyles.Left;
			this.label5.AutoSize = true;
			this.label5.Location = new Point(0, 67);
			this.label5.Margin = new Padding(0, 0, 3, 0);
			this.label5.Name = "label5";
			this.label5.Size = new Size(173, 15);
			this.label5.TabIndex = 4;
			this.label5.Text = "&Return the value from this field:";
			// 
			// label3
			// 
			this.label3.Anchor = AnchorStyles.Left;
			this.label3.AutoSize = true;
			this.label3.Location = new Point(0, 40);
			this.label3.Margin = new Padding(0, 0, 3, 0);
			this.label3.Name = "label3";
			this.label3.Size = new Size(176, 15);
			this.label3.TabIndex = 2;
			this.label3.Text = "&Display the value from this field:";
			// 
			// label2
			// 
			this.label2.Anchor = AnchorStyles.Left;
			this.label2.AutoSize = true;
			this.label2.Location = new Point(0, 9);
			this.label2.Margin = new Padding(0, 0, 3, 0);
			this.label2.Name = "label2";
			this.label2.Size = new Size(140, 15);
			this.label2.TabIndex = 0;
			this.label2.Text = "&Generate list from object:";
			// 
			// pnlGrid
			// 
			this.pnlGrid.AutoSize = true;
			this.pnlGrid.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.pnlGrid.ColumnCount = 2;
			this.pnlGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.pnlGrid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
			this.pnlGrid.Controls.Add(this.cbGridDatabaseColumn, 1, 2);
			this.pnlGrid.Controls.Add(this.cbGridDisplayColumn, 1, 1);
			this.pnlGrid.Controls.Add(this.cbGridStep, 1, 0);
			this.pnlGrid.Controls.Add(this.label8, 0, 2);
			this.pnlGrid.Controls.Add(this.label7, 0, 1);
			this.pnlGrid.Controls.Add(this.label6, 0, 0);
			this.pnlGrid.Dock = DockStyle.Top;
			this.pnlGrid.Location = new Point(0, 0);
			this.pnlGrid.Name = "pnlGrid";
			this.pnlGrid.RowCount = 3;
			this.pnlGrid.RowStyles.Add(new RowStyle());
			this.pnlGrid.RowStyles.Add(new RowStyle());
			this.pnlGrid.RowStyles.Add(new RowStyle());
			this.pnlGrid.Size = new Size(384, 90);
			this.pnlGrid.TabIndex = 0;
			// 
			// cbGridDatabaseColumn
			// 
			this.cbGridDatabaseColumn.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cbGridDatabaseColumn.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbGridDatabaseColumn.Location = new Point(194, 63);
			this.cbGridDatabaseColumn.Margin = new Padding(2);
			this.cbGridDatabaseColumn.Name = "cbGridDatabaseColumn";
			this.cbGridDatabaseColumn.Size = new Size(188, 23);
			this.cbGridDatabaseColumn.TabIndex = 5;
			// 
			// cbGridDisplayColumn
			// 
			this.cbGridDisplayColumn.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cbGridDisplayColumn.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbGridDisplayColumn.Location = new Point(194, 33);
			this.cbGridDisplayColumn.Margin = new Padding(2);
			this.cbGridDisplayColumn.Name = "cbGridDisplayColumn";
			this.cbGridDisplayColumn.Size = new Size(188, 23);
			this.cbGridDisplayColumn.TabIndex = 3;
			// 
			// cbGridStep
			// 
			this.cbGridStep.AllowCustomValues = false;
			this.cbGridStep.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			this.cbGridStep.DrawMode = DrawMode.OwnerDrawFixed;
			this.cbGridStep.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cbGridStep.FormattingEnabled = true;
			this.cbGridStep.Location = new Point(195, 3);
			this.cbGridStep.Name = "cbGridStep";
			this.cbGridStep.ShowStepContextMenu = true;
			this.cbGridStep.Size = new Size(186, 24);
			this.cbGridStep.StepName = null;
			this.cbGridStep.TabIndex = 1;
			this.cbGridStep.Value = null;
			this.cbGridStep.SelectedIndexChanged += new System.EventHandler(this.cbGridStep_SelectedIndexChanged);
			// 
			// label8
			// 
			this.label8.Anchor = AnchorStyles.Left;
			this.label8.AutoSize = true;
			this.label8.Location = new Point(0, 60);
			this.label8.Margin = new Padding(0, 0, 3, 0);
			this.label8.Name = "label8";
			this.label8.Size = new Size(147, 30);
			this.label8.TabIndex = 4;
			this.label8.Text = "&Return the value from this column:";
			// 
			// label7
			// 
			this.label7.Anchor = AnchorStyles.Left;
			this.label7.AutoSize = true;
			this.label7.Location = new Point(0, 30);
			this.label7.Margin = new Padding(0, 0, 3, 0);
			this.label7.Name = "label7";
			this.label7.Size = new Size(150, 30);
			this.label7.TabIndex = 2;
			this.label7.Text = "&Display the value from this column:";
			// 
			// label6
			// 
			this.label6.Anchor = AnchorStyles.Left;
			this.label6.AutoSize = true;
			this.label6.Location = new Point(0, 7);
			this.label6.Margin = new Padding(0, 0, 3, 0);
			this.label6.Name = "label6";
			this.label6.Size = new Size(128, 15);
			this.label6.TabIndex = 0;
			this.label6.Text = "&Generate list from grid:";
			// 
			// pnlDynamicInfo
			// 
			this.pnlDynamicInfo.BackColor = Color.Transparent;
			this.pnlDynamicInfo.Controls.Add(this.gridFilterValues);
			this.pnlDynamicInfo.Controls.Add(this.chkFilter);
			this.pnlDynamicInfo.Controls.Add(this.pnlTable);
			this.pnlDynamicInfo.Controls.Add(this.pnlGrid);
			this.pnlDynamicInfo.Location = new Point(10, 190);
			this.pnlDynamicInfo.Name = "pnlDynamicInfo";
			this.pnlDynamicInfo.Size = new Size(384, 289);
			this.pnlDynamicInfo.TabIndex = 10;
			// 
			// gridFilterValues
			// 
			this.gridFilterValues.AddNewRowPrompt = "(Click here to add a new filter criteria)";
			this.gridFilterValues.AllowAddNewRow = true;
			this.gridFilterValues.BackColor = SystemColors.Window;
			this.gridFilterValues.ColumnSetup = new InfoGridColumns("AQUAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABABEAAAAEAQZDb2x1bW5gAAAAAQABABQAAAAEAQlPcGVyYXRpb259AAAAAQABABAAAAAEAQVWYWx1Za8AAAABAAEACwAAAAQBABYAAAABAAEA");
			this.gridFilterValues.Dock = DockStyle.Fill;
			this.gridFilterValues.ExtendedColumn = 1;
			this.gridFilterValues.Font = new Font("Segoe UI", 9F);
			this.gridFilterValues.GridLineColor = Color.Gainsboro;
			this.gridFilterValues.Location = new Point(0, 203);
			this.gridFilterValues.Name = "gridFilterValues";
			this.gridFilterValues.Size = new Size(384, 86);
			this.gridFilterValues.TabIndex = 3;
			this.gridFilterValues.Text = "generalDesktopList2";
			this.gridFilterValues.TotalRows = 1;
			this.gridFilterValues.GetDisplayValue += new GeneralDesktopList.GetValueInfoHandler(this.gridFilterValues_GetDisplayValue);
			this.gridFilterValues.GetEditValue += new GeneralDesktopList.GetValueInfoHandler(this.gridFilterValues_GetEditValue);
			this.gridFilterValues.NewRowAdded += new System.EventHandler(this.gridFilterValues_NewRowAdded);
			this.gridFilterValues.BeforeEditCell += new GeneralDesktopList.BeforeEditCellHandler(this.gridFilterValues_BeforeEditCell);
			this.gridFilterValues.DrawGridCell += new InfoGrid.DrawGridCellHandler(this.gridFilterValues_DrawGridCell);
			// 
			// chkFilter
			// 
			this.chkFilter.AutoSize = true;
			this.chkFilter.Dock = DockStyle.Top;
			this.chkFilter.Location = new Point(0, 178);
			this.chkFilter.Name = "chkFilter";
			this.chkFilter.Padding = new Padding(0, 6, 0, 0);
			this.chkFilter.Size = new Size(384, 25);
			this.chkFilter.TabIndex = 2;
			this.chkFilter.Text = "&Filter the list to only show items matching these criteria...";
			this.chkFilter.CheckedChanged += new System.EventHandler(this.chkAdvanced_CheckedChanged);
			// 
			// pnlSQL
			// 
			this.pnlSQL.BackColor = Color.Transparent;
			this.pnlSQL.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.pnlSQL.Location = new Point(7, 133);
			this.pnlSQL.Margin = new Padding(3, 0, 3, 3);
			this.pnlSQL.MaxLength = int.MaxValue;
			this.pnlSQL.Multiline = true;
			this.pnlSQL.Name = "pnlSQL";
			this.pnlSQL.ObjectName = null;
			this.pnlSQL.Prompt = "&Enter the SQL to generate the list:";
			this.pnlSQL.Size = new Size(472, 51);
			this.pnlSQL.SQL = "";
			this.pnlSQL.SQLFont = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.pnlSQL.TabIndex = 1;
			// 
			// EditListDefinitionForm
			// 
			this.AutoScaleMode = AutoScaleMode.None;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(507, 422);
			this.ControlBox = false;
			this.Controls.Add(this.pnlManualInfo);
			this.Controls.Add(this.pnlDynamicInfo);
			this.Controls.Add(this.pnlSQL);
			this.Controls.Add(this.pnlListSelections);
			this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(476, 438);
			this.Name = "EditListDefinitionForm";
			this.Padding = new Padding(7);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Show;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "List Definition";
			this.Paint += new PaintEventHandler(this.EditListDefinitionForm_Paint);
			this.pnlListSelections.ResumeLayout(false);
			this.pnlListSelections.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.pnlManualInfo.ResumeLayout(false);
			this.pnlManualInfo.PerformLayout();
			this.pnlTable.ResumeLayout(false);
			this.pnlTable.PerformLayout();
			this.pnlGrid.ResumeLayout(false);
			this.pnlGrid.PerformLayout();
			this.pnlDynamicInfo.ResumeLayout(false);
			this.pnlDynamicInfo.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
