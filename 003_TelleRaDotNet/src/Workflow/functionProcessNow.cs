/*
 * Runs an on-demand dynamic data entry for a project from inside a background job's workflow, and
 * can optionally poll the database monitor until the entry has finished or a timeout passes. Each
 * member reads its settings afresh from the workflow's serialized Parameters through
 * ProcessNowConfig.GetConfig. The authoring members summarise, validate, edit, reference-track or
 * snapshot those settings. AutoCorrect writes its edits back with SaveToBytes. The project and the
 * entry can each be a fixed ID or, when the ID is -1, a step name that NormalizeReferences
 * resolves at run time. Execute returns null on success.
 */
using System;
using TelleRa.DotNet.Authoring;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Communication;
using TelleRa.Communication;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Workflow
{
	public class functionProcessNow : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
	{
        #region MFFunctionInterface - Execute(), DisplayName, GetConfigSummary(), SupportedEvent, UniqueID, Icon

        /// <summary>
        /// Cached icon, loaded lazily by the Icon getter; it stays null if loading the embedded
        /// resource fails.
        /// </summary>
        private Bitmap icon = null;

		public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // Any run outside a background job is rejected before the configuration is even read.
            if (!ExecutionInfo.IsBackgroundJob)
                throw new WorkflowException("The Process Dynamic Data function can only be used in the workflow of a Background Job.  Please review the Online Help for additional information.", false);

            ProcessNowConfig config = ProcessNowConfig.GetConfig(ExecutionInfo.Parameters);            
            try
            {
                // Resolves step-based project and entry references into IDs for this run; any
                // failure here is rewrapped as a WorkflowException that carries the original
                // message.
                config.NormalizeReferences(null, ExecutionInfo);                
            }
            catch (Exception ex)
            {
                throw new WorkflowException("Process Dynamic Data could not execute the dynamic data entry specified because of an error: " + ex.Message, false);
            }

            try
            {
                // The project and entry pair is serialized and sent as a single execute request;
                // the reply matters only when waiting.
                DynDataReference req = new DynDataReference(config.ProjectID, config.DynamicDataEntryID);
                byte[] Buffer = MFSerializer.Serialize(req);
                object objResponse = ExecutionInfo.ServerRequest(RequestType.ServerExecuteDynamicDataEntry, Buffer, 30);
                if (config.WaitUntilFinished)
                {
                    // When waiting, the execute reply must be a string event id, because that id
                    // is the only handle used to poll the monitor.
                    if (objResponse == null || !(objResponse is string))
                        throw new WorkflowException("Workflow cannot wait until dynamic data has completed.  The database monitor returned an invalid event id for the request to execute dynamic data.", false);

                    string EventGUID = objResponse.ToString();
                    DateTime StartTime = DateTime.Now;
                    // Polls every 5 seconds. Status 0 ends the wait, while statuses 1 and 2 keep
                    // waiting until the timeout. For example, with WaitTimeoutMinutes = 3 there
                    // are roughly 36 polls before a timeout, and a WaitTimeoutMinutes of 0 throws
                    // on the first non-zero status.
                    while (true)
                    {
                        objResponse = ExecutionInfo.ServerRequest(RequestType.ServerGetDBMonitorEventStatus, EventGUID, 30);
                        // Both int and Int64 replies are accepted. An Int64 outside the int range
                        // makes Convert.ToInt32 throw, and the general catch below turns that into
                        // the unexpected-error message.
                        if (objResponse == null || !(objResponse is int || objResponse is Int64))
                            throw new WorkflowException("Database monitor returned an invalid status for the request to check the status of the dynamic data.", false);

                        int nStatus = Convert.ToInt32(objResponse);
                        if (nStatus < 0 || nStatus > 2)
                            throw new WorkflowException("Database monitor returned an invalid status for the request to check the status of the dynamic data.", false);
                        if (nStatus == 0)
                            break;
                        // The timeout is checked only after the status, so an entry that reports 0
                        // on the last poll still succeeds; the message then tells apart "not
                        // begun" (1) from "started but unfinished" (2).
                        if (DateTime.Now.Subtract(StartTime).TotalMinutes >= config.WaitTimeoutMinutes)
                        {
                            if (nStatus == 1)
                                throw new WorkflowException("Process Dynamic Data timed out.  The database monitor has not begun processing the dynamic data entry in the number of minutes allowed.  (Project " + config.ProjectID.ToString() + ", Dynamic Data Entry " + config.DynamicDataEntryID.ToString() + ")", false);
                            else if (nStatus == 2)
                                throw new WorkflowException("Process Dynamic Data timed out.  The database monitor has started processing the dynamic data entry but it has not finished in the number of minutes allowed. (Project " + config.ProjectID.ToString() + ", Dynamic Data Entry " + config.DynamicDataEntryID.ToString() + ")", false);
                        }
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            }
            catch (WorkflowException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new WorkflowException("Unexpected error while processing on-demand request for dynamic data entry:" + ex.Message, false);
            }
            return null;
        }

        public string DisplayName
		{
            get { return "Process Dynamic Data"; }
		}

        /// <summary>
        /// Builds the authoring summary. Fixed IDs (&gt;= 0) are looked up by name in the database,
        /// while step-based settings show the step text itself. For example, WaitTimeoutMinutes = 1
        /// gives "1 minute" and 5 gives "5 minutes".
        /// </summary>
        public string GetConfigSummary(LibraryWorkflow Workflow)
		{
			ProcessNowConfig config = ProcessNowConfig.GetConfig(Workflow.Parameters);
            if (config.Option == ProcessNowOption.DynamicDataEntry)
            {
                string retval = "Process dynamic data entry ";
                if (config.DynamicDataEntryID >= 0)
                    retval += "\"" + ScheduledProjectDynData.GetDynamicDataName(Workflow.DBConnection, config.DynamicDataEntryID) + "\"";
                else
                    retval += config.DynamicDataEntryNameStep;
                retval += " on project ";
                if (config.ProjectID >= 0)
                    retval += "\"" + ScheduledProject.GetProjectName(Workflow.DBConnection, config.ProjectID) + "\"";
                else
                    retval += config.ProjectNameStep;
                if (config.WaitUntilFinished)
                    retval += " and wait for up to " + config.WaitTimeoutMinutes + " minute" + (config.WaitTimeoutMinutes == 1 ? "" : "s") + " for it to finish";
                return retval;
            }
            else
                return "Invalid Process Now option";
		}

		public WorkflowEventType SupportedEvent
		{
            get { return WorkflowEventType.InitialDeviceResourceLogin; }
		}

		public string UniqueID
		{
			get { return "*PN"; }
		}

		/// <summary>
		/// Loads the embedded PNG on first use. Errors are swallowed, so a failed load returns null
		/// and is retried on the next call.
		/// </summary>
		public Bitmap Icon
		{
			get
			{
				try
				{
					if (icon == null)
					{
						icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.ProcessNow.png"));
					}
				}
				catch
				{
				}
				return icon;
			}
		}

		#endregion

		#region MFFunctionPeekConfigurationInterface - Configure(), Category, Description, Author

		public string Category
		{
			get { return "Background Jobs"; }
		}

		public string Description
		{
			get { return "This function can be used to start an on-demand dynamic data entry."; }
		}

		public string Author
		{
			get { return "TelleRa"; }
		}

		/// <summary>
		/// With Validating true, it checks the settings without any UI, throws on a problem and
		/// returns true otherwise. With Validating false, it shows the configuration dialog and
		/// returns true only when the user clicks OK.
		/// </summary>
		public bool Configure(LibraryWorkflow Workflow, bool Validating)
		{
            ProcessNowConfig config = ProcessNowConfig.GetConfig(Workflow.Parameters);

            if (Validating)
            {
				// The project step is checked whatever the option, whereas the entry step is
				// checked only for the dynamic data entry option. In both cases the step must
				// parse as a step and still exist in the parent task.
				if (config.ProjectID == -1)
				{
					if (!Utility.IsStep(config.ProjectNameStep) || !Workflow.ParentTask.LibrarySteps.HasStepName(Utility.ConvertStepName(config.ProjectNameStep)))
						throw new WorkflowValidationException("The project information refers to steps that are no longer valid.", false);
				}
				if (config.Option == ProcessNowOption.DynamicDataEntry &&
					config.DynamicDataEntryID == -1)
				{
					if (!Utility.IsStep(config.DynamicDataEntryNameStep) || !Workflow.ParentTask.LibrarySteps.HasStepName(Utility.ConvertStepName(config.DynamicDataEntryNameStep)))
						throw new WorkflowValidationException("The dynamic data entry information refers to steps that are no longer valid.", false);
				}

				// A fixed entry ID is checked against the database for the configured project.
				if (config.Option == ProcessNowOption.DynamicDataEntry && config.DynamicDataEntryID != -1)
					ProcessNowConfig.IsDynamicDataEntryValid(Workflow.DBConnection, null, config.ProjectID, config.DynamicDataEntryID);

                return true;
            }
			else
			{
				using (frmProcessNowConfigure frm = new frmProcessNowConfigure(Workflow, config))
				{
					if (frm.ShowDialog() == DialogResult.OK)
						return true;
					else
						return false;
				}
			}
		}
		#endregion

		#region MFFunctionInterface - AutoCorrect(), GetReferences()

		/// <summary>
		/// For a rename, step references are rewritten from the Source name to the Target name. For
		/// a deletion, any setting that pointed at the deleted step is cleared back to -1 and null.
		/// Other change types leave Parameters untouched.
		/// </summary>
		public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
		{
			if (Change == ChangeType.StepRenamed)
			{
                // Update (with Target value) any place that references steps (with Source value):
				ProcessNowConfig config = ProcessNowConfig.GetConfig(Workflow.Parameters);
				if (Utility.IsStep(config.ProjectNameStep))
					config.ProjectNameStep = AuthoringUtility.UpdateStepReferences(config.ProjectNameStep, Source.ToString(), Target.ToString());
				if (config.Option == ProcessNowOption.DynamicDataEntry && Utility.IsStep(config.DynamicDataEntryNameStep))
					config.DynamicDataEntryNameStep = AuthoringUtility.UpdateStepReferences(config.DynamicDataEntryNameStep, Source.ToString(), Target.ToString());

				// Edits to config reach the workflow only once they are re-serialized into
				// Parameters.
				Workflow.Parameters = config.SaveToBytes();
			}
			else if (Change == ChangeType.StepDeleted)
			{
				ProcessNowConfig config = ProcessNowConfig.GetConfig(Workflow.Parameters);
				// The comparison uses the converted step name, so it has to match Source as it is
				// passed in for the deleted step.
				if (Utility.IsStep(config.ProjectNameStep) && Utility.ConvertStepName(config.ProjectNameStep) == Source.ToString())
				{
					config.ProjectID = -1;
					config.ProjectNameStep = null;
				}
				if (config.Option == ProcessNowOption.DynamicDataEntry && Utility.IsStep(config.DynamicDataEntryNameStep) && Utility.ConvertStepName(config.DynamicDataEntryNameStep) == Source.ToString())
				{
					config.DynamicDataEntryID = -1;
					config.DynamicDataEntryNameStep = null;
				}

				Workflow.Parameters = config.SaveToBytes();
			}
		}

		/// <summary>
		/// Adds the raw project and entry step texts to References; the entry step is added only
		/// under the dynamic data entry option, the same rule that Configure applies.
		/// </summary>
		public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
		{
            // References will append any references found
			ProcessNowConfig config = ProcessNowConfig.GetConfig(Workflow.Parameters);
			if (config.ProjectNameStep != null && Utility.IsStep(config.ProjectNameStep))
				References.AddStep(config.ProjectNameStep);
			if (config.Option == ProcessNowOption.DynamicDataEntry && config.DynamicDataEntryNameStep != null && Utility.IsStep(config.DynamicDataEntryNameStep))
				References.AddStep(config.DynamicDataEntryNameStep);
		}

		#endregion

		#region MFFunctionPeekConfigurationInterface - GetConfigDialogSnapshot()

		/// <summary>
		/// The snapshot is taken from a configuration dialog that is built from the current
		/// settings without being shown modally.
		/// </summary>
		public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
		{
			return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmProcessNowConfigure(Workflow, ProcessNowConfig.GetConfig(Workflow.Parameters)));
		}

		#endregion
    }

}
