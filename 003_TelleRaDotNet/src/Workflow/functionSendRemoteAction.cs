/*
 * Defines a workflow function that sends a message or remote action to target users. It provides
 * catalog metadata, an authoring dialog and upkeep of step references. Each authoring method reads
 * its settings from Workflow.Parameters through SendRemoteActionConfig.GetConfig and works only
 * with the Body and To fields. AutoCorrect is the only method that writes the settings back, using
 * SaveToBytes. Execute throws NotSupportedException on every call.
 */
using System;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Workflow
{
    public class functionSendRemoteAction : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        /// <summary>
        /// Cached icon image, loaded on the first access to Icon.
        /// </summary>
        System.Drawing.Bitmap icon;

        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        public string DisplayName
        {
            get { return "Send Message or Action"; }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            SendRemoteActionConfig config = SendRemoteActionConfig.GetConfig(Workflow.Parameters);

            string target = config.To;
            string summary = "";
            // Instant messages show the message text in the summary. Every other action type shows
            // its display name in lower case. For example, a display name of "Restart" sent to
            // target X gives: Perform "restart" remote action on user X.
            if(config.ActionType == TelleRa.DotNet.DeviceMonitor.ActionType.InstantMessage)
                summary = "Send to " + target + " the message: " + config.Body;
            else
                summary = "Perform \"" + EnumDescription<TelleRa.DotNet.DeviceMonitor.ActionType>.GetDisplayName( config.ActionType).ToLower() + "\" remote action on user " + target;

            return summary;
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.IOStart; }
        }

        public string UniqueID
        {
            get { return "{E8D97AF2-1BFD-4691-901F-A1A7A502707A}}"; }
        }

        public System.Drawing.Bitmap Icon
        {
            get
            {
                try
                {
                    // A failed load is swallowed and leaves icon null, so the next access tries
                    // again and callers may receive null.
                    if (icon == null)
                    {
                        icon = new System.Drawing.Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.SendMessage.png"));
                    }
                }
                catch
                {
                }
                return icon;
            }
        }

        public string Category
        {
            get { return "Advanced"; }
        }

        public string Description
        {
            get { return "Send the target user(s) a message or action."; }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            SendRemoteActionConfig parameters = SendRemoteActionConfig.GetConfig(Workflow.Parameters);

            // When validating, the method only checks that step references in Body and To belong
            // to the parent task, and it shows no dialog.
            if (Validating)
            {
                // Confirm valid step references
                AuthoringUtility.ConfirmStepReferences(
                    parameters.Body, Workflow.ParentTask, true);
                AuthoringUtility.ConfirmStepReferences(
                    parameters.To, Workflow.ParentTask, true);

                return true;
            }

            using (frmSendRemoteAction configurer =
                new frmSendRemoteAction(Workflow, parameters))
            {
                // Any dialog result other than Cancel counts as accepted.
                DialogResult result = configurer.ShowDialog();

                if (result == DialogResult.Cancel)
                {
                    return false;
                }

                return true;
            }
        }

        public void AutoCorrect(
            ChangeType Change,
            LibraryWorkflow Workflow,
            object Source,
            object Target)
        {
            // Any other kind of change leaves the stored parameters untouched.
            if (Change != ChangeType.StepRenamed &&
                Change != ChangeType.StepDeleted)
                return;

            SendRemoteActionConfig parameters =
                SendRemoteActionConfig.GetConfig(Workflow.Parameters);

            // A deleted step rewrites nothing, but the parameters are still serialized again
            // below, just as after a rename.
            if (Change == ChangeType.StepRenamed)
            {
                parameters.Body = AuthoringUtility.UpdateStepReferences(
                    parameters.Body, Source.ToString(), Target.ToString());

                parameters.To = AuthoringUtility.UpdateStepReferences(
                    parameters.To, Source.ToString(), Target.ToString());
            }

            Workflow.Parameters = parameters.SaveToBytes();
        }

        public void GetReferences(
            LibraryWorkflow Workflow,
            TaskReferences References)
        {
            SendRemoteActionConfig parameters =
                SendRemoteActionConfig.GetConfig(Workflow.Parameters);

            // Only Body and To are scanned, which are the same fields that Configure validates and
            // AutoCorrect rewrites.
            References.AddSteps(
                Utility.GetStepReferences(parameters.Body));

            References.AddSteps(
                Utility.GetStepReferences(parameters.To));
        }

        public System.Drawing.Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            // The dialog is built from the configuration read from Workflow.Parameters, so the
            // captured image shows the saved settings.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmSendRemoteAction(Workflow, SendRemoteActionConfig.GetConfig(Workflow.Parameters)));
        }
    }
}
