/*
 * Cell editor that lets the user pick one of the task's library steps, or type a custom value,
 * from a popup list. The control itself covers the cell and paints a combo-style button at its
 * right. A ToolStripDropDown hosts GridStepDropdownContent, which holds the text box and the step
 * list. The content calls back into this class for the steps to list, for the BeforeNewStep event,
 * and for AcceptValue or CancelEdit. ShowEditor sizes and fills the content, runs the base
 * ShowEditor and then opens the popup, whose Closing handler either commits typed text or cancels.
 * The AcceptValue and CancelEdit overrides close the popup once the edit has ended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TelleRa.DotNet.Authoring;
using System.Drawing;
using TelleRa.DotNet.UserInterface;
using TelleRa.AppRuntime;

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
    public class GridColumnStepDropdown : GridColumnEditor
    {
        /// <summary>
        /// Read by the content's New Step link to add steps and open the step editor. With no
        /// designer, no steps are offered and the link does nothing.
        /// </summary>
        internal TaskDesigner task;
        private GridStepDropdownContent content;
        private ToolStripControlHost host;
        private ToolStripDropDown dropDown = new ToolStripDropDown();
        /// <summary>
        /// Read by the content's constructor to decide whether to create the New Step link, so it
        /// must be set before the content is built.
        /// </summary>
        internal bool allowNewStep = true;
        private bool allowPropertyControllers;
        private bool allowFunctionSteps;
        private GridLinkStepMode gridLinkMode;
        private int editButtonWidth;
        private bool useDesktopStyling;
        private bool allowGridsAndBlobs = true;

        /// <summary>
        /// A handler may supply the step to edit, or set Cancel to stop the new step. A null return
        /// makes the content add a fresh library step instead.
        /// </summary>
        public delegate LibraryStep BeforeNewStepHandler(int GridRow, int GridColumn, ref bool Cancel);
        public event BeforeNewStepHandler BeforeNewStep;

        public GridColumnStepDropdown(TaskDesigner TaskDesigner, bool AllowCustomValues, bool AllowNewStep,
            bool AllowPropertyControllers, bool AllowFunctionSteps = false, bool UseDesktopStyling = false)
        {
            task = TaskDesigner;
            // The combo button is 0.175 inch wide: at 96 DPI, 16.8 rounds to 17 pixels.
            editButtonWidth = Convert.ToInt32(UI.CurrentDPI.Width * 0.175);
            allowNewStep = AllowNewStep;
            allowPropertyControllers = AllowPropertyControllers;
            allowFunctionSteps = AllowFunctionSteps;
            useDesktopStyling = UseDesktopStyling;
            // Created after the flags above, because the content's constructor reads allowNewStep
            // and UseDesktopStyling.
            content = new GridStepDropdownContent(this);
            host = new ToolStripControlHost(content);
            host.Margin = new Padding(0);
            dropDown.Margin = new Padding(0);
            dropDown.Padding = new Padding(0);
            dropDown.Items.Add(host);
            // Every close of the popup, whether caused by a click outside or by code, passes
            // through dropDown_Closing.
            dropDown.Closing += new ToolStripDropDownClosingEventHandler(dropDown_Closing);
            // Set last; the content's setter also makes the text box read-only when custom values
            // are off.
            content.AllowCustomValues = AllowCustomValues;
        }
        public GridLinkStepMode GridLinkMode { get { return gridLinkMode; } set { gridLinkMode = value; } }
        public bool AllowGridsAndBlobs { get { return allowGridsAndBlobs; } set { allowGridsAndBlobs = value; } }
        /// <summary>
        /// The content stores the list and appends its entries to the caller's list whenever its
        /// GetAvailableSteps is called.
        /// </summary>
        public void SetCustomEntries(List<ListEntry<object>> CustomEntries)
        {
            if (content != null) content.SetCustomEntries(CustomEntries);
        }
        /// <summary>
        /// Each mode applies its own filter. Off lists data-storing steps of plain types,
        /// and media, grid, object or blob types only when allowed. ListLink lists undeleted
        /// dropdown or radio steps that have a list. FunctionLink lists undeleted function steps.
        /// </summary>
        internal List<LibraryStep> GetAvailableSteps()
        {
            List<LibraryStep> steps = new List<LibraryStep>();
            if (task == null) return steps;
            foreach (LibraryStep ls in task.Task.LibrarySteps)
            {
                // In Off mode, a step that cannot store data is still listed when it is a property
                // controller or a function and the matching constructor flag is set.
                if (gridLinkMode == GridLinkStepMode.Off)
                {
                    if (ls.CanStoreData)
                    {
                        switch (ls.InputType)
                        {
                            case ResultType.String:
                            case ResultType.Integer:
                            case ResultType.Boolean:
                            case ResultType.DateTime:
                            case ResultType.TimeOfDay:
                            case ResultType.Guid:
                                steps.Add(ls);
                                break;
                            case ResultType.Image:
                            case ResultType.File:
                            case ResultType.DigitalSignature:
                            case ResultType.Sound:
                            case ResultType.Video:
                            case ResultType.MultiValueGrid:
                            case ResultType.BusinessObject:
                            case ResultType.Blob:
                                // These types are left out when AllowGridsAndBlobs is false.
                                if (allowGridsAndBlobs) steps.Add(ls);
                                break;
                        }
                    }
                    else if (allowPropertyControllers && ls.InputType == ResultType.PropertyController) steps.Add(ls);
                    else if (allowFunctionSteps && ls.InputType == ResultType.Function) steps.Add(ls);
                }
                else if (gridLinkMode == GridLinkStepMode.ListLink)
                {
                    if ((ls.InputMechanism == ResultInputMechanism.ComboList || ls.InputMechanism == ResultInputMechanism.RadioButtons) && (ls.HasList && !ls.IsDeleted)) steps.Add(ls);
                }
                else if (gridLinkMode == GridLinkStepMode.FunctionLink)
                {
                    if (ls.InputType == ResultType.Function && !ls.IsDeleted) steps.Add(ls);
                }
            }
            return steps;
        }
        internal LibraryStep NotifyBeforeNewStep(int GridRow, int GridColumn, ref bool Cancel)
        {
            // With several subscribers, the invocation returns the last handler's step, and every
            // handler shares the same Cancel reference.
            if (BeforeNewStep != null) return BeforeNewStep(GridRow, GridColumn, ref Cancel);
            return null;
        }
        private void dropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // The CurrentGrid check skips committing and cancelling when the close follows an
            // accept or cancel that already ended the edit (under Mono each Close inside Closing
            // raises Closing once more).
            if (CurrentGrid != null && content.CustomValueChanged)
            {
                // Typed text that differs from what SetCurrentValue put in the box is committed.
                // AcceptValue closes the popup only when the value passes validation.
                AcceptValue(content.textBox.Text);
                return;
            }
            // Otherwise the edit is cancelled and nothing is written, including when the user only
            // moved through the list.
            if (CurrentGrid != null) CancelEdit();
        }
        public override void ShowEditor(IEditableGrid ParentGrid, Rectangle CellBounds, int Row, int Column)
        {
            // Font and colours are copied from the grid on each show, so the popup matches
            // whichever grid opened it.
            Font = ((Control)ParentGrid).Font;
            content.Font = ((Control)ParentGrid).Font;
            Bounds = CellBounds;
            dropDown.BackColor = ((InfoGrid)ParentGrid).BackColor;
            dropDown.ForeColor = ((InfoGrid)ParentGrid).ForeColor;
            content.BackColor = ((InfoGrid)ParentGrid).BackColor;
            content.ForeColor = ((InfoGrid)ParentGrid).ForeColor;
            // The content receives the cell width minus the combo button, so its text box ends
            // where the button starts.
            Rectangle b = new Rectangle(CellBounds.Left, CellBounds.Top, CellBounds.Width - editButtonWidth, CellBounds.Height);
            // SetupForShow runs before the base ShowEditor makes the editor visible. The current
            // cell value is loaded only after the base call has recorded Row and Column.
            content.SetupForShow((InfoGrid)ParentGrid, b);
            base.ShowEditor(ParentGrid, CellBounds, Row, Column);
            // As in OriginalValue, the value is read from row data at Row - 1.
            content.SetCurrentValue(((InfoGrid)ParentGrid).GetRowDataAt(Row - 1)[Column]);

            // Aligns the popup's right edge with the left of the combo button. For a 200 pixel
            // cell at 96 DPI, the content gets 183 pixels, widened to the 216 pixel minimum, so x
            // = 200 - 17 - 216 = -33. The popup overhangs the cell's left by 33 pixels, and the
            // content moves its text box right by the same 33 pixels to sit over the cell.
            Point popupLoc = new Point(this.Width - editButtonWidth - content.Width, 0);
            dropDown.Show(this, popupLoc);
            // With custom values, the text box gets focus with its text selected for overtyping;
            // otherwise the step list's AfterDropDown is called instead.
            if (content.AllowCustomValues)
            {
                content.textBox.Focus();
                content.textBox.SelectAll();
            }
            else content.stepList.AfterDropDown();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle cr, bounds = ClientRectangle;
            // The button occupies the rightmost editButtonWidth pixels at full height; OnMouseUp
            // tests the same rectangle.
            cr = new Rectangle(bounds.Width - editButtonWidth, 0, editButtonWidth, ClientRectangle.Height);
            UI.DrawSystemComboBoxButton(e.Graphics, cr, true, useDesktopStyling);
        }
        public override bool AcceptValue(object NewValue)
        {
            bool result = base.AcceptValue(NewValue);
            // Only a successful accept closes the popup from here.
            if (result) dropDown.Close();
            return result;
        }
        public override void CancelEdit()
        {
            // The base call clears CurrentGrid first, so the Closing event raised by Close sees no
            // edit and does not cancel again.
            base.CancelEdit();
            dropDown.Close();
        }
        public override string GetDisplayValueOfEntry(object CellValue)
        {
            return content.GetDisplayValueOfEntry(CellValue);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Rectangle cr, bounds = ClientRectangle;
            cr = new Rectangle(bounds.Width - editButtonWidth, 0, editButtonWidth, ClientRectangle.Height);
            // A click released on the combo button ends the edit without writing a value.
            if (cr.Contains(e.Location)) CancelEdit();
        }
        protected override void Dispose(bool disposing)
        {
            // content doubles as a disposed flag. The three objects are disposed only on the first
            // call, and later calls skip straight to nulling the fields and the base Dispose.
            if (content != null)
            {
                content.Dispose();
                dropDown.Dispose();
                host.Dispose();
            }
            content = null;
            dropDown = null;
            host = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Unlike the base, this keeps the value. It is passed to the combo button drawing and read
        /// by the content's constructor.
        /// </summary>
        public override bool UseDesktopStyling { get { return useDesktopStyling; } set { useDesktopStyling = value; } }
    }
}
