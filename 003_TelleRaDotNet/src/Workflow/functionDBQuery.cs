/*
 * Describes the authoring-side entry for a database query workflow function. Its settings are read
 * from Workflow.Parameters through DBQueryConfig.GetConfig: SQL text, a remote flag, a return type
 * and the step names that receive results. Validation requires destination steps whenever
 * ReturnType is non-zero. It also confirms that every listed step, and every step referenced
 * inside the SQL, still exists. AutoCorrect keeps those names current on step renames, and
 * GetReferences reports both sources of step names.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;

using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionDBQuery : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // Execution is not handled here; the call always throws.
            throw new System.NotSupportedException();
        }

        private Bitmap icon = null;

        public string DisplayName { get { return "Database Query"; } }

        public string GetConfigSummary(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            DBQueryConfig config = DBQueryConfig.GetConfig(Workflow.Parameters);
            // The prefix marks a query run on the server. Example: RemoteQuery true with SELECT *
            // FROM T gives "Execute on server: SELECT * FROM T".
            return (config.RemoteQuery ? "Execute on server: " : "") + config.SQLStatement;
        }
        public WorkflowEventType SupportedEvent { get { return WorkflowEventType.NetworkIDChange; } }

        public string UniqueID { get { return "*DBQ"; } }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Cached after the first successful load; a failed load is swallowed, returns
                    // null and is retried on the next get.
                    if (icon == null)
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.Query DB.png"));
                }
                catch { }
                return icon;
            }
        }
        public string Category { get { return "Enterprise Data"; } }

        public string Description { get { return "Executes a database query and potentialy return the returned results to some steps."; } }

        public string Author { get { return "TelleRa"; } }

        public bool Configure(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, bool Validating)
        {
            DBQueryConfig config = DBQueryConfig.GetConfig(Workflow.Parameters);
            DotNet.Authoring.LibraryTask task = Workflow.ParentTask;
            if (Validating)
            {
                List<string> stepNames = config.StepNames;
                // A ReturnType of 0 may have no destination steps, but any other value needs at
                // least one.
                if (config.ReturnType != 0 && stepNames.Count == 0)
                    throw new WorkflowValidationException("There are no valid steps to put a returned record or value into.", false);

                for (int i = 0; i < stepNames.Count; i++)
                {
                    if (!task.LibrarySteps.HasStepName(stepNames[i]))
                        throw new WorkflowValidationException("The step name \"" + stepNames[i] + "\" is no longer on this app.", false);
                }

                // Step references embedded in the SQL text are checked as well as the explicit
                // step list.
                DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(config.SQLStatement, Workflow.ParentTask, true);

                return true;
            }

            using (frmDBQueryConfigure f = new frmDBQueryConfigure(Workflow))
                if (DialogResult.Cancel == f.ShowDialog())
                    return false;

            return true;
        }

        public void AutoCorrect(ChangeType Change, TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, object Source, object Target)
        {
            // Deletions pass this guard but match no branch below, so they leave Parameters
            // unchanged.
            if (Change != ChangeType.StepRenamed && Change != ChangeType.StepDeleted)
                return;
            DBQueryConfig config = DBQueryConfig.GetConfig(Workflow.Parameters);
            if (Change == ChangeType.StepRenamed)
            {
                List<string> names = config.StepNames;
                for (int i = 0; i < names.Count; i++)
                {
                    // The break stops after the first match, so a later duplicate of the old name
                    // keeps it.
                    if (names[i] == Source.ToString())
                    {
                        names[i] = Target.ToString();
                        break;
                    }
                }
                // The edited list is set back on the config before the SQL text is updated and
                // everything is serialised.
                config.StepNames = names;
                config.SQLStatement = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(config.SQLStatement, Source.ToString(), Target.ToString());
                Workflow.Parameters = config.SaveToBytes();
            }
        }

        public void GetReferences(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, TelleRa.DotNet.Authoring.TaskReferences References)
        {
            DBQueryConfig config = DBQueryConfig.GetConfig(Workflow.Parameters);
            // Reports steps named inside the SQL, followed by the explicit destination steps.
            References.AddSteps(TelleRa.DotNet.Utility.GetStepReferences(config.SQLStatement));
            References.AddSteps(config.StepNames.ToArray());
        }

        public Bitmap GetConfigDialogSnapshot(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            // Builds a fresh configuration form for the workflow and hands it to the capture
            // helper to produce the preview image.
            return TelleRa.DotNet.Authoring.AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmDBQueryConfigure(Workflow));
        }
    }
}
