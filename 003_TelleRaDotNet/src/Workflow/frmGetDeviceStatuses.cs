/*
 * Lets the author choose which grid step receives the device statuses. The constructor reads the
 * stored settings from the workflow's Parameters bytes and offers only MultiValueGrid steps, and
 * RealizeChanges writes the choice back as bytes.
 */
using System;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Get Device Statuses line: the grid that receives the statuses.
	/// </summary>
	public class frmGetDeviceStatuses : frmFunctionConfigure
	{
		private GetDeviceStatusesConfig config;
		private CommonStepCombo cmbGridStep;

		public frmGetDeviceStatuses(LibraryWorkflow Workflow)
			: base(Workflow, "Get Device Statuses")
		{
			config = GetDeviceStatusesConfig.GetConfig(Workflow.Parameters);
			cmbGridStep = AddStep("Put the device statuses into the &grid:", config.GridStep, ResultType.MultiValueGrid);
		}

		protected override void RealizeChanges()
		{
			// A null StepName means no step was chosen, and throwing here leaves both config and
			// workflow.Parameters as they were.
			if (cmbGridStep.StepName == null) throw new Exception("Please choose the grid step to put the device statuses into.");
			config.GridStep = cmbGridStep.StepName;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
