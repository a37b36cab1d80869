/*
 * Describes, validates and configures an Else If line, reusing the If line's IfConfig parameter
 * format, its configuration dialog, and the static helpers on functionIf for correction and
 * references. GetConfigSummary rewords the If summary, and Configure either checks the step
 * references in the condition or opens the dialog. AutoCorrect may first re-save the parameter
 * bytes and then applies the shared If correction, and CompareTo decides whether two lines hold
 * the same condition. Like Else, the line outdents itself and indents the lines after it; Execute
 * throws NotSupportedException.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using TelleRa;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Runtime;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionElseIf : MFFunctionInterface, MFFunctionUsabilityInterface, MFFunctionReferences, MFFunctionPeekConfigurationInterface,
                            MFFunctionCompare
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cached icon, filled on first read of Icon and left null if the load fails.
        /// </summary>
        Bitmap icon = null;

        #region MFFunctionInterface Members

        public string DisplayName
        {
            get { return "Else If"; }
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Function; }
        }

        #endregion
        #region MFParserInformationInterface Members

        public string UniqueID
        {
            get { return "*ELF"; }
        }

        /// <summary>
        /// Takes the If summary and replaces its leading word: "If Total is 0" (matched
        /// case-insensitively) becomes "Otherwise, if Total is 0, do the following"; a summary
        /// without that prefix is wrapped whole.
        /// </summary>
        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            IfConfig config = IfConfig.GetConfig(Workflow.Parameters);
            string summary = config.GetConfigSummary();
            if (summary.StartsWith("If ", StringComparison.InvariantCultureIgnoreCase))
                summary = summary.Substring(3, summary.Length - 3);
            return "Otherwise, if " + summary + ", do the following";
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.ElseIf.png"));
                }
                catch { }
                return icon;
            }
        }

        public string Category
        {
            get { return "Branching"; }
        }

        public string Description
        {
            get
            {
                return "Else If for the current If statement.";
            }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }
        
        #endregion
        #region MFConfigurableInterface Members

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // Validation covers step references only: a non-empty Advanced expression is checked
            // as a whole and the operand lists are ignored; otherwise, each Operand1 entry is
            // checked together with the Operand2 entry at the same index, so Operand2 must hold at
            // least as many entries as Operand1.
            if (Validating)
            {
                IfConfig config = IfConfig.GetConfig(Workflow.Parameters);
                if ((config.Advanced != null) && (config.Advanced.Length > 0))
                    AuthoringUtility.ConfirmStepReferences(config.Advanced, Workflow.ParentTask, true);
                else
                    for (int i = 0; i < config.Operand1.Count; i++)
                    {
                        AuthoringUtility.ConfirmStepReferences(config.Operand1[i].ToString(), Workflow.ParentTask, true);
                        AuthoringUtility.ConfirmStepReferences(config.Operand2[i].ToString(), Workflow.ParentTask, true);
                    }

                return true;
            }
            else
            {
                // Shares the If configuration dialog, passing true as its second argument; only
                // Cancel returns false, and any other result returns true.
                using (frmIfConfigure configDlg = new frmIfConfigure(Workflow, true))
                {
                    DialogResult result = configDlg.ShowDialog();
                    if (result == DialogResult.Cancel)
                        return false;
                }
                return true;
            }
        }
        
        #endregion
        #region MFUpgradeInterface Members

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            // Parameter arrays whose first three bytes hold the values tested here are decoded and
            // re-saved by IfConfig before the shared correction runs, so
            // functionIf.AutoCorrectIfConfig sees the re-saved layout; null arrays and arrays of
            // two bytes or fewer skip that step.
            byte[] workflowParams = Workflow.Parameters;
            if ((workflowParams != null) && 
                (workflowParams.Length > 2) &&
                (workflowParams[0] == 1) &&
                (workflowParams[1] <= 1) &&
                (workflowParams[2] <= 4))
                    Workflow.Parameters = IfConfig.GetConfig(workflowParams).SaveToBytes();
            functionIf.AutoCorrectIfConfig(Change, Workflow, Source, Target);
        }
        #endregion

        #region MFFunctionUsabilityInterface Members

        /// <summary>
        /// Outdents the Else If line to its If's level; with a body at indent 2, this line is drawn
        /// at 1.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent - 1;
        }

        /// <summary>
        /// Lines after the Else If go one level deeper again, back to 2 in that example.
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
            get { return false; }
        }
        #endregion

        #region MFFunctionReferences Members

        /// <summary>
        /// Delegates to the If line's helper, so both line types report references the same way for
        /// the same condition.
        /// </summary>
        public void GetReferences(LibraryWorkflow Workflow, TaskReferences References)
        {
            functionIf.GetIfConfigReferences(Workflow, References);
        }

        #endregion

        #region MFFunctionPeekConfigurationInterface Members

        public Bitmap GetConfigDialogSnapshot(LibraryWorkflow Workflow)
        {
            return AuthoringUtility.CaptureWorkflowConfigImage(Workflow, new frmIfConfigure(Workflow, true));
        }
        #endregion

        #region MFFunctionCompare Members

        /// <summary>
        /// Two lines count as equal only when their Advanced values are equal under == and the
        /// aggregate, operand and operator lists all match through ListsEqual; the first mismatch
        /// stops the chain.
        /// </summary>
        public bool CompareTo(LibraryWorkflow WorkflowLine1, LibraryWorkflow WorkflowLine2)
        {
            IfConfig IfConfig1 = IfConfig.GetConfig(WorkflowLine1.Parameters);
            IfConfig IfConfig2 = IfConfig.GetConfig(WorkflowLine2.Parameters);
            if ((IfConfig1.Advanced == IfConfig2.Advanced) &&
                AuthoringUtility.ListsEqual(IfConfig1.Aggregate, IfConfig2.Aggregate) &&
                AuthoringUtility.ListsEqual(IfConfig1.Operand1, IfConfig2.Operand1) &&
                AuthoringUtility.ListsEqual(IfConfig1.Operand2, IfConfig2.Operand2) &&
                AuthoringUtility.ListsEqual(IfConfig1.Operator, IfConfig2.Operator))
                return true;
            return false;
        }

        #endregion
    }
}
