using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Web;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Authoring;
using TelleRa.AppRuntime;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Performs a section of workflow for each row of a grid.
	/// </summary>
	public partial class functionForEach : MFFunctionInterface, MFFunctionReferences, MFFunctionUsabilityInterface, MFFunctionPeekConfigurationInterface
	{
		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
		{
			throw new NotSupportedException();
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
                return "For Each Grid Row";
			}
		}

		/// <summary>
		/// Returns the summary of the workflow
		/// </summary>
		/// <returns></returns>
		public string GetConfigSummary(LibraryWorkflow Workflow)
		{
            // The summary shows only the grid step; the loop body is the workflows that follow,
            // indented by ChangePostIndentLevel.
            ForEachConfig config = ForEachConfig.GetConfig(Workflow.Parameters);
            return "Perform the following section for each row of the grid in " + Utility.MakeStepName(config.GridStep);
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
                // "*FOR" is matched against FunctionID in the nesting scan below, so the two must
                // stay equal.
                return "*FOR";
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
                        icon = new Bitmap(assembly.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GridForEach.png"));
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
                return "Multi-Value Grid";
            }
        }

        /// <summary>
        /// Returns the description
        /// </summary>
        public string Description
        {
            get
            {
                return "Performs a section of workflow for each row of the grid.";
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
            if (Validating)
            {
                ForEachConfig config = ForEachConfig.GetConfig(Workflow.Parameters);

                //Confirm that the grid step exists.
                if (!Workflow.ParentTask.LibrarySteps.HasStepName(config.GridStep))
                {
                    // Plain Exceptions thrown here are outside the try block, so they are not
                    // wrapped as WorkflowValidationException.
                    throw new Exception("The grid step referred to (\"" + config.GridStep + "\") is no longer in the app.");
                }
                else if (Workflow.ParentTask.LibrarySteps[config.GridStep].InputType != ResultType.MultiValueGrid)
                {
                    throw new Exception("The step referred to (\"" + config.GridStep + "\") is not a multi-value grid.");
                }

                //Confirm that the steps aren't nested.
                LibraryWorkflowCollection workflows = Workflow.Parent;
                int numForEaches = 0;
                // checkSteps holds the grid steps of open loops and openSteps keeps their order:
                // each "*FOR" pushes its grid step and each "*GFR" pops the most recent one.
                // Duplicate keys mean a grid step is reused by an inner loop.
                MFSortedList<string, string> checkSteps = new MFSortedList<string, string>();
                Stack<string> openSteps = new Stack<string>();
                try
                {
                    // Every workflow in the collection is scanned, not just this one, so any
                    // single For Each in the list reports a problem found anywhere in it.
                    for (long i = 0; i < workflows.Count; i++)
                    {
                        LibraryWorkflow check = workflows[(int)i];
                        if (!check.IsDeleted && !check.Disabled)
                        {
                            if (check.FunctionID == UniqueID)
                            {
                                ForEachConfig feconfig = ForEachConfig.GetConfig(check.Parameters);
                                string step = feconfig.GridStep;
                                // Only reusing the same grid is rejected; nesting loops over
                                // different grids is allowed.
                                if (checkSteps.ContainsKey(step))
                                {
                                    //Nested on the same grid.
                                    throw new WorkflowValidationException("A For Each Grid Row function cannot be nested inside another For Each Grid Row function if they refer to the same grid.  The grid step \"" + step + "\" has been used in both an inner and outer For Each block.", false);
                                }
                                checkSteps.Add(step, step);
                                openSteps.Push(step);
                                numForEaches++;
                            }
                            else if (check.FunctionID == "*GFR")
                            {
                                numForEaches--;
                                // This pop removes the most recent push. A "*GFR" with no open
                                // loop makes Pop fail, and that failure surfaces as the
                                // unexpected-error message below.
                                checkSteps.Remove(openSteps.Pop());
                            }
                        }
                    }

                    // Unclosed loops leave entries behind. numForEaches is kept but not used for
                    // this check.
                    if (checkSteps.Count != 0)
                    {
                        throw new WorkflowValidationException("The number of \"For Each\" functions doesn't match the number of \"Go To For Each\" functions.", false);
                    }
                }
                catch (WorkflowValidationException)
                {
                    // The validation message is rethrown unchanged so that the generic handler
                    // below does not wrap it.
                    throw;
                }
                catch(Exception ex)
                {
                    throw new WorkflowValidationException("Unexpected error validating For Each workflow.  Error: " + ex.Message, false);
                }
            }
            else
            {
                using (frmForEachConfigure configure = new frmForEachConfigure(Workflow))
                {
                    if (configure.ShowDialog() == DialogResult.Cancel)
                        return false;
                }
            }

            return true;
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
                ForEachConfig config = ForEachConfig.GetConfig(Workflow.Parameters);
                // Parameters are written back only when the grid step matches the old name.
                if (config.GridStep == Source.ToString())
                {
                    config.GridStep = Target.ToString();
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
            ForEachConfig config = ForEachConfig.GetConfig(Workflow.Parameters);
            References.AddStep(config.GridStep);
        }

        #endregion

        #region MFFunctionUsabilityInterface Members

        /// <summary>
        /// Returns the indent level adjustment
        /// </summary>
        /// <param name="CurrentIndent"></param>
        /// <returns></returns>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent;
        }

        /// <summary>
        /// Gets the post indent level
        /// </summary>
        /// <param name="CurrentIndent"></param>
        /// <returns></returns>
        public int ChangePostIndentLevel(int CurrentIndent)
        {
            // Workflows after this one are indented one level, showing the loop body; the matching
            // end function is presumably what brings the indent back.
            return CurrentIndent + 1;
        }

        /// <summary>
        /// Gets the step style
        /// </summary>
        /// <param name="Workflow"></param>
        /// <returns></returns>
        public UsabilityStyle GetStyle(LibraryWorkflow Workflow)
        {
            return null;
        }

        /// <summary>
        /// Gets the option
        /// </summary>
        /// <param name="Option"></param>
        /// <param name="Parameters"></param>
        /// <returns></returns>
        public object GetOption(UsabilityOptions Option, object Parameters)
        {
            return null;
        }

        /// <summary>
        /// Sets whether row heights should vary
        /// </summary>
        public bool UseVariableRowHeight
        {
            get { return false; }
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
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmForEachConfigure(Workflow));
        }

        #endregion
    }
}
