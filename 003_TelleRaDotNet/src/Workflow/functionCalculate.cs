/*
 * Describes the calculate workflow function to authoring: a formula whose result is put into a
 * target step. CalculateConfig holds the formula text together with FormulaTokens from
 * RPNParser.GetTokens, and each rename here rewrites the text and then re-tokenizes it so the two
 * stay consistent. Validation confirms the target step and the references inside the formula.
 * CompareTo treats two lines as equal when their formula text and target step match. Execute
 * always throws NotSupportedException.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.RPNParser;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Authoring.Steps;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.Workflow
{
    public class functionCalculate : TelleRa.DotNet.Workflow.MFFunctionInterface, TelleRa.DotNet.Workflow.MFFunctionReferences, TelleRa.DotNet.Workflow.MFFunctionPeekConfigurationInterface, TelleRa.DotNet.Workflow.MFFunctionCompare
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
                return "Calculate";
            }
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
                return "*CLC"; 
            }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            CalculateConfig Config=CalculateConfig.GetConfig(Workflow.Parameters);
            return "Execute formula \"" + Config.Formula + "\" and put result in {S:" + Config.TargetStep + "}";
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.Calculate.png"));
                }
                catch { ;}
                return icon;
            }
        }

        public string Category
        {
            get
            {
                return "Math";
            }
        }

        public string Description
        {
            get
            {
                return "This function is used to perform a calculation and put the result into a step.";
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
            LibraryTask Task=Workflow.ParentTask;
            CalculateConfig Config=CalculateConfig.GetConfig(Workflow.Parameters);
            if (Validating == true)
            {
                // The target is checked as a single step, and the whole formula text is passed to
                // ConfirmStepReferences.
                AuthoringUtility.ConfirmStepReference(Config.TargetStep,Workflow.ParentTask,false);
                AuthoringUtility.ConfirmStepReferences(Config.Formula, Workflow.ParentTask,true);
                return true;
            }
            else
            {
                using (frmCalculateConfigure f = new frmCalculateConfigure(Workflow))
                {
                    // Only an OK result returns true; Cancel or any other result falls through to
                    // the final return false.
                    if (f.ShowDialog() == DialogResult.OK)
                        return true; 
                }
            }
            return false; 
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            CalculateConfig Config=CalculateConfig.GetConfig(Workflow.Parameters);
            // An empty formula ends the method for every change type, before the target step is
            // looked at and without saving.
            if (Config.Formula.Length == 0)
                return;

            switch (Change)
            {
                case ChangeType.StepRenamed:
                    // The formula text is rewritten first and then re-tokenized, so FormulaTokens
                    // reflect the new step name.
                    Config.Formula = AuthoringUtility.UpdateStepReferences(Config.Formula, Source.ToString(), Target.ToString());
                    if (Config.TargetStep == Source.ToString())
                        Config.TargetStep = Target.ToString();
                    RPNParser.RPNParser R = new RPNParser.RPNParser();
                    Config.FormulaTokens = R.GetTokens(Config.Formula,false);
                    break;
                case ChangeType.UpgradeParameters:
                    // The upgrade fills in tokens only for a formula that has text but no tokens,
                    // for example parameters saved with a formula and an empty token array.
                    if (Config.Formula.Length > 0 && Config.FormulaTokens.Length == 0)
                    {
                        //No formula tokens exist, this is a string formula not RPN
                        R = new RPNParser.RPNParser();
                        // R is the variable declared in the StepRenamed section; switch sections
                        // share one scope, so it is assigned here without a new declaration.
                        Config.FormulaTokens = R.GetTokens(Config.Formula,false);
                    }
                    break;
                default:
                    // Any other change type returns without saving.
                    return;
            }
            Workflow.Parameters = Config.SaveToBytes();
        }

        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            CalculateConfig Config=CalculateConfig.GetConfig(Workflow.Parameters);
            References.AddStep(Config.TargetStep);
            // The target step plus every step reference found in the formula text.
            References.AddSteps(Utility.GetStepReferences(Config.Formula));
        }

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmCalculateConfigure(Workflow));
        }

        #region MFFunctionCompare Members

        public bool CompareTo(LibraryWorkflow WorkflowLine1, LibraryWorkflow WorkflowLine2)
        {
            CalculateConfig Config1 = CalculateConfig.GetConfig(WorkflowLine1.Parameters);
            CalculateConfig Config2 = CalculateConfig.GetConfig(WorkflowLine2.Parameters);
            // The comparison uses only the formula text and the target step; FormulaTokens are not
            // compared.
            if (Config1.Formula != Config2.Formula) return false;
            if (Config1.TargetStep != Config2.TargetStep) return false;
            return true;
        }
        #endregion
        #endregion
    }
}
