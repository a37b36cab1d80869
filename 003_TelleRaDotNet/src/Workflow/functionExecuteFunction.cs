/*
 * Describes, validates and configures a workflow line that runs the workflow of a named function
 * step; the only setting these members use is that step name, read and written through
 * ExecuteFunctionConfig. Configure either checks that the step exists and is a function step, or
 * opens the dialog. AutoCorrect follows renames of that step, GetReferences reports it, and
 * Execute throws NotSupportedException.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using TelleRa;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Runtime;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionExecuteFunction : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cached icon, filled on first read of Icon and left null if the load fails.
        /// </summary>
        Bitmap icon = null;

        public string DisplayName
        {
            get { return "Execute Function"; }
        }

        /// <summary>
        /// Gets a description of this workflow line configuration for use when configuring the workflow in the visual designer.
        /// </summary>
        /// <param name="Workflow"></param>
        /// <returns></returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            ExecuteFunctionConfig config = ExecuteFunctionConfig.GetConfig(Workflow.Parameters);
            // Wraps the step name in the {S:...} form, so a step named Invoice yields "Execute
            // function {S:Invoice}".
            return "Execute function {S:" + config.StepName + "}";
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Function; }
        }

        public string UniqueID
        {
            get { return "*EWF"; }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Any failure to load the embedded image is swallowed, and null is returned.
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.ExecuteFunction.png"));
                }
                catch
                {
                }
                return icon;
            }
        }
        public string Category
        {
            get { return "General"; }
        }
        public string Description
        {
            get { return "Executes the workflow on a function step."; }
        }
        public string Author
        {
            get { return "TelleRa"; }
        }
        /// <summary>
        /// Validation throws on the first failing check and otherwise returns true; editing returns
        /// false only when the dialog is cancelled.
        /// </summary>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            ExecuteFunctionConfig config = ExecuteFunctionConfig.GetConfig(Workflow.Parameters);

            if (Validating)
            {
                // Confirm the step name
                if (!Workflow.ParentTask.LibrarySteps.HasStepName(config.StepName))
                    throw new Exception("Cannot execute workflow on step \"" + config.StepName + "\" because the step no longer exists.");
                // The indexer is reached only after HasStepName has passed; the step must report
                // Function as its input type, so a step of any other type is refused even though
                // it exists.
                if (Workflow.ParentTask.LibrarySteps[config.StepName].InputType != ResultType.Function)
                    throw new Exception("Cannot execute workflow on step \"" + config.StepName + "\" because the step is not a function step.");

                return true;
            }
            else
            {
                using (frmExecuteFunctionConfigure dlgConfig = new frmExecuteFunctionConfigure(Workflow))
                {
                    if (dlgConfig.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Only StepRenamed changes anything: the stored name is replaced when it exactly equals
        /// the old name, and Parameters is re-saved for every rename, even one that does not touch
        /// this line.
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            ExecuteFunctionConfig config = ExecuteFunctionConfig.GetConfig(Workflow.Parameters);

            switch (Change)
            {
                case ChangeType.StepRenamed:
                    if (config.StepName == Source.ToString())
                        config.StepName = Target.ToString();
                    Workflow.Parameters = config.SaveToBytes();
                    break;
                default:
                    break;
            }
        }

        #region MFFunctionReferences Members

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            ExecuteFunctionConfig config = ExecuteFunctionConfig.GetConfig(Workflow.Parameters);
            // Adds the single configured step name to the reference list.
            References.AddStep(config.StepName);
        }

        #endregion

        #region MFFunctionPeekConfigurationInterface Members

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            // A fresh configuration dialog is built for this line and handed to the capture
            // helper, whose bitmap is returned.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmExecuteFunctionConfigure(Workflow));
        }
        #endregion
    }
}
