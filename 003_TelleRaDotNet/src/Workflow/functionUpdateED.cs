using MicroObject__KO;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Struct;
using static TelleRa.DotNet.Utility;
using TelleRa.DotNet.Workflow;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Web;
using System.Windows.Forms;
namespace TelleRa.DotNet.Workflow
{
    public class functionUpdateED : MFFunctionInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface
    {

        #region "MFFunction Interface"

        private Bitmap icon = null;

        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            // This line will just not be compiled into the built in, so we are not required to implement the execute.  
            // This tells the identifier to keep and not dynamically load this method at runtime.
#if(__SHARED_WORKFLOW_CODE)
            return TelleRa.DotNet.Workflow.Built_In_Functions.functionUpdateED.Execute(ExecutionInfo);
#else
            throw new NotSupportedException();
#endif
        }

        public string DisplayName
        {
            get
            {
                return "Update/Create Enterprise Data";
            }
        }

        /// <summary>
        ///     This method will return a text summary of the Function
        /// </summary>
        /// <param name="Workflow">The workflow holding the configuration data</param>
        /// <returns>A text summary of the Function</returns>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            UpdateEDConfig Config = UpdateEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
            string Summary = "";
            string objName = Config.Criteria.ObjectName;
            if (Config.InsertIfNotFound)
            {
                if (Config.Criteria.IsEmpty)
                {
                    Summary = "Insert a new ";
                }
                else
                {
                    Summary = "Update or Insert a ";
                }

                Summary += objName + " item ";
            }
            else if (Config.AllowMultipleUpdates && Config.Criteria.IsEmpty)
            {
                Summary = "Update ALL existing " + objName + " items ";
            }
            else
            {
                Summary = "Update an existing " + objName + " item ";
            }

            int updateColumns = Config.ColumnValues.Count;
            Summary += "with " + updateColumns.ToString() + " column value" + (updateColumns != 1 ? "s" : "");
            if (Config.RemoteQuery)
            {
                Summary += " on server";
            }

            if (Config.ReturnNewID)
            {
                Summary += " and put the ID in step " + Utility.MakeStepName(Config.ReturnNewIDToStep);
            }

            return Summary;
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.OnKnockoutChange | WorkflowEventType.OnContainerActionIconClick;
            }
        }

        public string UniqueID
        {
            get
            {
                return "*UPD";
            }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    if ((icon == null))
                    {
                        icon = new Bitmap(this.GetType().Assembly.GetManifestResourceStream(this.GetType().Namespace + ".Built_In_Functions.Icons.UpdateED.png"));
                    }
                }
                catch
                {
                }

                return icon;
            }
        }

        public string Category
        {
            get
            {
                return "Enterprise Data";
            }
        }

        public string Description
        {
            get
            {
                return "Updates or creates new Enterprise Data from the results of an app.";
            }
        }

        public string Author
        {
            get
            {
                return "TelleRa";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            UpdateEDConfig Config = UpdateEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
            if (Validating)
            {
                string objName = Config.Criteria.ObjectName;
                ObjectInfo objInfo = null;
                lock(Workflow.DBConnection)
                if (!Workflow.DBConnection.HasObject(objName))
                {
                    throw new Exception("The object \"" + objName + "\" does not exist in the system.");
                }
                else
                {
                    objInfo = Workflow.DBConnection.GetObjectInfo(objName, true);
                }

                List<string> cnames = Config.ColumnNames;
                foreach (string c in cnames)
                {
                    if (!objInfo.HasColumn(c))
                    {
                        throw new Exception("The attribute \"" + c + "\" does not exist as part of \"" + objName + "\".");
                    }
                }

                if (Config.RelateItem)
                {
                    throw new Exception("This Update/Create Enterprise Data statement was configured to make a relationship to the " + Config.RelateCriteria.ObjectName + " in a previous version.  This functionality is no longer supported.  The workflow should be updated to provide the functionality using the current feature set.");
                }
                if (Config.ReturnNewID)
                {
                    AuthoringUtility.ConfirmStepReference(Config.ReturnNewIDToStep, Workflow.ParentTask, false);
                }

                List<string> vars = Config.ColumnValues;
                foreach (string vstr in vars)
                {
                    AuthoringUtility.ConfirmStepReferences(vstr, Workflow.ParentTask, true);
                }

                AuthoringUtility.ConfirmCriteria(Config.Criteria, Workflow.ParentTask);
                return true;
            }
            else
            {
                using (var F = new frmUpdateEDConfigure(Workflow))
                {
                    // show the dialog...
                    if (F.ShowDialog() == DialogResult.Cancel)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            if (Change == ChangeType.StepRenamed)
            {
                var Config = UpdateEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
                MFCriteria criteria1 = Config.Criteria;
                criteria1.UpdateStepReferences(Source.ToString(), Target.ToString());
                Config.Criteria = criteria1;
                if (Config.ReturnNewIDToStep == Source.ToString())
                {
                    Config.ReturnNewIDToStep = Target.ToString();
                }
                // check relate
                if (Config.RelateItem)
                {
                    MFCriteria criteria2 = Config.RelateCriteria;
                    criteria2.UpdateStepReferences(Source.ToString(), Target.ToString());
                    Config.RelateCriteria = criteria2;
                }
                // var
                List<string> vals = Config.ColumnValues;
                List<string> cnames = Config.ColumnNames;
                for (int i = 0; i <= vals.Count - 1; i++)
                {
                    if (Utility.IsStep(vals[i]) && Utility.ConvertStepName(vals[i]) == Source.ToString())
                    {
                        vals[i] = Utility.MakeStepName(Target.ToString());
                    }
                }

                Config.SetColumnMappings(cnames, vals);
                Workflow.Parameters = Config.SaveToBytes();
            }
            else if (Change == ChangeType.UpgradeParameters || Change == ChangeType.StepDeleted)
            {
                var Config = UpdateEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
                Workflow.Parameters = Config.SaveToBytes();
            }
        }


        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            // step references
            UpdateEDConfig Config = UpdateEDConfig.GetConfig(Workflow.Parameters, Workflow.DBConnection);
            References.AddCriteria(Config.Criteria);
            References.AddColumns(Config.Criteria.ObjectName, Config.ColumnNames);
            List<string> Cols = Config.ColumnValues;
            List<string> Steps = new List<string>();
            foreach (string col in Cols)
            {
                if (Utility.IsStep(col))
                {
                    Steps.Add(Utility.ConvertStepName(col));
                }
            }

            References.AddSteps(Steps.ToArray());
            if (Config.InsertIfNotFound && Config.ReturnNewID)
            {
                References.AddStep(Config.ReturnNewIDToStep);
            }
            // check relate
            if (Config.RelateItem)
            {
                References.AddCriteria(Config.RelateCriteria);
            }
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmUpdateEDConfigure(Workflow));
        }

        #endregion

    }
}
