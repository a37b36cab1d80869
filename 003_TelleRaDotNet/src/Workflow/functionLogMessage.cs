/*
 * Provides authoring support for a workflow function that writes a message to the logs or, when
 * Fail is set, raises a failure carrying that message. Execute always throws, so only the
 * LogMessageConfig in Workflow.Parameters is handled here. The message text may embed step
 * references. Validation confirms them, AutoCorrect rewrites them when a step is renamed, and
 * GetReferences reports them, all working on the same Message field.
 */
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.ScreenDesign;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.DotNet.UserInterface;
using System.Reflection;
using System.Drawing;
using TelleRa.DotNet.SourceControl;

namespace TelleRa.DotNet.Workflow {
	public class functionLogMessage : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface {
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo) {
			throw new System.NotSupportedException();
		}

		private Bitmap icon;

		#region MFFunctionInterface Members

		public string DisplayName {
			get {
				return "Log Message";
			}
		}

		public string GetConfigSummary(LibraryWorkflow Workflow) {
			LogMessageConfig Cfg = LogMessageConfig.GetConfig(Workflow.Parameters);
			// Fail changes the summary wording. For example, Message "Done" gives Generate failure
			// with message "Done" instead of Log message "Done".
			if (Cfg.Fail)
				return "Generate failure with message \"" + Cfg.Message + "\"";
			return "Log message \"" + Cfg.Message + "\"";
		}

		public WorkflowEventType SupportedEvent {
			get { return WorkflowEventType.Exiting; }
		}

		public string UniqueID {
			get { return "MF_LOGMSG"; }
		}


		public Bitmap Icon {
			get {
				try {
					if (icon == null) icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.LogMessage.png"));
				}
				catch { }
				return icon;
			}
		}

		public string Category {
			get { return "General"; }
		}

		public string Description {
			get { return "Allows for the user to write to the logs and/or optionally fail the workflow."; }
		}

		public string Author {
			get { return "TelleRa"; }
		}

		public bool Configure(LibraryWorkflow Workflow, bool Validating) {
			// Configure function
			LogMessageConfig Cfg = LogMessageConfig.GetConfig(Workflow.Parameters);
			if (Validating) {
				AuthoringUtility.ConfirmStepReferences(Cfg.Message, Workflow.ParentTask, true);
				return true;
			} else {
				// Launch configure dialog
				using (frmLogMessage cfg = new frmLogMessage(Workflow, Cfg)) {
					// Any result other than OK returns false, not only Cancel.
					if (cfg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
						return true; // configured successfully
					}
				}
				return false;
			}
		}

		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target) {
			// Handle step renaming
			LogMessageConfig Cfg = LogMessageConfig.GetConfig(Workflow.Parameters);
			if (Change == ChangeType.StepRenamed) {
				// Other change types leave the parameters unchanged and unsaved.
				Cfg.Message = AuthoringUtility.UpdateStepReferences(Cfg.Message, Source.ToString(), Target.ToString());

				// Save config
				Workflow.Parameters = Cfg.SaveToBytes();
			}
		}

		#endregion

		#region MFFunctionReferences Members

		public void GetReferences(LibraryWorkflow Workflow, TaskReferences References) {
			LogMessageConfig cfg = LogMessageConfig.GetConfig(Workflow.Parameters);
			References.AddSteps(Utility.GetStepReferences(cfg.Message));
		}

		#endregion

		#region MFFunctionPeekConfigurationInterface

		public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow) {
			// A separately decoded config is passed so the preview form shows the stored settings.
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmLogMessage(Workflow, LogMessageConfig.GetConfig(Workflow.Parameters)));
		}


		#endregion

	}
}
