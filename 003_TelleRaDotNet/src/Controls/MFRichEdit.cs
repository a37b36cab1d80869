using System;
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// The plain-text editor of formulas and SQL, which inserts step references and snippets at
    /// the caret.
    /// </summary>
    public class MFRichEdit : RichTextBox5
    {
        public MFRichEdit()
        {
            DetectUrls = false;
        }

        /// <summary>
        /// Inserts a reference to the step ("{S:Step Name}") followed by a space.
        /// </summary>
        public void AddStep(string StepName)
        {
            AddStep(StepName, true);
        }

        public void AddStep(string StepName, bool AppendSpaceAfter)
        {
            InsertText(Utility.MakeStepName(StepName) + (AppendSpaceAfter ? " " : ""));
        }

        /// <summary>
        /// Replaces the selection with Text. When Text holds PutCursorAtToken, the first token is
        /// taken out and the caret left in its place; otherwise the caret goes after the text.
        /// </summary>
        public void InsertText(string Text, string PutCursorAtToken = null)
        {
            int start = SelectionStart;
            int caret = -1;
            if (PutCursorAtToken != null && PutCursorAtToken.Length > 0)
            {
                caret = Text.IndexOf(PutCursorAtToken, StringComparison.Ordinal);
                if (caret >= 0)
                    Text = Text.Remove(caret, PutCursorAtToken.Length);
            }
            SelectedText = Text;
            SelectionLength = 0;
            SelectionStart = start + (caret >= 0 ? caret : Text.Length);
        }
    }
}
