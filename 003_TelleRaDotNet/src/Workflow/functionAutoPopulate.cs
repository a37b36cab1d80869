/*
 * Describes the auto-populate workflow function to authoring, which maps attributes of the
 * database object chosen by a criteria onto steps of the task. The config is decoded with the
 * database connection, and its ColumnNames and StepNames are parallel lists that are set together
 * through SetColumnMappings. Validation checks the criteria's object, each mapped attribute and
 * each step. A step rename updates both the criteria and the step list. Execute always throws
 * NotSupportedException.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Authoring.Steps;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public class functionAutoPopulate : TelleRa.DotNet.Workflow.MFFunctionInterface, TelleRa.DotNet.Workflow.MFFunctionReferences, TelleRa.DotNet.Workflow.MFFunctionPeekConfigurationInterface
    {
        Bitmap icon = null;
        #region MFFunctionInterface Members

        public WorkflowOperation Execute(TelleRa.DotNet.Workflow.WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        public string DisplayName
        {
            get
            {
                return "Auto Populate";
            }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            string CriteriaDesc;
            AutoPopulateConfig Config=AutoPopulateConfig.GetConfig(Workflow.Parameters,Workflow.DBConnection);
            CriteriaDesc= Workflow.DBConnection.GetObjectInfo(Config.Criteria.ObjectName, false).DisplayName;
            string StepNames = "";
            // More than six steps collapse to a count, so nine steps give "9 steps"; six or fewer
            // are listed by name.
            if (Config.StepNames.Count > 6)
                StepNames = Config.StepNames.Count.ToString() + " step" + (Config.StepNames.Count == 1 ? "" : "s");
            else
            {
                foreach (string SN in Config.StepNames)
                {
                    StepNames += Utility.MakeStepName(SN) + ", ";
                }
                // TrimEnd strips every trailing comma and space character, which drops the
                // separator after the last name. With no steps the result is an empty string.
                StepNames = StepNames.TrimEnd(", ".ToCharArray());
            }
            // The " on server" suffix marks a remote query.
            return "Populate " + StepNames + " from " + CriteriaDesc + (Config.RemoteQuery ? " on server" : "");
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.AfterStepValueChange;
            }
        }

        public string UniqueID
        {
            get
            {
                return "*ATP"; 
            }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.AutoPopulate.png"));
                }
                catch { };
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
                return "This function auto-populates steps from the database.";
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
            AutoPopulateConfig Config=AutoPopulateConfig.GetConfig(Workflow.Parameters,Workflow.DBConnection);
            LibraryTask Task=Workflow.ParentTask;

            if (Validating == true)
            {
                // The object must still exist before the columns are checked, because the column
                // loop asks GetObjectInfo about that object.
                if (Workflow.DBConnection.HasObject(Config.Criteria.ObjectName) == false)
                    throw new Exception("The criteria specified is no longer valid.  An object is missing that was referred to by the criteria.  Reference to missing object " + Config.Criteria.ObjectName + ".");
                AuthoringUtility.ConfirmCriteria(Config.Criteria, Workflow.ParentTask);
                
                foreach (string S in Config.ColumnNames)
                {
                    if (Workflow.DBConnection.GetObjectInfo(Config.Criteria.ObjectName,true).HasColumn(S) == false)
                        throw new Exception("The attribute \"" + S + "\" is no longer a valid attribute of this object.");
                }
                
                foreach(string S in Config.StepNames)
                    AuthoringUtility.ConfirmStepReference(S, Workflow.ParentTask,false);

                // Empty mappings are rejected only after every listed column and step has passed
                // its checks.
                if (Config.StepNames.Count == 0 || Config.ColumnNames.Count == 0)
                {
                    throw new Exception("There are no columns mapped to steps or missing information.");
                }
                return true;
            }

            using (frmAutoPopulateConfigure f = new frmAutoPopulateConfigure(Workflow))
            {
                if(f.ShowDialog()==DialogResult.Cancel)
                    return false;
            }     
            return true;
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            // Grid definition changes return before the config is decoded. Only StepRenamed
            // rewrites the parameters; any other change leaves them as they are.
            if (Change == ChangeType.GridDefinitionChanged)
            {
                return;
            }

            AutoPopulateConfig Config=AutoPopulateConfig.GetConfig(Workflow.Parameters,Workflow.DBConnection);
            if (Change == ChangeType.StepRenamed)
            {
                // The criteria is read into a local, updated, and assigned back so that the new
                // references are stored in the config.
                Database.MFCriteria C=Config.Criteria;
                C.UpdateStepReferences(Source.ToString(), Target.ToString());
                Config.Criteria = C;

                System.Collections.Generic.List<System.String> Targets=Config.StepNames;
                for (int i = 0; i < Targets.Count; i++)
                {
                    if (Targets[i].ToString() == Source.ToString())
                        Targets[i] = Target.ToString();
                }
                // Column names are passed back unchanged alongside the renamed step list, so each
                // column stays paired with the step at the same position.
                Config.SetColumnMappings(Config.ColumnNames, Targets);
                Workflow.Parameters = Config.SaveToBytes();
            }
        }


        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            AutoPopulateConfig Config=AutoPopulateConfig.GetConfig(Workflow.Parameters,Workflow.DBConnection);
            // References cover the criteria, the mapped columns of its object, and each mapped
            // step.
            References.AddCriteria(Config.Criteria);
            References.AddColumns(Config.Criteria.ObjectName, Config.ColumnNames);
            References.AddSteps(Config.StepNames.ToArray());
        }

        #endregion

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmAutoPopulateConfigure(Workflow));
        }
    }
}
