/*
 * Edits a Create Chart line. The constructor loads the stored settings into a chart-type list and
 * two step lists. OK checks that both steps are chosen before writing the settings back as the
 * workflow's parameters.
 */
using System;
using System.Windows.Forms;

using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Configures a Create Chart line: the chart type (0 pie, 10 bar, 20 line), the grid holding
	/// the values and the photo step that receives the chart.
	/// </summary>
	public class frmCreateChart : frmFunctionConfigure
	{
		private CreateChartConfig config;
		private ComboBox cmbChartType;
		private CommonStepCombo cmbSource;
		private CommonStepCombo cmbTarget;

		public frmCreateChart(LibraryWorkflow Workflow)
			: base(Workflow, "Create Chart")
		{
			config = CreateChartConfig.GetConfig(Workflow.Parameters);
			cmbChartType = AddChoice("Chart &type:");
			cmbChartType.Items.Add(new ListEntry<int>("Pie chart", 0));
			cmbChartType.Items.Add(new ListEntry<int>("Bar chart", 10));
			cmbChartType.Items.Add(new ListEntry<int>("Line chart", 20));
			// Each entry carries the number stored for its chart type, so a stored 10 selects Bar
			// chart.
			ListEntry<int>.SelectItemInCombo(cmbChartType, config.ChartType, true);
			// Only grid steps are offered as the source, and only photo steps as the target.
			cmbSource = AddStep("&Values from the grid (column VALUE):", config.SourceGridStep, ResultType.MultiValueGrid);
			cmbTarget = AddStep("Put the chart into the &photo step:", config.TargetPhotoStep, ResultType.Photo);
		}

		protected override void RealizeChanges()
		{
			// Both checks run before anything is assigned, so a missing step leaves the settings
			// untouched and the dialog open with the message.
			if (cmbSource.StepName == null) throw new Exception("Please choose the grid step holding the values of the chart.");
			if (cmbTarget.StepName == null) throw new Exception("Please choose the photo step to put the chart into.");
			config.ChartType = ((ListEntry<int>)cmbChartType.SelectedItem).Value;
			config.SourceGridStep = cmbSource.StepName;
			config.TargetPhotoStep = cmbTarget.StepName;
			workflow.Parameters = config.SaveToBytes();
		}
	}
}
