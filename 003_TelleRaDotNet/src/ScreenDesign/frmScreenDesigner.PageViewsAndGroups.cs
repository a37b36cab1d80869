/*
 * Turns a page view's stored control descriptions into live proxy controls on the design surface,
 * and writes that surface back into the page view. SetupPageViewForDesign clears the host and
 * rebuilds it through MakeControls and MakeControl. RealizeDesignChanges goes the other way,
 * replacing the page view's controls and recording an undo checkpoint. Copy, paste, group and
 * ungroup, arrow-key nudging and Delete in the property grid all finish by reselecting or by
 * calling RealizeDesignChanges, so each edit becomes an undo entry. The shared inSetup flag stops
 * the rebuild from being written back part-way. Form load and closing restore and persist designer
 * settings and decide whether the task's screen layout bytes are saved or rolled back.
 */
using System;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Schema;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Security;
using Microsoft.Win32;
using System.IO.Compression;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.ScreenDesign;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;
using static TelleRa.DotNet.Utility;

namespace TelleRa.DotNet.ScreenDesign
{
    public partial class frmScreenDesigner : Form
    {
        /// <summary>
        /// Shows the size of the newest undo entry, which is the latest checkpoint of the design.
        /// With sizeActual set, 1234567 shows as "1,234,567 bytes"; otherwise the value goes
        /// through UI.BytesToText. An empty undo list blanks the label.
        /// </summary>
        private void UpdateSize()
        {
            if (undoList.Count > 0) {
                long newSize = undoList[undoList.Count - 1].Size;
                if (sizeActual) {
                    lblFileSize.Text = newSize.ToString("#,##0") + " bytes";
                } else {
                    lblFileSize.Text = UI.BytesToText(newSize);
                }
            } else {
                lblFileSize.Text = "";
            }
        }

        /// <summary>
        /// Clicking the size label switches between the exact and the abbreviated format and
        /// redraws it at once.
        /// </summary>
        private void lblFileSize_Click(object sender, EventArgs e)
        {
            sizeActual = !sizeActual;
            UpdateSize();
        }

        private void CopySelectedComponents()
        {
            CopySelectedComponents(false);
        }

        /// <summary>
        /// The selection is cleaned before anything else, so it can be reapplied whether or not the
        /// clipboard is rebuilt. With JustConfirmSelection false, editedComponents is refilled from
        /// the ordered selection, so a later paste follows the order in which items were selected.
        /// Each live control is matched to its stored description by name in the current page view,
        /// and the clone is kept. With no current page view the clipboard is left empty.
        /// </summary>
        private void CopySelectedComponents(bool JustConfirmSelection)
        {
            ISelectionService ss = (ISelectionService)serviceContainer.GetService(typeof(ISelectionService));
            List<Control> uniques = CleanSelection(CurrentSelection);
            if (!JustConfirmSelection) {
                editedComponents.Clear();
                ICollection selected = ((SelectionService)ss).GetOrderedSelection();
                List<Control> ordered = new List<Control>();
                foreach (Object obj in selected) {
                    ordered.Add((Control)obj);
                }
                List<Control> uniqueOrdered = CleanSelection(ordered);
                MFPageView v = CurrentPageView;
                if (v != null) {
                    foreach (Object obj in uniqueOrdered) {
                        // The lookup works only because live controls carry the stored control's
                        // name, which MakeControl assigns for existing controls.
                        MFControl m = v.Controls.GetControlByName(((Control)obj).Name).Clone();
                        editedComponents.Add(m);
                    }
                }
            }
            ss.SetSelectedComponents(uniques);
            EnableControls();
        }

