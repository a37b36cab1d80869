/*
 * Provides authoring support for a workflow function that launches an external program on Windows,
 * iOS or Android. Execute always throws, so the class only summarises, validates, configures,
 * rewrites and reports references for the LaunchExternalAppConfig in Workflow.Parameters. Each
 * platform has an app path and a parameter string, and Configure, AutoCorrect and GetReferences
 * all skip a platform whose path is empty. Validation, renaming and reference reporting therefore
 * cover the same embedded step references in paths and arguments, plus the separate exit-code step
 * name.
 */
using System;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.DeviceMonitor;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.UserInterface;
using System.Reflection;
using System.Drawing;

namespace TelleRa.DotNet.Workflow {
	public class functionLaunchExternalApp: MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface {
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo) {
			throw new NotSupportedException();
		}

		private Bitmap icon;

		#region MFFunctionInterface Members

		public string DisplayName {
			get {
				return "Launch External App";
			}
		}

		public string GetConfigSummary(LibraryWorkflow Workflow) {
			LaunchExternalAppConfig LaunchConfig = LaunchExternalAppConfig.GetConfig(Workflow.Parameters);
			// The label is built from the platforms that have a path. For example, Windows "a.exe"
			// and Android "b" with AndroidWaitForReply set give "Launch external app a.exe on
			// Windows, b on Android and wait for reply". With no path configured the result ends
			// in a trailing space.
			string SummaryLabel = "";

			if (LaunchConfig.GetAppPathForPlatform(Platform.Windows).Length > 0)
				SummaryLabel += LaunchConfig.GetAppPathForPlatform(Platform.Windows) + " on Windows";

			if (LaunchConfig.GetAppPathForPlatform(Platform.iOS).Length > 0) {
				// A comma separator is added only when an earlier platform has already written
				// text.
				if (SummaryLabel.Length > 0) SummaryLabel += ", ";
				SummaryLabel += LaunchConfig.GetAppPathForPlatform(Platform.iOS) + " on iOS";
			}

			if (LaunchConfig.GetAppPathForPlatform(Platform.Android).Length > 0) {
				if (SummaryLabel.Length > 0) SummaryLabel += ", ";
				SummaryLabel += LaunchConfig.GetAppPathForPlatform(Platform.Android) + " on Android";

				// add a hint that we will wait for a reply
				if(LaunchConfig.AndroidWaitForReply)
					SummaryLabel += " and wait for reply";
			}

			return "Launch external app " + SummaryLabel;
		}
		
		public WorkflowEventType SupportedEvent {
			get { return WorkflowEventType.Exiting; }
		}

		public string UniqueID {
			get { return "*LEA"; }
		}

		public Bitmap Icon {
			get {
				try {
					if (icon == null) icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.LaunchExternalApp.png"));
				}
				catch { }
				return icon;
			}
		}

		public string Category {
			get { return "Advanced"; }
		}

		public string Description {
			get { return "Launches an external application on the host operating system."; }
		}

		public string Author {
			get { return "TelleRa"; }
		}

