/*
 * Routes menu, toolbar and context-menu commands for the screen designer and keeps those commands'
 * enabled and checked states current. Each click is reduced to a command name, and a trailing "2"
 * or "3" is dropped so that copies of an item share one handler. The switch then sends the command
 * to the layout navigator, to the designer's menu command service, to a modal dialog, or to the
 * undo and redo snapshot lists. EnableControls recomputes item states from those lists, the
 * current selection and the current page view. The navigator's selection change and the designer
 * host's transaction close both commit edits through RealizeDesignChanges, but both return early
 * while inSetup is true, which undo and redo set while they rebind.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Linq;

using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Data;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;
using TelleRa.Help;

namespace TelleRa.DotNet.ScreenDesign
{
    public partial class frmScreenDesigner : System.Windows.Forms.Form
    {

        /// <summary>
        /// Handles every item click by name rather than by item reference, so any item whose
        /// command name matches a case runs that case's code.
        /// </summary>
        private void menuStrip1_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {
            string key = MFToolStripUtility.GetCommandName(e.ClickedItem);
            System.Diagnostics.Trace.WriteLine("Screen Designer Command: " + key);
            // Example: "cmdPaste3" becomes "cmdPaste" and "cmdEditStep2" becomes "cmdEditStep".
            // Any name ending in 2 or 3 is trimmed, so a base command name that itself ended in
            // one of those digits would lose it.
            if (key.EndsWith("2") | key.EndsWith("3"))
            {
                key = key.Substring(0, key.Length - 1);
            }
            // Declared outside the switch because all switch sections share one scope, so several
            // cases reuse this variable.
            List<Control> selectedControls;
            switch (key)
            {
                case "cmdToolbox":
                    // Passes the inverse of the item's current check state, so the click toggles
                    // the panel.
                    SetToolboxVisible(!cmdToolbox.Checked);
                    break;
                case "cmdProperties":
                    SetPropertiesVisible(!cmdProperties.Checked);
                    break;
                case "cmdLayoutNavigator":
                    SetNavigatorVisible(!cmdLayoutNavigator.Checked);
                    break;
                case "cmdPropOptionAlphaSort":
                    // Alphabetical and grouped sorting are kept mutually exclusive. Clicking the
                    // option that is already checked does nothing, and a change reapplies the
                    // property panel with its current visibility so the new sort takes effect.
                    if (!cmdPropOptionAlphaSort.Checked)
                    {
                        cmdPropOptionAlphaSort.Checked = true;
                        cmdPropOptionGrouped.Checked = false;
                        SetPropertiesVisible(cmdProperties.Checked);
                    }
                    break;
                case "cmdPropOptionGrouped":
                    if (!cmdPropOptionGrouped.Checked)
                    {
                        cmdPropOptionGrouped.Checked = true;
                        cmdPropOptionAlphaSort.Checked = false;
                        SetPropertiesVisible(cmdProperties.Checked);
                    }
                    break;
                case "cmdPropOptionShowHelp":
                    // Unlike the sort options, the help toggle flips on every click and then
                    // reapplies the panel the same way.
                    cmdPropOptionShowHelp.Checked = !cmdPropOptionShowHelp.Checked;
                    SetPropertiesVisible(cmdProperties.Checked);
                    break;
                // These three cases share one body. The key is tested inside the loop to pick the
                // anchor applied to each selected control.
                case "cmdNoResize":
                case "cmdResizeWidth":
                case "cmdRightJustify":
                    selectedControls = this.GetSelectedComponents();
                    foreach (Control c in selectedControls)
                    {
                        if (key == "cmdNoResize")
                        {
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                        }
                        else if (key == "cmdResizeWidth")
                        {
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                        }
                        else if (key == "cmdRightJustify")
                        {
                            c.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                        }
                    }
                    // The grid is refreshed only when its panel is shown, so that a visible Anchor
                    // value matches what was just set.
                    if (this.pnlProperties.Visible)
                    {
                        this.propertyGrid.Refresh();
                    }
                    break;
                case "cmdNewLayout": // handled by TelleRa.DotNet.ScreenDesign.LayoutNavigator
                    layoutNavigator.AddNewLayout();
                    break;
                case "cmdEditLayoutDetails": // handled by TelleRa.DotNet.ScreenDesign.LayoutNavigator
                    layoutNavigator.EditLayout();
                    // After the details dialog, the form's properties are reloaded from the
                    // current layout and page view so that the designer shows any edits made in
                    // it.
                    form.SetPropertiesFromLayoutPageView(layoutNavigator.CurrentLayout, layoutNavigator.CurrentPageView);
                    propertyGrid.Refresh();
                    // When the grid is showing the form's proxy, the selection is first cleared
                    // and then set back to the form, which makes the grid rebind to the reloaded
                    // values.
                    if (propertyGrid.SelectedObject is FormPropertiesProxy)
                    {
                        SelectComponents(new List<Control>());
                        SelectComponents(form);
                    }
                    break;
                case "cmdTranslate": // handled by TelleRa.DotNet.ScreenDesign.LayoutNavigator
                    // Pending design edits are committed before the dialog opens so it works on
                    // the current layout. After OK, the page view is rebuilt and committed again.
                    this.RealizeDesignChanges(this.CurrentPageView);
                    using (var frm = new frmTranslate(layoutNavigator.CurrentLayout, Task, (uint)layoutNavigator.CurrentPageIndex))
                    {
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            SetupPageViewForDesign();
                            this.RealizeDesignChanges(this.CurrentPageView);
                        }
                    }
                    break;
                case "cmdDuplicate": // handled by TelleRa.DotNet.ScreenDesign.LayoutNavigator
                    layoutNavigator.DuplicateLayout();
                    break;
                case "cmdImportLayout":
                    RealizeDesignChanges(this.CurrentPageView);
                    using (var frm = new frmImportLayout(layoutNavigator.CurrentLayoutCollection, task))
                    {
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            // The navigator is rebound to the same collection and then moved to
                            // the collection's last layout.
                            layoutNavigator.Bind(layoutNavigator.CurrentLayoutCollection, task, -1);
                            layoutNavigator.CurrentLayout = layoutNavigator.CurrentLayoutCollection[layoutNavigator.CurrentLayoutCollection.Count - 1];
                        }
                    }
                    break;
                case "cmdDeleteLayout":
                    // An index of -1 means no current layout. The guard also keeps
                    // Convert.ToUInt32 from getting a negative value, which it would reject.
                    if (layoutNavigator.CurrentLayoutIndex > -1)
                    {
                        layoutNavigator.DeleteLayout(Convert.ToUInt32(layoutNavigator.CurrentLayoutIndex));
                    }
                    break;
                case "cmdAddPage":
                    // Adding and inserting a page share one navigator method; the flag is false
                    // here and true for cmdInsertPage.
                    layoutNavigator.AddNewPage(false);
                    break;
                case "cmdEditPage":
                    layoutNavigator.EditPage();
                    break;
                case "cmdInsertPage":
                    layoutNavigator.AddNewPage(true);
                    break;
                case "cmdDeletePage":
                    if (layoutNavigator.CurrentPageIndex > -1)
                    {
                        layoutNavigator.RemovePage(Convert.ToUInt32(layoutNavigator.CurrentPageIndex));
                    }
                    break;
                case "cmdClearLayout":
                    layoutNavigator.ClearLayout();
                    break;
                case "cmdGenerateLayout":
                    layoutNavigator.CreateDefaultLayout();
                    break;
                case "cmdUndo":
                    // The last undo entry is the snapshot of the current state, which is why
                    // EnableControls enables undo only with more than one entry. Undo moves that
                    // last entry to the redo list, restores the entry before it, and then drops it
                    // from the undo list. Example: undo [A,B,C] with redo [] becomes redo [C], B
                    // is restored, and undo becomes [A,B].
                    try
                    {
                        // While inSetup is true, the navigator selection handler and the
                        // transaction-closed handler return at once, so rebinding to the restored
                        // snapshot commits nothing back over it.
                        this.inSetup = true;
                        MFScreenLayoutCollection layoutCollection = null;
                        MFPageView pageView = null;
                        this.redoList.Add(this.undoList[this.undoList.Count - 1]);
                        this.undoList[this.undoList.Count - 2].RestoreEntry(ref layoutCollection, ref pageView);
                        this.undoList.RemoveAt(this.undoList.Count - 1);
                        layoutNavigator.Bind(layoutCollection, task, -1);
                        layoutNavigator.CurrentPageView = pageView;
                        // inSetup is cleared before SetupPageViewForDesign runs. The finally block
                        // clears it again in case an earlier step threw.
                        this.inSetup = false;
                        this.SetupPageViewForDesign();
                    }
                    catch (Exception ex)
                    {
                        TelleRa.DotNet.Err.ShowError(this, "The undo operation failed because of an unexpected error: " + ex.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
                    }
                    finally
                    {
                        inSetup = false;
                    }
                    // Runs after success or failure so that the undo and redo items match the list
                    // sizes.
                    this.EnableControls();
                    break;
                case "cmdRedo":
                    // Redo reverses the undo step. Example: undo [A,B] with redo [C] becomes undo
                    // [A,B,C], C is restored, and redo becomes []. This keeps the current state as
                    // the last undo entry.
                    try
                    {
                        this.inSetup = true;
                        MFScreenLayoutCollection layoutCollection = null;
                        MFPageView pageView = null;
                        this.undoList.Add(this.redoList[this.redoList.Count - 1]);
                        this.redoList[this.redoList.Count - 1].RestoreEntry(ref layoutCollection, ref pageView);
                        this.redoList.RemoveAt(this.redoList.Count - 1);
                        layoutNavigator.Bind(layoutCollection, task, -1);
                        layoutNavigator.CurrentPageView = pageView;
                        this.inSetup = false;
                        this.SetupPageViewForDesign();
                    }
                    catch (Exception ex)
                    {
                        TelleRa.DotNet.Err.ShowError(this, "The redo operation failed because of an unexpected error: " + ex.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
                    }
                    finally
                    {
                        inSetup = false;
                    }
                    this.EnableControls();
                    break;
                case "cmdBringToFront":
                    // Each of these designer commands is invoked through the menu command service
                    // only when something is selected; with an empty selection the click does
                    // nothing.
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.BringToFront);
                    }
                    break;
                case "cmdSendToBack":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.SendToBack);
                    }
                    break;
                case "cmdTabOrder":
                    // The normal toolbar and the tab-order toolbar are swapped each time, and the
                    // same TabOrder command is invoked whether tab-order mode is being entered or
                    // left.
                    if (this.toolbarTabs.Visible)
                    {
                        this.toolbarTabs.Visible = false;
                        this.toolbar.Visible = true;
                    }
                    else
                    {
                        this.toolbar.Visible = false;
                        this.toolbarTabs.Visible = true;
                    }
                    this.menuService.GlobalInvoke(StandardCommands.TabOrder);
                    break;
                case "cmdCut":
                    // Cut copies the selection first, while the controls still exist, and then
                    // deletes them through the designer.
                    this.CopySelectedComponents();
                    this.menuService.GlobalInvoke(StandardCommands.Delete);
                    break;
                case "cmdCopy":
                    this.CopySelectedComponents();
                    break;
                case "cmdSelectAll":
                    this.menuService.GlobalInvoke(StandardCommands.SelectAll);
                    break;
                case "cmdDelete":
                    // Delete passes true to the copy step, then reselects the root form once the
                    // deleted controls are gone.
                    this.CopySelectedComponents(true);
                    this.menuService.GlobalInvoke(StandardCommands.Delete);
                    this.SelectComponents(this.form);
                    break;
                case "cmdPaste":
                    this.DoPaste();
                    break;
                case "cmdPasteStyle":
                    // Only steps, shapes and grids can take a pasted style. If none are selected,
                    // the handler returns at once.
                    selectedControls = this.GetSelectedComponents();
                    List<Control> compList = new List<Control>();
                    foreach (Control c in selectedControls)
                    {
                        if (c is ClientStep || c is Shape || c is ClientGrid)
                        {
                            compList.Add(c);
                        }
                    }
                    if (compList.Count == 0)
                    {
                        return;
                    }
                    MFControl targetControl = null;
                    // The source control is set only when exactly one component has been copied;
                    // otherwise null is passed to the dialog. EnableControls uses the same
                    // one-component rule for this item.
                    if (this.editedComponents.Count == 1)
                    {
                        targetControl = this.editedComponents[0];
                    }
                    using (var frm = new frmPasteStyle(targetControl, compList, task))
                    {
                        if (frm.ShowDialog(this) == DialogResult.OK)
                        {
                            this.RealizeDesignChanges(this.CurrentPageView);
                        }
                    }
                    break;
                case "cmdAbout":
                    TelleRa.DotNet.Err.ShowError(this, "TelleRa Screen Designer\r\n\r\nCopyright © TelleRa, LLC.  All Rights Reserved.", MessageBoxIcon.Information, "About", null, null, "&Don't tell me this again");
                    break;
                case "cmdWeb":
                    Utility.OpenDocument("http://www.tellera.example", null);
                    break;
                case "cmdHelp":
                    // Opens help under the screen designer's topic key, owned by this form.
                    MFHelp.ShowHelp("SCREENDESIGNER", this);
                    break;
                case "cmdAlignLefts":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.AlignLeft);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdAlignTops":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.AlignTop);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdAlignBottoms":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.AlignBottom);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdAlignRights":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.AlignRight);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdAlignGrid":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.AlignToGrid);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdMakeSameWidth":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.SizeToControlWidth);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdMakeSameHeight":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.SizeToControlHeight);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdDistributeVertically":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.VertSpaceMakeEqual);
                        propertyGrid.Refresh();
                    }

                    break;
                case "cmdDistributeHorizontally":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.HorizSpaceMakeEqual);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdCenterOnForm":
                    if (GetSelectedComponents().Count > 0)
                    {
                        this.menuService.GlobalInvoke(StandardCommands.CenterHorizontally);
                        propertyGrid.Refresh();
                    }
                    break;
                case "cmdExit":
                    this.Close();
                    break;
                case "cmdSaveClose":
                    // Both cases close the form; this one also sets saveClose first.
                    saveClose = true; // signal the frmScreenDesignContainer that we may be exiting because the user has saved and is done, so it won't ask about saving the layout changes
                    this.Close();
                    break;
                case "cmdSave":
                    try
                    {
                        // Edits are committed and the layout collection is serialized into the
                        // task. That same byte array becomes the rollback point before the parent
                        // designer is asked to save. If a step throws, the steps before it stay
                        // done and the error is shown.
                        this.RealizeDesignChanges(this.CurrentPageView);
                        task.Task.ScreenLayout = layoutNavigator.CurrentLayoutCollection.SaveToBytes();
                        this.rollbackToScreenLayout = task.Task.ScreenLayout;
                        parentDesigner.SaveTaskRequest();
                        this.Text = "TelleRa Screen Designer - " + task.Task.Name;
                    }
                    catch (Exception ex)
                    {
                        TelleRa.DotNet.Err.ShowError(this, "Error saving layouts: " + ex.Message, MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
                    }
                    break;
                case "cmdViewLayoutStatistics":
                    // Edits are committed and a checkpoint is taken so the statistics dialog
                    // receives up-to-date undo and redo lists. The page view is rebuilt after the
                    // dialog, whatever the dialog returned.
                    this.RealizeDesignChanges(this.CurrentPageView);
                    this.Checkpoint();
                    using (var frm = new frmLayoutStatistics(CurrentLayout, task, undoList, redoList))
                    {
                        frm.ShowDialog(this);
                    }
                    this.SetupPageViewForDesign();
                    break;
                case "cmdEditStep":
                    try
                    {
                        // The step name comes from the item's Tag, which the context-menu Opening
                        // handlers set. A null Tag throws here, and the catch reports it as an
                        // error.
                        var stepName = e.ClickedItem.Tag.ToString();
                        this.RealizeDesignChanges(this.CurrentPageView);
                        // The current layout is saved into the task before the step editor opens
                        // so that the editor sees the latest design.
                        task.Task.ScreenLayout = layoutNavigator.CurrentLayoutCollection.SaveToBytes();
                        LibraryStep step = task.Task.LibrarySteps[stepName];
                        using (var frm = new EditStepForm(task, step, false, false, false, WorkflowControlFilterType.Step, null))
                        {
                            frm.ShowDialog(this);
                        }
                    }
                    catch (Exception ex)
                    {
                        Err.ShowError(this, "Error editing step: " + ex.Message);
                    }
                    finally
                    {
                        // In every case, the names of the selected controls are recorded before
                        // the layout is reloaded from the task's saved bytes, because rebinding
                        // replaces the control instances.
                        selectedControls = GetSelectedComponents();
                        List<string> selectedControlNames = new List<string>();
                        foreach (var c in selectedControls)
                        {
                            selectedControlNames.Add(c.Name);
                        }
                        layoutNavigator.Bind(MFScreenLayoutCollection.LoadFromBytes(task.Task.ScreenLayout), task, -1);
                        List<Control> newSelectedControls = new List<Control>();
                        foreach (string s in selectedControlNames)
                        {
                            // Each recorded name is searched for recursively under the root. A
                            // name is reselected only when it matches exactly one control, so
                            // names that are gone or that match more than one control are dropped.
                            Control[] controlsToSelect = ((Control)this.host.RootComponent).Controls.Find(s, true);
                            if (controlsToSelect != null)
                            {
                                if (controlsToSelect.Length == 1)
                                {
                                    newSelectedControls.Add(controlsToSelect[0]);
                                }
                            }
                        }
                        SelectComponents(newSelectedControls);
                        // When the edit started from the unused-steps list, that list's selection
                        // is cleared and the list is rebuilt.
                        if (e.ClickedItem == cmdEditStep2)
                        {
                            lstSteps.SelectedIndex = -1;
                            PopulateSteps();
                        }
                    }
                    break;
                case "cmdSelectGroup":
                    // Only the first selected control is checked. If its parent is a group box or
                    // a group box proxy, that parent becomes the whole selection.
                    selectedControls = GetSelectedComponents();
                    if (selectedControls.Count > 0)
                    {
                        if (selectedControls[0] != null)
                        {
                            if ((selectedControls[0].Parent is TelleRa.DotNet.Controls.GroupBox) || (selectedControls[0].Parent is GroupBoxProxy))
                            {
                                var sel = new List<Control>();
                                sel.Add(selectedControls[0].Parent);
                                SelectComponents(sel);
                            }
                        }
                    }
                    break;
                case "cmdGroupItems":
                    MakeGroupFromSelection(GetSelectedComponents());
                    break;
                case "cmdUngroupItems":
                    // Ungrouping happens only when the selection is exactly one GroupBox; any
                    // other selection is ignored.
                    selectedControls = GetSelectedComponents();
                    if (selectedControls.Count == 1)
                    {
                        if (selectedControls[0] is TelleRa.DotNet.Controls.GroupBox)
                        {
                            RemoveItemsFromGroup((TelleRa.DotNet.Controls.GroupBox)selectedControls[0]);
                        }
                    }
                    break;
                case "cmdSelectNotOnPage":
                    // Only the root's direct children are tested against its client rectangle. A
                    // control that overlaps the rectangle even in part counts as on the page.
                    // Example: with a 400x300 client area, a control at X=450 is selected, but one
                    // at X=390 and 50 wide is not.
                    var f = (Control)this.host.RootComponent;
                    var rect = f.ClientRectangle;
                    var offscreenControls = new List<Control>();
                    foreach (Control c in f.Controls)
                    {
                        if (rect.IntersectsWith(c.Bounds) == false)
                        {
                            offscreenControls.Add(c);
                        }
                    }
                    if (offscreenControls.Count > 0)
                    {
                        SelectComponents(offscreenControls);
                    }
                    else
                    {
                        Err.ShowError(this, "There are no items off the visible page area.", MessageBoxIcon.Information, "TelleRa", null, null, "&Don't tell me this again");
                    }
                    break;
                case "cmdThemeManager":
                    var themes = AuthoringUtility.Themes;
                    // The theme object selected before the dialog is kept so that the selection
                    // can be found again by comparison once the dialog has run. The wait cursor
                    // covers only the dialog's construction.
                    var curTheme = AuthoringUtility.SelectedTheme;
                    Cursor.Current = Cursors.WaitCursor;
                    var frm1 = new frmThemeManager(themes, task.Task.DBConnection, AuthoringUtility.SelectedThemeIndex);
                    Cursor.Current = Cursors.Default;
                    if (frm1.ShowDialog(this) == DialogResult.OK)
                    {
                        bool foundTheme = false;
                        // Searches for that theme object in the list, compared with ==, and
                        // reselects it at the index where it is found; if it is no longer present,
                        // the first theme is selected.
                        for (int i = 0; i < themes.Count; i++)
                        {
                            if (themes[i] == curTheme)
                            {
                                ChangeSelectedTheme(i);
                                foundTheme = true;
                                break;
                            }
                        }
                        if (!(foundTheme))
                        {
                            ChangeSelectedTheme(0);
                        }
                    }
                    break;
                case "cmdApplyTheme":
                    // Edits are committed before the theme is applied so the theme acts on the
                    // current design. Rebuilding and committing afterwards run even when applying
                    // the theme failed.
                    RealizeDesignChanges(CurrentPageView);
                    try
                    {
                        AuthoringUtility.ApplyThemeToLayout(AuthoringUtility.SelectedTheme, CurrentLayout, task.Task);
                    }
                    catch (Exception ex)
                    {
                        Err.ShowError(this, "An unexpected error occurred while applying the theme to the layout: " + ex.Message+ "",
                                      MessageBoxIcon.Exclamation, "TelleRa", null, null, "&Don't tell me this again");
                    }
                    SetupPageViewForDesign();
                    RealizeDesignChanges(CurrentPageView);
                    break;
            }
        }

        /// <summary>
        /// Sets up the designer context menu from the selection just before it opens.
        /// </summary>
        private void contextMenuDesigner_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            List<Control> selectedControls = this.GetSelectedComponents();
            bool areGroupableItems = false;

            if (selectedControls.Count == 1)
            {
                // A lone selected form disables Edit Step, the z-order items and resizing, and
                // hides Select Group. The early return skips the lines at the end that would
                // enable them again.
                if (selectedControls[0] is baseForm)
                {
                    this.cmdEditStep.Text = "Edit Step";
                    cmdEditStep.Enabled = false;
                    cmdBringToFront2.Enabled = false;
                    cmdSendToBack2.Enabled = false;
                    menuResize2.Enabled = false;
                    cmdSelectGroup.Visible = false;
                    return;
                }
            }
            if (selectedControls.Count == 1)
            {
                // Edit Step is enabled only for a single step or grid whose Name is a library step
                // name. The name is stored in the Tag for the click handler, and every other case
                // gets the plain, disabled item.
                if (selectedControls[0] is ClientStep | selectedControls[0] is ClientGrid)
                {
                    string stepName = selectedControls[0].Name;
                    if (task.Task.LibrarySteps.HasStepName(stepName))
                    {
                        cmdEditStep.Text = "Edit Step \"" + stepName + "\"";
                        cmdEditStep.Tag = stepName;
                        cmdEditStep.Enabled = true;
                    }
                    else
                    {
                        cmdEditStep.Text = "Edit Step";
                        cmdEditStep.Enabled = false;
                    }
                }
                else
                {
                    cmdEditStep.Text = "Edit Step";
                    cmdEditStep.Enabled = false;
                }
            }
            else
            {
                cmdEditStep.Text = "Edit Step";
                cmdEditStep.Enabled = false;
            }

            Control parent = null;
            // A control whose parent is a group box or proxy sets the flag while it shares the
            // parent of earlier grouped controls. A second, different group, or a non-grouped
            // control met after a grouped one, clears the flag and stops the scan. An empty
            // selection leaves it false.
            foreach (Control thisControl in selectedControls)
            {
                if (thisControl.Parent != null)
                {
                    if ((thisControl.Parent is TelleRa.DotNet.Controls.GroupBox) || (thisControl.Parent is GroupBoxProxy))
                    {
                        if (parent == null || parent == thisControl.Parent)
                        {
                            areGroupableItems = true;
                            parent = thisControl.Parent;
                            continue;
                        }
                        else
                        {
                            areGroupableItems = false;
                            break;
                        }
                    }
                }

                if (parent != null)
                {
                    //we've found items that aren't in the same group
                    areGroupableItems = false;
                    break;
                }
            }

            cmdSelectGroup.Visible = areGroupableItems;
            parent = null;

            // Restores the items that the single-form case disables, for every other selection.
            cmdBringToFront2.Enabled = true;
            cmdSendToBack2.Enabled = true;
            menuResize2.Enabled = true;
        }

        /// <summary>
        /// Recomputes menu and toolbar states. Numbered copies always mirror the main item.
        /// </summary>
        private void EnableControls()
        {
            // undoList is null until the designer has been set up, and then nothing is updated.
            if (undoList == null)
            {
                return;
            }

            // Undo needs at least two entries, because the last one is the current state that Undo
            // moves to the redo list.
            cmdUndo.Enabled = undoList.Count > 1;
            cmdUndo2.Enabled = this.cmdUndo.Enabled;

            cmdRedo.Enabled = this.redoList.Count > 0;
            cmdRedo2.Enabled = this.cmdRedo.Enabled;

            var layout = layoutNavigator.CurrentLayout;
            var pageView = layoutNavigator.CurrentPageView;

            cmdDeletePage.Enabled = !(pageView == null);
            cmdAddPage.Enabled = !(pageView == null);
            cmdEditPage.Enabled = !(pageView == null);

            // Paste needs copied components and requires the property grid not to have focus. The
            // same focus rule disables Cut, Copy and Delete.
            cmdPaste.Enabled = editedComponents.Count > 0 & !propertyGrid.ContainsFocus;
            cmdPaste2.Enabled = cmdPaste.Enabled;
            cmdPaste3.Enabled = cmdPaste.Enabled;

            cmdPasteStyle.Enabled = (editedComponents.Count == 1);
            List<Control> selectedControls = GetSelectedComponents();
            // A selection consisting only of the form cannot be cut, copied or deleted.
            bool isForm = selectedControls.Count == 1 && selectedControls[0] is baseForm;
            cmdCut.Enabled = selectedControls.Count > 0 && !isForm && !propertyGrid.ContainsFocus;
            cmdCut2.Enabled = cmdCut.Enabled;
            cmdCopy.Enabled = cmdCut.Enabled;
            cmdCopy2.Enabled = cmdCopy.Enabled;
            cmdCopy3.Enabled = cmdCopy.Enabled;
            cmdDelete.Enabled = cmdCut.Enabled;

            cmdToolbox.Checked = this.flatTabToolbox.Visible;
            cmdToolbox2.Checked = this.cmdToolbox.Checked;
            cmdProperties.Checked = this.pnlProperties.Visible;
            cmdProperties2.Checked = this.cmdProperties.Checked;

            cmdGroupItems.Enabled = CanGroupItems(selectedControls);
            cmdGroupItems2.Enabled = this.cmdGroupItems.Enabled;

            cmdUngroupItems.Enabled = !isForm && selectedControls.Count == 1 && selectedControls[0] is TelleRa.DotNet.Controls.GroupBox;
            cmdUngroupItems2.Enabled = this.cmdUngroupItems.Enabled;

            // The null test comes first, so layout is never dereferenced when there is no page
            // view. Tab order stays disabled for Windows-target layouts.
            cmdTabOrder.Enabled = !(pageView == null || layout.TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Windows);
            cmdTabOrder2.Enabled = !(pageView == null || layout.TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Windows);

            // Most layout and page commands depend only on whether a current page view exists.
            pnlToolArea.Enabled = !(pageView == null); // Disable the client when the designer doesn't have a 'current screen' so the propertygrid doesn't try to paint when the values aren't there
            formatToolStripMenuItem.Enabled = !(pageView == null);
            cmdDeleteLayout.Enabled = !(pageView == null);
            cmdDuplicate.Enabled = !(pageView == null);
            cmdEditLayoutDetails.Enabled = !(pageView == null);
            cmdViewLayoutStatistics.Enabled = !(pageView == null);
            cmdClearLayout.Enabled = !(pageView == null);
            cmdGenerateLayout.Enabled = !(pageView == null);
        }

        /// <summary>
        /// These three properties read straight through to the layout navigator, which owns the
        /// current layout, page and page view.
        /// </summary>
        public MFPageView CurrentPageView
        {
            get
            {
                return layoutNavigator.CurrentPageView;
            }
        }

        public MFScreenLayout CurrentLayout
        {
            get
            {
                return layoutNavigator.CurrentLayout;
            }
        }

        public MFPage CurrentPage
        {
            get
            {
                return layoutNavigator.CurrentPage;
            }
        }


        private void layoutNavigator_SelectionChanged(MFPageView PreviousPageView, MFPageView NewPageView)
        {
            // Ignored during setup such as undo or redo rebinding. Otherwise the page being left
            // is committed before SetupPageViewForDesign replaces the design surface, and doing
            // these in the other order would lose its edits.
            if (inSetup)
            {
                return;
            }
            if (PreviousPageView != null)
            {
                RealizeDesignChanges(PreviousPageView);
            }
            SetupPageViewForDesign();
            // Keeps the previous page view reachable until this point in the method.
            GC.KeepAlive(PreviousPageView);
        }

        private void designHost_TransactionClosed(object sender, DesignerTransactionCloseEventArgs e)
        {
            // if we're in the middle of setup, ignore this call
            if (this.inSetup)
            {
                return;
            }
            // Commits the current page view only when the cast host reports a TransactionCount of
            // 1 at close time; at any other count the close is skipped.
            if (((DesignerHost)host).TransactionCount == 1)
            {
                this.RealizeDesignChanges(this.CurrentPageView);
            }
        }

        private void searchUnusedSteps_PerformSearch(string SearchText)
        {
            // Both the search box and the sort check box simply rebuild the unused-steps list.
            PopulateSteps();
        }

        private void chkSortUnused_CheckedChanged(object sender, System.EventArgs e)
        {
            PopulateSteps();
        }

        private void unusedStepsContext_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The Tag is set to the selected toolbox item's Description, which the Edit Step
                // click handler reads as the library step name. With no items or no selection the
                // item is disabled.
                if (this.lstSteps.Items.Count == 0 || this.lstSteps.SelectedIndex < 0)
                {
                    this.cmdEditStep2.Tag = null;
                    this.cmdEditStep2.Enabled = false;
                }
                else
                {
                    var step = (ToolboxItem) this.lstSteps.SelectedItem;
                    this.cmdEditStep2.Tag = step.Description;
                    this.cmdEditStep2.Enabled = true;
                }
            }
            catch
            {
                // Any exception, for example a selected item that is not a ToolboxItem, leaves the
                // item disabled with no Tag.
                this.cmdEditStep2.Enabled = false;
                this.cmdEditStep2.Tag = null;
            }
        }

        private void cmbJumpStep_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A Tag of "UPDATE" marks changes made while the combo box is being refilled, and a
            // null selection has nothing to jump to.
            if ((cmbJumpStep.Tag is string && cmbJumpStep.Tag.ToString() == "UPDATE") || cmbJumpStep.SelectedItem == null)
            {
                //ignore messages triggerd by repopulating the cbo
                return;
            }

            form.Focus();

            MFScreenLayout layout = this.CurrentLayout;
            MFPage page = this.CurrentPage;
            if (layout == null)
            {
                return;
            }

            string jumpToStep = ((LibraryStep)cmbJumpStep.SelectedItem).StepName;

            long curPageID = CurrentPageView.InternalID;
            int curPageIndex = -1;

            // Example: page 0 with two views and page 1 with one view flatten to [p0v0, p0v1,
            // p1v0] at indexes 0 to 2. The current view's position is recorded as the list is
            // built.
            var pagesList = new List<MFPageView>(); //create a flat list of the pages so it makes it simpler to move through

            for (uint pgNum = 0; pgNum < layout.PageCount; pgNum++)
            {
                for (uint viewNum = 0; viewNum < layout[pgNum].PageViewCount; viewNum++)
                {
                    var thisView = layout[pgNum][viewNum];
                    pagesList.Add(thisView);
                    if (thisView.InternalID == curPageID)
                    {
                        curPageIndex = pagesList.Count - 1;
                    }
                }
            }

            if (curPageIndex == -1)
            {
                //start on the first page
                curPageIndex = 0;
            }
            else
            {
                // When the grid already shows a control with the wanted step name, the search
                // starts one view later, wrapping to 0 after the last view, so repeated jumps move
                // on to the next occurrence.
                if (propertyGrid.SelectedObject is Control && ((Control)propertyGrid.SelectedObject).Name == jumpToStep)
                {
                    //we're already on the step we want to go to, so start the search after the current page
                    curPageIndex = curPageIndex + 1;

                    if (curPageIndex >= pagesList.Count)
                    {
                        //wrap to the first page if we were on the last page
                        curPageIndex = 0;
                    }
                }
            }

            int thisIndex = -1;
            for (var pgNum = curPageIndex; pgNum < pagesList.Count; pgNum++)
            {
                if (pagesList[pgNum].Controls.HasControl(jumpToStep))
                {
                    thisIndex = pgNum;
                    break;
                }
            }

            // A second pass covers the views before the start index. Example: start 1 with the
            // step only on view 0; the first pass checks views 1 and 2, and this pass finds view
            // 0. It is skipped when the start is 0, since the first pass already checked every
            // view.
            if (thisIndex == -1 && curPageIndex > 0)
            {
                //we haven't found it, wrap around to the first page
                for (var pgNum = 0; pgNum < curPageIndex; pgNum++)
                {
                    if (pagesList[pgNum].Controls.HasControl(jumpToStep))
                    {
                        thisIndex = pgNum;
                        break;
                    }
                }
            }

            // If no view holds the step, the current page and selection are left unchanged.
            if (thisIndex == -1)
            {
                return;
            }

            this.layoutNavigator.CurrentPageView = pagesList[thisIndex];

            // After switching views, the control is found by name anywhere under the root. The
            // selection is cleared and then set to the first match.
            var ctl = ((Control)this.host.RootComponent).Controls.Find(jumpToStep, true);
            if (ctl.Length > 0)
            {
                this.SelectComponents(new List<Control>());
                this.SelectComponents(ctl[0]);
            }
        }

    }
}
