/*
 * Describes, validates and configures a workflow line that deletes enterprise data items matched
 * by a criteria object. Calling Execute here only throws NotSupportedException, so the members
 * shown serve the designer. Each method starts by decoding the line's stored parameter bytes
 * through DeleteEDConfig.GetConfig, passing the workflow's database connection, and then works
 * from the criteria in that config. Configure either validates the config or opens the
 * configuration dialog, AutoCorrect rewrites the bytes after step changes, and GetReferences hands
 * the criteria to the task's reference list.
 */
using System;
using System.Drawing;

using TelleRa;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Runtime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionDeleteED : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cached icon, loaded lazily by Icon; it stays null if loading fails, so each later read
        /// tries the load again.
        /// </summary>
        Bitmap icon = null;

        #region MFFunctionInterface Members

        public string DisplayName
        {
            get { return "Delete Enterprise Data"; }
        }

        /// <summary>
        /// Gets a description of this workflow line configuration for use when configuring the workflow in the visual designer.
        /// </summary>
        /// <param name="Workflow"></param>
        /// <returns></returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            DeleteEDConfig config = DeleteEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
            string result = "";
            string CriteriaObject = config.Criteria.ObjectName;
            string DisplayObjectName = Workflow.DBConnection.GetObjectInfo(CriteriaObject, false).DisplayName;
            // Empty criteria return the fixed warning text, skipping the delete wording and the
            // server suffix.
            if (config.Criteria.IsEmpty)
                return "Do nothing (invalid or missing criteria)";
            // The sentence is built from two flags: with AllowMultipleDeletes true, RemoteQuery
            // true and an object whose display name is Customer, the result is "Delete ALL
            // Customer items that match some criteria on server".
            if (config.AllowMultipleDeletes)
                result = "Delete ALL " + DisplayObjectName + " items that match some criteria";
            else
                result = "Delete the " + DisplayObjectName + " item that matches some criteria";
            if (config.RemoteQuery)
                result = result + " on " + "server";
            return result;
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Function; }
        }

        #endregion
        #region MFParserInformationInterface Members

        public string UniqueID
        {
            get { return "{7D4D1B30-B144-4cf5-A91B-08882D65E78F}"; }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Reads the embedded PNG only while the cache is empty; any exception from a
                    // missing resource or unreadable image is swallowed, and the property then
                    // returns null.
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.DeleteED.png"));
                }
                catch
                {
                }
                return icon;
            }
        }

        public string Category
        {
            get { return "Enterprise Data"; }
        }

        public string Description
        {
            get
            {
                return "Deletes Enterprise Data matching some criteria.";
            }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }

        #endregion
        #region MFConfigurableInterface Members

        /// <summary>
        /// With Validating true, the method either returns true or throws an exception describing
        /// the first problem found; with Validating false, it shows the modal dialog and returns
        /// false only when the user cancels.
        /// </summary>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            DeleteEDConfig config = DeleteEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);

            if (Validating)
            {
                string CriteriaObject = config.Criteria.ObjectName;
                bool _lock = false;
                try
                {
                    // Enter with the ref flag sets _lock only once the lock is actually held, so
                    // the finally block releases the connection's monitor only when it was
                    // acquired; other threads that lock the same connection wait during the
                    // lookup.
                    System.Threading.Monitor.Enter(Workflow.DBConnection, ref _lock);
                    // A missing criteria object throws here, so ConfirmCriteria below runs only
                    // for an object that exists.
                    if (!Workflow.DBConnection.HasObject(CriteriaObject))
                        throw new Exception("The object \"" + CriteriaObject + "\" does not exist in the system.");
                }
                finally
                {
                    if (_lock)
                        System.Threading.Monitor.Exit(Workflow.DBConnection);
                }

                // Confirm the configuration parameters also
                AuthoringUtility.ConfirmCriteria(config.Criteria, Workflow.ParentTask);
                return true;
            }
            else
            {
                using (frmDeleteEDConfigure dlgConfig = new frmDeleteEDConfigure(Workflow))
                {
                    if (dlgConfig.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Only step renames, step deletions and parameter upgrades reach the load and save below;
        /// for deletions and upgrades, the config is loaded and saved unchanged, which rewrites
        /// Parameters in the form SaveToBytes produces.
        /// </summary>
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            if ((Change != ChangeType.StepRenamed) &&
                (Change != ChangeType.StepDeleted) &&
                (Change != ChangeType.UpgradeParameters))
                return;

            DeleteEDConfig config = DeleteEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);

            switch (Change)
            {
                case ChangeType.StepRenamed:
                    MFCriteria Criteria = config.Criteria;
                    Criteria.UpdateStepReferences(Source.ToString(), Target.ToString());
                    // The edited criteria is assigned back through the property so that the config
                    // being saved carries the new step names.
                    config.Criteria = Criteria;
                    break;
                default:
                    break;
            }

            Workflow.Parameters = config.SaveToBytes();
        }

        #endregion

        #region MFFunctionReferences Members

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            DeleteEDConfig config = DeleteEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
            References.AddCriteria(config.Criteria);
        }

        #endregion

        #region MFFunctionPeekConfigurationInterface Members

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            // A fresh configuration dialog is built for this workflow line and handed to the
            // capture helper, whose bitmap is returned.
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmDeleteEDConfigure(Workflow));
        }
        #endregion
    }
}
