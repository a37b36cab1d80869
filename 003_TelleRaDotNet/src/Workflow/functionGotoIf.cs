/*
 * Workflow function that closes an If block and, per its description, goes back to re-evaluate the
 * matching If. It keeps no settings, so configuration always succeeds and renames change nothing.
 * Its only layout effect is that it is drawn one indent level out from the block body.
 */
using System;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet;
using System.Windows.Forms;
using System.IO;
using TelleRa.AppRuntime;

using System.Data.OleDb;

namespace TelleRa.DotNet.Workflow
{
    public class functionGotoIf : MFFunctionInterface, MFFunctionUsabilityInterface 
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        private System.Drawing.Bitmap icon;

        #region function elements

        public string DisplayName
        {
            get { return "Go To If"; }
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Action; }
        }

        public string UniqueID
        {
            get { return "*GIF"; }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            return "Go back to the matching If";
        }

        public System.Drawing.Bitmap Icon
        {
            get
            {
                try
                {
                    if (icon == null)
                    {
                        System.Reflection.Assembly thisExe;
                        thisExe = System.Reflection.Assembly.GetExecutingAssembly();
                        System.IO.Stream file = thisExe.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GotoIf.png");

                        icon = new System.Drawing.Bitmap(file);
                    }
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
            get { return "Goes back to and re-evaluates the current If statement."; }
        }

        public string Author
        {
            get { return "TelleRa"; }
        }

        /// <summary>
        /// Nothing is stored, so configuring and validating both succeed without showing a dialog.
        /// </summary>
        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            return true;
        }

        /// <summary>
        /// No step names are kept, so a rename leaves nothing to update.
        /// </summary>
        public void AutoCorrect(ChangeType Change, TelleRa.DotNet.Authoring.LibraryWorkflow Workflow, object Source, object Target)
        {
        }

        /// <summary>
        /// Drawing this line one level out lines it up with the If it returns to. For example, a
        /// body at indent 3 puts this line at 2.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent - 1;
        }

        /// <summary>
        /// The indent is left unchanged after this line, so the next line stays at 2 in the example
        /// above.
        /// </summary>
        public int ChangePostIndentLevel(int CurrentIndent)
        {
            return CurrentIndent;
        }

        /// <summary>
        /// No style or option values are supplied for this line.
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
