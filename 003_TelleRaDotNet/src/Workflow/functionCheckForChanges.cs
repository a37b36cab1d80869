/*
 * Implements the Check For Database Changes workflow function for background jobs. At run time it
 * sends the configured table names to the server as a change-check request, and it can then poll
 * the database monitor until that request finishes or a timeout passes. Settings come from
 * CheckForChangesConfig, where empty table names stand for all tables. At design time
 * GetConfigSummary and Configure check each comma-separated name against steps and database
 * objects, AutoCorrect rewrites step references after renames, and GetReferences reports the
 * objects and steps involved.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using TelleRa.Communication;
using TelleRa.Database;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Data;
using TelleRa.DotNet.Serialization;
using System.Drawing;

namespace TelleRa.DotNet.Workflow
{
    public class functionCheckForChanges : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        /// <summary>
        /// Cached icon; it stays null until the resource loads successfully.
        /// </summary>
        private Bitmap icon;

        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // This only makes sense in the context of workflow attached to a background job.  Other types of workflow
            // do not have a pre-set schedule, and therefore do not allow them to check for task data changes.
            if (ExecutionInfo.ProjectType != ScheduledProjectType.Background)
            {
                throw new WorkflowException("The Check For Changes function can only be used in the workflow of a Background Job.  Please review the Online Help for additional information.", false);
            }

            CheckForChangesConfig config = CheckForChangesConfig.GetConfig(ExecutionInfo.Parameters);
            string tableNames = "";
            try
            {
                // Null table names become an empty string. Step references in the text are then
                // converted by the execution context before the request is sent, so a step can
                // supply the list at run time.
                tableNames = config.TableNames == null ? "" : config.TableNames;
                tableNames = ExecutionInfo.ConvertStepReferencesOnText(tableNames, false);

                RequestType requestType = RequestType.ServerCheckForDBChanges;
                // When waiting is configured, the response to this request must be a string, which
                // serves as the id of the monitor event to poll.
                object response = ExecutionInfo.ServerRequest(requestType, tableNames, 30);

                // Verify if the user asked to wait until it has finished
                if (config.WaitUntilFinished)
                {
                    if (response == null || !(response is string))
                    {
                        throw new WorkflowException("Workflow cannot wait until the check for changes operation has completed.  The database monitor returned an invalid event id for the request to check for database changes (" + (tableNames == null || tableNames.Length == 0 ? "All tables" : tableNames) + ").", false);
                    }

                    string requestID = response.ToString();
                    DateTime waitStart = DateTime.Now;

                    // Each pass asks for the event status. 0 means finished, and, as the timeout
                    // messages describe, 1 means not yet started and 2 means in progress. Any
                    // other value, or a response that is neither int nor long, throws.
                    while (true)
                    {
                        requestType = RequestType.ServerGetDBMonitorEventStatus;
                        response = ExecutionInfo.ServerRequest(requestType, requestID, 30);

                        // Process the result received
                        if (response == null || !(response is int || response is long))
                        {
                            throw new WorkflowException("Database monitor returned an invalid status for the request to check the status of the \"check for database changes\" operation.", false);
                        }

                        // A long outside the Int32 range makes Convert.ToInt32 throw
                        // OverflowException, which the general catch below wraps in a
                        // WorkflowException.
                        int status = Convert.ToInt32(response);

                        if (status < 0 || status > 2)
                        {
                            throw new WorkflowException("Database monitor returned an invalid status for the request to check the status of the \"check for database changes\" operation.", false);
                        }
                        else if (status == 0)
                        {
                            // Finished
                            break;
                        }

                        // Check timeout
                        if (DateTime.Now.Subtract(waitStart).TotalMinutes >= config.WaitTimeoutMinutes)
                        {
                            // Elapsed time is measured from before the first poll and checked only
                            // after a non-final status, so a request that finishes on the last
                            // poll still succeeds. The status from that last poll chooses the
                            // message. With the default 15 minutes and 5-second pauses, about 180
                            // polls happen before giving up, plus the time each request takes.
                            if (status == 1)
                            {
                                throw new WorkflowException("Check For Database Changes timed out.  The database monitor has not begun processing the request in the number of minutes allowed.  (" + (tableNames == null || tableNames.Length == 0 ? "All tables" : tableNames) + ")", false);
                            }
                            else if (status == 2)
                            {
                                throw new WorkflowException("Check For Database Changes timed out.  The database monitor has started processing the request but it has not finished in the number of minutes allowed. (" + (tableNames == null || tableNames.Length == 0 ? "All tables" : tableNames) + ")", false);
                            }
                        }

                        // Wait
                        Thread.Sleep(5000);
                    }
                }
            }
            catch (WorkflowException)
            {
                // WorkflowExceptions raised above pass through with their own messages. Any other
                // exception is wrapped with the table list, or with "All tables" when the list is
                // empty.
                throw;
            }
            catch (Exception e)
            {
                throw new WorkflowException("Unexpected error while processing on-demand request to check for table changes (" + (tableNames == null || tableNames.Length == 0 ? "All tables" : tableNames) + "):" + e.Message, false);
            }

            // Null is returned on success, whether or not the function waited.
            return null;
        }

        public System.String DisplayName
        {
            get
            {
                return "Check For Database Changes";
            }
        }

        public System.String GetConfigSummary(LibraryWorkflow Workflow)
        {
            // Retrieve the configuration
            CheckForChangesConfig config = CheckForChangesConfig.GetConfig(Workflow.Parameters);

            string summary;
            if (config.TableNames == null || config.TableNames.Length == 0)
            {
                summary = "Check for data changes on all objects";
            }
            else
            {
                summary = "Check for data changes on ";

                // Names are split on commas; a single name is described as a step reference, an
                // existing object, or an unknown object.
                string[] objectList = TelleRa.DotNet.Utility.SplitString(config.TableNames, ",", true);

                if (objectList.Length == 1)
                {
                    if (TelleRa.DotNet.Utility.IsStep(objectList[0]))
                    {
                        summary += "the object name(s) in " + objectList[0];
                    }
                    else if (Workflow.DBConnection.HasObject(objectList[0]))
                    {
                        summary += "the " + objectList[0] + " object";
                    }
                    else
                    {
                        summary += "(Unknown object: " + objectList[0] + ")";
                    }
                }
                else
                {
                    // Multiple names are joined with ", " and the trailing separator is trimmed.
                    // With an existing Orders object and no Foo object, "Orders,Foo" gives "Check
                    // for data changes on the objects Orders, (Unknown object: Foo)".
                    summary += "the objects ";
                    foreach (string objectName in objectList)
                    {
                        if (TelleRa.DotNet.Utility.IsStep(objectName) || Workflow.DBConnection.HasObject(objectName))
                        {
                            summary += objectName + ", ";
                        }
                        else
                        {
                            summary += "(Unknown object: " + objectName + "), ";
                        }
                    }

                    if (summary.EndsWith(", "))
                    {
                        summary = summary.Substring(0, summary.Length - 2);
                    }
                }
            }

            if (config.WaitUntilFinished)
            {
                // The plural suffix drops only for exactly 1: "wait for up to 1 minute" versus
                // "wait for up to 15 minutes".
                summary += " and wait for up to " + config.WaitTimeoutMinutes + " minute" + (config.WaitTimeoutMinutes == 1 ? "" : "s") + " for it to finish";
            }

            return summary;
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                // Only the HostLoaded event is declared, and Execute additionally rejects projects
                // that are not background jobs.
                return WorkflowEventType.HostLoaded;
            }
        }

        public System.String UniqueID
        {
            get
            {
                return "*C4C";
            }
        }

        // Leave this code as-is.  It pulls the image from a resource
        public Bitmap Icon
        {
            get
            {
                try
                {
                    if (icon == null)
                    {
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.CheckForChanges.png"));
                    }
                }
                catch
                {
                }

                return icon;
            }
        }

        public System.String Category
        {
            get
            {
                return "Background Jobs";
            }
        }

        public System.String Description
        {
            get
            {
                return "This function is used to tell the server components that a table or set or tables has had changes from an external means.";
            }
        }

        public System.String Author
        {
            get
            {
                return "TelleRa";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // Retrieve the configuration
            CheckForChangesConfig config = CheckForChangesConfig.GetConfig(Workflow.Parameters);

            if (Validating)
            {
                // Ensure that the tables all exist and that step references are fine
                if (config.TableNames != null && config.TableNames.Length > 0)
                {
                    AuthoringUtility.ConfirmStepReferences(config.TableNames, Workflow.ParentTask, true);

                    string[] objectList = TelleRa.DotNet.Utility.SplitString(config.TableNames, ",", true);
                    foreach (string objectName in objectList)
                    {
                        if (!TelleRa.DotNet.Utility.IsStep(objectName) && !Workflow.DBConnection.HasObject(objectName))
                        {
                            throw new WorkflowValidationException("The object name \"" + objectName + "\" is not a valid object in the system.", true);
                        }
                    }
                }

                return true;
            }

            // The dialog receives the config already read, and only OK counts as configured.
            using (frmCheckForChangesConfig dialog = new frmCheckForChangesConfig(Workflow, config))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }
            }

            return false;
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            // If the step has changed, then the workflow might need updating
            if (Change == ChangeType.StepRenamed)
            {
                CheckForChangesConfig config = CheckForChangesConfig.GetConfig(Workflow.Parameters);

                // Verify if changes are needed
                string[] tableList = TelleRa.DotNet.Utility.GetStepReferences(config.TableNames);

                // Parameters are rewritten only when the table list contains step references; a
                // list of plain object names is left untouched.
                if (tableList != null && tableList.Length > 0)
                {
                    if (Change == ChangeType.StepRenamed)
                    {
                        config.TableNames = AuthoringUtility.UpdateStepReferences(config.TableNames, Source.ToString(), Target.ToString());
                    }

                    Workflow.Parameters = config.SaveToBytes();
                }
            }
        }

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            CheckForChangesConfig config = CheckForChangesConfig.GetConfig(Workflow.Parameters);

            // If no particular object names are configured, then it really means the system will check for changes on all objects
            if (config.TableNames == null || config.TableNames.Length == 0)
            {
                // There is no configuration
                DBConnection DBConnection = Workflow.DBConnection;
                // Locks the connection while walking its objects by index, so the count and the
                // lookups are not interleaved with other code that locks the same connection.
                lock (DBConnection)
                {
                    int objectCount = DBConnection.ObjectCount;
                    for (int x = 0; x < objectCount; x++)
                    {
                        References.AddObject(DBConnection.GetObjectByIndex(x, false).ObjectName);
                    }
                }
            }
            else
            {
                // There is a list of objects
                string[] objectList = TelleRa.DotNet.Utility.SplitString(config.TableNames, ",", true);
                foreach (string objectName in objectList)
                {
                    // Step references are skipped here and added below through GetStepReferences.
                    if (!TelleRa.DotNet.Utility.IsStep(objectName))
                    {
                        References.AddObject(objectName);
                    }
                }
            }

            References.AddSteps(TelleRa.DotNet.Utility.GetStepReferences(config.TableNames));
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmCheckForChangesConfig(Workflow, CheckForChangesConfig.GetConfig(Workflow.Parameters)));
        }
    }
}
