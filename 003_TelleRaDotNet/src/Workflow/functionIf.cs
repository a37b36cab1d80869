/*
 * Designer-side entry for the "*IF" workflow function, which opens a conditional block in a
 * workflow. Its config is either a single advanced expression with stored parser tokens, or
 * parallel lists of operands compared pairwise. Validation checks step references and that the If
 * lines in the workflow balance against the End If and Go To If lines. After a step rename or an
 * upgrade it rewrites the config and re-tokenizes the expression so the tokens match the text. It
 * also raises the indent of the lines that follow it, reports referenced steps, and compares two
 * If lines by their config.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Management;
using System.Reflection;
using TelleRa.WorkflowBuiltIns.BuiltInFunction_Uniques;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.WorkflowBuiltIns;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.RPNParser;

namespace TelleRa.DotNet.Workflow
{
    #region If
    public class functionIf : MFFunctionInterface, MFFunctionUsabilityInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface, MFFunctionCompare
    {
        /// <summary>
        /// Always throws: execution is not handled by this designer-side class.
        /// </summary>
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds the icon bitmap once it has loaded successfully.
        /// </summary>
        private Bitmap icon = null;
        public string DisplayName
        {
            get { return "If/Then"; }
        }
        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.CollectTime; }
        }
        public string UniqueID
        {
            get { return "*IF"; }
        }
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            IfConfig Config = IfConfig.GetConfig(Workflow.Parameters);
            //
            return Config.GetConfigSummary();
        }
        public string Description
        {
            get { return "Execute workflow statements when a condition is met."; }
        }
        /// <summary>
        /// Loads the embedded icon on first use. Errors are swallowed, so the getter may return
        /// null and retries on the next call.
        /// </summary>
        public Bitmap Icon
        {
            get
            {
                try
                {
                    //
                    if (icon == null)
                    {
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.If.png"));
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
            get { return "Branching"; }
        }
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            if (Validating)
            {
                IfConfig Config = IfConfig.GetConfig(Workflow.Parameters);
                // A non-empty Advanced expression takes priority, and the operand lists are not
                // checked in that case. Operand2 is indexed by position for each Operand1 entry.
                if (Config.Advanced != null && Config.Advanced.Length > 0)
                {
                    AuthoringUtility.ConfirmStepReferences(Config.Advanced, Workflow.ParentTask, true);
                }
                else
                {
                    for (int I = 0; I < Config.Operand1.Count; I++)
                    {
                        AuthoringUtility.ConfirmStepReferences(Config.Operand1[I].ToString(), Workflow.ParentTask, true);
                        AuthoringUtility.ConfirmStepReferences(Config.Operand2[I].ToString(), Workflow.ParentTask, true);
                    }
                }

                //
                LibraryWorkflowCollection LibraryWorkflows = Workflow.Parent;
                int Count = 0;
                // Counts +1 for each If line and -1 for each End If or Go To If line, skipping
                // deleted and disabled lines. For example, two If lines with one End If and one Go
                // To If give 0, which passes; two If lines with one End If give 1, which throws.
                for (long Index = 0; Index < LibraryWorkflows.Count; Index++)
                {
                    LibraryWorkflow LibraryWorkflow = LibraryWorkflows[(int)Index];
                    if (LibraryWorkflow.IsDeleted == false && LibraryWorkflow.Disabled == false)
                    {
                        if (LibraryWorkflow.FunctionID == "*IF")
                        {
                            Count++;
                        }
                        else if (LibraryWorkflow.FunctionID == "*EIF" || LibraryWorkflow.FunctionID == "*GIF")
                        {
                            Count--;
                        }
                    }
                }
                if (Count == 0)
                {
                    return true;
                }
                else
                {
                    throw new Exception("The number of \"If\" functions doesn't match the number of \"End If\" and/or \"Go To If\" functions.");
                }
            }
            //
            using (frmIfConfigure Frm = new frmIfConfigure(Workflow, false))
            {
                DialogResult Result = Frm.ShowDialog();
                // Only Cancel returns false. Any other dialog result counts as configured.
                if (Result == DialogResult.Cancel)
                {
                    return false;//The result must remain unchanged.
                }
            }
            return true;
        }
        public string Author
        {
            get
            {
                return "Copyright © TelleRa, LLC.  All Rights Reserved.";
            }
        }
        /// <summary>
        /// Ignores every change type except rename, delete and upgrade, returning before any save.
        /// StepDeleted passes this filter but has no branch below, so for it the config is just
        /// decoded and saved again.
        /// </summary>
        public static void AutoCorrectIfConfig(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            if (Change != ChangeType.StepRenamed && Change != ChangeType.StepDeleted && Change != ChangeType.UpgradeParameters)
            {
                return;
            }
            IfConfig Config = IfConfig.GetConfig(Workflow.Parameters);
            if (Change == ChangeType.StepRenamed)//Rename step references
            {
                // In operand mode, each operand in both lists is rewritten in place and the lists
                // are assigned back to the config.
                if (Config.Advanced.Length == 0)
                {
                    List<string> Operand1 = Config.Operand1;
                    List<string> Operand2 = Config.Operand2;
                    for (int I = 0; I < Operand1.Count; I++)
                    {
                        Operand1[I] = AuthoringUtility.UpdateStepReferences(Operand1[I], Source.ToString(), Target.ToString());
                        Operand2[I] = AuthoringUtility.UpdateStepReferences(Operand2[I], Source.ToString(), Target.ToString());
                    }
                    Config.Operand1 = Operand1;
                    Config.Operand2 = Operand2;
                }
                else
                {
                    Config.Advanced = AuthoringUtility.UpdateStepReferences(Config.Advanced, Source.ToString(), Target.ToString());
                    //autocorrect the tokens
                    RPNParser.RPNParser Parser = new RPNParser.RPNParser();
                    // The tokens are regenerated from the renamed expression, so the stored tokens
                    // and the text stay in step.
                    Config.AdvancedTokens = Parser.GetTokens(Config.Advanced, true);
                }
            }
            else if (Change == ChangeType.UpgradeParameters)
            {
                //autocorrect the tokens
                if (Config.Advanced.Length > 0 && Config.AdvancedTokens.Length == 0)
                {
                    //Tokenize for when parsing evaluations.
                    RPNParser.RPNParser Parser = new RPNParser.RPNParser();
                    Config.AdvancedTokens = Parser.GetTokens(Config.Advanced, true);
                }
            }
            Workflow.Parameters = Config.SaveToBytes();
        }
        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            AutoCorrectIfConfig(Change, Workflow, Source, Target);
        }
        /// <summary>
        /// An If line keeps the indent level it was given.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent;
        }
        /// <summary>
        /// Lines after an If are indented one level deeper, which places them inside the
        /// conditional block.
        /// </summary>
        public int ChangePostIndentLevel(int CurrentIndent)
        {
            return CurrentIndent + 1;
        }
        public UsabilityStyle GetStyle(LibraryWorkflow Workflow)
        {
            return null;
        }
        public object GetOption(UsabilityOptions Option, object Parameters)
        {
            return null;
        }
        public bool UseVariableRowHeight
        {
            get
            {
                return false;
            }
        }
        public object GetConfiguration(ScheduledWorkflow Workflow)
        {
            return IfConfig.GetConfig(Workflow.Parameters);
        }
        /// <summary>
        /// Reports step references found in the advanced expression, plus any operand that is a
        /// step reference, converted through ConvertStepName.
        /// </summary>
        public static void GetIfConfigReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            IfConfig Config = IfConfig.GetConfig(Workflow.Parameters);
            //
            if (Config.Advanced != null && Config.Advanced.Length >= 0)
            {
                References.AddSteps(Utility.GetStepReferences(Config.Advanced));
            }
            foreach (string Operand1 in Config.Operand1)
            {
                if (Utility.IsStep(Operand1))
                {
                    References.AddStep(Utility.ConvertStepName(Operand1));
                }
            }
            foreach (string Operand2 in Config.Operand2)
            {
                if (Utility.IsStep(Operand2))
                {
                    References.AddStep(Utility.ConvertStepName(Operand2));
                }
            }
        }
        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            GetIfConfigReferences(Workflow, References);
        }
        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmIfConfigure(Workflow, false));
        }
        /// <summary>
        /// Two If lines match only when the expression text and all four lists, Aggregate,
        /// Operand1, Operand2 and Operator, are equal.
        /// </summary>
        public bool CompareTo(LibraryWorkflow WorkflowLine1, LibraryWorkflow WorkflowLine2)
        {
            IfConfig Config1 = IfConfig.GetConfig(WorkflowLine1.Parameters);
            IfConfig Config2 = IfConfig.GetConfig(WorkflowLine2.Parameters);
            if (Config1.Advanced == Config2.Advanced
                && AuthoringUtility.ListsEqual(Config1.Aggregate, Config2.Aggregate)
                && AuthoringUtility.ListsEqual(Config1.Operand1, Config2.Operand1)
                && AuthoringUtility.ListsEqual(Config1.Operand2, Config2.Operand2)
                && AuthoringUtility.ListsEqual(Config1.Operator, Config2.Operator))
            {
                return true;
            }
            return false;
        }
    }
    #endregion
}
