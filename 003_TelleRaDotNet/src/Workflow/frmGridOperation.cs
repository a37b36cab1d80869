/*
 * Edits one grid operation on a chosen grid step, and its enabled controls follow the selected
 * operation. Changing the grid step reloads that grid's column names into both the column combo
 * and the first column of the copy table. On save, each operation-specific field is first reset.
 * Then only the fields of the current operation are refilled, so settings left over from another
 * operation are not carried into the saved bytes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Grid Operation line. Only the fields of the chosen operation are enabled and
	/// saved. Copy operations pair grid columns with step references ({S:name}).
	/// </summary>
	public class frmGridOperation : frmFunctionConfigure
	{
		private GridOperationConfig config;
		private ComboBox cmbOperation;
		private CommonStepCombo cmbGridStep;
		private CheckBox chkInsert;
		private CheckBox chkRemoveAll;
		private CommonStepCombo cmbTargetRow;
		private ComboBox cmbGridValue;
		private ComboBox cmbColumn;
		private CommonStepCombo cmbFindValue;
		private CommonStepCombo cmbTargetStep;
		private DataGridView gridCopy;

		public frmGridOperation(LibraryWorkflow Workflow)
			: base(Workflow, "Grid Operation")
		{
			config = GridOperationConfig.GetConfig(Workflow.Parameters);
			cmbOperation = AddChoice("&Operation:");
			EnumDescription<GridOperationTypes.GridOperation>.PopulateEnumToCombo(cmbOperation);
			EnumDescription<GridOperationTypes.GridOperation>.SelectEnumValueOnCombo(cmbOperation, config.Operation, true);
			// Subscribing only after the initial selection keeps EnableControls, which reads
			// controls created further down, from running before they exist.
			cmbOperation.SelectedIndexChanged += new EventHandler(cmbOperation_SelectedIndexChanged);
			cmbGridStep = AddStep("&Grid step:", config.GridStep, ResultType.MultiValueGrid);
			// LoadColumns writes to cmbColumn and gridCopy, which are not created yet. The first
			// load is therefore the explicit call after the copy grid is filled.
			cmbGridStep.SelectedIndexChanged += new EventHandler(cmbGridStep_SelectedIndexChanged);
			chkInsert = AddCheck("&Insert above the current row instead of adding at the end", config.Insert);
			chkRemoveAll = AddCheck("Remove &all rows", config.RemoveAllRows);
			cmbTargetRow = AddValue("&Row number (blank for the current row):", config.TargetRow);
			cmbGridValue = AddChoice("&Value to read:");
			EnumDescription<GridOperationTypes.GridValue>.PopulateEnumToCombo(cmbGridValue);
			EnumDescription<GridOperationTypes.GridValue>.SelectEnumValueOnCombo(cmbGridValue, config.GridValue, true);
			cmbColumn = AddField("Grid &column:", new ComboBox());
			cmbFindValue = AddValue("&Search for:", config.FindValueStep);
			cmbTargetStep = AddStep("&Put the result into:", config.GridValueTargetStep);
			gridCopy = AddList("Grid column", "Step");
			// CopyValues holds objects. Each is turned into its string form, with null kept as
			// null, and the result is paired row by row with ColumnNames.
			List<string> values = new List<string>();
			foreach (object value in config.CopyValues)
				values.Add(value == null ? null : value.ToString());
			AddRows(gridCopy, config.ColumnNames, values);
			List<string> steps = new List<string>();
			// The step column offers every step in reference form, so stored copy values that were
			// saved from these choices show up as valid entries.
			foreach (string step in StepNames())
				steps.Add(Utility.MakeStepName(step));
			SetChoices(gridCopy, 1, steps, true);
			LoadColumns();
			// One combo serves both Sort and the read/find operations, so the stored column it
			// shows depends on which operation was loaded.
			cmbColumn.Text = Operation == GridOperationTypes.GridOperation.Sort ? config.SortColumn : config.GridValueTargetColumn;
			EnableControls();
		}

		private GridOperationTypes.GridOperation Operation
		{
			// The cast assumes the combo always holds an EnumDescription selection. A null
			// SelectedItem would throw here and in every method that reads Operation.
			get { return ((EnumDescription<GridOperationTypes.GridOperation>)cmbOperation.SelectedItem).Value; }
		}

		/// <summary>
		/// Offers the columns of the chosen grid.
		/// </summary>
		private void LoadColumns()
		{
			List<string> columns = new List<string>();
			if (cmbGridStep.StepName != null)
			{
				// A grid step without a GridDefinition leaves the column list empty, and both
				// column pickers are then cleared.
				GridDefinition grid = workflow.ParentTask.LibrarySteps[cmbGridStep.StepName].Attributes.GridDefinition;
				for (int i = 0; grid != null && i < grid.Count; i++)
					columns.Add(grid[i].ColumnName);
			}
			cmbColumn.Items.Clear();
			cmbColumn.Items.AddRange(columns.ToArray());
			SetChoices(gridCopy, 0, columns, true);
		}

		private void EnableControls()
		{
			GridOperationTypes.GridOperation operation = Operation;
			chkInsert.Enabled = operation == GridOperationTypes.GridOperation.AddRow;
			chkRemoveAll.Enabled = operation == GridOperationTypes.GridOperation.RemoveRow;
			// The row number matters for RemoveRow only when not all rows are removed, and it also
			// matters for ChangeCurrentRow.
			cmbTargetRow.Enabled = (operation == GridOperationTypes.GridOperation.RemoveRow && !chkRemoveAll.Checked) || operation == GridOperationTypes.GridOperation.ChangeCurrentRow;
			cmbGridValue.Enabled = operation == GridOperationTypes.GridOperation.ReadValues;
			cmbColumn.Enabled = operation == GridOperationTypes.GridOperation.ReadValues || operation == GridOperationTypes.GridOperation.FindValue || operation == GridOperationTypes.GridOperation.Sort;
			cmbFindValue.Enabled = operation == GridOperationTypes.GridOperation.FindValue;
			cmbTargetStep.Enabled = operation == GridOperationTypes.GridOperation.ReadValues || operation == GridOperationTypes.GridOperation.FindValue;
			gridCopy.Enabled = operation == GridOperationTypes.GridOperation.CopyRowValuesToSteps || operation == GridOperationTypes.GridOperation.CopyStepValuesToRow;
		}

		private void cmbOperation_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableControls();
		}

		private void cmbGridStep_SelectedIndexChanged(object sender, EventArgs e)
		{
			LoadColumns();
		}

		protected override void RealizeChanges()
		{
			GridOperationTypes.GridOperation operation = Operation;
			if (cmbGridStep.StepName == null) throw new Exception("Please choose the grid step.");
			config.Operation = operation;
			config.GridStep = cmbGridStep.StepName;
			config.Insert = chkInsert.Checked;
			config.RemoveAllRows = chkRemoveAll.Checked;
			// When the row box is disabled, the stored row is "". For example, RemoveRow with
			// Remove all rows ticked saves an empty TargetRow.
			config.TargetRow = cmbTargetRow.Enabled ? cmbTargetRow.Value.Trim() : "";
			// GridValue is saved whatever the operation, unlike the step and column fields cleared
			// just below.
			config.GridValue = ((EnumDescription<GridOperationTypes.GridValue>)cmbGridValue.SelectedItem).Value;
			// These four fields are cleared before the branches below, so switching from FindValue
			// to Sort, for example, leaves no stale search value or target step.
			config.GridValueTargetColumn = "";
			config.GridValueTargetStep = "";
			config.SortColumn = "";
			config.FindValueStep = "";
			if (cmbTargetStep.Enabled)
			{
				if (cmbTargetStep.StepName == null) throw new Exception("Please choose the step to put the result into.");
				config.GridValueTargetStep = cmbTargetStep.StepName;
			}
			// Sort stores its column separately from the read/find column. ReadValues accepts an
			// empty column, while Sort and FindValue each reject one.
			if (operation == GridOperationTypes.GridOperation.Sort)
			{
				if (cmbColumn.Text.Length == 0) throw new Exception("Please choose the column to sort by.");
				config.SortColumn = cmbColumn.Text;
			}
			else if (cmbColumn.Enabled)
				config.GridValueTargetColumn = cmbColumn.Text;
			if (operation == GridOperationTypes.GridOperation.FindValue)
			{
				if (cmbColumn.Text.Length == 0) throw new Exception("Please choose the column to search.");
				config.FindValueStep = cmbFindValue.Value;
			}
			// Column 0 of the copy table gives the grid columns and column 1 gives the step
			// references. Only the column list is checked for rows.
			List<string>[] mappings = GetRows(gridCopy);
			if (gridCopy.Enabled && mappings[0].Count == 0) throw new Exception("Please choose the grid columns and the steps to copy between.");
			// When the copy table is disabled, empty mappings are saved, so an earlier copy setup
			// does not stay in the config.
			config.SetColumnMappings(gridCopy.Enabled ? mappings[0] : new List<string>(), gridCopy.Enabled ? new List<object>(mappings[1].ToArray()) : new List<object>());
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
