/*
 * Edits a For Each Grid Row line: only grid steps are offered, and OK requires one before storing
 * its name as the workflow's parameters.
 */
using System;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a For Each Grid Row line: the grid whose rows are visited.
	/// </summary>
	public class frmForEachConfigure : frmFunctionConfigure
	{
		private ForEachConfig config;
		private CommonStepCombo cmbGridStep;

		public frmForEachConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "For Each Grid Row")
		{
			config = ForEachConfig.GetConfig(Workflow.Parameters);
			// The stored grid step is preselected when the list is built.
			cmbGridStep = AddStep("For each row of the &grid in:", config.GridStep, ResultType.MultiValueGrid);
		}

		protected override void RealizeChanges()
		{
			if (cmbGridStep.StepName == null) throw new Exception("Please choose the grid step whose rows are visited.");
			config.GridStep = cmbGridStep.StepName;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
