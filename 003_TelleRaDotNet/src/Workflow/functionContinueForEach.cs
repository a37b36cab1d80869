/*
 * Describes the authoring-side entry for a workflow function that moves on to the next row of an
 * enclosing grid loop. It stores no parameters. Its only real logic is in Configure. During
 * validation, Configure scans the sibling workflows backwards from this one to prove that it sits
 * inside a matching loop. Outside validation it accepts without showing any dialog.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionContinueForEach : MFFunctionInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // Running the function is not handled here; calling Execute always throws
            // NotSupportedException.
            throw new System.NotSupportedException();
        }

        private Bitmap icon = null;

        public string DisplayName { get { return "Continue To Next Row"; } }

        public string GetConfigSummary(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            return "Continue to next row of For Each Grid Row operation";
        }
        public WorkflowEventType SupportedEvent { get { return WorkflowEventType.NetworkIDChange; } }

        public string UniqueID { get { return "*CFR"; } }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Loads the embedded PNG once and caches it; if loading throws, the error is
                    // swallowed, null is returned and the next get tries again.
                    if (icon == null)
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GridContinueForEach.png"));
                }
                catch { }
                return icon;
            }
        }
        public string Category { get { return "Multi-Value Grid"; } }

        public string Description { get { return "Continues back to the previous For Each Grid Row function"; } }

        public string Author { get { return "TelleRa"; } }

        public bool Configure(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, bool Validating)
        {
            if (Validating)
            {
                TelleRa.DotNet.Authoring.LibraryWorkflowCollection Workflows = Workflow.Parent;

                // Stays -1 if the workflow is not found in its parent collection, so the backward
                // scan below never runs and validation throws.
                int workflowIndex = -1;
                for (int j = 0; j < Workflows.Count; j++)
                {
                    if (Workflows[j] == Workflow)
                    {
                        workflowIndex = j;
                        break;
                    }
                }

                // Walking backwards, each *GFR ID raises the count and each *FOR ID lowers it, and
                // reaching 0 returns true. Example: for [*FOR, *FOR, *GFR, this] the count goes 1,
                // 2 at *GFR, 1, then 0 at index 0, so validation passes.
                int nestCount = 1;

                // The scan starts at this workflow's own index, but its *CFR ID matches neither
                // test, so it leaves the count unchanged.
                for (int k = workflowIndex; k >= 0; k--)
                {
                    string functionID = Workflows[k].FunctionID;
                    if (functionID == "*FOR")
                    {
                        nestCount = nestCount - 1;
                    }
                    else if (functionID == "*GFR")
                    {
                        nestCount = nestCount + 1;
                    }

                    if (nestCount == 0)
                    {
                        return true;
                    }
                }
                throw new WorkflowValidationException("The Continue To Next Row function is not inside a For Each Grid Row operation.", false);
            }

            return true;
        }

        /// <summary>
        /// Left empty, so renames and deletions never touch this workflow's parameters.
        /// </summary>
        public void AutoCorrect(ChangeType Change, TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, object Source, object Target)
        {
        }
    }
}