        /// <summary>
        /// Each clipboard entry is cloned again on every paste, so pasting twice does not add the
        /// same object twice. Steps and grids may appear only once per page, so a name clash skips
        /// the item and sets a flag for a single warning at the end.
        /// </summary>
        private void DoPaste()
        {
            bool duplicatesSkipped = false;
            List<Control> newSelection = new List<Control>();
            foreach (Object obj in editedComponents) {
                MFControl child = ((MFControl)obj).Clone();
                MFPageView toView = layoutNavigator.CurrentPageView;
                // The name list is read inside the loop, from the page view that is current at
                // that moment.
                List<String> existingControlNames = toView.AllControlNames;
                if (child.ControlType == TelleRa.ScreenDesign.ControlType.Step || child.ControlType == TelleRa.ScreenDesign.ControlType.Grid) {
                    if (existingControlNames.Contains(child.Name)) {
                        duplicatesSkipped = true;
                        continue; //skip this one.
                    }
                }
                if (child.ControlType == TelleRa.ScreenDesign.ControlType.GroupBox && child.ChildControls != null) {
                    // Runs backwards so RemoveAt never shifts a child that is still to be checked.
                    // For example, with three children, removing index 1 leaves index 0 where it
                    // was.
                    for (int i = (int)child.ChildControls.Count - 1; i >= 0; i--) {
                        MFControl grandChild = child.ChildControls.GetControlByIndex((uint)i);
                        if (grandChild.ControlType == TelleRa.ScreenDesign.ControlType.Step || grandChild.ControlType == TelleRa.ScreenDesign.ControlType.Grid) {
                            if (existingControlNames.Contains(grandChild.Name)) {
                                duplicatesSkipped = true;
                                child.ChildControls.RemoveAt((uint)i);
                            }
                        }
                    }
                }
                // Add returns the name actually used, which may differ from child.Name, so the
                // stored control is fetched by that returned name before it is rendered.
                String uniqueName = toView.Controls.Add(child);
                MFControl newControl = toView.Controls.GetControlByName(uniqueName);
                // Template is null here because an existing description is passed, so MakeControl
                // takes its type and name from newControl.
                Control renderControl = MakeControl((IMFDesignerHost)host, form, newControl, null);
                if (renderControl is TelleRa.DotNet.ScreenDesign.GroupBoxProxy) {
                    // A pasted group's children are locked so that they move only with their
                    // group.
                    LockGroupChildren(renderControl, true);
                }
                newSelection.Add(renderControl);
            }
            // The pasted controls become the selection, so BringToFront applies to them alone.
            SelectComponents(newSelection);
            menuService.GlobalInvoke(StandardCommands.BringToFront);
            if (duplicatesSkipped) {
                Err.ShowError(this, "Some of the items could not be pasted because they already exist on this page.  " +
                    "You can only have one unique step or named item reference per page.", MessageBoxIcon.Asterisk, "TelleRa", null, null, "&Don't tell me this again");
            }
        }

        /// <summary>
        /// Rebuilds the design surface for the navigator's current page. inSetup blocks re-entry.
        /// It also makes RealizeDesignChanges do nothing while the surface is half cleared, so an
        /// empty surface is never written back over the page.
        /// </summary>
        private void SetupPageViewForDesign()
        {
            if (inSetup) {
                return;
            }
            try {
                inSetup = true;
                MFScreenLayout screenLayout = layoutNavigator.CurrentLayout;
                MFPageView pageView = layoutNavigator.CurrentPageView;
                pnlViewHost.SuspendLayout();
                form.SuspendLayout();
                // The selection is emptied before the host's components are destroyed, so it holds
                // no control that is about to go away.
                SelectComponents(new List<Control>());
                form.BeginUpdate();
                ((DesignerHost)host).DestroyAll();
                ((DesignerHost)host).ControlCollection.Clear();
                form.EndUpdate();
                // Form-level properties come from the layout and page view before any child
                // control is created.
                form.SetPropertiesFromLayoutPageView(screenLayout, pageView);
                if (pageView != null) {
                    try {
                        form.BeginUpdate();
                        MakeControls((IMFDesignerHost)host, form, pageView.Controls);
                    } finally {
                        form.EndUpdate();
                    }
                }
                // Every group's children are locked after the rebuild, just as after a paste or a
                // grouping.
                LockGroupChildren(true);
                EnableControls();
            } catch (Exception ex) {
                Err.ShowError(this, "Unable to set up the selected page for editing because of an unexpected error: " + ex.Message, MessageBoxIcon.Warning, "TelleRa", null, null, "&Don't tell me this again");
            } finally {
                form.ResumeLayout();
                pnlViewHost.ResumeLayout();
                inSetup = false;
            }
            EnableControls();
            // The first page shown after opening has no undo entries yet. RealizeDesignChanges
            // runs now that inSetup is false and records the starting checkpoint. Later page
            // switches only refresh the step list.
            if (undoList.Count == 0) {
                RealizeDesignChanges(CurrentPageView);
            } else {
                PopulateSteps();
            }
            UpdateSize();
            SelectComponents(form);
            form.Focus();
        }

