/*
 * Provides authoring support for a workflow function that plays a sound. Execute always throws, so
 * only the PlaySoundConfig in Workflow.Parameters is handled here. PlayType selects the source: 0
 * a built-in sound chosen by BuiltInSoundType, 1 attached sound data, 2 the sound held in
 * SourceStep, and 3 a file-path form that is reported as unsupported and converted on upgrade.
 * Validation and GetReferences look at SourceStep only for type 2, but a step rename rewrites
 * SourceStep whatever the type.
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

namespace TelleRa.DotNet.Workflow
{
	public class functionPlaySound : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
	{
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
		{
			throw new System.NotSupportedException();
		}

		#region MFFunctionInterface Members

		private Bitmap icon;

		public string DisplayName {
			get {
				return "Play Sound";
			}
		}

		public string GetConfigSummary(LibraryWorkflow Workflow) {
			PlaySoundConfig cfg = PlaySoundConfig.GetConfig(Workflow.Parameters);
			// A PlayType outside 0 to 3 yields an empty summary.
			switch (cfg.PlayType) {
				case 2:
					return "Play the sound in step " + Utility.MakeStepName(cfg.SourceStep);
				case 3:
					return "Playing sounds from an existing file path is no longer supported.  Please update the workflow.";
				case 1:
					// The summary shows the attached file name and its size as formatted by
					// UI.BytesToText.
					return "Play the attached sound (" + cfg.SoundData.FullFileName + " - " + UI.BytesToText(cfg.SoundData.Length) + ")";
				case 0:
					string SoundName = "";
					// Values outside 0 to 3 display as "OK", the same as 0.
					switch (cfg.BuiltInSoundType) {
						case 0: SoundName = "OK"; break;
						case 1: SoundName = "Warning"; break;
						case 2: SoundName = "Question"; break;
						case 3: SoundName = "Exclamation"; break;
						default: SoundName = "OK"; break;
					}
					return "Play the \"" + SoundName + "\" built-in sound";
			}
			return "";
		}

		public WorkflowEventType SupportedEvent {
			get { return WorkflowEventType.Entering | WorkflowEventType.ExecutingMacro | WorkflowEventType.Initializing | WorkflowEventType.Waking; }
		}

		public string UniqueID {
			get { return "{86348625-6E60-4ace-B9F9-F384E102FA85}"; }
		}

		public Bitmap Icon {
			get {
				try {
					if (icon == null) icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.PlaySound.png"));
				}
				catch { }
				return icon;
			}
		}

		public string Category {
			get { return "Advanced"; }
		}

		public string Description {
			get { return "Play a sound."; }
		}

		public string Author {
			get { return "TelleRa"; }
		}

		public bool Configure(LibraryWorkflow Workflow, bool Validating) {
			if (Validating) {
				// VALIDATE HERE
				PlaySoundConfig cfg = PlaySoundConfig.GetConfig(Workflow.Parameters);

				// Only a step-sourced sound has a step to confirm.
				if (cfg.PlayType == 2)
					AuthoringUtility.ConfirmStepReference(cfg.SourceStep, Workflow.ParentTask, false);

				// This exception is raised only for attached sounds in apps with web layouts. The
				// other play types pass this check.
				if (Workflow.ParentTask.HasWebLayouts && cfg.PlayType == 1)
					throw new WorkflowValidationException("Sounds cannot be played directly from an attached sound file on the web-based clients.  The operation will do nothing on web-based clients.  Consider using one of the other sound playing methods for compatibility with web-based client.", true);

				return true; // returning false will cancel compiling of app
			} else {
				// CONFIGURE HERE
				using (frmPlaySoundConfigure cfg = new frmPlaySoundConfigure(Workflow)) {
					// Cancel returns false. Any other result keeps the configuration.
					if (System.Windows.Forms.DialogResult.Cancel == cfg.ShowDialog()) {
						return false;
					}
				}

				return true; // returning false will cancel the user interface
			}
		}

		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target) {
			if (Change == ChangeType.StepRenamed) {
				PlaySoundConfig cfg = PlaySoundConfig.GetConfig(Workflow.Parameters);
				// SourceStep is matched exactly and renamed whatever the PlayType. The parameters
				// are saved even when nothing matched.
				if (cfg.SourceStep == Source.ToString())
					cfg.SourceStep = Target.ToString();
				Workflow.Parameters = cfg.SaveToBytes();
			}
			if (Change == ChangeType.UpgradeParameters) {
				// In case someone was using the old filepath method, change to the Built-in sound type
				// This is ultimately done because the game filepath method was deprecated
				PlaySoundConfig cfg = PlaySoundConfig.GetConfig(Workflow.Parameters);
				// Type 3 becomes built-in sound 0, so the summary then reads Play the "OK"
				// built-in sound. Other types are re-saved as decoded.
				if (cfg.PlayType == 3) {
					cfg.PlayType = 0;
					cfg.BuiltInSoundType = 0;
				}
				Workflow.Parameters = cfg.SaveToBytes();
			}
		}

		#endregion

		#region MFFunctionReferences Members

		public void GetReferences(LibraryWorkflow Workflow, TaskReferences References) {
			PlaySoundConfig cfg = PlaySoundConfig.GetConfig(Workflow.Parameters);
			// Only PlayType 2 reports a step reference.
			if (cfg.PlayType == 2)
				References.AddStep(cfg.SourceStep);
		}

		#endregion

		#region MFFunctionPeekConfigurationInterface Members

		public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow) {
			// The configuration form is created only to capture its image for the preview.
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmPlaySoundConfigure(Workflow));
		}

		#endregion

	}
}
