/*
 * Builds a plain-text report for one layout and shows it read-only. GetStatistics lists each page
 * with its view count. It counts items by type across every view, nested child items included. It
 * lists the app's non-deleted steps whose names are not among the layout's control names, and it
 * sums the sizes of the undo and redo entries. The report is built once, in the constructor; the
 * dialog only displays it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Shows what a layout holds (pages, views, items by kind, the app's steps it leaves out)
    /// and how much the undo and redo points take.
    /// </summary>
    public class frmLayoutStatistics : Form
    {
        private TextBox txtStatistics;
        private Button btnClose;

        public frmLayoutStatistics(MFScreenLayout Layout, TaskDesigner Task, List<UndoEntry> UndoList, List<UndoEntry> RedoList)
        {
            InitializeComponent();
            txtStatistics.Text = GetStatistics(Layout, Task.Task, UndoList, RedoList);
            // Clears the selection and puts the caret at the start of the report.
            txtStatistics.Select(0, 0);
        }

        private static string GetStatistics(MFScreenLayout Layout, LibraryTask Task, List<UndoEntry> UndoList, List<UndoEntry> RedoList)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Layout: " + Layout.Name);
            text.AppendLine("Target device: " + EnumDescription<ScreenLayoutType>.GetDisplayName(Layout.TargetDevice));
            text.AppendLine("Pages: " + Layout.PageCount);

            Dictionary<ControlType, int> counts = new Dictionary<ControlType, int>();
            for (uint i = 0; i < Layout.PageCount; i++)
            {
                MFPage page = Layout[i];
                // Pages are numbered from 1 for display, and an empty page name prints as (No
                // Name).
                text.AppendLine("  " + (i + 1) + ". " + (page.Name.Length == 0 ? "(No Name)" : page.Name) + ": " + page.PageViewCount + " view(s)");
                for (uint j = 0; j < page.PageViewCount; j++)
                {
                    CountControls(page[j].Controls, counts);
                }
            }
            text.AppendLine();
            text.AppendLine("Items on all views:");
            // Every ControlType value is listed, including those with a count of zero.
            foreach (ControlType type in Enum.GetValues(typeof(ControlType)))
            {
                text.AppendLine("  " + EnumDescription<ControlType>.GetDisplayName(type) + ": " + (counts.ContainsKey(type) ? counts[type] : 0));
            }

            // A step counts as placed when its StepName is among the layout's control names.
            // List.Contains compares strings with case.
            List<string> used = Layout.AllControlNames;
            List<string> unused = new List<string>();
            foreach (LibraryStep step in Task.LibrarySteps)
            {
                if (!step.IsDeleted && !used.Contains(step.StepName))
                    unused.Add(step.StepName);
            }
            text.AppendLine();
            text.AppendLine("Steps of the app not on this layout: " + unused.Count);
            foreach (string name in unused)
            {
                text.AppendLine("  " + name);
            }

            text.AppendLine();
            text.AppendLine("Undo points: " + UndoList.Count + " (" + UI.BytesToText(TotalSize(UndoList)) + ")");
            text.AppendLine("Redo points: " + RedoList.Count + " (" + UI.BytesToText(TotalSize(RedoList)) + ")");
            // The newest undo entry, the last in the list, gives the size reported here. With no
            // undo points this line is left out.
            if (UndoList.Count > 0)
                text.AppendLine("Size of this app's screens: " + UI.BytesToText(UndoList[UndoList.Count - 1].Size));
            return text.ToString();
        }

        /// <summary>
        /// Recurses into ChildControls, so items inside other items are counted too. For example, a
        /// container holding two items adds one to the container's type and one each to the types
        /// of the two items.
        /// </summary>
        private static void CountControls(MFControls Controls, Dictionary<ControlType, int> Counts)
        {
            for (uint i = 0; i < Controls.Count; i++)
            {
                MFControl control = Controls.GetControlByIndex(i);
                Counts[control.ControlType] = (Counts.ContainsKey(control.ControlType) ? Counts[control.ControlType] : 0) + 1;
                if (control.ChildControls != null)
                    CountControls(control.ChildControls, Counts);
            }
        }

        /// <summary>
        /// Adds up the Size of every entry. An empty list gives 0.
        /// </summary>
        private static long TotalSize(List<UndoEntry> Entries)
        {
            long size = 0;
            foreach (UndoEntry entry in Entries)
            {
                size += entry.Size;
            }
            return size;
        }

        private void frmLayoutStatistics_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private void InitializeComponent()
        {
            this.txtStatistics = new TextBox();
            this.btnClose = new Button();
            this.SuspendLayout();

            this.txtStatistics.Multiline = true;
            this.txtStatistics.ReadOnly = true;
            this.txtStatistics.ScrollBars = ScrollBars.Vertical;
            this.txtStatistics.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.txtStatistics.SetBounds(12, 12, 360, 300);
            this.txtStatistics.Name = "txtStatistics";
            this.btnClose.Text = "Close";
            this.btnClose.DialogResult = DialogResult.OK;
            this.btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnClose.SetBounds(292, 322, 80, 25);

            this.Controls.AddRange(new Control[] { this.txtStatistics, this.btnClose });
            this.AcceptButton = this.btnClose;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(384, 359);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Layout Statistics";
            this.Paint += new PaintEventHandler(this.frmLayoutStatistics_Paint);
            this.ResumeLayout(false);
        }
    }
}
