/*
 * Describes the Comment workflow line, a design-time note shown in the workflow whose Execute
 * throws. Its CommentConfig, read from Workflow.Parameters, holds the comment text, a background
 * colour, a text colour and a bold flag. GetConfigSummary shows the text, and GetStyle turns the
 * colours and bold flag into a UsabilityStyle. AutoCorrect rewrites step references in the text
 * after a step rename, and CompareTo decides whether two comment lines are equal.
 */
using System;
using System.Drawing;
using System.Reflection;

using TelleRa.DotNet.Authoring;
using System.Windows.Forms;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.AppRuntime;
using TelleRa.Workflow;
using TelleRa.DotNet.Database;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace TelleRa.DotNet.Workflow
{
    /// <summary>
    /// Allows annotations to be added to the workflow as a sort of remark or comment.
    /// </summary>
    public partial class functionComment : MFFunctionInterface, MFFunctionUsabilityInterface, MFFunctionCompare
    {
        public WorkflowOperation Execute(WorkflowExecuteInfo ExecutionInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cached icon; it stays null until the resource loads successfully.
        /// </summary>
        private Bitmap icon;

        public functionComment()
        {

        }

        public string DisplayName
        {
            get
            {
                return "Comment";
            }
        }

        public WorkflowEventType SupportedEvent
        {
            get
            {
                return WorkflowEventType.ProcessStep;
            }
        }

        public string UniqueID
        {
            get
            {
                return "*CMT";
            }
        }

        public string GetConfigSummary(LibraryWorkflow Workflow)
        {
            // Any exception while reading the configuration is swallowed, and an empty summary is
            // returned instead.
            try
            {
                CommentConfig config = CommentConfig.GetConfig(Workflow.Parameters);
                return config.Comment;
            }
            catch
            {
            }

            return "";
        }

        public string Description
        {
            get
            {
                return "Allows for a design time comment to be inserted into workflow.";
            }
        }

        // Leave this code as-is.  It pulls the image from a resource
        public Bitmap Icon
        {
            // The resource bitmap is loaded once and cached. A failed load is swallowed, so null
            // is returned and the next get retries.
            get
            {
                try
                {
                    if (icon == null)
                    {
                        icon = new Bitmap(Assembly.GetExecutingAssembly().GetManifestResourceStream("TelleRa.DotNet.Workflow.Built_In_Functions.Icons.Comment.png"));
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
                return "General";
            }
        }

        public bool Configure(LibraryWorkflow Workflow, bool Validating)
        {
            // Validation always succeeds, because no reference in the comment is checked.
            if (Validating)
            {
                return true;
            }

            // Only OK counts as configured; Cancel or any other result returns false.
            using (frmCommentConfigure dialog = new frmCommentConfigure(Workflow))
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }
            }

            return false;
        }

        public string Author
        {
            get
            {
                return "TelleRa";
            }
        }

        public void AutoCorrect(ChangeType Change, LibraryWorkflow Workflow, object Source, object Target)
        {
            if (Change == ChangeType.StepRenamed)
            {
                // Renames with a null old or new name are ignored. The "{S:" check skips the
                // update when the text has no step reference, and parameters are saved only if the
                // rewritten text differs. Any exception is swallowed and does not reach the
                // caller.
                if (Source != null && Target != null)
                {
                    try
                    {
                        CommentConfig config = CommentConfig.GetConfig(Workflow.Parameters);
                        string comment = config.Comment;
                        if (comment.IndexOf("{S:") >= 0)
                        {
                            string revised = AuthoringUtility.UpdateStepReferences(comment, Source.ToString(), Target.ToString());

                            if (!revised.Equals(comment))
                            {
                                config.Comment = revised;
                                Workflow.Parameters = config.SaveToBytes();
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Indentation is passed through unchanged, so this line shifts neither itself nor the
        /// lines after it.
        /// </summary>
        public int ChangePreIndentLevel(int CurrentIndent)
        {
            // Nothing to adjust
            return CurrentIndent;
        }

        public int ChangePostIndentLevel(int CurrentIndent)
        {
            // Nothing to adjust
            return CurrentIndent;
        }

        public UsabilityStyle GetStyle(LibraryWorkflow Workflow)
        {
            // Unlike GetConfigSummary, reading the configuration here is not wrapped in a try, so
            // a reading failure reaches the caller.
            CommentConfig config = CommentConfig.GetConfig(Workflow.Parameters);
            return new UsabilityStyle() { BackgroundColor = config.BackgroundColor, TextColor = config.TextColor, Bold = config.Bold };
        }

        public object GetOption(UsabilityOptions Option, object Parameters)
        {
            // Nothing is needed by this function
            return null;
        }

        public bool UseVariableRowHeight
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Allows for comparison of two comment function configurations.
        /// </summary>
        /// <param name="WorkflowLine1">The first workflow configuration to compare with.</param>
        /// <param name="WorkflowLine2">The second comment configuration to compare with.</param>
        /// <returns><c>True</c> if the comment configurations match exactly otherwise <c>false</c> for anything else.</returns>
        public bool CompareTo(LibraryWorkflow WorkflowLine1, LibraryWorkflow WorkflowLine2)
        {
            // Only the comment text takes part, so two lines with equal text but different colours
            // or bold setting compare as equal. String == compares ordinally, which makes the
            // check case-sensitive.
            CommentConfig config1 = CommentConfig.GetConfig(WorkflowLine1.Parameters);
            CommentConfig config2 = CommentConfig.GetConfig(WorkflowLine2.Parameters);
            return config1.Comment == config2.Comment;
        }
    }
}
