/*
 * Describes the authoring-side entry for a workflow function that turns a print layout into a PDF.
 * It is tied to the TaskComplete event rather than NetworkIDChange. Its settings are read from
 * Workflow.Parameters through CreatePdfConfig.GetConfig: a target step name, a layout name, and
 * file name and password texts that may embed step references. Validation checks each of these
 * against the parent task. AutoCorrect rewrites them when a step or print layout is renamed, and
 * GetReferences reports every step they mention.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

using TelleRa.Workflow;
using TelleRa.ScreenDesign;
using TelleRa.DotNet.ScreenDesign;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionCreatePdf : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // Execution is not handled here; the call always throws.
            throw new NotSupportedException();
        }

        private Bitmap icon = null;

        public string DisplayName { get { return "Create PDF"; } }

        public string GetConfigSummary(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            CreatePdfConfig pdfConfig = CreatePdfConfig.GetConfig(Workflow.Parameters);

            // The secured label needs both passwords to be non-null and non-empty; one password
            // alone leaves the label blank.
            string securedPdfLabel = "";
            if (pdfConfig.OwnerPassword != null && pdfConfig.OwnerPassword.Length > 0 && pdfConfig.UserPassword != null && pdfConfig.UserPassword.Length > 0)
                securedPdfLabel = "secured ";

            // With KeepOpen set, the summary names only the layout; otherwise it also names the
            // step. Example: layout Invoice, step Doc, both passwords set and KeepOpen false gives
            // "Create a finished secured PDF from "Invoice" and put it into step {S:Doc}".
            if (pdfConfig.KeepOpen)
            {
                return "Start or continue making a " + securedPdfLabel + "PDF from \"" + pdfConfig.PrintLayoutName + "\"";
            }

            return "Create a finished " + securedPdfLabel + "PDF from \"" + pdfConfig.PrintLayoutName + "\" and put it into step {S:" + pdfConfig.StepName + "}";
        }
        public WorkflowEventType SupportedEvent { get { return WorkflowEventType.TaskComplete; } }

        public string UniqueID { get { return "{9E5B9EBD-C268-475c-A84E-F7DA70650E60}"; } }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Cached after the first successful load; a failed load is swallowed, returns
                    // null and is retried on the next get.
                    if (icon == null)
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.CreatePDF.png"));
                }
                catch { }
                return icon;
            }
        }
        public string Category { get { return "Advanced"; } }

        public string Description { get { return "This workflow creates a new pdf file from a print layout and puts the pdf file into a file attachment step."; } }

        public string Author { get { return "TelleRa"; } }

        public bool Configure(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, bool Validating)
        {
            CreatePdfConfig createPdfConfig = CreatePdfConfig.GetConfig(Workflow.Parameters);

            if (Validating)
            {
                // The target step is required whatever KeepOpen says, and an empty name fails
                // before any lookup.
                if (createPdfConfig.StepName.Length == 0 || !Workflow.ParentTask.LibrarySteps.HasStepName(createPdfConfig.StepName))
                    throw new Exception("The step the generated PDF should go into (\"" + createPdfConfig.StepName + "\") is no longer part of the app.");

                // Each of these three texts may contain step references, and every one is checked
                // against the parent task.
                TelleRa.DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(createPdfConfig.FileName, Workflow.ParentTask, true);
                TelleRa.DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(createPdfConfig.UserPassword, Workflow.ParentTask, true);
                TelleRa.DotNet.Authoring.AuthoringUtility.ConfirmStepReferences(createPdfConfig.OwnerPassword, Workflow.ParentTask, true);

                // The layout check only runs when the task has screen layout data; without it,
                // validation passes on the step checks alone.
                if (Workflow.ParentTask.ScreenLayout != null)
                {
                    TelleRa.DotNet.ScreenDesign.MFScreenLayoutCollection screenLayouts = TelleRa.DotNet.ScreenDesign.MFScreenLayoutCollection.LoadFromBytes(Workflow.ParentTask.ScreenLayout);
                    uint screenLayoutCount = screenLayouts.Count;
                    bool foundScreenLayout = false;
                    for (uint i = 0; i < screenLayoutCount; i++)
                    {
                        // A match needs both the name and a Print target device, so a screen
                        // layout with the same name does not satisfy it.
                        if (screenLayouts[i].Name == createPdfConfig.PrintLayoutName && screenLayouts[i].TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Print)
                        {
                            foundScreenLayout = true;
                            break;
                        }
                    }
                    if (!foundScreenLayout)
                            throw new Exception("The printer layout to generate a PDF from no longer exists.");
                }
                return true;
            }

            using (frmCreatePdfConfigure configurePdfForm = new frmCreatePdfConfigure(Workflow))
            {
                if (configurePdfForm.ShowDialog() == DialogResult.Cancel)
                    return false;
            }
            return true;
        }

        public void AutoCorrect(ChangeType Change, TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, object Source, object Target)
        {
            // Only step renames and print layout renames are handled; any other change leaves
            // Parameters untouched.
            if (Change == ChangeType.StepRenamed)
            {
                CreatePdfConfig createPdfConfig = CreatePdfConfig.GetConfig(Workflow.Parameters);

                // The target step is matched by exact name, while the three texts have their
                // embedded references rewritten by UpdateStepReferences. The config is saved even
                // when nothing matched.
                if (createPdfConfig.StepName == Source.ToString())
                    createPdfConfig.StepName = Target.ToString();

                createPdfConfig.FileName = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(createPdfConfig.FileName, Source.ToString(), Target.ToString());
                createPdfConfig.UserPassword = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(createPdfConfig.UserPassword, Source.ToString(), Target.ToString());
                createPdfConfig.OwnerPassword = TelleRa.DotNet.Authoring.AuthoringUtility.UpdateStepReferences(createPdfConfig.OwnerPassword, Source.ToString(), Target.ToString());

                Workflow.Parameters = createPdfConfig.SaveToBytes();
            }
            else if (Change == ChangeType.UIPrintLayoutNameChanged)
            {
                CreatePdfConfig createPdfConfig = CreatePdfConfig.GetConfig(Workflow.Parameters);

                // Parameters are rewritten only when the stored layout name equals the old one.
                if (createPdfConfig.PrintLayoutName == Source.ToString())
                {
                    createPdfConfig.PrintLayoutName = Target.ToString();
                    Workflow.Parameters = createPdfConfig.SaveToBytes();
                }
            }
        }

        public void GetReferences(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, TelleRa.DotNet.Authoring.TaskReferences References)
        {
            CreatePdfConfig createPdfConfig = CreatePdfConfig.GetConfig(Workflow.Parameters);
            // Added even when empty, whereas the texts contribute only the references
            // GetStepReferences finds in them.
            References.AddStep(createPdfConfig.StepName);
            References.AddSteps(TelleRa.DotNet.Utility.GetStepReferences(createPdfConfig.FileName));
            References.AddSteps(TelleRa.DotNet.Utility.GetStepReferences(createPdfConfig.UserPassword));
            References.AddSteps(TelleRa.DotNet.Utility.GetStepReferences(createPdfConfig.OwnerPassword));
        }

        public Bitmap GetConfigDialogSnapshot(TelleRa.DotNet.Authoring.LibraryWorkflow Workflow)
        {
            // Builds a fresh configuration form for the workflow and hands it to the capture
            // helper to produce the preview image.
            return TelleRa.DotNet.Authoring.AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmCreatePdfConfigure(Workflow));
        }
    }
}
