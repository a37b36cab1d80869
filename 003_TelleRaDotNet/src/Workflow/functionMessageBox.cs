using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.ScreenDesign;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.DotNet.UserInterface;
using System.Reflection;
using System.Drawing;

namespace TelleRa.DotNet.Workflow {
	/// <summary>
	/// Workflow step that shows a popup with a title, a message, a button set and a target step for
	/// the answer.
	/// </summary>
	public class functionMessageBox : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface {
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo) {
			throw new System.NotSupportedException();
		}

		private Bitmap icon;

		#region MFFunctionInterface Members

		public string DisplayName {
			get {
				return "Popup Message";
			}
		}

		public string GetConfigSummary(LibraryWorkflow Workflow) {
			MessageBoxConfig Cfg = MessageBoxConfig.GetConfig(Workflow.Parameters);
			return "Display the message: \"" + Cfg.Message + "\"";
		}

		public WorkflowEventType SupportedEvent {
			get { return WorkflowEventType.Entering | WorkflowEventType.ExecutingMacro | WorkflowEventType.Initializing | WorkflowEventType.Waking; }
		}

		public string UniqueID {
			get { return "*MSG"; }
		}

		public Bitmap Icon {
			get {
				try {
					if (icon == null) icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.PopupMessage.png"));
				}
				catch { }
				return icon;
			}
		}

		public string Category {
			get { return "General"; }
		}

		public string Description {
			get { return "Displays a popup message to the user."; }
		}

		public string Author {
			get { return "TelleRa"; }
		}

		public bool Configure(LibraryWorkflow Workflow, bool Validating) {
			// Configure function
			if (Validating) {
				MessageBoxConfig cfg = MessageBoxConfig.GetConfig(Workflow.Parameters);

				// Target step is not guaranteed to exist, not checking it here.
				AuthoringUtility.ConfirmStepReferences(cfg.Message, Workflow.ParentTask, true);
				
				// MessageBox on Web with buttons lead to a deadend
				if (cfg.Buttons != PromptButtonType.OK && Workflow.ParentTask.HasWebLayouts)
					throw new WorkflowValidationException("The Popup Message workflow function cannot prompt for an interactive answer on web-based clients.  The default answer will be assumed when running this workflow configuration on web-based clients.\r\n\r\nTo interact with the user in a web-compatible way, it is recommended that you create an secondary app to request the answer from the user and return back to the parent with the answer.  This methodology will allow interactive prompting on all target devices.", true);
				
				return true; // returning false will cancel compiling of app
			} else {
				// Launch configure dialog
				using (frmMessageBoxConfigure cfg = new frmMessageBoxConfigure(Workflow)) {
					System.Windows.Forms.DialogResult dr = cfg.ShowDialog();
					if (dr == System.Windows.Forms.DialogResult.Cancel) return false;
				}
				return true; // returning false will cancel the user interface
			}
		}

		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target) {
			if (Change == ChangeType.StepRenamed) {
				MessageBoxConfig cfg = MessageBoxConfig.GetConfig(Workflow.Parameters);
				// TargetStep holds a bare step name, so it is compared directly. Message may embed
				// references and is rewritten through UpdateStepReferences. Title is rewritten
				// the same way, as GetReferences reports the references inside it.
				cfg.Message = AuthoringUtility.UpdateStepReferences(cfg.Message, Source.ToString(), Target.ToString());
				cfg.Title = AuthoringUtility.UpdateStepReferences(cfg.Title, Source.ToString(), Target.ToString());
				if (cfg.TargetStep == Source.ToString())
					cfg.TargetStep = Target.ToString();
				Workflow.Parameters = cfg.SaveToBytes();
			}

			// UPGRADING WORKFLOW CONFIGURATIONS
			if (Change == ChangeType.UpgradeParameters) {
				// NOTE: THIS LINE IS INSERTED HERE TO FORCE THE SAVING OF NEW WORKFLOW SETTINGS
				// Workflow settings (such as new settings added in the latest version) are forcefully upgraded here
				MessageBoxConfig cfg = MessageBoxConfig.GetConfig(Workflow.Parameters);
				// Loading the config and saving it straight back stores any newly added settings
				// with their defaults in the workflow.
				Workflow.Parameters = cfg.SaveToBytes();
			}
		}

		#endregion

		#region MFFunctionReferences Members

		public void GetReferences(LibraryWorkflow Workflow, TaskReferences References) {
			MessageBoxConfig cfg = MessageBoxConfig.GetConfig(Workflow.Parameters);
			References.AddSteps(Utility.GetStepReferences(cfg.Message));
			// TargetStep is added even when it is empty.
			References.AddStep(cfg.TargetStep);
			References.AddSteps(Utility.GetStepReferences(cfg.Title));
		}

		#endregion

		#region MFFunctionPeekConfigurationInterface Members

		public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow) {
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmMessageBoxConfigure(Workflow));
		}

		#endregion

	}
}
