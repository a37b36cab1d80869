/*
 * Supplies the authoring side of a workflow function that jumps to a step or a page. Execute
 * always throws, so the class only describes, validates, configures, repairs and reports
 * references for a JumpToStepConfig decoded from Workflow.Parameters. Each method decodes the
 * parameters again, and any method that changes the config writes it back through SaveToBytes. The
 * JumpType number picks the mode: 0 a step, 2 and 3 the next and previous page, 4 the previously
 * visited page, 5 a named page, and 1 an old form that is only reported and rejected. When a named
 * page is validated, it is compared against page names read from the app's screen layout, which
 * are held in a static cache.
 */
using System;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.DeviceMonitor;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.UserInterface;
using System.Drawing;
using System.Reflection;

namespace TelleRa.DotNet.Workflow {
	public class functionJumpToStep: MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface {
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Loaded on the first Icon read. It stays null if the resource can't be read, because that
		/// exception is swallowed and the load is tried again on the next read.
		/// </summary>
		private Bitmap icon;

		#region MFFunctionInterface Members

		public string DisplayName {
			get {
				return "Jump To Step";
			}
		}
		
		public WorkflowEventType SupportedEvent {
			// The flags are combined, so the function is offered for next and previous navigation
			// events and for macro execution.
			get { return WorkflowEventType.Xceed_Next | WorkflowEventType.Xceed_Previous | WorkflowEventType.ExecutingMacro; }
		}

		public string UniqueID {
			get { return "*JMP"; }
		}

		public string GetConfigSummary(LibraryWorkflow Workflow) {
			JumpToStepConfig JumpConfig = JumpToStepConfig.GetConfig(Workflow.Parameters);

			switch (JumpConfig.JumpType) {
				case 0: return "Jump to " + Utility.MakeStepName(JumpConfig.Target);
				case 1: return "(Old jump configuration not supported.  Please use If/Then workflow.)";
				case 2: return "Jump to next page";
				case 3: return "Jump to previous page";
				case 4: return "Jump to the previously visited page";
				case 5: return "Jump to the page named \"" + JumpConfig.Target + "\"";
			}

			return "Unknown configuration for jump";
		}

		public Bitmap Icon {
			get {
				try {
					if (icon == null) icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.JumpTo.png"));
				}
				catch { }
				return icon;
			}
		}

		public string Category {
			get { return "Branching"; }
		}

		public string Description {
			get { return "Jumps the current step to a different step or page."; }
		}

		public string Author {
			get { return "TelleRa"; }
		}

