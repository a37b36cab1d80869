using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.Design;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;
using System.Drawing;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Drop-down body that lists candidate steps under a "(None)" entry and offers a link for
    /// creating a new step.
    /// </summary>
    [ToolboxItem(false)]
    public class MFPropertyControllerChooser : Control
    {
        private IWindowsFormsEditorService winService;
        private ListBox propertySteps;
        private LibraryTask task;
        private string selectedStepName;

        internal MFPropertyControllerChooser(LibraryTask Task, List<LibraryStep> TargetSteps, string CurrentSelectedStep, IWindowsFormsEditorService WindowsFormsEditorService)
        {
            task = Task;
            selectedStepName = CurrentSelectedStep;

            // Panel dropdowns clear many of the values on their controls.  By panel dropdowns, I
            // specifically mean the ones that aren't just a dropdownlist with string or text entires.
            // These panel dropdowns include the collection editor and this control used here, the
            // property controller editor.  Somewhere in the code, it is clearing the font and back
            // color and a few other properties I'd like to preserve from the CodeDOM based designer.
            // So I can't get that as a document or this and have to run through the items and do it
            // manually.
            winService = WindowsFormsEditorService;
            // The editor service is copied in for its colours only when it is itself a Control,
            // otherwise the default colours stay.
            if (winService is Control)
            {
                BackColor = ((Control)winService).BackColor;
                ForeColor = ((Control)winService).ForeColor;
            }

            // Sized in DPI units, 1.75 by 1.5 of UI.CurrentDPI, so at 96 DPI the drop-down is 168
            // by 144 pixels.
            Size = new Size(Convert.ToInt32(1.75 * UI.CurrentDPI.Width), Convert.ToInt32(1.5 * UI.CurrentDPI.Height));
            Padding = new Padding(2,2,2,2);

            LinkLabel newLink = new LinkLabel();
            newLink.Text = "New Property Controller...";
            newLink.LinkColor = GraphicCache.LinkTextColor;
            newLink.LinkClicked += new LinkLabelLinkClickedEventHandler(newLink_LinkClicked);
            newLink.Visible = true;
            newLink.Dock = DockStyle.Bottom;
            newLink.LinkBehavior = LinkBehavior.NeverUnderline;
            newLink.Padding = new Padding(0, 2, 0, 0);
            Controls.Add(newLink);

            propertySteps = new ListBox();
            propertySteps.BackColor = BackColor;
            propertySteps.ForeColor = ForeColor;
            propertySteps.IntegralHeight = false;
            propertySteps.BeginUpdate();
            // Index 0 is always "(None)", and its string item is what ChooseStep maps to null.
            propertySteps.Items.Add("(None)");

            // Stays 0, which is "(None)", when the current step is null or is not among the
            // targets.
            int targetIndex = 0;

            foreach (LibraryStep stp in TargetSteps)
            {
                propertySteps.Items.Add(stp);
                // When step names repeat, the last match wins.
                if (stp.StepName == CurrentSelectedStep)
                    targetIndex = propertySteps.Items.Count - 1;
            }
            propertySteps.EndUpdate();
            propertySteps.SelectedIndex = targetIndex;

            propertySteps.Dock = DockStyle.Fill;
            propertySteps.SelectionMode = SelectionMode.One;
            propertySteps.BorderStyle = BorderStyle.None;
            propertySteps.MouseUp += new MouseEventHandler(propertySteps_MouseUp);
            propertySteps.MouseMove += new MouseEventHandler(propertySteps_MouseMove);
            Controls.Add(propertySteps);

            // Sending the docked link to the back makes it dock before the Fill list, so the list
            // never covers it.
            newLink.SendToBack();
        }

        private void propertySteps_MouseMove(object sender, MouseEventArgs e)
        {
            // Hovering selects the row under the pointer so that a click chooses what is
            // highlighted.
            if (!propertySteps.Focused)
                propertySteps.Focus();

            int index = propertySteps.IndexFromPoint(e.Location);
            if(index >= 0)
                propertySteps.SelectedIndex = index;
        }

        private void propertySteps_MouseUp(object sender, MouseEventArgs e)
        {
            // A release outside the client area, for example after dragging out, chooses nothing
            // and leaves the drop-down open.
            if (!this.ClientRectangle.Contains(e.Location))
                return;

            ChooseStep(propertySteps.SelectedItem is LibraryStep ? ((LibraryStep)propertySteps.SelectedItem).StepName : null);
        }

        private void newLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The new step is created against the task; a null task, when there is no designer
            // host, reaches this form as is.
            using (EditPropertyChangeStepForm frm = new EditPropertyChangeStepForm(task, null))
            {
                if (frm.ShowDialog(this) == DialogResult.OK)
                    ChooseStep(frm.PropertyChangeStepName);
                else
                {
                    // On cancel the drop-down closes, selectedStepName keeps its original value,
                    // and so the previous selection is returned.
                    winService.CloseDropDown();
                    winService = null;
                }
            }
        }

        private void ChooseStep(string StepName)
        {
            selectedStepName = StepName;
            winService.CloseDropDown();
            // winService is nulled after closing, so a second choice or cancel in the same
            // drop-down would throw on a null reference.
            winService = null;
        }

        public string SelectedStep
        {
            get { return selectedStepName; }
        }
    }
}
