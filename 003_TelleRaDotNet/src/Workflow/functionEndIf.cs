/*
 * Supplies the designer metadata for an End If line that closes an If block: a fixed name,
 * summary, category and icon. Configure always succeeds without a dialog, and AutoCorrect is
 * empty. The indent rules return the line, and the lines after it, to the If's level. Execute
 * throws NotSupportedException.
 */
using System.Drawing;

using TelleRa;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Runtime;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionEndIf : MFFunctionInterface, MFFunctionUsabilityInterface
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Cached icon, filled on first read of Icon; it stays null if loading fails, so later
        /// reads retry.
        /// </summary>
        Bitmap icon = null;

        #region MFFunctionInterface Members

        public string DisplayName
        {
            get { return "End If"; }
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Function; }
        }

        #endregion
        #region MFParserInformationInterface Members

        public string UniqueID
        {
            get { return "*EIF"; }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            return "End of the previous If";
        }

        public string Description
        {
            get { return "Ends the current If statement."; }
        }

        public Bitmap Icon
        {
            get
            {
                try
                {
                    // Any failure to load the embedded image is swallowed, and null is returned.
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.EndIf.png"));
                }
                catch { }
                return icon;
            }
        }

        public string Category
        {
            get { return "Branching"; }
        }
        # endregion
        #region MFConfigurableInterface Members

        /// <summary>
        /// Returns true for both validation and editing without reading Parameters, so there is
        /// nothing to check and no dialog.
        /// </summary>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            return true;
        }

        public string Author
        {
            get { return "Copyright © TelleRa, LLC.  All Rights Reserved."; }
        }
        #endregion
        #region MFUpgradeInterface Members

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
        }

        #endregion

        #region MFFunctionUsabilityInterface Members

        /// <summary>
        /// Moves the End If line back to the level of its If: with the block body at indent 2, End
        /// If is drawn at 1.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent - 1;
        }

        /// <summary>
        /// Leaves the level unchanged after this line, so the lines following End If stay at 1 in
        /// that example, whereas Else indents again.
        /// </summary>
        public int ChangePostIndentLevel(int CurrentIndent)
        {
            return CurrentIndent;
        }

        /// <summary>
        /// Returns null for the style and for every option, whatever is asked.
        /// </summary>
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
    }
}