		public bool Configure(LibraryWorkflow Workflow, bool Validating) {
			if (Validating) {
				//Validate this
				//Make sure if there is a jump step then it is still present
				JumpToStepConfig Config = JumpToStepConfig.GetConfig(Workflow.Parameters);
				
				if (Config.JumpType == 0)
					AuthoringUtility.ConfirmStepReference(Config.Target, Workflow.ParentTask, false);

				// A page target written as a step reference must name a step that is still on the
				// parent app. The error message shows the converted step name rather than the raw
				// target.
				if (Config.JumpType == 5 && Utility.IsStep(Config.Target) && !Workflow.ParentTask.LibrarySteps.HasStepName(Utility.ConvertStepName(Config.Target)))
					throw new Exception("The step \"" + Utility.ConvertStepName(Config.Target) + "\" is not a valid step on this app.");

				if (Config.JumpType == 5) {
					// This check only runs when JumpType is 5. A step reference has already been
					// checked above, so reaching here with an empty target means no page was
					// chosen.
					if (Config.Target.Length == 0)
						throw new Exception("There is no page specified.");

					if (!Utility.IsStep(Config.Target)) {
						// The layout bytes are parsed only when they differ from the cached copy:
						// the array is null, or its hash code or length differs. Array GetHashCode
						// is the default reference-based one, so a new array with the same content
						// still triggers a reload.
						byte[] SumValue = Workflow.ParentTask.ScreenLayout;

						if (SumValue == null || SumValue.GetHashCode() != currentLayoutsHashCode || SumValue.Length != currentLayoutsLength) {
							// The list is cleared first, so a null layout leaves no page names to
							// match. The hash and length fields keep their old values in that
							// case.
							currentLayoutsPageNames = new string[0];
							if (SumValue != null) {
								MFScreenLayoutCollection Collection = MFScreenLayoutCollection.LoadFromBytes(SumValue);
								currentLayoutsPageNames = Collection.GetPageNames();
								currentLayoutsHashCode = SumValue.GetHashCode();
								currentLayoutsLength = SumValue.Length;
							}
						}

						bool FoundPage = false;
						foreach (string Page in currentLayoutsPageNames) {
							if (Page == Config.Target) {
								FoundPage = true;
								break;
							}
						}

						// A target that parses as an Int32, such as "3", is accepted without
						// matching any name. A target like "Intro" with no such page fails the
						// parse and falls through to the error below.
						if (!FoundPage) {
							try {
								Convert.ToInt32(Config.Target);
								FoundPage = true;
							}
							catch { }
						}

						if (!FoundPage)
							throw new Exception("The page \"" + Config.Target + "\" to jump to was deleted or is invalid.");
					}
				}

				if (Config.JumpType == 1)
					throw new Exception("Old jump configuration supporting If/Then logic is no longer supported.  Please use the If/Then workflow functions for this functionality.");
				
				return true;
			}
			else {
				//Configure this
				using (frmJumpToStepConfigure ConfigForm = new frmJumpToStepConfigure(Workflow)) {
					// Only Cancel returns false. Any other dialog result counts as configured.
					if (ConfigForm.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
						return false;
					else
						return true;
				}
			}
		}

		//Used to cache al the page names in a layout
		static string[] currentLayoutsPageNames = new string[0];
		/// <summary>
		/// These hold the length and hash of the layout array last parsed into
		/// currentLayoutsPageNames. Both start at zero and are static, so every instance shares the
		/// one cache.
		/// </summary>
		static int currentLayoutsLength = 0;
		static int currentLayoutsHashCode = 0;

		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target) {
			// Only step renames, step deletions and page-name changes pass this filter. Every
			// other change type returns before the parameters are decoded.
			if (!(Change == ChangeType.StepRenamed || Change == ChangeType.StepDeleted || Change == ChangeType.UIPageNameChanged))
				return;

			JumpToStepConfig Config = JumpToStepConfig.GetConfig(Workflow.Parameters);

			if (Change == ChangeType.StepRenamed) {
				if (Config.JumpType == 0) {
					// For a step jump, Target holds the bare step name, so only an exact match is
					// replaced. For example, "Total" renamed to "Sum" stores "Sum".
					if (Config.Target == Source.ToString()) {
						Config.Target = Target.ToString();
						Workflow.Parameters = Config.SaveToBytes();
					}
				}
				else if (Config.JumpType == 5) {
					// A page jump may hold a step reference instead of a page name. It is
					// rewritten in the {S:name} form so that it stays a step reference after the
					// rename.
					if (Utility.IsStep(Config.Target)) {
						if (Utility.ConvertStepName(Config.Target) == Source.ToString()) {
							Config.Target = "{S:" + Target.ToString() + "}";
							Workflow.Parameters = Config.SaveToBytes();
						}
					}
				}
				return;
			}
			else if (Change == ChangeType.UpgradeParameters) {
				Workflow.Parameters = Config.SaveToBytes();
				return;
			}
			else if (Change == ChangeType.UIPageNameChanged) {
				// If changed page name is the same as our attached page, then change function's config
				if (Config.JumpType == 5 && !Utility.IsStep(Config.Target) && Config.Target == Source.ToString()  && Target != null) {
					Config.Target = Target.ToString();
					Workflow.Parameters = Config.SaveToBytes();
				}
			}
		}

		#endregion
		
		#region MFFunctionReferences Members

		public void GetReferences(LibraryWorkflow Workflow, TaskReferences References) {
			JumpToStepConfig c = JumpToStepConfig.GetConfig(Workflow.Parameters);
			// Target is added whatever the JumpType, including page names and step references.
			References.AddStep(c.Target);
		}

		#endregion

		public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow) {
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmJumpToStepConfigure(Workflow));
		}
	}
}