        /// <summary>
        /// The count is read once before the loop. A step or grid must name one of the task's
        /// library steps. A known name is replaced with the library entry's StepName. An unknown
        /// one is swapped for a maroon-bordered pink rectangle at the same bounds. For example, a
        /// missing step "Total" becomes a shape named "InvalidStep_Total" whose text asks the user
        /// to remove it.
        /// </summary>
        private void MakeControls(IMFDesignerHost Host, Control ParentControl, MFControls Controls)
        {
            uint controlsCount = Controls.Count;
            LibraryStepCollection libSteps = task.Task.LibrarySteps;
            for (uint i = 0; i < controlsCount; i++) {
                MFControl c = Controls.GetControlByIndex(i);
                if (c.ControlType == TelleRa.ScreenDesign.ControlType.Step || c.ControlType == TelleRa.ScreenDesign.ControlType.Grid) {
                    if (libSteps.HasStepName(c.Name)) {
                        c.Name = libSteps[c.Name].StepName;
                    } else {
                        c = new MFControl(new ShapeProxy() {
                            Style = ShapeStyle.Rectangle,
                            ForeColor = Color.Maroon,
                            Bounds = new Rectangle(c.Left, c.Top, c.Width, c.Height),
                            BackColor = Color.Pink,
                            LineWidth = 0.01625,
                            Name = "InvalidStep_" + c.Name,
                            Text = "Step \"" + c.Name + "\" no longer exists on this app.  Please remove this control."
                        });
                    }
                }
                MakeControl(Host, ParentControl, c, null);
            }
        }

        /// <summary>
        /// Either Control or Template must be non-null: the type comes from Control when given,
        /// otherwise from Template, and any other type throws. A new control gets the template's
        /// properties for the selected theme; an existing one only gets its stored name before
        /// binding. If adding to the host or parent throws, the control is detached and disposed.
        /// </summary>
        private Control MakeControl(IMFDesignerHost Host, Control ParentControl, MFControl Control, ControlTemplate Template)
        {
            TelleRa.ScreenDesign.ControlType t = (Control == null) ? Template.ControlType : Control.ControlType;
            Control c;
            switch (t) {
                case TelleRa.ScreenDesign.ControlType.Step:
                    c = new TelleRa.DotNet.ScreenDesign.StepControlProxy();
                    break;
                case TelleRa.ScreenDesign.ControlType.Shape:
                    c = new TelleRa.DotNet.ScreenDesign.ShapeProxy();
                    break;
                case TelleRa.ScreenDesign.ControlType.GroupBox:
                    c = new TelleRa.DotNet.ScreenDesign.GroupBoxProxy();
                    break;
                case TelleRa.ScreenDesign.ControlType.Grid:
                    c = new TelleRa.DotNet.ScreenDesign.ClientGridProxy();
                    break;
                default:
                    throw new Exception("Unknown control type.");
            }
            if (Control == null) {
                //new control
                Template.ApplyTemplatePropertiesToControl(AuthoringUtility.SelectedTheme, c, CurrentPageView, Template.DisplayName, task.Task);
            } else {
                //existing control
                c.Name = Control.Name;
            }
            try {
                Host.Add(c);
                ParentControl.Controls.Add(c);
            } catch {
                c.Parent = null;
                c.Dispose();
            }
            // Grids and steps bind by name in "DESIGNER" mode, and the grid's call passes true as
            // well. Other types get their stored attributes copied only when a description exists.
            // A failure here also detaches and disposes the control.
            try {
                if (c is TelleRa.DotNet.ScreenDesign.ClientGridProxy) {
                    ((ClientGridProxy)c).Bind("DESIGNER", c.Name, Control, true);
                } else if (c is TelleRa.DotNet.ScreenDesign.StepControlProxy) {
                    ((StepControlProxy)c).Bind("DESIGNER", c.Name, Control);
                } else if (Control != null) {
                    MFControl.CopyAttributesToControl(Control, c);
                }
            } catch {
                c.Parent = null;
                c.Dispose();
            }
            // Children are built only after the group itself is in place, with the new control as
            // their parent, so group members are recreated inside it.
            if (Control != null && Control.ChildControls != null && Control.ChildControls.Count > 0) {
                MakeControls(Host, c, Control.ChildControls);
            }
            return c;
        }

