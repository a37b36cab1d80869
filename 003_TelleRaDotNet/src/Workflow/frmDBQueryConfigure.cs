/*
 * Edits a Database Query line. OK trims and checks the SQL, then matches the chosen return kind
 * against the number of listed steps before writing the settings back as the workflow's
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Database Query line: the SQL, where it runs and what it returns. Return type 0
	/// returns nothing, 1 one value into a step, 2 a record whose columns go into the listed steps
	/// in order.
	/// </summary>
	public class frmDBQueryConfigure : frmFunctionConfigure
	{
		private DBQueryConfig config;
		private TextBox txtSQL;
		private ComboBox cmbReturn;
		private DataGridView gridSteps;
		private CheckBox chkRemoteQuery;

		public frmDBQueryConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Database Query")
		{
			config = DBQueryConfig.GetConfig(Workflow.Parameters);
			txtSQL = AddText("&SQL statement:", config.SQLStatement, true);
			cmbReturn = AddChoice("&Return:");
			cmbReturn.Items.AddRange(new object[] { "Nothing", "One value into a step", "A record into steps (one per column)" });
			// The list index equals the stored return type; any stored value above 2 is shown as
			// the record choice.
			cmbReturn.SelectedIndex = Math.Min(Convert.ToInt32(config.ReturnType), 2);
			gridSteps = AddList("Steps receiving the returned values");
			AddRows(gridSteps, config.StepNames);
			// Every step that is not deleted is offered, alongside the stored names that AddRows
			// has already added.
			SetChoices(gridSteps, 0, StepNames(), true);
			chkRemoteQuery = AddCheck("Execute on the &server", config.RemoteQuery);
		}

		protected override void RealizeChanges()
		{
			string sql = txtSQL.Text.Trim();
			if (sql.Length == 0) throw new Exception("Please enter the SQL statement to execute.");
			AuthoringUtility.ConfirmStepReferences(sql, workflow.ParentTask, true);
			// Only rows with a step chosen are returned, taken from the list's single column.
			List<string> steps = GetRows(gridSteps)[0];
			// Nothing keeps no steps, one value needs exactly one step, and a record needs at
			// least one.
			if (cmbReturn.SelectedIndex == 0)
				steps.Clear();
			else if (steps.Count == 0)
				throw new Exception("Please choose the steps to put the returned values into.");
			else if (cmbReturn.SelectedIndex == 1 && steps.Count > 1)
				throw new Exception("Only one step can receive a single returned value.");
			config.SQLStatement = sql;
			config.ReturnType = (ReturnType)cmbReturn.SelectedIndex;
			config.StepNames = steps;
			config.RemoteQuery = chkRemoteQuery.Checked;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
