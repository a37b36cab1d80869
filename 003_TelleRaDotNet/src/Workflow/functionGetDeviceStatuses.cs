using System.Web;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Security;
using System.Security.Principal;
using System.Management;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// Implements the Get Device Statuses workflow function
    /// </summary>
    public partial class functionGetDeviceStatuses : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Stores the icon
        /// </summary>
        private Bitmap icon = null;

        #region MFFunctionInterface Members

        /// <summary>
        /// Gets the name
        /// </summary>
        public string DisplayName
        {
            get
            {
                return "Get Device Statuses";
            }
        }

        /// <summary>
        /// Returns the summary of the workflow
        /// </summary>
        /// <returns></returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            GetDeviceStatusesConfig config = GetDeviceStatusesConfig.GetConfig(Workflow.Parameters);
            // The grid step is placed inside a {S:...} token instead of going through
            // MakeStepName; an empty step yields "{S:}".
            return "Get latest device statuses and put into {S:" + config.GridStep + "}";
        }

        /// <summary>
        /// Returns that this workflow supports button-based events
        /// </summary>
        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.ButtonWorkflow;
            }
        }

        /// <summary>
        /// ID of the UniqueFunctionID
        /// </summary>
        public string UniqueID
        {
            get
            {
                // Unlike the other IDs this one has no braces; it must match the stored FunctionID
                // exactly as written.
                return "E632742E-7F3E-4c29-96D1-E1B4E48E021F";
            }
        }

        /// <summary>
        /// Gets the icon
        /// </summary>
        public Bitmap Icon
        {
            get
            {
                try
                {
                    if (icon == null)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        icon = new Bitmap(assembly.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GetDeviceStatuses.png"));
                    }
                }
                catch { }
                return icon;
            }
        }

        /// <summary>
        /// Returns the category
        /// </summary>
        public string Category
        {
            get
            {
                return "Advanced";
            }
        }

        /// <summary>
        /// Returns the description
        /// </summary>
        public string Description
        {
            get
            {
                return "Populates a grid with the current device information reported by the servers.";
            }
        }

        /// <summary>
        /// Author
        /// </summary>
        public string Author
        {
            get
            {
                return "TelleRa";
            }
        }

        /// <summary>
        /// Configures the function
        /// </summary>
        /// <param name="Workflow">The target workflow</param>
        /// <param name="Validating">Whether or not this is a validation call or a configuration call</param>
        /// <returns>True if successful, false if the user cancelled</returns>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // The config is read before the branch, but only the validation path uses it; the
            // dialog loads its own copy from Workflow.
            GetDeviceStatusesConfig config = GetDeviceStatusesConfig.GetConfig(Workflow.Parameters);

            if (Validating)
            {
                //Confirm that the steps exist.
                if (config.GridStep == null || config.GridStep.Length == 0)
                {
                    throw new WorkflowValidationException("There is no grid step configured to receive the device status information",false);
                }
                else
                {
                    // ConfirmStepReference is expected to throw when the named step no longer
                    // exists.
                    AuthoringUtility.ConfirmStepReference(config.GridStep, Workflow.ParentTask, false);
                }
                return true;
            }
            
            using(frmGetDeviceStatuses frm = new frmGetDeviceStatuses(Workflow))
            {
                if(frm.ShowDialog() == DialogResult.Cancel)
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Auto corrects a reference change
        /// CHANGE TYPES: StepNameChanged  = Source = old step name, Target = new step name
        /// UpgradeParameters - can't be rolled back..
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            if (Change == ChangeType.StepRenamed)
            {
                GetDeviceStatusesConfig config = GetDeviceStatusesConfig.GetConfig(Workflow.Parameters);
                if (config.GridStep == Source.ToString())
                {
                    config.GridStep = Target.ToString();
                    // Parameters are saved only when the grid step actually changed.
                    Workflow.Parameters = config.SaveToBytes();
                }
            }
        }


        #endregion

        #region MFFunctionReferences Members

        /// <summary>
        /// Returns the step references available in the function
        /// </summary>
        /// <param name="Workflow"></param>
        /// <param name="References"></param>
        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            GetDeviceStatusesConfig config = GetDeviceStatusesConfig.GetConfig(Workflow.Parameters);
            // Empty names are skipped so that no blank step reference is recorded.
            if (config.GridStep != null && config.GridStep.Length > 0)
            {
                References.AddStep(config.GridStep);
            }
        }


        #endregion

        #region MFFunctionPeekConfigurationInterface Members

        /// <summary>
        /// Gets the bitmap image of the function configuration dialog window
        /// </summary>
        /// <param name="Workflow"></param>
        /// <returns></returns>
        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmGetDeviceStatuses(Workflow));
        }

        #endregion
    }
}
