/*
 * Lists the non-deleted library steps of a bound task designer, filtered by result type, in a
 * combo box that can also accept typed text or added custom values. Bind stores the task and the
 * allowed types, fills the list through RefreshContents and subscribes to the task's change event
 * so the list is refilled when steps are added, deleted or change input. The Value property
 * converts between items and strings: in custom mode a step becomes "{S:name}" and a custom value
 * becomes its stored string, and copy, paste, cut and new-step creation all go through Value. Once
 * the list holds more than 25 items, WndProc replaces the native drop-down with a hosted
 * StepPickerDropDown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;


using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Owner-drawn step picker whose ForeColor and drawing distinguish step selections from plain
    /// text and custom values.
    /// </summary>
    public class CommonStepCombo : MFComboBox
    {
        /// <summary>
        /// Task designer this combo is bound to; null until Bind succeeds, and used to look up
        /// steps by name and to create new ones.
        /// </summary>
        TelleRa.DotNet.Authoring.TaskDesigner task = null;
        /// <summary>
        /// Result types whose steps are listed; the first entry becomes the input type of a step
        /// created through NewStep.
        /// </summary>
        List<ResultType> showTypes = null;
        bool allowCustomValues = false;
        /// <summary>
        /// Custom drop-down and its hosted picker, built lazily by ShowDropDown and reused
        /// afterwards.
        /// </summary>
        ToolStripDropDown dropDown = null;
        ToolStripControlHost stepPickerHost = null;
        StepPickerDropDown stepPicker = null;
        /// <summary>
        /// Colour set through ForeColor, kept apart from base.ForeColor so step selections can be
        /// shown in a link colour without losing it.
        /// </summary>
        Color foreColor = SystemColors.ControlText;
        /// <summary>
        /// Tick count recorded when the custom drop-down hides; 0 means no recent hide, and WndProc
        /// uses it to avoid reopening on the same click.
        /// </summary>
        int lastHide = 0;

        public CommonStepCombo()
        {
            // Repaints the whole control on resize, so owner-drawn text is not left partly stale.
            SetStyle(ControlStyles.ResizeRedraw, true);

            // allowCustomValues is still false here, so construction yields a DropDownList; the
            // AllowCustomValues setter switches the style later.
            if (allowCustomValues)
                DropDownStyle = ComboBoxStyle.DropDown;
            else
                DropDownStyle = ComboBoxStyle.DropDownList;
            Items.Clear();

            // Owner drawing routes each item and the closed box through OnDrawItem.
            DrawMode = DrawMode.OwnerDrawFixed;

            #region Context Menu

            menu = new ContextMenuStrip();
            menu.ImageScalingSize = new Size(24, 24);

            // Every menu item shares ContextMenuClick, which tells them apart by comparing the
            // sender with these fields.
            newStep = menu.Items.Add("&New Step...", null, new EventHandler(ContextMenuClick));
            newStep.Image = GraphicCache.ImageBlankImage;

            editStep = menu.Items.Add("&Edit Step", null, new EventHandler(ContextMenuClick));

            menu.Items.Add("-", null, null);

            copy = menu.Items.Add("&Copy", null, new EventHandler(ContextMenuClick));
            cut = menu.Items.Add("C&ut", null, new EventHandler(ContextMenuClick));
            paste = menu.Items.Add("&Paste", null, new EventHandler(ContextMenuClick));
            selectAll = menu.Items.Add("Select &All", null, new EventHandler(ContextMenuClick));

            // Visibility and enabled state are recomputed just before each opening, since they
            // depend on the current selection and clipboard.
            menu.Opening += new CancelEventHandler(menu_Opening);

            ContextMenuStrip = menu;

            #endregion
        }

        void menu_Opening(object sender, CancelEventArgs e)
        {
            LibraryStep curStep = null;
            // Edit is offered only when the selection is a LibraryStep; a custom value or typed
            // text hides it.
            if (SelectedIndex >= 0 && Items[SelectedIndex] is LibraryStep)
                curStep = (LibraryStep)Items[SelectedIndex];

            if (curStep == null)
                editStep.Visible = false;
            else
            {
                editStep.Text = "&Edit Step \"" + curStep.StepName + "\"";
                editStep.Visible = true;
            }

            // InNewStep is a static flag set by NewStep while its dialog runs, so new and edit are
            // disabled in every combo during that time.
            newStep.Enabled = StepContextMenu.InNewStep == null;
            editStep.Enabled = StepContextMenu.InNewStep == null;

            // Cut and Select All need an editable text box, which exists only in DropDown style,
            // that is with custom values allowed.
            cut.Visible = DropDownStyle == ComboBoxStyle.DropDown;
            paste.Enabled = Clipboard.ContainsText();
            selectAll.Visible = DropDownStyle == ComboBoxStyle.DropDown;
        }

        /// <summary>
        /// Each get builds a fresh array, so a caller that changes it affects no other caller.
        /// </summary>
        public static ResultType[] NumericStepTypes
        {
            get 
            { 
                return new ResultType[]
                {   
                    ResultType.Integer, 
                    ResultType.Double, 
                    ResultType.Currency 
                };
            }
        }

        public static ResultType[] NumericAndStringStepTypes
        {
            get 
            {
                return new ResultType[]
                {   
                    ResultType.Integer, 
                    ResultType.Double, 
                    ResultType.Currency, 
                    ResultType.String 
                };
            }
        }

        /// <summary>
        /// Unhooks any previous task first so rebinding does not leave a second subscription; a
        /// null Task only unbinds and leaves the current items in place.
        /// </summary>
        public void Bind(TaskDesigner Task, ResultType[] ShowResultTypes, ResultType[] ExcludeResultTypes)
        {
            if (task != null)
            {
                task.TaskChanged -= new StepChangeHandler(task_TaskChanged);
                task = null;
            }

            if (Task == null)
                return;

            task = Task;

            showTypes = new List<ResultType>();

            // Example: ShowResultTypes null and ExcludeResultTypes {String} gives every ResultType
            // except String, and then Null is removed below.
            if (ShowResultTypes == null || ShowResultTypes.Length == 0)
                showTypes.AddRange((ResultType[])Enum.GetValues(typeof(ResultType)));
            else
                showTypes.AddRange(ShowResultTypes);

            if (ExcludeResultTypes != null)
                foreach (ResultType rType in ExcludeResultTypes)
                    if (showTypes.Contains(rType))
                        showTypes.Remove(rType);

            // Null is dropped even when the caller asked for it.
            if (showTypes.Contains(ResultType.Null))
                showTypes.Remove(ResultType.Null);

            // The list is filled before subscribing, so the first change event works on a
            // populated list.
            RefreshContents();

            task.TaskChanged += new StepChangeHandler(task_TaskChanged);
        }

        /// <summary>
        /// Additions, deletions and input changes can alter which steps qualify, so the list is
        /// rebuilt; a rename keeps the same item objects and only needs their text re-read; other
        /// change types are ignored.
        /// </summary>
        void task_TaskChanged(LibraryStepChange ChangeType, LibraryStep ChangedStep, object OldData)
        {
            switch (ChangeType)
            {
                case LibraryStepChange.StepAdded:
                case LibraryStepChange.StepDeleted:
                case LibraryStepChange.InputMechanismChanged:
                case LibraryStepChange.InputTypeChanged:
                    RefreshContents();
                    break;

                case LibraryStepChange.StepRenamed:
                    base.RefreshItems();
                    break;
            }
        }

        /// <summary>
        /// Saves the selection and Value before clearing so the same choice can be restored by
        /// value afterwards; a step that was deleted or no longer qualifies ends up unselected
        /// through the StepName setter.
        /// </summary>
        private void RefreshContents()
        {
            object oldSelect = SelectedItem;
            string oldValue = Value;

            try
            {
                BeginUpdate();

                if (allowCustomValues)
                {
                    // In custom mode only step items are removed, so added custom values survive;
                    // walking backwards keeps RemoveAt from shifting indices still to be visited.
                    for (int i = Items.Count - 1; i >= 0; i--)
                    {
                        if (Items[i] is LibraryStep)
                            Items.RemoveAt(i);
                    }
                }
                else
                    Items.Clear();

                // Returning here still runs EndUpdate in the finally block.
                if (task == null)
                    return;
                if (showTypes == null)
                    return;

                LibraryStepCollection lsc = task.Task.LibrarySteps;
                foreach (LibraryStep ls in lsc)
                    if (!ls.IsDeleted)
                        if (showTypes.Contains(ls.InputType))
                            Items.Add(ls);

                // A former step or custom value is reselected through Value; typed text is put
                // back as Text with no selected item.
                if (oldSelect is LibraryStep || 
                        oldSelect is CommonStepComboCustomValue)
                    Value = oldValue;
                else
                {
                    SelectedIndex = -1;
                    Text = oldValue;
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        #region Disposal

        /// <summary>
        /// Unsubscribing TaskChanged stops the task designer from holding and calling back into a
        /// disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose context menu items.

                newStep.Dispose();
                editStep.Dispose();
                cut.Dispose();
                copy.Dispose();
                paste.Dispose();
                selectAll.Dispose();

                // Dispose menu.

                menu.Items.Clear();
                menu.Opening -= new CancelEventHandler(menu_Opening);
                menu.Dispose();
                menu = null;

                // dropDown exists only if ShowDropDown has run at least once.
                if (dropDown != null)
                {
                    dropDown.Dispose();
                    dropDown = null;
                }

                // null the task reference and remove the event.

                if (task != null)
                {
                    task.TaskChanged -= new StepChangeHandler(task_TaskChanged);
                    task = null;
                }

                // Clear the allocated type list.

                showTypes = null;

                // Clear items.

                Items.Clear();
            }

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Returns null whenever the selection is not a step, such as a custom value or typed text.
        /// </summary>
        public string StepName
        {
            get
            {
                if (SelectedItem is LibraryStep)
                    return ((LibraryStep)SelectedItem).StepName;
                return null;
            }
            set
            {
                // Without a task, a null name or an unknown name the selection is cleared;
                // reselecting the step already selected is skipped.
                if (task != null && value != null &&
                        task.Task.LibrarySteps.HasStepName(value))
                {
                    if (SelectedItem is LibraryStep && 
                            ((LibraryStep)SelectedItem).StepName == value)
                        return;
                    SelectedItem = task.Task.LibrarySteps[value];
                }
                else
                    SelectedItem = null;
            }
        }

        /// <summary>
        /// Turning custom values off refreshes the list, and because RefreshContents clears all
        /// items in that mode, custom values added earlier are dropped.
        /// </summary>
        public bool AllowCustomValues
        {
            get
            {
                return allowCustomValues;
            }
            set
            {
                if (allowCustomValues == value)
                    return;

                allowCustomValues = value;

                if (allowCustomValues)
                    DropDownStyle = ComboBoxStyle.DropDown;
                else
                    DropDownStyle = ComboBoxStyle.DropDownList;

                if (!allowCustomValues)
                    RefreshContents();
            }
        }

        /// <summary>
        /// DisplayAs is what the list shows and Value is what the Value property returns; throws
        /// unless custom values are allowed.
        /// </summary>
        public void AddCustomValue(string DisplayAs, string Value)
        {
            if (!allowCustomValues)
                throw new Exception("Custom values are not allowed " +
                    "since the AllowCustomValues property is set to false.");

            Items.Add(new CommonStepComboCustomValue(DisplayAs, Value));
        }

        /// <summary>
        /// Example in custom mode: step Total gives "{S:Total}", custom value ("None", "0") gives
        /// "0", typed "abc" gives "abc"; with custom values off, Total gives "Total" and no step
        /// gives null.
        /// </summary>
        public string Value
        {
            get
            {
                if (allowCustomValues)
                {
                    if (SelectedItem is CommonStepComboCustomValue)
                        return ((CommonStepComboCustomValue)SelectedItem).Value;

                    if (SelectedItem is LibraryStep)
                        return "{S:" + ((LibraryStep)SelectedItem).StepName + "}";

                    return Text;
                }
                else
                    return StepName;
            }

            set
            {
                if (allowCustomValues)
                {
                    // A step token selects the step by its converted name.
                    if (Utility.IsStep(value))
                    {
                        StepName = Utility.ConvertStepName(value);
                    }
                    else
                    {
                        // Otherwise a custom value with the same stored string is selected;
                        // failing that, the string becomes free text with no selected item.
                        foreach (object o in Items)
                        {
                            if (o is CommonStepComboCustomValue &&
                                    ((CommonStepComboCustomValue)o).Value == value)
                            {
                                if (SelectedItem != o)
                                    SelectedItem = o;
                                return;
                            }
                        }

                        // Leaves things alone when the same free text is already shown, avoiding
                        // redundant Text changes.
                        if (SelectedIndex == -1 && Text == value)
                            return;

                        SelectedIndex = -1;
                        Text = value;
                    }
                }
                else if (Utility.IsStep(value))
                    StepName = Utility.ConvertStepName(value);
                else
                    StepName = value;
            }
        }

        #region Step context menu

        ContextMenuStrip menu = null;
        ToolStripItem newStep;
        ToolStripItem editStep;
        ToolStripItem copy;
        ToolStripItem cut;
        ToolStripItem paste;
        ToolStripItem selectAll;

        /// <summary>
        /// The menu is kept even while hidden, so setting this back to true restores it.
        /// </summary>
        public bool ShowStepContextMenu
        {
            get
            {
                return ContextMenuStrip != null;
            }
            set
            {
                ContextMenuStrip = value ? menu : null;
            }
        }

        /// <summary>
        /// Maps an item to the same string Value returns in custom mode, falling back to ToString
        /// for items of other types and null for null.
        /// </summary>
        internal static string GetItemValue(object Item)
        {
            if (Item is LibraryStep)
                return "{S:" + ((LibraryStep)Item).StepName + "}";

            if (Item is CommonStepComboCustomValue)
                return ((CommonStepComboCustomValue)Item).Value;

            if (Item == null)
                return null;

            return Item.ToString();
        }

        #endregion

        #region Draw item (make disabled text look disabled)

        /// <summary>
        /// e.Index is -1 when the closed box has no selection, in which case only the background is
        /// painted.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            object item = null;
            if (e.Index >= 0)
                item = Items[e.Index];

            Color foreColor = this.foreColor;
            Color backColor = this.BackColor;
            Rectangle textRect = e.Bounds;

            #region Determine foreground and background colors.

            if ((e.State & DrawItemState.Disabled) == DrawItemState.Disabled)
                backColor = UserInterface.UI.GetDisabledControlBackColor(BackColor);
            else
                backColor = e.BackColor;

            if (item != null)
            {
                // Disabled text uses the stored colour at alpha 128, so it looks faded over the
                // disabled background.
                if ((e.State & DrawItemState.Disabled) == DrawItemState.Disabled)
                    foreColor = Color.FromArgb(128, this.foreColor);
                else
                {
                    // Selected rows use highlight text; the item in the closed box uses the link
                    // colour, which is the colorizer's when the form has one and blue otherwise.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                        foreColor = SystemColors.HighlightText;
                    else if ((e.State & DrawItemState.ComboBoxEdit) == DrawItemState.ComboBoxEdit)
                        foreColor = IsColorized ? GraphicCache.LinkTextColor : Color.Blue;
                    else
                        foreColor = this.foreColor;
                }
            }

            #endregion

            #region Draw.

            // Both brushes are disposed after each draw call.
            using (SolidBrush backBrush = new SolidBrush(backColor))
            {
                using (SolidBrush textForecolorBrush = new SolidBrush(foreColor))
                {
                    e.Graphics.FillRectangle(backBrush, textRect);

                    if (item != null)
                    {
                        e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                        e.Graphics.DrawString(item.ToString(), e.Font, textForecolorBrush, textRect);
                    }
                }
            }

            #endregion
        }

        #endregion

        #region Foreground color

        /// <summary>
        /// Reports the link colour while a step is selected, so callers see the colour actually
        /// shown.
        /// </summary>
        public override Color ForeColor
        {
            get
            {
                if (SelectedItem is LibraryStep)
                {
                    return IsColorized ? GraphicCache.LinkTextColor : Color.Blue;
                }

                return foreColor;
            }
            set
            {
                if (foreColor != value)
                {
                    foreColor = value;

                    // In DropDownList style OnDrawItem paints the text, so base colour can simply
                    // follow; the editable style is handled by UpdateColor.
                    if (DropDownStyle == ComboBoxStyle.DropDownList)
                        base.ForeColor = foreColor;

                    UpdateColor();
                }
            }
        }

        /// <summary>
        /// False while the control has no Form as its top-level control, or when that form has no
        /// registered colorizer.
        /// </summary>
        bool IsColorized
        {
            get
            {
                Control c = this.TopLevelControl;
                return c is Form && DesktopUIColorizer.HasColorizer((Form)c);
            }
        }

        /// <summary>
        /// Validation may have turned typed text into a selected step or back, so the edit colour
        /// is recomputed.
        /// </summary>
        protected override void OnValidated(EventArgs e)
        {
            base.OnValidated(e);
            UpdateColor();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            UpdateColor();
        }

        /// <summary>
        /// Only the editable style needs this, because its native edit box paints with
        /// base.ForeColor; a selected step shows in the link colour and anything else in the stored
        /// colour, and each assignment is skipped when the colour already matches.
        /// </summary>
        private void UpdateColor()
        {
            if (DropDownStyle == ComboBoxStyle.DropDownList)
                return;

            if (SelectedItem is LibraryStep)
            {
                Color blue = IsColorized ? GraphicCache.LinkTextColor : Color.Blue;
                if (base.ForeColor != blue)
                {
                    base.ForeColor = blue;
                }
            }
            else if (base.ForeColor != foreColor)
            {
                base.ForeColor = foreColor;
            }
        }

        #endregion

        #region Clipboard

        private void DoCopy(bool Cut)
        {
            // The clipboard is cleared first, so copying an empty value leaves nothing stale
            // behind.
            Clipboard.Clear();
            string txt = Value;
            if (!string.IsNullOrEmpty(txt))
                Clipboard.SetText(txt);
            // Cut goes through Value with an empty string, which clears the step selection or the
            // typed text.
            if (Cut)
                Value = "";
        }

        private void DoPaste()
        {
            string clipText = Clipboard.GetText();
            // A step token naming an existing step is pasted whole so it selects that step; a
            // token for an unknown name is pasted as its bare name instead.
            if (Utility.IsStep(clipText))
            {
                string stepName = Utility.ConvertStepName(clipText);
                if (task != null && task.Task.LibrarySteps.HasStepName(stepName))
                    Value = clipText;
                else
                    Value = stepName;
            }
            else
                Value = clipText;
        }

        #endregion

        #region Step context menu events

        public void ContextMenuClick(object sender, EventArgs e)
        {
            // Hit "New Step..." context menu item.

            if (sender == newStep)
            {
                NewStep();
            }

            // Hit "Edit Step..." context menu item.

            else if (sender == editStep)
            {
                // The edit dialog opens only for a selected LibraryStep; errors are shown to the
                // user rather than thrown.
                if (SelectedIndex >= 0 && Items[SelectedIndex] is LibraryStep)
                {
                    LibraryStep curStep = (LibraryStep)Items[SelectedIndex];
                    try
                    {
                        using (EditStepForm form = new EditStepForm(task, curStep, false, true, false, WorkflowControlFilterType.Step, null))
                            form.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        Err.ShowError(this, "Error editing step: " + ex.Message, MessageBoxIcon.Exclamation);
                    }
                }
            }
            else if (sender == copy || sender == cut)
            {
                DoCopy(sender == cut);
            }
            else if (sender == paste)
            {
                DoPaste();
            }
            else if (sender == selectAll)
            {
                SelectAll();
            }
        }

        /// <summary>
        /// Ctrl+C, Ctrl+X and Ctrl+V are taken over so the clipboard carries Value, for example a
        /// step token, rather than the displayed text; returning true stops the default handling.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == (Keys.C | Keys.Control) || keyData == (Keys.X | Keys.Control))
            {
                DoCopy(keyData == (Keys.X | Keys.Control));
                return true;
            }
            if (keyData == (Keys.V | Keys.Control))
            {
                DoPaste();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// InNewStep guards against a second new-step dialog, and the finally block resets it after
        /// success, cancellation or error.
        /// </summary>
        private void NewStep()
        {
            try
            {
                if (StepContextMenu.InNewStep != null)
                    return;

                if (task == null)
                    throw new Exception("This control isn't bound to the task designer.  A new step cannot be created.");

                StepContextMenu.InNewStep = this;
                // The step is added to the library before the dialog opens, and gets the first
                // shown type so it qualifies for this combo's list.
                LibraryStep ls = task.Task.LibrarySteps.Add();
                if (showTypes != null && showTypes.Count > 0)
                    ls.InputType = showTypes[0];

                using (EditStepForm form = new EditStepForm(task, ls, true, true, false, WorkflowControlFilterType.Step, null))
                {
                    // Only an OK result selects the new step.
                    if (form.ShowDialog() == DialogResult.OK)
                        Value = Utility.MakeStepName(ls.StepName);
                }
            }
            catch (Exception ex)
            {
                Err.ShowError(this, "An error has occurred while adding a new step: " + ex.Message, MessageBoxIcon.Exclamation);
            }
            finally
            {
                StepContextMenu.InNewStep = null;
            }
        }

        #endregion

        /// <summary>
        /// Interception applies only when the list holds more than 25 items; smaller lists keep the
        /// native drop-down, and every unmatched message goes to base.WndProc.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            bool override_ = false;

            // Intercept the mouse click message.
            if (m.Msg == 513 || m.Msg == 515)
                override_ = true;

            // ...and the F4 message.
            if (!override_ && m.Msg == 256)
            {
                int wp = m.WParam.ToInt32();
                if (wp == 115)
                    override_ = true;
            }

            // ...and the Alt+Up / Alt+Down key combination.
            if (!override_ && m.Msg == 260)
            {
                int wp = m.WParam.ToInt32();
                int lp = m.LParam.ToInt32();
                if ((wp == 40 && (lp == 558891009 || lp == 542113793)) ||
                    (wp == 38 && (lp == 558366721 || lp == 541589505)))
                    override_ = true;
            }

            if (override_ && Items.Count > 25)
            {
                if (dropDown != null && dropDown.Visible)
                    HideDropDown();
                else
                {
                    // A click arriving within 100 ms of the drop-down hiding is taken as the click
                    // that closed it, so it does not reopen it; lastHide is then reset so the next
                    // click always counts.
                    if (lastHide == 0 || Environment.TickCount - lastHide > 100)
                        ShowDropDown();
                    lastHide = 0;
                }
            }
            else
                base.WndProc(ref m);
        }

        /// <summary>
        /// Built once and reused; example: a combo 200 wide gets a picker 280 wide, one 350 wide
        /// gets 350, and the height is fixed at 280, all set at first creation only.
        /// </summary>
        private void ShowDropDown()
        {
            if (dropDown == null)
            {
                stepPicker = new StepPickerDropDown(this);
                stepPicker.Width = Width < 280 ? 280 : Width;
                stepPicker.Height = 280;

                stepPickerHost = new ToolStripControlHost(stepPicker);
                stepPickerHost.Margin = new Padding(0, 0, 2, 2);
                stepPickerHost.Dock = DockStyle.Fill;

                dropDown = new ToolStripDropDown();
                dropDown.Items.Add(stepPickerHost);
                dropDown.VisibleChanged += new EventHandler(dropDown_VisibleChanged);

                // Without a colorizer both the picker and its drop-down take the system control
                // colour.
                if (!IsColorized)
                {
                    stepPicker.BackColor = SystemColors.Control;
                    dropDown.BackColor = SystemColors.Control;
                }
            }

            // BeforeDropDown and AfterDropDown run on every opening, around the Show call.
            stepPicker.BeforeDropDown();

            // Offsets (0, Height) place the drop-down directly below the combo, aligned with its
            // left edge.
            dropDown.Show(this, 0, Height);
            stepPicker.AfterDropDown();
        }

        /// <summary>
        /// Records the hide time that WndProc compares against to suppress an immediate reopen.
        /// </summary>
        void dropDown_VisibleChanged(object sender, EventArgs e)
        {
            if (!dropDown.Visible)
                lastHide = Environment.TickCount;
        }

        public void HideDropDown()
        {
            if (dropDown != null)
                dropDown.Hide();
        }

        #region Inner Class: CommonStepComboCustomValue

        /// <summary>
        /// Item pairing display text, returned by ToString and so used by the list and OnDrawItem,
        /// with the string that Value returns.
        /// </summary>
        class CommonStepComboCustomValue
        {
            string displayAs;
            internal string Value;
            public CommonStepComboCustomValue(string DisplayAs, string Value)
            {
                displayAs = DisplayAs;
                this.Value = Value;
            }
            public override string ToString()
            {
                return displayAs;
            }
        }

        #endregion
    }
}
