/*
 * Places controls and step-bound controls on the design surface from three lists, keeps those
 * lists in step with the task's library steps, and records undo points. Drops from the custom drag
 * control arrive in dragControl_ControlDropped, while items created through the designer's toolbox
 * service raise tbi_ComponentsCreated. Both handlers branch on the list that
 * toolboxService.CurrentToolbox reports, and pick the template or step by that list's selected
 * index or item description. AddStepControl is the shared path that builds a grid or step proxy,
 * sizes it to the root surface, registers it with the host and moves a by-ref location below it.
 * PopulateTools, PopulateNewStepTemplates and PopulateSteps fill the lists by temporarily making
 * each one the current toolbox, and the template lists they read are static and built on first
 * access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using TelleRa.DotNet.UserInterface;

using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.AppRuntime;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    public partial class frmScreenDesigner : System.Windows.Forms.Form
    {
        #region Control Event Handling/Refreshing

        /// <summary>
        /// Handles a drop from the custom drag control. The drop point arrives in desktop
        /// coordinates and is converted to the root component's client space. The branch taken
        /// depends on which list is the current toolbox, and every path that does not return early
        /// ends with RealizeDesignChanges on the current page view.
        /// </summary>
        private void dragControl_ControlDropped(int DesktopX, int DesktopY, int Width, int Height)
        {
            { 
                Control createdControl;
                Point ClientPoint = new Point(DesktopX, DesktopY);
                ClientPoint = ((Control)host.RootComponent).PointToClient(ClientPoint);

                // Clamps the width so the control ends at the form's right edge, but never below
                // 50 pixels. With a form 240 wide, a drop at X 220 and a width of 100, the width
                // becomes 20 and is then raised to 50.
                if (ClientPoint.X + Width > form.Width)
                {
                    Width = form.Width - ClientPoint.X;
                    if (Width < 50)
                        Width =  50;
                }

                // Nothing is created without a current layout, which is also needed below for the
                // target device and the screen heights.
                MFScreenLayout layout = layoutNavigator.CurrentLayout;
                if (layout == null)
                    return;

                // Template tools: PopulateTools adds lstToolbox items in the same order as
                // DefaultToolsTemplates, so the selected index picks the matching template.
                if (toolboxService.CurrentToolbox == lstToolbox && lstToolbox.SelectedIndex >= 0)
                {
                    ControlTemplate tool = DefaultToolsTemplates[lstToolbox.SelectedIndex];
                    createdControl = MakeControl((IMFDesignerHost)host, form, null, tool);
                    toolboxService.SelectedToolboxItemUsed();
                    createdControl.Location = ClientPoint;

                    // Image shapes ask for a picture file right away, and cancelling the dialog
                    // returns before the final RealizeDesignChanges call.
                    if (createdControl is ShapeProxy && ((ShapeProxy)createdControl).Style == ShapeStyle.Image)
                    {
                        using (OpenFileDialog of = new OpenFileDialog())
                        {
                            of.Filter = "Image Files (*.bmp,*.png,*.jpg,*.gif,*.ico)|*.bmp;*.png;*.jpg;*.gif;*.ico";
                            if (of.ShowDialog() == DialogResult.Cancel)
                                return;

                            Bitmap image = (Bitmap)Bitmap.FromFile(of.FileName);
                            // For device layouts, transparent areas of the picture are replaced
                            // with white, and the loaded bitmap is disposed once the converted
                            // copy takes its place.
                            if (layout.TargetDevice == ScreenLayoutType.Device)
                            {
                                Bitmap converted = UI.ChangeBitmapBackground(image, Color.Transparent, Color.White);
                                image.Dispose();
                                image = converted;
                            }

                            ((ShapeProxy)createdControl).Image = image;
                            // An image shape takes the picture's own size rather than the dropped
                            // size or the template size.
                            createdControl.Size = ((ShapeProxy)createdControl).Image.Size;
                        }
                    }
                    else if (createdControl is StepControlProxy)
                    {
                        // Step proxies use the dragged size; other tools use the size stored in
                        // their template.
                        createdControl.Size = new Size(Width, Height);
                    }
                    else
                        createdControl.Size = tool.Size;

                    createdControl.BringToFront();
                }
                else if (toolboxService.CurrentToolbox == lstNewSteps && lstNewSteps.SelectedIndex >= 0)
                {
                    // New step templates: PopulateNewStepTemplates fills lstNewSteps in
                    // DefaultNewStepTemplates order, so the index is a direct lookup.
                    ControlTemplate tool = DefaultNewStepTemplates[lstNewSteps.SelectedIndex];

                    // Pending designer edits are applied to the current page view before the
                    // library gains a new step.
                    RealizeDesignChanges(CurrentPageView);

                    // The step is added to the task library first and seeded with the template's
                    // input type and mechanism, so the edit dialog opens on a step of the chosen
                    // kind. Cancelling the dialog returns without placing a control.
                    LibraryStep step = task.Task.LibrarySteps.Add();
                    step.InputType = tool.InputType;
                    step.InputMechanism = tool.InputMechanism;

                    try
                    {
                        using (EditStepForm frm = new EditStepForm(task, step, true, true, false, WorkflowControlFilterType.Step, null))
                        {
                            if (frm.ShowDialog(this) == DialogResult.Cancel)
                            {                                
                                return;
                            }
                        }

                        // Only reached when the dialog was accepted. AddStepControl chooses a grid
                        // or step proxy from the step's input type, which the dialog may have
                        // changed.
                        createdControl = AddStepControl(step, ref ClientPoint, new Size(Width, Height));
                    }
                    catch (Exception e)
                    {
                        // A failure in the dialog or in placing the control is shown to the user
                        // instead of propagating, and the finally block still marks the toolbox
                        // item as used.
                        Err.ShowError(this, "The step could not be created because of an error: " + e.Message);
                    }
                    finally
                    {
                        toolboxService.SelectedToolboxItemUsed();
                    }                    
                }
                else if (toolboxService.CurrentToolbox == lstSteps)
                {                    
                    // Existing steps: every selected item is placed in turn. Because ClientPoint
                    // is passed by ref, AddStepControl moves it below each new control, so the
                    // steps stack downward.
                    for (int i = 0; i < lstSteps.SelectedItems.Count; i++)
                    {                        
                        ToolboxItem tool = (ToolboxItem)lstSteps.SelectedItems[i];
                        string stepName = tool.Description;
                        // The item's Description holds the step name set in PopulateSteps, which
                        // is the key into the library collection.
                        LibraryStep step = task.Task.LibrarySteps[stepName];
                        Size size = new Size(Width, Height);

                        createdControl = AddStepControl(step, ref ClientPoint, size);

                        // The limit is the portrait height unless the current page view is
                        // landscape.
                        int screenHeight = layout.PortraitHeight;
                        if (layout != null && layoutNavigator.CurrentPageView.IsLandscape)
                            screenHeight = layout.LandscapeHeight;

                        // Once the next position is past the bottom of the screen and more
                        // selections remain, the loop stops with a notice. The control that
                        // crossed the line has already been created, and the last selection never
                        // triggers the notice.
                        if (ClientPoint.Y > screenHeight && i < lstSteps.SelectedItems.Count - 1)
                        {
                            string mesg = "Not all steps were created because they would have extended beyond the bottom of the current screen size.";
                            Err.ShowError(this, mesg, MessageBoxIcon.Asterisk, "TelleRa", null, null, "&Don't tell me this again");
                            break;
                        }
                    }
                }

                RealizeDesignChanges(CurrentPageView);
            }
        }
        /// <summary>
        /// Runs when the designer's toolbox service creates a component from one of the
        /// ToolboxItems built in the Populate methods. The first component is taken as the new
        /// control, and the branch again depends on the current toolbox.
        /// </summary>
        private void tbi_ComponentsCreated(object sender, ToolboxComponentsCreatedEventArgs e)
        {
            Control createdControl = (Control)e.Components[0];

            if (toolboxService.CurrentToolbox == lstToolbox)
            {
                // Set the default properties for the control that exist in the tool object
                ControlTemplate tool = DefaultToolsTemplates[lstToolbox.SelectedIndex];                
                // Copies the template's default properties onto the new control, using the
                // selected theme.
                tool.ApplyTemplatePropertiesToControl(AuthoringUtility.SelectedTheme, createdControl, CurrentPageView, null, task.Task);

                // Image shapes prompt for a picture. Here, cancelling only leaves the image unset
                // and the method carries on.
                if (createdControl is ShapeProxy && ((ShapeProxy)createdControl).Style == ShapeStyle.Image)
                {
                    using (OpenFileDialog of = new OpenFileDialog())
                    {
                        of.Filter = "Image Files (*.png,*.bmp,*.jpg,*.gif,*.ico)|*.png;*.bmp;*.jpg;*.gif;*.ico";
                        if (of.ShowDialog() == DialogResult.OK)
                        {
                            ((ShapeProxy)createdControl).Image = (Bitmap)Bitmap.FromFile(of.FileName);
                        }
                    }
                }
            }
            else if (toolboxService.CurrentToolbox == lstNewSteps)
            {
                // For a new step, a library step is added from the template, and the control is
                // styled from it and the selection refreshed before the edit dialog opens.
                ControlTemplate template = DefaultNewStepTemplates[lstNewSteps.SelectedIndex];

                LibraryStep step = task.Task.LibrarySteps.Add();
                step.InputType = template.InputType;
                step.InputMechanism = template.InputMechanism;

                Size size = createdControl.Size;
                AuthoringUtility.SetControlPropertiesFromStep(AuthoringUtility.SelectedTheme, CurrentLayout, step, createdControl, ref size);
                createdControl.Refresh();
                GetSelectedComponents();

                using (EditStepForm frm = new EditStepForm(task, step, true, true, false, WorkflowControlFilterType.Step, null))
                {
                    // Cancelling removes the created control from the root component and stops.
                    if (frm.ShowDialog(this) == DialogResult.Cancel)
                    {
                        ((Control)host.RootComponent).Controls.Remove(createdControl);
                        return;
                    }
                }

                // The dialog may change the input type. If the control no longer matches it (a
                // grid proxy for a non-grid step, or a step control for a grid step),
                // AddStepControl builds a matching control at the same location and size, and the
                // original is removed.
                if ((createdControl is ClientGridProxy && step.InputType != ResultType.MultiValueGrid) || (createdControl is ClientStep && step.InputType == ResultType.MultiValueGrid))
                {
                    Point pt = createdControl.Location;
                    AddStepControl(step, ref pt, createdControl.Size);
                    ((Control)host.RootComponent).Controls.Remove(createdControl);
                    return;
                }
                else
                {
                    // Otherwise the step's properties are applied again, so edits made in the
                    // dialog show on the control.
                    size = createdControl.Size;
                    AuthoringUtility.SetControlPropertiesFromStep(AuthoringUtility.SelectedTheme, CurrentLayout, step, createdControl, ref size);
                }
            }
            else
            {                
                // Existing step: only the single selected item is used here, looked up by the step
                // name stored in Description.
                ToolboxItem tool = (ToolboxItem)lstSteps.SelectedItem;
                string stepName = tool.Description;
                LibraryStep step = task.Task.LibrarySteps[stepName];

                Size size = createdControl.Size;
                AuthoringUtility.SetControlPropertiesFromStep(AuthoringUtility.SelectedTheme, CurrentLayout, step, createdControl, ref size);

                RealizeDesignChanges(CurrentPageView);
            }

            // Group boxes are flagged to stay behind other controls, whichever toolbox created
            // them.
            if (createdControl is GroupBoxProxy)
                ((GroupBoxProxy)createdControl).PushToBack = true;
        }
        /// <summary>
        /// Creates the control for a library step: a ClientGridProxy for MultiValueGrid steps,
        /// otherwise a StepControlProxy. The control is named after the step, registered with the
        /// designer host, added to the root component and styled from the step. Location is then
        /// moved to 8 pixels below the new control, so repeated calls stack controls vertically.
        /// </summary>
        private Control AddStepControl(LibraryStep Step, ref Point Location, Size Size)
        {
            Control createdControl;
            if (Step.InputType == ResultType.MultiValueGrid)
            {
                createdControl = new ClientGridProxy();
                // Grid controls are at least 80 pixels high. Size is a value copy, so the change
                // affects only this call.
                if (Size.Height < 80)
                    Size.Height = 80;
            }
            else
            {
                createdControl = new StepControlProxy();
            }

            createdControl.Location = Location;

            int StackedWidth = ((Control)host.RootComponent).Width;
            // The root's Margin is read through TypeDescriptor, and its Right value is kept free
            // when the width is clipped.
            Padding rootPadding = (Padding)TypeDescriptor.GetProperties(host.RootComponent)["Margin"].GetValue(host.RootComponent);

            // If the requested width overflows the root's right edge and more than 20 pixels would
            // remain after the margin, the control is narrowed to fit; otherwise the requested
            // width is kept. Example: root width 320, left 200, width 200 and right margin 10 give
            // 320 - 200 - 10 = 110, so the control is 110 wide.
            if (createdControl.Left + Size.Width > StackedWidth && StackedWidth - createdControl.Left - rootPadding.Right > 20)
                StackedWidth = StackedWidth - createdControl.Left - rootPadding.Right;
            else
                StackedWidth = Size.Width;

            createdControl.Size = new Size(StackedWidth, Size.Height);
            createdControl.Name = Step.StepName;
            ((DesignerHost)host).Add(createdControl);               // PERFORMANCE
            ((Control)host.RootComponent).Controls.Add(createdControl);

            // Styling runs after the control is on the surface. Size is passed by ref, so the call
            // may change it.
            AuthoringUtility.SetControlPropertiesFromStep(AuthoringUtility.SelectedTheme, CurrentLayout, Step, createdControl, ref Size);
            createdControl.BringToFront();

            // With Top 40 and Height 21, the next location's Y becomes 40 + 21 + 8 = 69.
            Location.Y = createdControl.Top + createdControl.Height + 8;

            return createdControl;
        }
        /// <summary>
        /// Starts the custom drag from a list item. The item's rectangle, made one pixel shorter,
        /// is converted to screen coordinates as the drag's starting bounds. The multi-select flag
        /// is set when more than one item is selected, and Size.Empty is passed as the allowed
        /// maximum size.
        /// </summary>
        private void lstDragList_BeginDrag(object sender, int HitIndex, ref bool Cancel)
        {
            ListBox lst = (ListBox)sender;
            Rectangle itemSize = lst.GetItemRectangle(HitIndex);
            itemSize.Height -= 1;

            ToolboxItem tbi = (ToolboxItem)lst.Items[HitIndex];
            string text = tbi.ToString();
            Bitmap bmp = tbi.Bitmap;
            Size allowedMaximumSize = Size.Empty;

            dragControl.BeginDrag(lst.RectangleToScreen(itemSize), text, lst.SelectedItems.Count > 1, form, allowedMaximumSize, bmp);
        }
        /// <summary>
        /// Entering and leaving the property grid both refresh which controls are enabled.
        /// </summary>
        private void propertyGrid_Enter(object sender, EventArgs e)
        {
            EnableControls();            
        }
        private void propertyGrid_Leave(object sender, EventArgs e)
        {
            EnableControls();            
        }    
        /// <summary>
        /// Keeps cmbJumpStep in line with the property grid. A selected step or grid control
        /// selects the library step with the same name, and any other selection clears the combo.
        /// The Tag marks the change as made by code and is cleared in finally, which also runs
        /// after the early return.
        /// </summary>
        private void propertyGrid_SelectedObjectsChanged(object sender, EventArgs e)
        {
            cmbJumpStep.Tag = "UPDATE";
            try
            {
                if (propertyGrid.SelectedObject != null)
                {
                    if (propertyGrid.SelectedObject is ClientStep || propertyGrid.SelectedObject is ClientGrid)
                    {
                        string selName = ((Control)propertyGrid.SelectedObject).Name;
                        foreach (LibraryStep jumpStep in cmbJumpStep.Items)
                        {
                            if (jumpStep.StepName == selName)
                            {
                                cmbJumpStep.SelectedItem = jumpStep;
                                break;
                            }
                        }
                        return;
                    }
                }
                cmbJumpStep.SelectedIndex = -1;
            }
            finally
            {
                cmbJumpStep.Tag = "";
            }
        }
        /// <summary>
        /// Applies the edited value to the design, then selects a single edited control again so
        /// the grid shows fresh values.
        /// </summary>
        private void propertyGrid_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            RealizeDesignChanges(CurrentPageView);

            // Only keep the grid item if we're changing one control
            List<Control> currentcontrols = CurrentSelection;
            if (currentcontrols.Count == 1)
            {

                // The changed item is kept before the selection is reset, so the grid can return
                // to the same property afterwards.
                GridItem gi = e.ChangedItem;

                // Refresh the children in case the selected object relies on a value
                // of one of them when determining it's own property values
                SelectComponents((Control)null);
                // Clearing and then restoring the selection makes the property grid load the
                // values again.
                SelectComponents(currentcontrols);

                // Try setting the grid item
                try
                {
                    // Restoring the grid item may throw once the grid has reloaded; any exception
                    // is ignored and the edit itself stands.
                    if (gi != null)
                        propertyGrid.SelectedGridItem = gi;
                }
                catch { /* Something happened, don't crash! */ }
            }
        }

        #endregion

        /// <summary>
        /// Fills lstSteps with library steps not yet on the current page view, and cmbJumpStep with
        /// steps used anywhere on the current layout. Deleted, Reserved and ShapeControl steps are
        /// left out, names are sorted when chkSortUnused is checked, and the search box filters
        /// only the unused list. Both lists are rebuilt only when their contents differ from what
        /// is shown.
        /// </summary>
        private void PopulateSteps()
        {
            LibraryTask task = this.task.Task;
            List<LibraryStep> alreadyUsed = new List<LibraryStep>();
            List<LibraryStep> notUsed = new List<LibraryStep>();

            LibraryStepCollection lsc = task.LibrarySteps;
            List<LibraryStep> orderedSteps = new List<LibraryStep>();
            List<string> names = new List<string>();
            foreach (LibraryStep step in lsc)
            {
                if (!step.IsDeleted && step.InputType != (ResultType.Reserved) && step.InputType != (ResultType.ShapeControl))
                    names.Add(step.StepName);
            }

            // Sorting works on names and the steps are then fetched back by name, so orderedSteps
            // follows the sorted name order.
            if (chkSortUnused.Checked)
                names.Sort();

            foreach (string name in names)
            {
                orderedSteps.Add(lsc[name]);
            }

            MFScreenLayout layout = CurrentLayout;
            MFPageView activeView = CurrentPageView;

            // With no layout or page view, the lists are left as they are.
            if (layout == null || activeView == null)
                return;

            List<string> names1 = layout.AllControlNames;

            // Get a list of steps that are already on this screen
            Dictionary<string, int> usedOnScreens = new Dictionary<string, int>();
            // Only membership is read later; the counts record how often a name appears on the
            // layout.
            foreach (string name in names1)
            {
                if (usedOnScreens.ContainsKey(name))
                    usedOnScreens[name]++;
                else
                    usedOnScreens[name] = 1;
            }

            // Get a list of steps that are in this view
            List<string> names2 = activeView.AllControlNames;

            Dictionary<string, int> usedOnView = new Dictionary<string, int>();
            foreach (string name in names2)
            {
                if (usedOnView.ContainsKey(name))
                    usedOnView[name]++;
                else
                    usedOnView[name] = 1;
            }

            // Get a list of steps used here and elsewhere, and not used here
            string search = searchUnusedSteps.Text.Length == 0 ? null : searchUnusedSteps.Text;
            foreach (LibraryStep step in orderedSteps)
            {
                // Any step placed anywhere on the layout goes to the jump list, whether or not it
                // is also on this view.
                if (usedOnScreens.ContainsKey(step.StepName))
                    alreadyUsed.Add(step);

                if (!usedOnView.ContainsKey(step.StepName))
                {
                    if (search != null)
                    {
                        // The searchable text is the step name, plus " : " and the default prompt
                        // when the two differ.
                        string s = (step.StepName == step.DefaultPrompt) ? step.StepName : step.StepName + " : " + step.DefaultPrompt;

                        string sinput = EnumDescription<ResultType>.GetDisplayName(step.InputType);
                        // The input type's display name is cut before an opening parenthesis,
                        // which also drops the character just before it; for example, "Abc (x)"
                        // becomes "Abc".
                        if (sinput.IndexOf('(') > 0)
                            sinput = sinput.Substring(0, sinput.IndexOf('(') - 1);

                        // A step stays in the unused list if the search text appears, ignoring
                        // case, in either the name text or the input type name.
                        if (search != null && s.IndexOf(search, StringComparison.OrdinalIgnoreCase) == -1 && sinput.IndexOf(search, StringComparison.OrdinalIgnoreCase) == -1)
                            continue;
                    }

                    notUsed.Add(step);
                }
            }
            // The label text tells apart an empty list caused by the search filter from one where
            // every step is already used.
            if (notUsed.Count == 0)
                lblNone.Text = search == null ? "All available steps have been used" : "No available steps match this search filter";

            // Quick check first: different counts mean a rebuild, and equal counts lead to an
            // item-by-item comparison.
            bool differs = alreadyUsed.Count != cmbJumpStep.Items.Count || notUsed.Count != lstSteps.Items.Count;

            // If the lists are not identical, repopulate them
            if (!differs)
            {
                for (int x = 0; x < cmbJumpStep.Items.Count; x++)
                {
                    // Jump list items are compared by reference with the new step objects.
                    if ((object)alreadyUsed[x] != cmbJumpStep.Items[x])
                    {
                        differs = true;
                        break;
                    }
                }

                if (!differs)
                {
                    for (int y = 0; y < lstSteps.Items.Count; y++)
                    {
                        ToolboxItem item = (ToolboxItem)lstSteps.Items[y];
                        LibraryStep notUsedStep = notUsed[y];
                        // Company holds "type:mechanism:display name". Matching its start catches
                        // a step whose input type or mechanism changed while its name stayed the
                        // same.
                        string companySpec = Convert.ToInt32(notUsedStep.InputType) + ":" + Convert.ToInt32(notUsedStep.InputMechanism);

                        if (notUsedStep.StepName != item.Description || !item.Company.StartsWith(companySpec))
                        {
                            differs = true;
                            break;
                        }
                    }
                }

                // no differences - nothing more to do here!
                if (!differs)
                {
                    lblNone.Visible = lstSteps.Items.Count == 0;
                    lstSteps.Visible = lstSteps.Items.Count > 0;
                    return;
                }
            }

            // If the lists were different, go ahead and repopulate them...
            ListBox curTlbx = toolboxService.CurrentToolbox;
            toolboxService.CurrentToolbox = lstSteps;
            lstSteps.BeginUpdate();
            cmbJumpStep.BeginUpdate();

            try
            {
                // The selected jump step is remembered so it can be selected again after the combo
                // is refilled.
                object SelectedJumpObject = cmbJumpStep.SelectedItem;

                lstSteps.Items.Clear();
                cmbJumpStep.Tag = "UPDATE";
                cmbJumpStep.Items.Clear();

                foreach (LibraryStep step in notUsed)
                {
                    string s = (step.StepName == step.DefaultPrompt) ? step.StepName : step.StepName + " : " + step.DefaultPrompt;

                    string sinput = EnumDescription<ResultType>.GetDisplayName(step.InputType);
                    if (sinput.IndexOf('(') > 0)
                        sinput = sinput.Substring(0, sinput.IndexOf('(') - 1);

                    System.Drawing.Design.ToolboxItem tbi;
                    if (step.InputType == ResultType.MultiValueGrid)
                    {
                        tbi = new ToolboxItem(typeof(ClientGridProxy));
                    }
                    else
                    {
                        tbi = new ToolboxItem(typeof(StepControlProxy));
                    }
                    tbi.DisplayName = s;
                    tbi.Description = step.StepName;
                    // Holds the numeric input type and mechanism plus the trimmed display name;
                    // the comparison above relies on this format.
                    tbi.Company = Convert.ToInt32(step.InputType) + ":" + Convert.ToInt32(step.InputMechanism) + ":" + sinput;
                    // Each item raises tbi_ComponentsCreated when the designer creates a control
                    // from it.
                    tbi.ComponentsCreated += new ToolboxComponentsCreatedEventHandler(tbi_ComponentsCreated);
                    ((IToolboxService)toolboxService).AddToolboxItem(tbi);
                    tbi.Bitmap = null;
                }

                foreach (LibraryStep step in alreadyUsed)
                {
                    cmbJumpStep.Items.Add(step);

                    if (SelectedJumpObject == step)
                        cmbJumpStep.SelectedItem = step;
                }

                lblNone.Visible = lstSteps.Items.Count == 0;
                lstSteps.Visible = lstSteps.Items.Count > 0;
                if (lstSteps.Visible)
                    lstSteps.Invalidate();

                toolboxService.CurrentToolbox = curTlbx;
            }
            finally
            {
                lstSteps.EndUpdate();
                cmbJumpStep.Tag = "";
                cmbJumpStep.EndUpdate();
            }
        }
        /// <summary>
        /// Rebuilds lstNewSteps with one ToolboxItem per DefaultNewStepTemplates entry in list
        /// order, so a selected index maps straight back to its template. The current toolbox is
        /// switched to lstNewSteps while items are added and restored in finally.
        /// </summary>
        private void PopulateNewStepTemplates()
        {
            ListBox curTlbx = toolboxService.CurrentToolbox;
            try
            {
                lstNewSteps.BeginUpdate();
                lstNewSteps.Items.Clear();
                toolboxService.CurrentToolbox = lstNewSteps;

                foreach (ControlTemplate tool in DefaultNewStepTemplates)
                {
                    System.Drawing.Design.ToolboxItem tbi = new ToolboxItem(tool.GetControlType(true));

                    tbi.DisplayName = tool.DisplayName;
                    tbi.Description = tool.DisplayName;
                    tbi.Company = "";
                    tbi.Bitmap = tool.ToolImage;

                    tbi.ComponentsCreated += new ToolboxComponentsCreatedEventHandler(tbi_ComponentsCreated);
                    ((IToolboxService)toolboxService).AddToolboxItem(tbi);
                }
            }
            finally
            {
                lstNewSteps.EndUpdate();
                toolboxService.CurrentToolbox = curTlbx;
            }
        }
        /// <summary>
        /// Does the same for lstToolbox from DefaultToolsTemplates. The index lookups in the drop
        /// and creation handlers depend on this order.
        /// </summary>
        private void PopulateTools()
        {
            ListBox curTlbx = toolboxService.CurrentToolbox;
            try
            {
                // load tools
                lstToolbox.BeginUpdate();
                lstToolbox.Items.Clear();
                toolboxService.CurrentToolbox = lstToolbox;

                foreach (ControlTemplate tool in DefaultToolsTemplates)
                {
                    System.Drawing.Design.ToolboxItem tbi;                    
                    tbi = new ToolboxItem(tool.GetControlType(true));

                    tbi.DisplayName = tool.DisplayName;
                    tbi.Description = tool.DisplayName;
                    tbi.Company = "";
                    tbi.Bitmap = tool.ToolImage;

                    tbi.ComponentsCreated += new ToolboxComponentsCreatedEventHandler(tbi_ComponentsCreated);
                    ((IToolboxService)toolboxService).AddToolboxItem(tbi);
                }
            }
            finally
            {
                lstToolbox.EndUpdate();
                toolboxService.CurrentToolbox = curTlbx;
            }
        }        

        #region Template Settings

        /// <summary>
        /// Static, so the template lists are built once and shared by every designer form instance.
        /// </summary>
        static private List<ControlTemplate> toolsTemplates;
        static private List<ControlTemplate> newStepTemplates;
        /// <summary>
        /// Built on first access. The order of entries is the order of lstToolbox items, so
        /// inserting or reordering here changes which template an index selects.
        /// </summary>
        private List<ControlTemplate> DefaultToolsTemplates
        {
            get
            {
                if (toolsTemplates != null)
                    return toolsTemplates;

                toolsTemplates = new List<ControlTemplate>();

                // Static Label
                ControlTemplate t = new ControlTemplate(ControlType.Shape, new Size(200, 21), "Label");
                t.LabelCaption = "Label";

                t.Text = "Label";
                t.ShapeStyle = ShapeStyle.Label;
                t.ToolImage = Utility.GetImageResource("TOOL-LABELSHAPE.PNG");
                toolsTemplates.Add(t);

                // Group Box
                t = new ControlTemplate(ControlType.GroupBox, new Size(150, 100), "Group Box");
                t.LabelCaption = "Group Box";

                t.Text = "Group Box";
                t.BackColor = Color.White;
                t.ToolImage = Utility.GetImageResource("TOOL-GROUPBOXSHAPE.PNG");
                toolsTemplates.Add(t);

                // Group Area
                t = new ControlTemplate(ControlType.GroupBox, new Size(150, 100), "Group Area");
                t.BackColor = Color.White;
                t.ToolImage = Utility.GetImageResource("TOOL-GROUPAREASHAPE.PNG");
                toolsTemplates.Add(t);

                // Rectangle
                t = new ControlTemplate(ControlType.Shape, new Size(200, 125), "Rectangle");
                t.LabelCaption = "Rectangle";

                t.Text = "Rectangle";
                t.LineWidth = 0.0078125;
                t.CornerWidth = 0;
                t.ShapeStyle = ShapeStyle.Rectangle;
                t.ToolImage = Utility.GetImageResource("TOOL-RECTANGLESHAPE.PNG");
                toolsTemplates.Add(t);

                // Rounded Rectangle
                t = new ControlTemplate(ControlType.Shape, new Size(200, 125), "Rounded Rectangle");
                t.LabelCaption = "Rounded Rectangle";

                t.BackColor = Color.Gainsboro;
                t.LineWidth = 0.015625;
                t.CornerWidth = .25;
                t.ShapeStyle = ShapeStyle.Rectangle;
                t.ToolImage = Utility.GetImageResource("TOOL-ROUNDEDRECTANGLESHAPE.PNG");
                toolsTemplates.Add(t);

                // Horizontal Line
                t = new ControlTemplate(ControlType.Shape, new Size(100, 1), "Horizontal Line");
                t.BackColor = Color.White;
                t.LineWidth = 0.0078125;
                t.ShapeStyle = ShapeStyle.HorizontalLine;
                t.ToolImage = Utility.GetImageResource("TOOL-HORIZONTALLINESHAPE.PNG");
                toolsTemplates.Add(t);

                // Vertical Line
                t = new ControlTemplate(ControlType.Shape, new Size(1, 100), "Vertical Line");
                t.BackColor = Color.White;
                t.LineWidth = 0.0078125;
                t.ShapeStyle = ShapeStyle.VerticalLine;
                t.ToolImage = Utility.GetImageResource("TOOL-VERTICALLINESHAPE.PNG");
                toolsTemplates.Add(t);

                // Picture
                t = new ControlTemplate(ControlType.Shape, new Size(100, 100), "Image");
                t.ShapeStyle = ShapeStyle.Image;
                t.ToolImage = Utility.GetImageResource("TOOL-IMAGESHAPE.PNG");
                toolsTemplates.Add(t);
                return toolsTemplates;
            }
        }
        /// <summary>
        /// Built on first access like DefaultToolsTemplates. Each entry pairs a result type with an
        /// input mechanism, and frmDragControl supplies its icon for that pair.
        /// </summary>
        private List<ControlTemplate> DefaultNewStepTemplates
        {
            get
            {
                if (newStepTemplates != null)
                    return newStepTemplates;

                newStepTemplates = new List<ControlTemplate>();

                // Text Step
                ControlTemplate t = new ControlTemplate(ResultType.String, ResultInputMechanism.TextBox, new Size(100, 21), "Text Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // Number Step
                t = new ControlTemplate(ResultType.Integer, ResultInputMechanism.TextBox, new Size(100, 21), "Number Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // Date/Time Step
                t = new ControlTemplate(ResultType.DateTime, ResultInputMechanism.Calendar, new Size(100, 21), "Date/Time Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // Checkbox Step
                t = new ControlTemplate(ResultType.Integer, ResultInputMechanism.CheckBox, new Size(100, 21), "Checkbox Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                t.LabelPosition = LabelPosition.Right;
                newStepTemplates.Add(t);

                // Grid Step
                t = new ControlTemplate(ResultType.MultiValueGrid, ResultInputMechanism.Grid, new Size(100, 100), "Grid Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // File Attachment Step
                t = new ControlTemplate(ResultType.File, ResultInputMechanism.FileAttachment, new Size(100, 21), "File Attachment Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // Photo Step
                t = new ControlTemplate(ResultType.Photo, ResultInputMechanism.Camera, new Size(100, 21), "Photo Capture Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // Barcode Step
                t = new ControlTemplate(ResultType.Barcode, ResultInputMechanism.BarcodeReader, new Size(100, 21), "Barcode Capture Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // Digital Signature Step
                t = new ControlTemplate(ResultType.DigitalSignature, ResultInputMechanism.DigitalSignatureCapture, new Size(100, 21), "Digital Signature Step");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                // Function Button Step
                t = new ControlTemplate(ResultType.Function, ResultInputMechanism.FunctionButton, new Size(75, 21), "Function Button");
                t.ToolImage = frmDragControl.GetStepTypeImage(t.InputType, t.InputMechanism);
                newStepTemplates.Add(t);

                return newStepTemplates;
            }
        }

        #endregion

        /// <summary>
        /// Adds an undo snapshot of the current layout collection, layout index and page view to
        /// undoList. Nothing is recorded when there are no layouts, or when the snapshot equals the
        /// newest entry.
        /// </summary>
        private void Checkpoint()
        {
            MFScreenLayoutCollection layouts = layoutNavigator.CurrentLayoutCollection;
            if (layouts == null || layouts.Count == 0)
                return;

            try
            {
                // saving the current undo point here

                // push undo information onto stack, making sure each check point
                // is not exactly the same as the last (in which case it is unnecessary)
                UndoEntry undoInfo = new UndoEntry(layouts, (uint)layoutNavigator.CurrentLayoutIndex, layoutNavigator.CurrentPageView);
                if (undoList.Count >= 1 && undoList[undoList.Count - 1].IsSame(undoInfo))
                    return;     // two checkpoints records equal - unnecessary to checkpoint again

                // Once the list holds more than maxUndoCount entries, the oldest entry is dropped
                // before the new one is added.
                if (undoList.Count > maxUndoCount)
                    undoList.RemoveAt(0);  // remove the bottom undo item                

                undoList.Add(undoInfo);
            }
            catch (OutOfMemoryException)
            {
                // If memory runs out while the snapshot is built, the user is told and no undo
                // point is added.
                Err.ShowError(this, "The undo point could not be created because you are out of memory.\r\n\r\nYou can either press Save and Close now to free up your existing undo points, add more memory to your system, or reduce the number of undo points kept in the My Preferences screen.");
            }
        }
    }
}
