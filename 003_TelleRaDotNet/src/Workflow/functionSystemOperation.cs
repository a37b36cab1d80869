using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Drawing;

using TelleRa.DotNet;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Struct;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.AppRuntime;

using MicroObject__KO;

namespace TelleRa.DotNet.Workflow
{
    public class functionSystemOperation : MFFunctionInterface, MFFunctionPeekConfigurationInterface
    {

        #region "MFFunction Interface"

        private Bitmap icon = null;

        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
#if(__SHARED_WORKFLOW_CODE)
#error "Cannot implement workflow function with -D:__SHARED_WORKFLOW_CODE"
            return WorkflowOperation.Continue;
#else
            throw new NotSupportedException();
#endif
        }

        public string DisplayName
        {
            get
            {
                return "System Operation";
            }
        }


        /// <summary>
        ///     This method will return a text summary of the Function
        /// </summary>
        /// <param name="Workflow">The workflow holding the configuration data</param>
        /// <returns>A text summary of the Function</returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            SystemOperationConfig Config = SystemOperationConfig.GetConfig(Workflow.Parameters);
            switch (Config.OperationType)
            {
                case SystemOperationType.SyncGetChanges:
                    return "Get and process changes from server";
                case SystemOperationType.SyncResults:
                    return "Sync results is no longer supported.  Please open the configuration and update it.";
                case SystemOperationType.SyncApplyUpdates:
                    return "Applying system updates is no longer supported.  Please open the configuration and update it.";
                case SystemOperationType.Logoff:
                    return "Logoff user";
                case SystemOperationType.Exit:
                    return "Logoff and exit TelleRa client";
                case SystemOperationType.CompactDatabase:
                    return "Compact database (Thick clients only)";
                case SystemOperationType.ShowMessaging:
                    return "Show the TelleRa Messenger";
                default:
                    return "System Operation";
            }
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.OnKnockoutChange | WorkflowEventType.OnContainerActionIconClick | WorkflowEventType.OnReceiveWakeUpNotification;
            }
        }

        public string UniqueID
        {
            get
            {
                return "{3C6CF31D-B630-4b0c-B71D-8E7FBD7B1A36}";
            }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    if ((icon == null))
                    {
                        icon = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Built_In_Functions.Icons.SystemOperation.png"));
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
            get
            {
                return "General";
            }
        }

        public string Description
        {
            get
            {
                return "Performs a system operation.";
            }
        }

        public string Author
        {
            get
            {
                return "TelleRa";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            SystemOperationConfig Config = SystemOperationConfig.GetConfig(Workflow.Parameters);
            if (Validating)
            {
                if (Workflow.ParentTask.HasWebLayouts)
                {
                    if (Config.OperationType == SystemOperationType.CompactDatabase)
                    {
                        throw new WorkflowValidationException("The compact database system operation is not applicable to web-based clients.  This workflow line will be ignored on web-based clients.", true);
                    }
                    else if (Config.OperationType == SystemOperationType.ShowMessaging)
                    {
                        throw new WorkflowValidationException("The web-based clients do not support an interactive messenger.  This workflow line will be ignored on web-based client.", true);
                    }
                }

                return true;
            }
            else
            {
                using (var F = new frmSystemOperationConfigure(Workflow))
                {
                    // show the dialog...

                    if (F.ShowDialog() == DialogResult.Cancel)
                    {
                        return false;
                    }

                }
            }

            return true;
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            // no action
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmSystemOperationConfigure(Workflow));
        }

        #endregion

    }
}