        /// <summary>
        /// Rewrites the page view's stored controls from the form's live top-level controls. It
        /// does nothing during setup or without a view. Group boxes get one level of child
        /// descriptions; deeper nesting is not walked. ReplaceControls, then Checkpoint adding an
        /// undo entry, then clearing redo: this order makes a fresh edit end any redo path. The
        /// step list, enablement and size label refresh afterwards.
        /// </summary>
        private void RealizeDesignChanges(MFPageView ToView)
        {
            if (!inSetup && (ToView != null)) {
                try {
                    Cursor.Current = Cursors.WaitCursor;
                    MFPage page = ToView.Parent;
                    MFScreenLayout l = page.Parent;
                    // The form's layout-level properties are written into the parent screen layout
                    // before the controls are gathered.
                    form.RealizeLayoutProperties(l);
                    List<MFControl> newControls = new List<MFControl>();
                    Control.ControlCollection cc = form.Controls;
                    foreach (Control c in cc) {
                        MFControl m = new MFControl(c);
                        if (c.Controls.Count > 0 && c is GroupBoxProxy) {
                            List<MFControl> mChildren = new List<MFControl>();
                            foreach (Control child in c.Controls) {
                                mChildren.Add(new MFControl(child));
                            }
                            m.SetChildControls(mChildren);
                        }
                        newControls.Add(m);
                    }
                    ToView.ReplaceControls(newControls);
                    Checkpoint();
                    redoList.Clear();
                    PopulateSteps();
                    EnableControls();
                    UpdateSize();
                    // These KeepAlive calls keep the page and layout references reachable until
                    // after the checkpoint and the refreshes.
                    GC.KeepAlive(page);
                    GC.KeepAlive(l);
                } catch (Exception ex) {
                    Err.ShowError(this, "An unexpected error ocurred while saving these design changes: " + ex.Message);
                } finally {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Stores the new theme index globally, shows the theme's name on the button and reloads
        /// the style list for that theme.
        /// </summary>
        public void ChangeSelectedTheme(int ThemeIndex)
        {
            AuthoringUtility.SelectedThemeIndex = ThemeIndex;
            cmdSelectedTheme.Text = AuthoringUtility.SelectedTheme.Name;
            PopulateAvailableStyles();
        }

        /// <summary>
        /// Rebuilds the theme list each time either drop-down opens. Each item's Tag holds the
        /// theme's index, which the click handler reads back. The current theme is checked only in
        /// the cmdSelectedTheme2 list.
        /// </summary>
        private void cmdSelectedTheme_DropDownOpening(object sender, EventArgs e)
        {
            Themes ts = AuthoringUtility.Themes;
            Theme current = AuthoringUtility.SelectedTheme;
            int count = ts.Count;
            if (sender == cmdSelectedTheme) {
                cmdSelectedTheme.DropDown.Items.Clear();
            } else {
                cmdSelectedTheme2.DropDown.Items.Clear();
            }
            for (int i = 0; i < count; i++) {
                ToolStripMenuItem tsi = new ToolStripMenuItem(ts[i].Name);
                tsi.Tag = i;
                if (sender == cmdSelectedTheme) {
                    cmdSelectedTheme.DropDown.Items.Add(tsi);
                } else {
                    cmdSelectedTheme2.DropDown.Items.Add(tsi);
                    if (ts[i] == current) {
                        tsi.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Relies on Tag holding an int index set when the menu was built. Any exception from the
        /// cast or the theme change is ignored.
        /// </summary>
        private void cmdSelectedTheme_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            try {
                ChangeSelectedTheme((int)e.ClickedItem.Tag);
            } catch {
            }
        }

        /// <summary>
        /// Restores the window and panel settings before loading screens. A stored undo limit below
        /// 1 is raised to 1, so 0 becomes 1. Panel sizes are applied inside a try so a bad stored
        /// size leaves the defaults. A layout that fails to load closes the form. A theme load
        /// failure only warns, and the selected theme is still applied.
        /// </summary>
        private void frmScreenDesigner_Load(object sender, EventArgs e)
        {
            FormUI.RetrieveFormSettings(task.Task.DBConnection.UserLogin, this);
            SetNavigatorVisible(true);
            SetToolboxVisible(AppSettings.GetSetting<bool>("ShowToolbox", true));
            cmdPropOptionAlphaSort.Checked = AppSettings.GetSetting<bool>("PropertyGridOptionAlphaSort", true);
            // Grouped and alphabetical property sorting are kept as opposites.
            cmdPropOptionGrouped.Checked = !cmdPropOptionAlphaSort.Checked;
            cmdPropOptionShowHelp.Checked = AppSettings.GetSetting<bool>("PropertyGridOptionsShowHelp", true);
            SetPropertiesVisible(AppSettings.GetSetting<bool>("ShowProperties", true));
            maxUndoCount = AppSettings.GetSetting<int>("MaxUndoCount", 100);
            if (maxUndoCount < 1) { maxUndoCount = 1; }
            chkSortUnused.Checked = AppSettings.GetSetting<bool>("SortUnused", false);
            try {
                pnlToolArea.Width = AppSettings.GetSetting<int>("ToolAreaWidth", pnlToolArea.Width);
                pnlProperties.Height = AppSettings.GetSetting<int>("PropertyGridHeight", pnlProperties.Height);
            } catch {
            }
            Int32 nSelectedScreenIndex = AppSettings.GetSetting<Int32>("LastScreenIndex", 0);
            try {
                // The stored screen index picks which layout the navigator opens on.
                layoutNavigator.Bind(MFScreenLayoutCollection.LoadFromBytes(task.Task.ScreenLayout), task, nSelectedScreenIndex);
            } catch (Exception ex) {
                Err.ShowError(this, "The screens for this app could not be loaded due to an error: " + ex.Message, MessageBoxIcon.Warning, "TelleRa", null, null, "&Don't tell me this again");
                Close();
                return;
            }
            try {
                AuthoringUtility.LoadThemes(task.Task.DBConnection);
            } catch (Exception ex) {
                Err.ShowError(this, "The themes could not be loaded due to an error: " + ex.Message, MessageBoxIcon.Warning, "TelleRa", null, null, "&Don't tell me this again");
            }
            ChangeSelectedTheme(AuthoringUtility.SelectedThemeIndex);
            toolbar.Invalidate();
        }

        private void frmScreenDesigner_FormClosing(object sender, FormClosingEventArgs e)
        {
            try {
                // The live surface is written into the current page view first, so the comparison
                // and save below see the latest edits.
                RealizeDesignChanges(CurrentPageView);
            } catch (Exception ex) {
                if (DialogResult.No == Err.AskQuestion(this, "These screen changes could not be saved due to an unexpected error: " + ex.Message + "\r\n\r\nDo you want to continue closing anyway?",
                    MessageBoxButtons.YesNo, "TelleRa", null, null)) {
                    e.Cancel = true;
                    return;
                }
            }

            DialogResult save = DialogResult.Cancel;

            // Save-and-close means Yes without asking. Otherwise the user is asked only when the
            // newest undo entry differs from the layout kept for rollback. Cancel stops the form
            // from closing; no real change gives Cancel without a prompt.
            if (saveClose) {
                save = DialogResult.Yes;
            } else {
                bool reallyChanged = false;
                if (undoList.Count > 0) {
                    UndoEntry ue = undoList[undoList.Count - 1];
                    reallyChanged = !ue.IsSameScreenData(rollbackToScreenLayout);
                }
                if (reallyChanged) {
                    save = Err.AskQuestion(this, "Do you want to save these changes?", MessageBoxButtons.YesNoCancel,
                        "TelleRa Screen Designer", null, null);
                    if (save == DialogResult.Cancel) {
                        e.Cancel = true;
                        return;
                    }
                } else {
                    save = DialogResult.Cancel;
                }
            }
            // Yes serializes the whole layout collection into the task and asks the parent
            // designer to save. No puts the rollback bytes back when there are any.
            if (save == DialogResult.Yes) {
                task.Task.ScreenLayout = layoutNavigator.CurrentLayoutCollection.SaveToBytes();
                parentDesigner.SaveTaskRequest();
            } else if (save == DialogResult.No && rollbackToScreenLayout != null) {
                task.Task.ScreenLayout = rollbackToScreenLayout;
            }
            // Settings are persisted whatever the save decision, and any error there is ignored.
            // The finally unhooks the selection handler so the selection service no longer calls
            // into this form.
            try {
                FormUI.SaveFormSettings(task.Task.DBConnection.UserLogin, this);
                AuthoringUtility.CommitThemesChanges(task.Task.DBConnection);
                AppSettings.SetSetting("ShowToolbox", flatTabToolbox.Visible);
                AppSettings.SetSetting("ShowProperties", pnlProperties.Visible);
                AppSettings.SetSetting("SortUnused", chkSortUnused.Checked);
                AppSettings.SetSetting("MaxUndoCount", maxUndoCount);
                AppSettings.SetSetting("ToolAreaWidth", pnlToolArea.Width);
                AppSettings.SetSetting("PropertyGridHeight", pnlProperties.Height);
                int index = layoutNavigator.CurrentLayoutIndex;
                // A negative navigator index is stored as 0.
                AppSettings.SetSetting("LastScreenIndex", index < 0 ? 0 : index);
                AppSettings.SetSetting("PropertyGridOptionAlphaSort", cmdPropOptionAlphaSort.Checked);
                AppSettings.SetSetting("PropertyGridOptionsShowHelp", cmdPropOptionShowHelp.Checked);
                TelleRa.DotNet.Utility.SaveAppSettings(false);
            } catch {
            } finally {
                ISelectionService ss = (ISelectionService)serviceContainer.GetService(typeof(ISelectionService));
                ss.SelectionChanged -= OnSelectionChanged;
            }
            // The form's DialogResult reports the save decision (Yes, No or Cancel) to whoever
            // opened it.
            this.DialogResult = save;
        }

        private void frmScreenDesigner_Paint(object sender, PaintEventArgs e)
        {
            FormUI.DrawBackground(this, e.Graphics);
        }

        private void pnlToolArea_Resize(object sender, EventArgs e)
        {
            // The jump-step combo is repainted when the tool area is resized.
            cmbJumpStep.Invalidate();
        }

        private void lblNone_Paint(object sender, PaintEventArgs e)
        {
            // Paints a light grey-to-WhiteSmoke gradient, then draws the label's text centred in
            // dim grey.
            UI.DrawVerticalGradient(e.Graphics, lblNone.ClientRectangle, Color.FromArgb(232, 232, 232), Color.WhiteSmoke);
            e.Graphics.DrawString(lblNone.Text, lblNone.Font, GraphicCache.GetBrush(Color.DimGray), lblNone.ClientRectangle, GraphicCache.CenterCenterFormat);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Control and Shift are stripped from keyData, so later tests compare the bare key.
            // Ctrl+Shift+Right becomes Right, with both flags set, and widens each candidate by 4.
            // Alt is not stripped, so Alt with an arrow matches none of these cases.
            bool controlPressed = ((keyData & Keys.Control) == Keys.Control);
            bool shiftPressed = ((keyData & Keys.Shift) == Keys.Shift);
            if (controlPressed) {
                keyData -= Keys.Control;
            }
            if (shiftPressed) {
                keyData -= Keys.Shift;
            }
            // Arrow keys move, or with Shift resize, the selected controls by 1 pixel, or 4 with
            // Ctrl. This happens only while focus is outside the property grid and the navigator.
            // A control whose Locked property is true is skipped. One that has no Locked property
            // fails the lookup and is skipped by the catch, and the form itself is never moved.
            if (!propertyGrid.ContainsFocus && !layoutNavigator.ContainsFocus) {
                if (keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right) {
                    Size sizeChange = new Size(1, 1);
                    if (controlPressed) {
                        sizeChange = new Size(4, 4);
                    }
                    List<Control> s = GetSelectedComponents();
                    List<Control> candidates = new List<Control>();

                    foreach (Control c in s) {
                        try {
                            PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(c);
                            if (pdc != null) {
                                bool locked = Convert.ToBoolean(pdc["Locked"].GetValue(c));
                                if (!locked) {
                                    candidates.Add(c);
                                }
                                pdc = null;
                            }
                        } catch {
                        }
                    }

                    if (candidates.Count > 0) {
                        for (int i = 0; i < candidates.Count; i++) {
                            Control c = candidates[i];
                            if (!(c is baseForm)) {
                                if (shiftPressed) {
                                    if (keyData == Keys.Up) {
                                        c.Height -= sizeChange.Height;
                                    } else if (keyData == Keys.Down) {
                                        c.Height += sizeChange.Height;
                                    } else if (keyData == Keys.Left) {
                                        c.Width -= sizeChange.Width;
                                    } else if (keyData == Keys.Right) {
                                        c.Width += sizeChange.Width;
                                    }
                                } else {
                                    if (keyData == Keys.Up) {
                                        c.Top -= sizeChange.Height;
                                    } else if (keyData == Keys.Down) {
                                        c.Top += sizeChange.Height;
                                    } else if (keyData == Keys.Left) {
                                        c.Left -= sizeChange.Width;
                                    } else if (keyData == Keys.Right) {
                                        c.Left += sizeChange.Width;
                                    }
                                }
                            }
                        }
                    }

                    // Reselecting refreshes the selection after the move, and each key press is
                    // written back as its own undo checkpoint.
                    SelectComponents(s);
                    RealizeDesignChanges(CurrentPageView);
                    return true;
                }
            }

            // Delete in the property grid clears Image, ImageDown or BackgroundImage only while
            // they hold a Bitmap, and clears PropertyController whatever it holds. Errors are
            // ignored, and the grid and page view are refreshed either way.
            if (keyData == Keys.Delete && propertyGrid.ContainsFocus && propertyGrid.SelectedGridItem != null) {
                String s = propertyGrid.SelectedGridItem.Label;
                if (s == "Image" || s == "ImageDown" || s == "BackgroundImage" || s == "PropertyController") {
                    try {
                        if (propertyGrid.SelectedGridItem.Value is Bitmap && (s == "Image" || s == "ImageDown" || s == "BackgroundImage")) {
                            TypeDescriptor.GetProperties(propertyGrid.SelectedObject)[propertyGrid.SelectedGridItem.Label].SetValue(propertyGrid.SelectedObject, null);
                        } else if (s == "PropertyController") {
                            TypeDescriptor.GetProperties(propertyGrid.SelectedObject)[propertyGrid.SelectedGridItem.Label].SetValue(propertyGrid.SelectedObject, null);
                        }
                    } catch {
                    }
                    propertyGrid.Refresh();
                    RealizeDesignChanges(CurrentPageView);
                }
            }
            // PageUp and PageDown switch pages wherever focus is, but only for message 0x100.
            if (msg.Msg == 0x100 && keyData == Keys.PageUp) {
                layoutNavigator.SelectPreviousPage();
                return true;
            } else if (msg.Msg == 0x100 && keyData == Keys.PageDown) {
                layoutNavigator.SelectNextPage();
                return true;
            }


            // Shortcuts are skipped while the properties panel or navigator has focus, so typing
            // there stays normal. Because Shift was stripped, Ctrl+Shift+S, C, V, A, Z and Y act
            // like their Ctrl forms. Only X tells them apart: Ctrl+Shift+X toggles the toolbox,
            // while Ctrl+X cuts.
            if (!pnlProperties.ContainsFocus && !layoutNavigator.ContainsFocus) {
                //shortcut handling -- ctrl prepended in this conditional:
                if (controlPressed) {
                    switch (keyData) {
                        case Keys.S:
                            cmdSaveClose.PerformClick();
                            return true;
                        case Keys.C:
                            cmdCopy.PerformClick();
                            return true;
                        case Keys.X:
                            if (shiftPressed) {
                                cmdToolbox.PerformClick();
                            } else {
                                cmdCut.PerformClick();
                            }
                            return true;
                        case Keys.V:
                            cmdPaste.PerformClick();
                            return true;
                        case Keys.A:
                            cmdSelectAll.PerformClick();
                            return true;
                        case Keys.Z:
                            cmdUndo.PerformClick();
                            return true;
                        case Keys.Y:
                            cmdRedo.PerformClick();
                            return true;
                        default:
                            break;
                    }
                }

                //shortcut handling -- no ctrl prepended in this conditional:
                if (keyData == Keys.Delete) {
                    cmdDelete.PerformClick();
                    return true;
                } else if (keyData == Keys.F4) {
                    cmdProperties.PerformClick();
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void WndProc(ref Message m)
        {
            //C/C++ equivalents for Windows messages and WParam values:
            //#define WM_PARENTNOTIFY 0x0210
            //#define WM_RBUTTONDOWN 0x0204
            if (m.Msg == 0x210 && (int)m.WParam == 0x204) {
                // A right-button notice from a child makes the view host capture the mouse, and
                // the message is not passed on to the base form.
                pnlViewHost.Capture = true;
            } else {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Sets Locked on each direct child of a group proxy that has that property. A failure on
        /// one child is ignored and the rest are still set.
        /// </summary>
        private void LockGroupChildren(Control DesignTimeGroupControl, bool Locked)
        {
            if (DesignTimeGroupControl is GroupBoxProxy) {
                foreach (Control c in ((GroupBoxProxy)DesignTimeGroupControl).Controls) {
                    try {
                        PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(c);
                        if (pdc.Find("Locked", true) != null) {
                            pdc["Locked"].SetValue(c, Locked);
                        }
                    } catch {
                    }
                }
            }
        }

        /// <summary>
        /// Applies the lock to every group proxy directly on the root; groups nested deeper are not
        /// visited.
        /// </summary>
        private void LockGroupChildren(bool Locked)
        {
            Control root = (Control)host.RootComponent;
            foreach (Control c in root.Controls) {
                if (c is GroupBoxProxy) {
                    LockGroupChildren(c, Locked);
                }
            }
        }

        /// <summary>
        /// Grouping needs at least two items, and none of them may be a group box or sit inside
        /// one. A single item or an empty list gives false.
        /// </summary>
        private bool CanGroupItems(List<Control> Items)
        {
            if (Items.Count > 1) {
                foreach (Control c in Items) {
                    if (c is TelleRa.DotNet.Controls.GroupBox || c.Parent is TelleRa.DotNet.Controls.GroupBox) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The group's bounds are the union of the items' bounds, grown 4 pixels on every side. For
        /// example, items at (10,10,20,20) and (50,40,30,10) unite to (10,10,70,40), which grows to
        /// (6,6,78,48). The method returns before creating anything if any item is a group, a group
        /// member or the form.
        /// </summary>
        private void MakeGroupFromSelection(List<Control> Items)
        {
            try {
                Rectangle groupBounds = Rectangle.Empty;
                foreach (Control c in Items) {
                    if (c is TelleRa.DotNet.Controls.GroupBox || c.Parent is TelleRa.DotNet.Controls.GroupBox || c is baseForm) {
                        return;
                    }
                    if (groupBounds.IsEmpty) {
                        groupBounds = c.Bounds;
                    } else {
                        groupBounds = Rectangle.Union(groupBounds, c.Bounds);
                    }
                }
                groupBounds.Inflate(4, 4);
                Control group = new GroupBoxProxy();
                group.Text = "";
                group.BackColor = Color.Transparent;
                // The name comes from the page view, so it does not clash with names already
                // stored there.
                group.Name = layoutNavigator.CurrentPageView.Controls.GetUniqueControlName("Group", TelleRa.ScreenDesign.ControlType.GroupBox);
                group.Bounds = new Rectangle(groupBounds.Location, groupBounds.Size);
                Control root = (Control)host.RootComponent;
                ((DesignerHost)host).Add(group);
                root.Controls.Add(group);
                List<Control> members = new List<Control>();
                // Members are collected into a separate list, in the root's own order, because
                // reparenting removes them from root.Controls and would disturb that loop.
                foreach (Control c in root.Controls) {
                    if (Items.Contains(c)) {
                        members.Add(c);
                    }
                }
                foreach (Control c in members) {
                    // Locations become relative to the group. With the group at (6,6), an item at
                    // (10,10) moves to (4,4).
                    Point newLocation = new Point(c.Left - group.Left, c.Top - group.Top);
                    c.Parent = group;
                    c.Location = newLocation;
                }
                LockGroupChildren(group, true);
                SelectComponents(group);
                menuService.GlobalInvoke(StandardCommands.BringToFront);
                RealizeDesignChanges(CurrentPageView);
            } catch (Exception ex) {
                Err.ShowError(this, "An unexpected error occurred while attempting to create the group: " + ex.Message);
            }
        }

        /// <summary>
        /// Children are copied out first because reparenting empties Group.Controls during the
        /// loop. They are unlocked and moved back to parent coordinates: with the group at (6,6), a
        /// child at (4,4) returns to (10,10). The empty group is then deleted through the menu
        /// command, and the freed children are selected.
        /// </summary>
        private void RemoveItemsFromGroup(TelleRa.DotNet.Controls.GroupBox Group)
        {
            try {
                List<Control> children = new List<Control>();
                foreach (Control c in Group.Controls) {
                    children.Add(c);
                }
                LockGroupChildren(Group, false);
                foreach (Control c in children) {
                    Point newLocation = new Point(Group.Left + c.Left, Group.Top + c.Top);
                    c.Parent = Group.Parent;
                    c.Location = newLocation;
                }
                SelectComponents(Group);
                menuService.GlobalInvoke(StandardCommands.Delete);
                SelectComponents(children);
            } catch (Exception ex) {
                Err.ShowError(this, "An unexpected error occurred while attempting to ungroup the items: " + ex.Message);
            }
        }
    }
}