		public bool Configure(LibraryWorkflow Workflow, bool Validating) {
			// Configure function
			if (Validating) {
				// perform validation tasks
				LaunchExternalAppConfig c = LaunchExternalAppConfig.GetConfig(Workflow.Parameters);

				// check the exit code step
				if (c.ApplicationExitCodeStep.Length > 0) {
					// An empty exit-code step means no step is used. A name that is set must match
					// an existing step of the parent app.
					if (!Workflow.ParentTask.LibrarySteps.HasStepName(c.ApplicationExitCodeStep))
						throw new WorkflowValidationException("The step \"" + c.ApplicationExitCodeStep + "\" to return the exist code in to is not present.", false);
				}

				Platform[] pl = new Platform[] { Platform.Windows, Platform.iOS, Platform.Android };

				foreach (Platform cp in pl) {
					// Parameters are checked only for platforms that have a path, so arguments
					// left on a platform without a path are not validated.
					if (c.GetAppPathForPlatform(cp).Length > 0) {
						AuthoringUtility.ConfirmStepReferences(c.GetAppPathForPlatform(cp), Workflow.ParentTask, true);
						AuthoringUtility.ConfirmStepReferences(c.GetAppParametersForPlatform(cp), Workflow.ParentTask, true);
					}
				}

				// Apps with web layouts get this exception unless the workflow type is CurrentApp.
				if (Workflow.ParentTask.HasWebLayouts && Workflow.WorkflowType != WorkflowEventType.CurrentApp)
					throw new WorkflowValidationException("Launching external application is not allowed in a browser-based environment.  This function will do nothing on these environments.", true);
				
				return true; // returning false will cancel compiling of app
			} else {
				// launch configuration dialog
				using (frmLaunchExternalAppConfigure ConfigureDialog = new frmLaunchExternalAppConfigure(Workflow)) {
					// Only Cancel rejects the edit. The dialog is disposed before either result is
					// returned.
					if(ConfigureDialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
						return false;
				}
				return true; // returning false will cancel the user interface
			}
		}

		/// <summary>
		/// Only StepRenamed changes anything. Every other change type leaves the parameters
		/// untouched and unsaved.
		/// </summary>
		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target) {
			// step renamed
			Platform[] pl = new Platform[] { Platform.Windows, Platform.iOS, Platform.Android };

			if (Change == ChangeType.StepRenamed) {
				LaunchExternalAppConfig c = LaunchExternalAppConfig.GetConfig(Workflow.Parameters);
				// The exit-code step is a bare name and is matched exactly. Paths and arguments
				// can embed references, so they are rewritten through UpdateStepReferences.
				if (c.ApplicationExitCodeStep == Source.ToString())
					c.ApplicationExitCodeStep = Target.ToString();

				String newPath;
				String newArguments;

				foreach (Platform cp in pl) {
					// Platforms without a path are skipped, so their stored arguments keep any old
					// step name.
					if (c.GetAppPathForPlatform(cp).Length > 0) {
						newPath = c.GetAppPathForPlatform(cp);
						newArguments = c.GetAppParametersForPlatform(cp);

						c.UpdateLaunchAppEntry(cp, AuthoringUtility.UpdateStepReferences(newPath, Source.ToString(), Target.ToString()),
							AuthoringUtility.UpdateStepReferences(newArguments, Source.ToString(), Target.ToString()));
					}
				}

				// The parameters are saved after every rename, even when nothing matched.
				Workflow.Parameters = c.SaveToBytes();
			}
		}

		#endregion

		#region MFFunctionReferences Members

		public void GetReferences(LibraryWorkflow Workflow, TaskReferences References) {
			LaunchExternalAppConfig c = LaunchExternalAppConfig.GetConfig(Workflow.Parameters);

			// The exit-code step is reported only when it is set. Step references in paths and
			// arguments are extracted from their text, but only for platforms that have a path.
			if (c.ApplicationExitCodeStep.Length > 0)
				References.AddStep(c.ApplicationExitCodeStep);

			Platform[] pl = new Platform[] { Platform.Windows, Platform.iOS, Platform.Android };

			foreach (Platform cp in pl) {
				if (c.GetAppPathForPlatform(cp).Length > 0) {
					string[] delayedWriteSteps = Utility.GetStepReferences(c.GetAppPathForPlatform(cp));
					string[] delayedWriteSteps2 = Utility.GetStepReferences(c.GetAppParametersForPlatform(cp));
					References.AddSteps(delayedWriteSteps);
					References.AddSteps(delayedWriteSteps2);
				}
			}
		}

		#endregion

		#region MFFunctionPeekConfigurationInterface Members

		public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow) {
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmLaunchExternalAppConfigure(Workflow));
		}

		#endregion

	}
}
