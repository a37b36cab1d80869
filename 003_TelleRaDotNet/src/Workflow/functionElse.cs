/*
 * Supplies the designer metadata for an Else line inside an If block: a fixed name, summary,
 * category and icon. Configure always succeeds without a dialog, and AutoCorrect does nothing. The
 * indent rules place the Else line at its If's level and indent the lines after it again. Execute
 * throws NotSupportedException.
 */
using System.Drawing;

using TelleRa;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Runtime;
using TelleRa.DotNet.Authoring;

namespace TelleRa.DotNet.Workflow
{
    public partial class functionElse : MFFunctionInterface, MFFunctionUsabilityInterface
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
            get { return "Else"; }
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Function; }
        }

        #endregion
        #region MFParserInformationInterface Members

        public string UniqueID
        {
            get { return "*ELS"; }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            return "Otherwise do the following";
        }

        public Bitmap Icon
        {
            get 
            {
                try
                {
                    // Any failure to load the embedded image is swallowed, leaving the property to
                    // return null.
                    if (icon == null)
                        icon = new Bitmap(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.ElseIf.png"));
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

        public string Description
        {
            get
            {
                return "Else for the current If statement";
            }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }
        
        #endregion
        #region MFConfigurableInterface Members

        /// <summary>
        /// Returns true for both validation and editing without reading Parameters, so no dialog is
        /// shown and nothing can fail.
        /// </summary>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            return true;
        }
        
        #endregion
        #region MFUpgradeInterface Members

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
        }

        #endregion
        
        #region MFFunctionUsabilityInterface Members

        /// <summary>
        /// Pulls the Else line back one level, to where its If was drawn: inside a body at indent
        /// 2, the Else line sits at 1.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent - 1;
        }

        /// <summary>
        /// Indents the lines after the Else by one level again, so from the Else at 1 the next line
        /// is drawn at 2.
        /// </summary>
        public int ChangePostIndentLevel(int CurrentIndent)
        {
            return CurrentIndent + 1;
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
