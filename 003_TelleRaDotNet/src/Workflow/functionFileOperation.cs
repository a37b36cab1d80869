using System;
using System.Web;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Imports or exports a file, or opens a document held in a step.
	/// </summary>
	public partial class functionFileOperation : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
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
                return "File/Document Operation";
			}
		}

		/// <summary>
		/// Returns the summary of the workflow
		/// </summary>
		/// <returns></returns>
		public string GetConfigSummary(LibraryWorkflow Workflow)
		{
			// The summary is rebuilt from the stored parameter bytes on each call, so it always
			// reflects the saved configuration rather than any open dialog.
			FileOperationConfig config = FileOperationConfig.GetConfig(Workflow.Parameters);
            if (config.OperationType == FileOperationType.Import)
            {
                // Import reads from the file path into the named step; the path text is shown as
                // stored, so step references inside it are not expanded here.
                return "Import \"" + config.ImportExportFilePath + "\" into " + Utility.MakeStepName(config.ImportExportStep);
            }
            else if (config.OperationType == FileOperationType.Export)
            {
                return "Export " + Utility.MakeStepName(config.ImportExportStep) + " out to \"" + config.ImportExportFilePath + "\"";
            }
            else if (config.OperationType == FileOperationType.OpenDocumentInStep)
            {
                // Only DocumentStep matters for this operation; ImportExportStep and the file path
                // are ignored.
                return "Open document in step " + Utility.MakeStepName(config.DocumentStep);
            }
            else
            {
                // OpenFile, OpenWeb and LaunchExternalApplication all land here, because they are
                // retired types that validation either rejects or converts.
                return "Invalid configuration.";
            }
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
                // This ID is stored with each workflow to find this function, so changing it would
                // orphan every saved workflow that uses it.
                return "{3B7517E1-BCCD-46e4-9881-3901EEA1219B}";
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
                    // The bitmap is loaded once and cached; if the resource is missing the
                    // exception is swallowed and null is returned, and the load is retried on the
                    // next call.
                    if (icon == null)
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        icon = new Bitmap(assembly.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.DocumentOperation.png"));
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
                return "Allows you to import or export a file";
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
            // Parameters are read before the Validating branch because validation can also rewrite
            // them for the LaunchExternalApplication upgrade.
            FileOperationConfig fconfig = FileOperationConfig.GetConfig(Workflow.Parameters);
            if (Validating)
            {
                if (fconfig.OperationType == FileOperationType.OpenFileAttachment)
                {
                    // Passing false with these exceptions appears to mark them as errors; the
                    // web-layout message below passes true for a warning that still lets
                    // validation continue.
                    throw new WorkflowValidationException("The open from attached file configuration is no longer supported.  Use the File/Document Operation option to open a document in a step.", false);
                }

                else if (fconfig.OperationType == FileOperationType.URL)
                {
                    throw new WorkflowValidationException("The option to open a URL from this workflow is no longer supported.  Use the URL Operation workflow instead.", false);
                }

                else if (fconfig.OperationType == FileOperationType.OpenApplication)
                {
                    //Special logic here.  We are upgrading to a new function, which requires regenerating the parameters.
                    LaunchExternalAppConfig laConfig = LaunchExternalAppConfig.GetConfig(null);

                    // The old launch parameters are read by position: 0 and 1 are the two launch
                    // entry values, 2 is a wait flag, 3 turns on the exit-code capture, and 4 is
                    // the exit-code step. The array must hold at least four items, and five when
                    // index 3 is true.
                    object[] oldConfig = fconfig.OldLaunchParameters;

                    //Set parameters as appropriate for the new function
                    laConfig.UpdateLaunchAppEntry(Platform.Windows, oldConfig[0].ToString(), oldConfig[1].ToString());
                    // The "is Boolean" check keeps a missing or non-boolean value from throwing on
                    // the cast; such a value is treated as false.
                    if (oldConfig[2] is Boolean && (Boolean)oldConfig[2])
                    {
                        laConfig.WaitUntilFinished = true;
                    }
                    if (oldConfig[3] is Boolean && (Boolean)oldConfig[3])
                    {
                        laConfig.ApplicationExitCodeStep = oldConfig[4].ToString();
                    }

                    //Replace the parameters, and set the GUID back to the builtin.
                    Workflow.FunctionID = "*LEA";
                    // Both FunctionID and Parameters are replaced, so later calls resolve to the
                    // "*LEA" function and never come back to this class for this workflow. The
                    // same conversion runs in AutoCorrect for UpgradeParameters.
                    Workflow.Parameters = laConfig.SaveToBytes();
                }
                else if (fconfig.OperationType == FileOperationType.OpenDocumentInStep)
                {
                    //Confirm that the step still resides here.
                    if (!Workflow.ParentTask.LibrarySteps.HasStepName(fconfig.DocumentStep))
                    {
                        // A document step that was deleted or renamed without AutoCorrect fails
                        // here rather than at run time.
                        throw new WorkflowValidationException("The step (\"" + fconfig.DocumentStep + "\") from which to open the document is no longer in the app.", false);
                    }

                    // The step check runs first, so a missing step is reported even for server
                    // workflows.
                    if (Workflow.WorkflowType == WorkflowEventType.ServerWorkflow)
                    {
                        throw new WorkflowValidationException("Opening a document is not allowed in server-side workflow as there is no user to view the document.", false);
                    }

                }
                else if (fconfig.OperationType == FileOperationType.Export || fconfig.OperationType == FileOperationType.Import)
                {
                    //Confirm that the steps still exist.
                    AuthoringUtility.ConfirmStepReferences(fconfig.ImportExportFilePath, Workflow.ParentTask, true);
                    // The file path may contain several step references, while ImportExportStep
                    // must be a single step; that is why the flags differ.
                    AuthoringUtility.ConfirmStepReference(fconfig.ImportExportStep, Workflow.ParentTask, false);

                    // The warning is thrown before the path check, so for non-server workflows in
                    // web-layout apps the path is not validated here.
                    if (Workflow.ParentTask.HasWebLayouts && Workflow.WorkflowType != WorkflowEventType.ServerWorkflow)
                    {
                        throw new WorkflowValidationException("Import and export operations in the web environment will occur on the server, not on the system hosting the browser.  Please use this function with caution for web-based apps.", true);
                    }

                    //Validate the path
                    FileOperationConfig.ValidateImportExportPath(fconfig.ImportExportFilePath, Workflow.WorkflowType);
                }
            }
            else
            {
                // The dialog is expected to write the new configuration back to Workflow itself;
                // this method only passes on whether the user cancelled.
                using (frmFileDocumentOperationConfigure configure = new frmFileDocumentOperationConfigure(Workflow))
                {
                    if (configure.ShowDialog() == DialogResult.Cancel)
                        return false;
                }
            }

            // Reached when validation passes, when an upgrade is done, or when the dialog closes
            // with any result other than Cancel.
            return true;
        }

        /// <summary>
        /// Auto corrects a reference change
        /// CHANGE TYPES: StepNameChanged  = Source = old step name, Target = new step name
        /// UpgradeParameters - can't be rolled back..
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            // The UpgradeParameters branch repeats the Configure conversion, so either path moves
            // an old launch workflow to "*LEA". Once applied it cannot be rolled back.
            if (Change == ChangeType.UpgradeParameters)
            {
                FileOperationConfig fconfig = FileOperationConfig.GetConfig(Workflow.Parameters);
                if (fconfig.OperationType == FileOperationType.OpenApplication)
                {
                    //Special logic here.  We are upgrading to a new function, which requires regenerating the parameters.
                    LaunchExternalAppConfig laConfig = LaunchExternalAppConfig.GetConfig(null);

                    object[] oldConfig = fconfig.OldLaunchParameters;

                    //Set parameters as appropriate for the new function
                    laConfig.UpdateLaunchAppEntry(Platform.Windows, oldConfig[0].ToString(), oldConfig[1].ToString());
                    if (oldConfig[2] is Boolean && (Boolean)oldConfig[2])
                    {
                        laConfig.WaitUntilFinished = true;
                    }
                    if (oldConfig[3] is Boolean && (Boolean)oldConfig[3])
                    {
                        laConfig.ApplicationExitCodeStep = oldConfig[4].ToString();
                    }

                    //Replace the parameters, and set the GUID back to the builtin.
                    Workflow.FunctionID = "*LEA";
                    Workflow.Parameters = laConfig.SaveToBytes();
                }
            }
            else if (Change == ChangeType.StepRenamed)
            {
                FileOperationConfig fconfig = FileOperationConfig.GetConfig(Workflow.Parameters);
                // Source and Target must not be null because ToString is called on them directly.
                // Only exact, case-sensitive matches are renamed.
                if (fconfig.DocumentStep == Source.ToString())
                {
                    fconfig.DocumentStep = Target.ToString();
                }
                if (fconfig.ImportExportStep == Source.ToString())
                {
                    fconfig.ImportExportStep = Target.ToString();
                }
                // References embedded in the path text are rewritten too, so that the reference
                // check in Configure still passes after a rename.
                fconfig.ImportExportFilePath = AuthoringUtility.UpdateStepReferences(fconfig.ImportExportFilePath, Source.ToString(), Target.ToString());

                // Parameters are always saved again, even when nothing matched.
                Workflow.Parameters = fconfig.SaveToBytes();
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
            FileOperationConfig fconfig = FileOperationConfig.GetConfig(Workflow.Parameters);
            // Retired operation types fall through to the import/export branch and report
            // ImportExportStep and path references, even if those are empty.
            if (fconfig.OperationType == FileOperationType.OpenDocumentInStep)
            {
                References.AddStep(fconfig.DocumentStep);
            }
            else
            {
                References.AddStep(fconfig.ImportExportStep);
                References.AddSteps(Utility.GetStepReferences(fconfig.ImportExportFilePath));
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
            // The form is built only to be captured, and it is not disposed here.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmFileDocumentOperationConfigure(Workflow));
        }

        #endregion
    }
}
