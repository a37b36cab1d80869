/*
 * Describes the authoring-side entry for a chart-building workflow function whose settings live in
 * Workflow.Parameters. Each member re-reads those bytes through CreateChartConfig.GetConfig
 * instead of keeping state, and only AutoCorrect writes them back through SaveToBytes. Validation
 * requires the source to be a multi-value grid step with a VALUE column and the target to be a
 * photo step. The interactive path defers to frmCreateChart, and GetReferences reports the same
 * two step names.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionCreateChart : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // Execution is not handled here; the call always throws.
            throw new System.NotSupportedException();
        }

        private Bitmap icon = null;

        public string DisplayName { get { return "Create Chart"; } }

        public string GetConfigSummary(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            CreateChartConfig chartConfig = CreateChartConfig.GetConfig(Workflow.Parameters);
            // ChartType 10 gives a bar chart and 20 a line chart; any other value falls back to
            // the pie chart label. Example: ChartType 20 with source Sales and target Pic yields
            // "Create a line chart from the values in {S:Sales} and put it into {S:Pic}".
            string chartTypeName = "pie chart";
            if (chartConfig.ChartType == 10)
                chartTypeName = "bar chart";
            else if (chartConfig.ChartType == 20)
                chartTypeName = "line chart";


            return "Create a " + chartTypeName + " from the values in {S:" + chartConfig.SourceGridStep + "} and put it into {S:" + chartConfig.TargetPhotoStep + "}";
        }
        public WorkflowEventType SupportedEvent { get { return WorkflowEventType.NetworkIDChange; } }

        public string UniqueID { get { return "*CCH"; } }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Cached after the first successful load; a failed load is swallowed, returns
                    // null and is retried on the next get.
                    if (icon == null)
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.CreateChart.png"));
                }
                catch { }
                return icon;
            }
        }
        public string Category { get { return "Advanced"; } }

        public string Description { get { return "Generates a chart image from data in a grid."; } }

        public string Author { get { return "TelleRa"; } }

        public bool Configure(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, bool Validating)
        {
            CreateChartConfig chartConfig = CreateChartConfig.GetConfig(Workflow.Parameters);
            if (Validating)
            {
                // The || short-circuits, so the step indexer is only used once HasStepName has
                // confirmed the name exists.
                if (!Workflow.ParentTask.LibrarySteps.HasStepName(chartConfig.SourceGridStep) || Workflow.ParentTask.LibrarySteps[chartConfig.SourceGridStep].InputType != TelleRa.AppRuntime.ResultType.MultiValueGrid)
                    throw new WorkflowValidationException("The step defined to contain the data from which to generate the chart is either missing or no longer a multi-value grid step.  Step name \"" + chartConfig.SourceGridStep + "\".", false);

                if (!Workflow.ParentTask.LibrarySteps.HasStepName(chartConfig.TargetPhotoStep) || Workflow.ParentTask.LibrarySteps[chartConfig.TargetPhotoStep].InputType != TelleRa.AppRuntime.ResultType.Photo)
                    throw new WorkflowValidationException("The step to return the generated chart into is either missing or no longer a photograph step.  Step name \"" + chartConfig.TargetPhotoStep + "\".", false);

                // This lookup relies on the source check above having already thrown for a missing
                // step. A null GridDefinition fails the same way as a grid without a VALUE column.
                TelleRa.DotNet.Authoring.LibraryStep gridStep = Workflow.ParentTask.LibrarySteps[chartConfig.SourceGridStep];
                if (gridStep.Attributes.GridDefinition == null || !gridStep.Attributes.GridDefinition.HasColumn("VALUE"))
                    throw new WorkflowValidationException("The grid step containing the values from which to generate this chart does not have a column called VALUE.  Without this column, the Create Chart workflow cannot generate anything.", false);
                return true;
            }

            // Closing the dialog with Cancel reports failure, and any other result counts as
            // configured. The form is disposed when the using block ends.
            using (frmCreateChart chartConfigForm = new frmCreateChart(Workflow))
                if (chartConfigForm.ShowDialog() == DialogResult.Cancel)
                    return false;

            return true;
        }

        public void AutoCorrect(ChangeType Change, TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, object Source, object Target)
        {
            CreateChartConfig chartConfig = CreateChartConfig.GetConfig(Workflow.Parameters);

            // Changes that touch neither configured step leave Parameters alone. For a matching
            // change other than a rename, the config is re-saved without edits.
            if (chartConfig.SourceGridStep != Source.ToString() && chartConfig.TargetPhotoStep != Source.ToString())
                return;

            if (Change == ChangeType.StepRenamed)
            {
                // Both fields are checked separately, so if both hold the old name, both are
                // updated.
                if (chartConfig.SourceGridStep == Source.ToString())
                    chartConfig.SourceGridStep = Target.ToString();
                if (chartConfig.TargetPhotoStep == Source.ToString())
                    chartConfig.TargetPhotoStep = Target.ToString();
            }

            Workflow.Parameters = chartConfig.SaveToBytes();
        }

        public void GetReferences(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, TelleRa.DotNet.Authoring.TaskReferences References)
        {
            CreateChartConfig chartConfig = CreateChartConfig.GetConfig(Workflow.Parameters);
            // Empty names are left out of the reported references.
            if (chartConfig.SourceGridStep.Length > 0)
                References.AddStep(chartConfig.SourceGridStep);
            if (chartConfig.TargetPhotoStep.Length > 0)
                References.AddStep(chartConfig.TargetPhotoStep);
        }

        public Bitmap GetConfigDialogSnapshot(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            // Builds a fresh configuration form for the workflow and hands it to the capture
            // helper to produce the preview image.
            return TelleRa.DotNet.Authoring.AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmCreateChart(Workflow));
        }
    }
}
