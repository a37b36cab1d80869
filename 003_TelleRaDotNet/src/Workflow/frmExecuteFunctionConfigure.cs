/*
 * Edits an Execute Function line: only function steps are offered, and OK requires one before
 * storing its name as the workflow's parameters.
 */
using System;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures an Execute Function line: the function step whose workflow is run.
	/// </summary>
	public class frmExecuteFunctionConfigure : frmFunctionConfigure
	{
		private ExecuteFunctionConfig config;
		private CommonStepCombo cmbStep;

		public frmExecuteFunctionConfigure(LibraryWorkflow Workflow)
			: base(Workflow, "Execute Function")
		{
			config = ExecuteFunctionConfig.GetConfig(Workflow.Parameters);
			cmbStep = AddStep("&Function step:", config.StepName, ResultType.Function);
		}

		protected override void RealizeChanges()
		{
			// Throwing here keeps the dialog open with this message and leaves the parameters
			// unchanged.
			if (cmbStep.StepName == null) throw new Exception("Please choose the function step to execute.");
			config.StepName = cmbStep.StepName;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
