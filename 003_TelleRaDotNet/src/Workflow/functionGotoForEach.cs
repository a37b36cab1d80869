/*
 * Workflow function that marks the end of a For Each Grid Row block and, per its summary, sends
 * control back to that loop. Its authoring side stores no settings, so configuration always
 * succeeds and step renames change nothing. Its only layout effect is on indentation in the
 * workflow list.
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
    public class functionGotoForEach : MFFunctionInterface , MFFunctionUsabilityInterface 
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        private System.Drawing.Bitmap icon;

        #region function elements

        public string DisplayName
        {
            get { return "Go To For Each Grid Row"; }
        }

        public WorkflowEventType SupportedEvent
        {
            get { return WorkflowEventType.Action; }
        }

        public string UniqueID
        {
            get { return "*GFR"; }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            return "Go back to previous For Each Grid Row function";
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
                        System.IO.Stream file = thisExe.GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.GridEndForEach.png");

                        icon = new System.Drawing.Bitmap(file);
                    }
                }
                catch { }
                return icon;
            }
        }

        public string Category
        {
            get { return "Multi-Value Grid"; }
        }

        public string Description
        {
            get { return "Goes back to the previous For Each Grid Row function"; }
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
        /// Drawing this line one level out lines it up with the loop it closes. For example, a body
        /// at indent 2 puts this line at 1.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            return CurrentIndent - 1;
        }

        /// <summary>
        /// The indent is left unchanged after this line, so the next line stays at the outer level,
        /// which is 1 in the example above.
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
