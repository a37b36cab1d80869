/*
 * Popup body for the step dropdown: a top panel holding a text box, an optional New Step link, and
 * a step list filling the rest. It turns keys and clicks into AcceptValue or CancelEdit calls on
 * the owning GridColumnStepDropdown. It also works out the value to commit, from either the typed
 * text or the list selection. SetCurrentValue records the text it shows, so CustomValueChanged and
 * CurrentSelection can tell whether the user typed something. The panel repaints the grid
 * underneath it, so only the text box appears to overlay the cell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;
using TelleRa.AppRuntime;

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
    internal class GridStepDropdownContent : Control
    {
        internal Panel panel;
        private bool allowCustomValues;
        internal MFTextBox textBox;
        internal StepPickerDropDown stepList;
        /// <summary>
        /// Text put in the box by SetCurrentValue when custom values are on; it is compared with
        /// the current text to detect typing.
        /// </summary>
        private string originalTextValue;
        private LinkLabel newStep;
        /// <summary>
        /// Extra entries from SetCustomEntries, appended to the caller's list by GetAvailableSteps.
        /// </summary>
        private List<ListEntry<object>> customEntries;
        private GridColumnStepDropdown parent;

        internal GridStepDropdownContent(GridColumnStepDropdown Parent)
        {
            parent = Parent;
            panel = new Panel();
            // Docking is laid out from the back of the z-order. The panel, added first and never
            // brought forward, takes the top edge, the New Step link docks below it, and the step
            // list fills what remains.
            panel.Dock = DockStyle.Top;
            panel.AutoSize = false;
            panel.Paint += new PaintEventHandler(panel_Paint);
            panel.Click += panel_Click;
            this.Controls.Add(panel);
            textBox = new MFTextBox();
            panel.Controls.Add(textBox);
            textBox.SystemBorder = false;
            textBox.Visible = true;
            textBox.GotFocus += new EventHandler(textBox_GotFocus);
            // Read from the owner during construction, so the owner must have its styling flag set
            // before creating this content.
            bool useDesktopStyling = parent.UseDesktopStyling;
            if (parent.allowNewStep)
            {
                newStep = new LinkLabel();
                newStep.Text = "New Step...";
                newStep.LinkColor = useDesktopStyling ? GraphicCache.LinkTextColor : Color.Blue;
                newStep.LinkClicked += new LinkLabelLinkClickedEventHandler(NewStepClick);
                newStep.BackColor = Color.White;
                newStep.Padding = new Padding(2, 2, 2, 2);
                newStep.Dock = DockStyle.Top;
                newStep.AutoSize = true;
                // AutoSize is switched on only to measure the label's natural height, then turned
                // off so docking keeps that height.
                int h = newStep.Height;
                newStep.AutoSize = false;
                newStep.Height = h;
                newStep.Visible = true;
                this.Controls.Add(newStep);
                newStep.BringToFront();
            }
            stepList = new StepPickerDropDown(this);
            stepList.AutoSimpleView = true;
            stepList.Dock = DockStyle.Fill;
            this.Controls.Add(stepList);
            stepList.BringToFront();
        }
        private void NewStepClick(object sender, EventArgs e)
        {
            // Grid, row and column are captured before the dialog opens, because CancelEdit clears
            // them on the owner.
            if (parent == null || parent.task == null) return;
            IEditableGrid currentGrid = parent.CurrentGrid;
            int row = parent.Row;
            int column = parent.Column;
            try
            {
                // While InNewStep is set, a click returns here, and SetupForShow disables the link
                // in any popup shown meanwhile.
                if (StepContextMenu.InNewStep != null) return;
                StepContextMenu.InNewStep = this;
                LibraryStep newstep = null;
                bool cancel = false;
                // The owner's BeforeNewStep handler may supply a step or cancel. Without a step
                // from it, a new library step is added to the task.
                newstep = parent.NotifyBeforeNewStep(row, column, ref cancel);
                if (cancel) return;
                if (newstep == null) newstep = parent.task.Task.LibrarySteps.Add();
                using (EditStepForm es = new EditStepForm(parent.task, newstep, true, true, false,
                    WorkflowControlFilterType.Step, null))
                {
                    if (es.ShowDialog() == DialogResult.OK && !newstep.IsDeleted)
                    {
                        // The cell receives a step reference built from the step name, written
                        // straight through ChangeCellValue without ValidateUserValue.
                        currentGrid.ChangeCellValue(row, column, "{S:" + newstep.StepName + "}");
                    }
                    // The editor is closed through CancelEdit whether or not the dialog was
                    // confirmed, so FinishEdit and AfterCellEdit are not called for this change.
                    parent.CancelEdit();
                }
            }
            catch (Exception ex) { Err.ShowError(this.Parent, "An error has occurred while adding this new step: " + ex.Message, MessageBoxIcon.Exclamation); }
            finally
            {
                // Cleared on every exit from the try, so the link is enabled again on the next
                // show.
                StepContextMenu.InNewStep = null;
                currentGrid = null;
            }
        }
        public void SetupForShow(InfoGrid ParentGrid, Rectangle CellBounds)
        {
            // For example, at 96 DPI a 183 pixel cell area is widened to the 216 pixel (2.25 inch)
            // minimum. The text box keeps 183 pixels and is placed at x = 33, the right end of the
            // panel.
            int width = CellBounds.Width;
            int tboxWidth = width;
            int minWidth = Convert.ToInt32(UI.CurrentDPI.Width * 2.25);
            if (width < minWidth) width = minWidth;
            Width = width;
            textBox.Bounds = new Rectangle(panel.Width - tboxWidth, 0, tboxWidth, textBox.Height);
            // The panel is as tall as the text box; the list below it gets 2.25 inch of extra
            // height, 216 pixels at 96 DPI.
            panel.Height = textBox.Height;
            textBox.BackColor = ParentGrid.BackColor;
            textBox.ForeColor = ParentGrid.ForeColor;
            textBox.BorderColor = ParentGrid.GridLineColor;
            if (newStep != null) newStep.BackColor = ParentGrid.BackColor;
            Size = new Size(width, panel.Height + Convert.ToInt32(UI.CurrentDPI.Height * 2.25));
            // The link is disabled while any new-step dialog is open.
            if (newStep != null) newStep.Enabled = StepContextMenu.InNewStep == null;
            stepList.BeforeDropDown();
            if (allowCustomValues) textBox.SelectAll();
        }
        private void textBox_GotFocus(object sender, EventArgs e)
        {
            if (allowCustomValues) textBox.SelectAll();
        }
        private void panel_Click(object sender, EventArgs e)
        {
            // Clicking the strip of the panel that shows the grid ends the edit without a value.
            parent.CancelEdit();
        }
        private void panel_Paint(object sender, PaintEventArgs e)
        {
            // r is the panel's area in the grid's client coordinates. Shifting the origin by -r
            // makes the grid paint that area at the panel's origin, so the strip left of the text
            // box shows the grid under the popup.
            Rectangle r = parent.Parent.RectangleToClient(panel.RectangleToScreen(panel.ClientRectangle));
            e.Graphics.TranslateTransform(-r.X, -r.Y);
            try
            {
                using (PaintEventArgs pe = new PaintEventArgs(e.Graphics, r))
                {
                    pe.Graphics.SetClip(r);
                    InvokePaintBackground(parent.Parent, pe);
                    InvokePaint(parent.Parent, pe);
                }
            }
            finally
            {
                // The transform is restored in finally, so the panel's own painting is unaffected
                // even if grid painting throws.
                e.Graphics.TranslateTransform(r.X, r.Y);
            }
        }
        protected override bool ProcessKeyPreview(ref Message m)
        {
            // Only these three message codes are examined; Escape in any of them cancels the edit
            // and the message is consumed.
            if (m.Msg == 0x100 || m.Msg == 0x101 || m.Msg == 0x104)
            {
                KeyEventArgs e = new KeyEventArgs((Keys)(m.WParam.ToInt32() | (int)ModifierKeys));
                if (e.KeyCode == Keys.Escape)
                {
                    parent.CancelEdit();
                    return true;
                }
            }
            return base.ProcessKeyPreview(ref m);
        }
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (textBox.Focused)
            {
                if (allowCustomValues)
                {
                    // keyData includes modifiers, so only a bare Tab or Enter commits; Shift+Tab
                    // passes on.
                    if (keyData == Keys.Tab || keyData == Keys.Return)
                    {
                        parent.AcceptValue(CurrentSelection);
                        return true;
                    }
                }
            }
            else if (stepList.Focused)
            {
                // In the list only Enter commits, whether or not custom values are allowed.
                if (keyData == Keys.Return)
                {
                    parent.AcceptValue(CurrentSelection);
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        public string CurrentSelection
        {
            get
            {
                string selectedValue = stepList.SelectedValue;
                bool itemSelected = stepList.SelectedIndex > -1;
                // For example, a cell shown as Amount with its item still selected returns the
                // list value. After typing Amount2, or with nothing selected, the typed text is
                // returned instead.
                if (allowCustomValues)
                {
                    if (!itemSelected || originalTextValue != textBox.Text) return textBox.Text;
                }
                return selectedValue;
            }
        }
        public void AcceptCurrentSelection()
        {
            parent.AcceptValue(CurrentSelection);
        }
        internal List<LibraryStep> GetAvailableSteps(ref List<ListEntry<object>> CustomEntries)
        {
            // Appends onto the caller's list, which must exist whenever custom entries are set.
            if (customEntries != null && customEntries.Count > 0)
                CustomEntries.AddRange(customEntries);
            return parent.GetAvailableSteps();
        }
        internal void SetCustomEntries(List<ListEntry<object>> CustomEntries)
        {
            customEntries = CustomEntries;
        }
        public bool AllowCustomValues
        {
            get
            {
                return allowCustomValues;
            }
            set
            {
                allowCustomValues = value;
                textBox.ReadOnly = !allowCustomValues;
            }
        }
        public string GetDisplayValueOfEntry(object CellValue)
        {
            if (CellValue != null)
            {
                // Step references are shown through ConvertStepName, other values by ToString, and
                // null gives null.
                if (Utility.IsStep(CellValue.ToString())) return Utility.ConvertStepName(CellValue.ToString());
                return CellValue.ToString();
            }
            return null;
        }
        public void SetCurrentValue(object Value)
        {
            // Only string values are checked as step references.
            bool isStep = Value is string && Utility.IsStep(Value.ToString());
            stepList.SelectedValue = Value == null ? null : Value.ToString();
            if (allowCustomValues)
            {
                if (isStep) textBox.Text = Utility.ConvertStepName(Value.ToString());
                else textBox.Text = Value == null ? "" : Value.ToString();
                // Recording the shown text keeps CustomValueChanged false until the user edits the
                // box.
                originalTextValue = textBox.Text;
            }
            else
            {
                // Without custom values the box shows only a step name and is otherwise blank.
                // originalTextValue is left as it was, and CustomValueChanged is false whenever
                // custom values are off.
                if (isStep) textBox.Text = Utility.ConvertStepName(Value.ToString());
                else textBox.Text = "";
            }
        }
        public bool CustomValueChanged { get { return allowCustomValues && originalTextValue != textBox.Text; } }
        protected override void Dispose(bool disposing)
        {
            // The owner link is dropped first. Errors while disposing the children are swallowed,
            // and the references are nulled either way.
            parent = null;
            try
            {
                if (panel != null)
                {
                    panel.Dispose();
                    textBox.Dispose();
                    stepList.Dispose();
                }
            }
            catch { }
            panel = null;
            textBox = null;
            stepList = null;
            base.Dispose(disposing);
        }
    }
}
