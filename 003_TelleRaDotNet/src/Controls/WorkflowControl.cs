/*
 * Provides a Windows Forms editor for the workflow lines of either a whole task or one of its
 * library steps, chosen by the step name given to Bind. Bind must be called before use: it fills
 * the event combo with the events that fit the step's input type, builds the Add function menu for
 * the selected event and loads the grid; changing the event rebuilds both. Toolbar buttons,
 * context-menu items, keyboard shortcuts and double-click all go through toolbar_ItemClicked. It
 * edits the bound LibraryWorkflowCollection, for most edits pushing a byte-array snapshot onto a
 * 25-entry undo list first, then calls RefreshScreen to rebuild the grid. A find panel highlights
 * lines that reference a chosen step, database object or workflow function.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// Instances are reused across bindings: Bind calls Unbind first, so the same control can be
	/// rebound to another task or step.
	/// </summary>
	public class WorkflowControl : System.Windows.Forms.UserControl
	{
        #region Events and Delegates
		/// <summary>
		/// Raised only by AddWorkflowLine, before the checkpoint and the new line are created;
		/// edits, deletes, pastes and moves do not raise it.
		/// </summary>
		public event EventHandler BeforeWorkflowChange;

		/// <summary>
		/// Raised after a line is added or configured with confirmation, and after a delete,
		/// including the delete that a cut performs; paste, undo, redo, move, disable and
		/// breakpoint changes do not raise it.
		/// </summary>
		public event EventHandler AfterWorkflowChange;
        #endregion

        #region Public Properties
        /// <summary>
        /// The getter always reports the fixed caption whatever was assigned; the setter still
        /// passes the value to the base control.
        /// </summary>
        public override string Text
		{
			get
			{
				return "Workflow Editor";
			}
			set
			{
				base.Text = value;
			}
		}        
        #endregion

        #region Member Variables
        /// <summary>
        /// The bound task; null while unbound, which WorkflowCollection and EnableControls treat as
        /// nothing to edit.
        /// </summary>
        private TaskDesigner task;
        /// <summary>
        /// Null or empty edits the task-level workflow; otherwise names the library step whose
        /// workflow is edited, and is updated when that step is renamed.
        /// </summary>
        private string stepName;
        /// <summary>
        /// A line that AddWorkflowLine has created but whose configuration is still open;
        /// RefreshScreen leaves it out of the grid until Configure confirms it.
        /// </summary>
        private LibraryWorkflow newWorkflow;
        /// <summary>
        /// The task's design-time engine, cached at Bind; it looks up functions by index or ID and
        /// runs their configuration.
        /// </summary>
        private WorkflowDesignTimeEngine workflowEngine;
        /// <summary>
        /// Undo and redo stacks of collection snapshots, newest at the end, each capped at 25
        /// entries by dropping the oldest; Bind replaces both with new lists.
        /// </summary>
        private List<byte[]> undo = new List<byte[]>();
        private List<byte[]> redo = new List<byte[]>();
        /// <summary>
        /// Step picker used as the filter value for the referencing-step filter; created on each
        /// Bind and disposed by Unbind.
        /// </summary>
        private CommonStepCombo stepCombo;

        /// <summary>
        /// Separates breakpointMenu from the function categories; like breakpointMenu it survives
        /// ClearFunctionMenu and is re-added on every rebuild.
        /// </summary>
        private ToolStripSeparator breakpointSeparator = new ToolStripSeparator();
        #endregion

        #region Constructors
        public WorkflowControl()
		{
			InitializeComponent();

            breakpointMenu = new ToolStripMenuItem("Set Breakpoint", GraphicCache.ImageBreakpoint);
            // The name cmdBreakpoint lets toolbar_ItemClicked handle a click on this menu item
            // through the same switch as the toolbar buttons.
            breakpointMenu.Name = "cmdBreakpoint";

            functionMenu = new ContextMenuStrip();
            functionMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            // Clicks on top-level items (the breakpoint item and the categories) arrive here;
            // clicks on functions arrive through each category's DropDownItemClicked hook set in
            // CreateFunctionMenu.
            functionMenu.ItemClicked += new ToolStripItemClickedEventHandler(toolbar_ItemClicked);
            functionMenu.Opening += new System.ComponentModel.CancelEventHandler(functionMenu_Opening);
            // The same menu serves as the Add button's drop-down and as the grid's right-click
            // menu.
            cmdAdd.DropDown = functionMenu;

            cmbWorkflowEvent.FlatStyle = FlatStyle.Flat;
            // Row height is a quarter of the DPI value; for example 96 gives 24 and 120 gives 30.
            cmbWorkflowEvent.ItemHeight = Convert.ToInt32(UI.CurrentDPI.Height * 0.25);
        }     
        #endregion               

        #region Private Properties
        /// <summary>
        /// Resolves the edited collection on every call, so a step rename or delete takes effect at
        /// once: null when unbound or when the named step no longer exists, the task's own workflow
        /// when no step name is set, otherwise the step's workflow.
        /// </summary>
        private LibraryWorkflowCollection WorkflowCollection
        {
            get
            {
                if (task == null || task.Task == null)
                {
                    return null;
                }

                if (stepName == null || stepName.Length == 0)
                {
                    return task.Task.Workflow;
                }

                if (task.Task.LibrarySteps.HasStepName(stepName))
                {
                    return task.Task.LibrarySteps[stepName].LibraryWorkflow;
                }

                return null;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Binds to a task and, if StepName is non-empty, to one of its steps; any earlier binding
        /// is released first so the TaskChanged handler is not attached twice.
        /// </summary>
        public void Bind(TaskDesigner Task, string StepName)
        {
            if (task != null)
            {
                Unbind();
            }

            task = Task;
            stepName = StepName;
            workflowEngine = task.WorkflowDesignEngine;

            // Step renames, deletes and additions arrive here; Unbind detaches the handler.
            task.TaskChanged += new StepChangeHandler(task_TaskChanged);
            
            stepCombo = new CommonStepCombo();
            stepCombo.Bind(Task, null, null);
            stepCombo.Visible = false;
            // The step combo is laid over cmbFilterValue's place in the find panel;
            // RefreshFilterValueList shows one or the other, and both report to the same selection
            // handler.
            stepCombo.Bounds = cmbFilterValue.Bounds;
            stepCombo.Anchor = cmbFilterValue.Anchor;
            stepCombo.Margin = cmbFilterValue.Margin;
            stepCombo.SelectedIndexChanged += new EventHandler(cmbFilterValue_SelectedIndexChanged);
            stepCombo.ShowStepContextMenu = false;
            pnlFind.Controls.Add(stepCombo);

            // Undo history never crosses bindings.
            undo = new List<byte[]>();
            redo = new List<byte[]>();

            // The Tag marker makes cmbWorkflowEvent_SelectedIndexChanged return early while the
            // items are rebuilt, so the function menu and grid are built once at the end of Bind
            // rather than for each intermediate selection; finally clears it even if the code
            // throws.
            cmbWorkflowEvent.Tag = "UPDATING";
            try
            {
                cmbWorkflowEvent.BeginUpdate();
                cmbWorkflowEvent.Items.Clear();
                // The offered events depend on where the workflow lives: a function step offers
                // one event, a grid step offers row change and cell edit, any other step offers
                // validation and after-change, and the task level offers server workflow and app
                // start.
                if (stepName != null && stepName.Length > 0)
                {
                    LibraryStep libraryStep = task.Task.LibrarySteps[stepName];
                    if (libraryStep.InputType == ResultType.Function)
                    {
                        cmbWorkflowEvent.Items.Add(
                            new EnumDescription<WorkflowEventType>(WorkflowEventType.AfterStepValueChange, "when the function is executed")
                            );
                    }
                    else if (libraryStep.InputType == ResultType.MultiValueGrid)
                    {
                        cmbWorkflowEvent.Items.Add(
                            new EnumDescription<WorkflowEventType>(WorkflowEventType.GridRowChange, "when the current row changes")
                            );
                        cmbWorkflowEvent.Items.Add(
                            new EnumDescription<WorkflowEventType>(WorkflowEventType.GridCellEdited, "after the user edits a cell in the grid")
                            );
                    }
                    else
                    {
                        cmbWorkflowEvent.Items.Add(
                            new EnumDescription<WorkflowEventType>(WorkflowEventType.BeforeStepValueChanged, "during step validation")
                            );
                        cmbWorkflowEvent.Items.Add(
                            new EnumDescription<WorkflowEventType>(WorkflowEventType.AfterStepValueChange, "after the step's value has been changed")
                            );

                        // Preselects the second entry, after-change; the check below then leaves
                        // it alone.
                        cmbWorkflowEvent.SelectedIndex = 1;
                    }
                }
                else
                {
                    cmbWorkflowEvent.Items.Add(
                        new EnumDescription<WorkflowEventType>(WorkflowEventType.ServerWorkflow, "after results have been received on the server or in a background job")
                        );
                    cmbWorkflowEvent.Items.Add(
                        new EnumDescription<WorkflowEventType>(WorkflowEventType.TaskStart, "after the app starts")
                        );
                }

                // All other branches fall back to the first entry.
                if (cmbWorkflowEvent.Items.Count > 0 && cmbWorkflowEvent.SelectedIndex < 0)
                {
                    cmbWorkflowEvent.SelectedIndex = 0;
                }

                if (cmbWorkflowEvent.SelectedIndex == -1)
                {
                    throw new Exception("This library workflow collection is invalid.  It has no parent.");
                }
            }
            finally
            {
                cmbWorkflowEvent.Tag = null;
                cmbWorkflowEvent.EndUpdate();
            }

            // Both calls read the selected event, so they must follow the population above.
            CreateFunctionMenu();
            RefreshScreen();
        }

        /// <summary>
        /// Detaches from the task, disposes the step combo, clears the grid and drops the undo and
        /// redo lists, wrapping most steps so one failure still lets the rest run. Afterwards task
        /// is null, which disables every command.
        /// </summary>
        public void Unbind()
        {
            try
            {
                if (task != null)
                {
                    task.TaskChanged -= task_TaskChanged;
                }
            }
            catch { }
            
            try
            {
                if (stepCombo != null)
                {
                    stepCombo.SelectedIndexChanged -= cmbFilterValue_SelectedIndexChanged;
                    pnlFind.Controls.Remove(stepCombo);
                    stepCombo.Dispose();
                    stepCombo = null;
                }
            }
            catch { }

            task = null;
            stepName = null;
            workflowEngine = null;
            
            gridWorkflow.Unbind();

            try
            {
                if (undo != null) { undo.Clear(); }
                if (redo != null) { redo.Clear(); }
            }
            catch { }

            undo = null;
            redo = null;

            try
            {
                // Refreshes only when shown; with task cleared, RefreshScreen unbinds the grid and
                // disables the commands.
                if (Visible)
                {
                    RefreshScreen();
                }
            }
            catch { }
        }

        /// <summary>
        /// Keeps the binding and the find list in step with edits to the task's steps. For a rename
        /// OldData holds the old name; if it matches the bound step, stepName follows the new name
        /// so WorkflowCollection keeps resolving. A deleted bound step makes WorkflowCollection
        /// return null, and the refresh then empties the grid.
        /// </summary>
        private void task_TaskChanged(LibraryStepChange ChangeType, LibraryStep ChangedStep, object OldData)
        {
            if (ChangeType == LibraryStepChange.StepRenamed || ChangeType == LibraryStepChange.StepDeleted)
            {
                if (stepName != null && ChangeType == LibraryStepChange.StepRenamed && OldData.ToString() == stepName)
                {
                    stepName = ChangedStep.StepName;
                }

                RefreshScreen();

                // The find list is rebuilt only while the panel is shown; EnableControls fills it
                // when the panel opens.
                if (pnlFind.Visible)
                {
                    RefreshFilterValueList();
                }
            }
            else if (ChangeType == LibraryStepChange.StepAdded)
            {
                if (pnlFind.Visible)
                {
                    RefreshFilterValueList();
                }
            }
        }
        
        /// <summary>
        /// Rebuilds the grid from the current collection's lines for the selected event, in
        /// execution order, then updates command states and focuses the grid if it is shown.
        /// </summary>
        public void RefreshScreen()
        {
            LibraryWorkflowCollection workflowCollection = WorkflowCollection;
            if (workflowCollection == null)
            {
                gridWorkflow.Unbind();
            }
            else
            {
                List<LibraryWorkflow> list = WorkflowCollection.GetInExecuteOrder(
                    ((EnumDescription<WorkflowEventType>)cmbWorkflowEvent.SelectedItem).Value);

                bool hasMissingFunction = false;
                int count = list.Count;
                // Walks backwards so RemoveAt does not shift lines not yet visited. For example,
                // with four lines and the pending new line at index 2, i runs 3, 2 (removed), 1,
                // 0, and index 3 was already checked.
                for (int i = count - 1; i >= 0; i--)
                {
                    LibraryWorkflow libraryWorkflow = list[i];
                    if (newWorkflow != null && libraryWorkflow == newWorkflow)
                    {
                        list.RemoveAt(i);
                    }
                    else if (!hasMissingFunction && !workflowEngine.HasFunctionID(libraryWorkflow.FunctionID))
                    {
                        // Only the first line whose function the engine lacks is recorded, so the
                        // warning below appears once per refresh, not per line; such lines are
                        // still passed to the grid.
                        hasMissingFunction = true;
                    }
                }

                gridWorkflow.Bind(list, task);

                if (hasMissingFunction)
                {
                    Err.ShowError(this, "Some workflow lines could not be displayed because the functions they use are missing from your system.  " +
                        "These lines will not run on any system that is missing these functions.", MessageBoxIcon.Warning);
                }
            }

            // Runs even when unbound so the commands are disabled.
            EnableControls();

            if (gridWorkflow.Visible)
            {
                gridWorkflow.Focus();
            }
        }

        /// <summary>
        /// Commands need a bound task and focus inside this control; cut, copy, delete and edit
        /// also need a selected row, paste needs SelectedWorkflow data on the clipboard, and undo
        /// and redo need history. Because of the focus rule, OnEnter and the grid's selection event
        /// call this again.
        /// </summary>
        private void EnableControls()
        {
            bool isSelected = gridWorkflow.CurrentSelection.Count > 0;
            cmdCut.Enabled = task != null && isSelected && ContainsFocus;
            cmdCopy.Enabled = task != null && isSelected && ContainsFocus;
            cmdDelete.Enabled = task != null && isSelected && ContainsFocus;
            cmdEdit.Enabled = task != null && isSelected && ContainsFocus;
            cmdPaste.Enabled = task != null && ContainsFocus &&
                Clipboard.GetDataObject() != null && Clipboard.GetDataObject().GetDataPresent(typeof(SelectedWorkflow)) && Visible;
            cmdUndo.Enabled = task != null && ContainsFocus && undo.Count > 0;
            cmdRedo.Enabled = task != null && ContainsFocus && redo.Count > 0;
            cmdFind.Enabled = task != null && ContainsFocus;

            // The find panel is synced with the Find toggle only when they differ, so the value
            // list is filled and the filter applied or removed once per toggle rather than on
            // every call.
            if (pnlFind.Visible != cmdFind.Checked)
            {
                lblWFFindLines.Visible = cmdFind.Checked;
                pnlFind.Visible = cmdFind.Checked;
                if (pnlFind.Visible)
                {
                    RefreshFilterValueList();
                }

                ApplyFilterToGrid();
            }
        }

        #region Function Menu Handling

        /// <summary>
        /// Shared Set/Clear Breakpoint item; the right-click handler sets its text, image and
        /// visibility before each show.
        /// </summary>
        private ToolStripMenuItem breakpointMenu;

        /// <summary>
        /// When the menu opens from the Add button rather than over the grid, the breakpoint item
        /// and its separator are hidden; the grid's right-click handler shows them itself.
        /// </summary>
        private void functionMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (functionMenu.SourceControl != gridWorkflow)
            {
                breakpointMenu.Visible = false;
                breakpointSeparator.Visible = false;
            }
        }

        /// <summary>
        /// Central command dispatcher. Items whose Name starts with function carry their
        /// MFFunctionInterface in Tag and add a workflow line; every other item is matched by Name
        /// in the switch, and category items or unknown names do nothing.
        /// </summary>
        private void toolbar_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string itemName = e.ClickedItem.Name;

            if (itemName.StartsWith("function"))
            {
                // Insert is chosen only when the clicked function's category has no owner item and
                // the right-click handler tagged the menu Insert; otherwise the line is appended.
                bool dropDown = e.ClickedItem.OwnerItem.OwnerItem == null;
                bool insert = false;
                if (dropDown && functionMenu.Tag != null && functionMenu.Tag.ToString() == "Insert")
                {
                    insert = true;
                }

                MFFunctionInterface func = (MFFunctionInterface)e.ClickedItem.Tag;

                AddWorkflowLine(func, insert);
            }
            else
            {
                // Read once before the switch; the redo case reads the property again.
                LibraryWorkflowCollection workflow = WorkflowCollection;
                LibraryWorkflow line;
                MFFunctionInterface func;

                switch (itemName)
                {
                    case "cmdEdit":
                        // Edit works on the current row only, not on the whole selection.
                        if (gridWorkflow.CurrentRow < 0)
                        {
                            Err.ShowError(this, "Please select a workflow operation to edit.", MessageBoxIcon.Warning);
                            return;
                        }

                        line = gridWorkflow.GetWorkflowLineAt(gridWorkflow.CurrentRow);
                        func = workflowEngine[line.FunctionID];

                        // The snapshot is taken before the dialog, so an undo entry is added even
                        // when configuration is cancelled.
                        Checkpoint(workflow);
                        try
                        {
                            Cursor.Current = Cursors.WaitCursor;
                            // Configure returns true when the line was changed and confirmed; only
                            // then is the grid rebuilt and AfterWorkflowChange raised.
                            if (workflowEngine.Configure(func.UniqueID, task, line, false))
                            {
                                RefreshScreen();
                                if (AfterWorkflowChange != null) { AfterWorkflowChange(this, null); }
                            }
                        }
                        catch (Exception ex)
                        {
                            Err.ShowError(this, "An error occurred while editing this workflow function.  " + ex.Message, MessageBoxIcon.Warning);
                        }
                        finally
                        {
                            Cursor.Current = Cursors.Default;
                        }

                        break;
                    case "cmdDelete":
                        if (gridWorkflow.CurrentRow < 0)
                        {
                            Err.ShowError(this, "Please select a workflow operation to remove.", MessageBoxIcon.Warning);
                            return;
                        }

                        // The row is remembered to restore the cursor after the rebuild.
                        int row = gridWorkflow.CurrentRow;
                        List<int> selection = gridWorkflow.CurrentSelection;

                        Checkpoint(workflow);

                        foreach (int index in selection)
                        {
                            line = gridWorkflow.GetWorkflowLineAt(index);
                            // Lines are flagged, not removed, so the indexes in selection stay
                            // valid for the whole loop.
                            line.MarkAsDeleted();
                        }

                        RefreshScreen();
                        if (AfterWorkflowChange != null) { AfterWorkflowChange(this, null); }

                        // Keeps the cursor on the same row number if it still exists, else clears
                        // it. For example, deleting the last of five rows leaves four, so row 4
                        // exceeds 3 and the cursor becomes -1.
                        if (row <= gridWorkflow.TotalRows - 1)
                        {
                            gridWorkflow.CurrentRow = row;
                        }
                        else
                        {
                            gridWorkflow.CurrentRow = -1;
                        }

                        EnableControls();

                        break;
                    case "cmdCut":
                    case "cmdCopy":

                        // Two formats go on the clipboard: the SelectedWorkflow object for pasting
                        // back into this editor, and an HTML table for other programs.
                        SelectedWorkflow selectedWorkflow = new SelectedWorkflow();

                        // The clipboard HTML header; the ten-digit zero placeholders keep its
                        // length fixed, so the offsets computed below stay correct after the
                        // numbers are filled in. This header is 42 characters long, so StartHTML
                        // is 42.
                        string html = "StartHTML:0000000000\r\nEndHTML:0000000000\r\n";
                        string htmlTable = "<HTML><TABLE BORDER=1 CELLSPACING=0 CELLPADDING=2 style=\"font-family:arial;" +
                            "font-size:9pt;border-collapse:collapsed\">";

                        List<int> locations = gridWorkflow.CurrentSelection;
                        // Sorting puts the lines in grid order whatever order the rows were
                        // selected in, so a paste reproduces their sequence.
                        locations.Sort();
                        foreach (int location in locations)
                        {
                            line = gridWorkflow.GetWorkflowLineAt(location);

                            // The four SelectedWorkflow lists are filled in step, so index i in
                            // each describes the same line; paste relies on this.
                            selectedWorkflow.FunctionIDs.Add(line.FunctionID);
                            selectedWorkflow.Parameters.Add(line.Parameters);
                            selectedWorkflow.Disabled.Add(line.Disabled);
                            selectedWorkflow.Collapsed.Add(line.Collapsed);

                            string summary = "";
                            string name = "";
                            string indent = "";
                            string style = "";
                            // A lookup or formatting failure is shown in the summary cell instead
                            // of aborting the copy; name and style may then stay empty.
                            try
                            {
                                func = workflowEngine[line.FunctionID];

                                summary = func.GetConfigSummary(line);
                                name = func.DisplayName;
                                if (func is MFFunctionUsabilityInterface)
                                {
                                    MFFunctionUsabilityInterface fui = (MFFunctionUsabilityInterface)func;
                                    UsabilityStyle usability = fui.GetStyle(line);
                                    if (usability != null)
                                    {
                                        // Color.Empty means the function set no color, so the
                                        // property is left out.
                                        if (usability.BackgroundColor != Color.Empty)
                                        {
                                            style += "background-color:" + System.Drawing.ColorTranslator.ToHtml(usability.BackgroundColor) + ";";
                                        }
                                        if (usability.TextColor != Color.Empty)
                                        {
                                            style += "textcolor:" + System.Drawing.ColorTranslator.ToHtml(usability.TextColor) + ";";
                                        }
                                        if (usability.Bold)
                                        {
                                            style += "font-weight:bold;";
                                        }
                                    }

                                    if (style.Length > 0)
                                    {
                                        style = " style=\"" + style + "\""; 
                                    }
                                }

                                // Indent is 16 px per level; for example, level 2 gives
                                // padding-left:32px.
                                if (gridWorkflow.GetLineInfo(location).IndentLevel > 0)
                                {
                                    indent = " style=\"padding-left:" + Convert.ToInt32(gridWorkflow.GetLineInfo(location).IndentLevel * 16).ToString() + "px\"";
                                }

                                // Step references written as {S:name} in the summary become blue
                                // text in the HTML.
                                string[] references = Utility.GetStepReferences(summary);
                                foreach (string reference in references)
                                {
                                    summary = summary.Replace("{S:" + reference + "}", "<span style=\"color:blue\">" + reference + "</span>");
                                }
                            }
                            catch (Exception ex)
                            {
                                summary = "Unavailable due to unexpected error: " + ex.Message;
                            }

                            // The first cell shows the 1-based row number; location 0 shows 1.
                            htmlTable += "<TR" + style + ">" +
                                 "<TD>" + Convert.ToInt32(location + 1).ToString() + "</TD>" +
                                 "<TD" + indent + ">" + name + "</TD>" +
                                 "<TD>" + summary + "</TD>" +
                              "</TR>";
                        }

                        htmlTable += "</TABLE></HTML>";
                        // Offsets are character counts into html + htmlTable: StartHTML is the
                        // header length and EndHTML adds the table length, so a 500-character
                        // table gives 42 and 542.
                        int startHTML = html.Length;
                        int endHTML = startHTML + htmlTable.Length;

                        html = html.Replace("StartHTML:0000000000", "StartHTML:" + startHTML.ToString().PadLeft(10, '0'));
                        html = html.Replace("EndHTML:0000000000", "EndHTML:" + endHTML.ToString().PadLeft(10, '0'));

                        DataObject data = new DataObject();
                        data.SetData(typeof(SelectedWorkflow), selectedWorkflow);
                        data.SetData(DataFormats.Html, html + htmlTable);

                        Clipboard.SetDataObject(data);

                        if (itemName == "cmdCut")
                        {
                            // Cut reuses the delete command, which takes its own checkpoint and
                            // raises AfterWorkflowChange.
                            MFToolStripUtility.PerformClick(cmdDelete, toolbar_ItemClicked);
                        }

                        EnableControls();

                        break;
                    case "cmdPaste":

                        // Paste does nothing when the clipboard holds no SelectedWorkflow data;
                        // the command states are refreshed because the clipboard may have changed
                        // since they were last set.
                        if (Clipboard.GetDataObject() == null || !Clipboard.GetDataObject().GetDataPresent(typeof(SelectedWorkflow)))
                        {
                            EnableControls();
                            return;
                        }

                        // -1 means no row is current; otherwise the pasted lines go in at the
                        // current line's evaluation order.
                        int copyTo = -1;
                        if (gridWorkflow.CurrentRow >= 0)
                        {
                            copyTo = gridWorkflow.GetWorkflowLineAt(gridWorkflow.CurrentRow).EvaluationOrder;
                        }

                        Checkpoint(workflow);

                        SelectedWorkflow swf = (SelectedWorkflow)Clipboard.GetDataObject().GetData(typeof(SelectedWorkflow));
                        bool hadError = false;
                        // Lines are taken from last to first and each is inserted at the same
                        // position copyTo, so the first copied line is the last one placed there.
                        for (int i = swf.FunctionIDs.Count - 1; i >= 0; i--)
                        {
                            MFFunctionInterface lineFunction = workflowEngine[swf.FunctionIDs[i].ToString()];
                            WorkflowEventType currentEvent =
                                ((EnumDescription<WorkflowEventType>)cmbWorkflowEvent.SelectedItem).Value;

                            // A line is accepted when its function supports any event or its
                            // SupportedEvent flags include every flag of the current event; a
                            // rejected line only sets hadError.
                            if (lineFunction.SupportedEvent == WorkflowEventType.AnyEvent ||
                                (lineFunction.SupportedEvent & currentEvent) == currentEvent)
                            {
                                LibraryWorkflow newLWF =
                                    WorkflowCollection.Insert(copyTo, swf.FunctionIDs[i].ToString(), currentEvent,
                                    swf.Parameters[i]);
                                if (swf.Disabled[i])
                                {
                                    newLWF.Disabled = true;
                                }
                                if (swf.Collapsed[i])
                                {
                                    newLWF.Collapsed = true;
                                }
                            }
                            else
                            {
                                hadError = true;
                            }

                            // After the first insert with -1, copyTo becomes CountNonDeleted - 1,
                            // so the remaining lines target that position instead of -1.
                            if (copyTo == -1)
                            {
                                copyTo = workflow.CountNonDeleted - 1;
                            }
                        }

                        RefreshScreen();

                        if (hadError)
                        {
                            Err.ShowError(this, "Some workflows couldn't be pasted because they aren't valid for this type of event.", MessageBoxIcon.Information);
                        }

                        break;
                    case "cmdUndo":
                        // Undo saves the current state onto redo, capped at 25, then restores the
                        // newest undo snapshot and pops it.
                        if (undo.Count < 1)
                            return;

                        redo.Add(workflow.Checkpoint());
                        if (redo.Count > 25) { redo.RemoveAt(0); }
                        workflow.RestoreCheckpoint(undo[undo.Count - 1]);
                        undo.RemoveAt(undo.Count - 1);

                        RefreshScreen();

                        break;
                    // Redo mirrors undo: Checkpoint pushes the current state onto the undo list
                    // and trims it to 25, then the newest redo snapshot is restored and popped.
                    case "cmdRedo":
                        if (redo.Count < 1)
                            return;

                        Checkpoint(workflow);
                        WorkflowCollection.RestoreCheckpoint(redo[redo.Count - 1]);
                        redo.RemoveAt(redo.Count - 1);

                        RefreshScreen();

                        break;
                    case "cmdFind":

                        // Only the toggle state changes here; EnableControls shows or hides the
                        // find panel to match.
                        cmdFind.Checked = !cmdFind.Checked;
                        EnableControls();

                        break;

                    case "cmdComment":

                        try
                        {
                            // Comments use the engine's *CMT function and are inserted at the
                            // current row, or appended when no row is current.
                            MFFunctionInterface comment = workflowEngine["*CMT"];
                            AddWorkflowLine(comment, true);
                        }
                        catch (Exception ex)
                        {
                            Err.ShowError(this, "A new comment could not be created because of an unexpected error: " + ex.Message, MessageBoxIcon.Warning);
                        }

                        break;
                    case "cmdBreakpoint":

                        try
                        {
                            int breakpointRow = gridWorkflow.CurrentRow;
                            if (breakpointRow >= 0)
                            {
                                LibraryWorkflow wf = gridWorkflow.GetWorkflowLineAt(breakpointRow);
                                wf.Breakpoint = !wf.Breakpoint;
                                // Grid rows run one ahead of workflow line indexes, as in the
                                // right-click handler where row Y maps to line Y - 1, so row + 1
                                // repaints this line.
                                gridWorkflow.InvalidateRow(breakpointRow + 1);
                            }
                        }
                        catch (Exception ex)
                        {
                            Err.ShowError(this, "An unexpected error occurred while attempting to set or clear a breakpoint: " + ex.Message, MessageBoxIcon.Warning);
                        }

                        break;

                    case "cmdDisable":

                        try
                        {
                            // Deleted lines and comment lines are skipped, so a comment is never
                            // disabled.
                            List<int> items = gridWorkflow.CurrentSelection;
                            List<LibraryWorkflow> toChange = new List<LibraryWorkflow>();
                            foreach (int item in items)
                            {
                                LibraryWorkflow wf = gridWorkflow.GetWorkflowLineAt(item);
                                if (!wf.IsDeleted && wf.FunctionID != "*CMT")
                                {
                                    toChange.Add(wf);
                                }
                            }

                            // Works as a toggle: if any eligible line is enabled, all become
                            // disabled, and only when all are already disabled are they enabled.
                            // For example, a disabled and an enabled line both end up disabled,
                            // while two disabled lines both end up enabled.
                            bool disable = false;

                            foreach (LibraryWorkflow wf in toChange)
                            {
                                if (!wf.Disabled)
                                {
                                    disable = true;
                                    break;
                                }
                            }

                            Checkpoint(workflow);
                            foreach (LibraryWorkflow wf in toChange)
                            {
                                wf.Disabled = disable;
                            }
                            // Only repaints the grid rather than rebuilding it.
                            gridWorkflow.Invalidate();
                            EnableControls();
                        }
                        catch (Exception ex)
                        {
                            Err.ShowError(this, "An unexpected error occurred while attempting to disable or enable the selected workflow lines: " + ex.Message, MessageBoxIcon.Warning);
                        }

                        break;
                }
            }
        }
        
        /// <summary>
        /// Empties functionMenu and disposes the category and function items, unhooking each
        /// category's click handler first; breakpointMenu and breakpointSeparator are kept for
        /// reuse. Items are collected first and disposed only after the Clear, so nothing is
        /// disposed while the collection is being enumerated.
        /// </summary>
        private void ClearFunctionMenu()
        {
            List<ToolStripItem> itemsToDispose = new List<ToolStripItem>();

            try
            {
                foreach (ToolStripItem dropDownMenu in functionMenu.Items)
                {
                    if (dropDownMenu is ToolStripMenuItem)
                    {
                        ToolStripMenuItem menu = (ToolStripMenuItem)dropDownMenu;

                        menu.DropDownItemClicked -= toolbar_ItemClicked;
                        itemsToDispose.Add(menu);

                        foreach (ToolStripMenuItem menuItem in menu.DropDownItems)
                        {
                            itemsToDispose.Add(menuItem);
                        }

                        menu.DropDownItems.Clear();    
                    }
                    else
                    {
                        itemsToDispose.Add(dropDownMenu);
                    }
                }
            }
            catch { }

            functionMenu.Items.Clear();

            foreach (ToolStripItem item in itemsToDispose)
            {
                if (item == breakpointMenu || item == breakpointSeparator) { continue; }
                item.Dispose();
            }
        }        

        /// <summary>
        /// Rebuilds the function menu for the selected event: the breakpoint item and separator
        /// first, then one submenu per category holding each engine function whose SupportedEvent
        /// covers the event or is AnyEvent. Categories are looked up in builder by name, so
        /// functions sharing a category share one submenu, and they are added in the order
        /// builder.List returns them.
        /// </summary>
        private void CreateFunctionMenu()
        {
            WorkflowEventType workflowEvent = ((EnumDescription<WorkflowEventType>)cmbWorkflowEvent.SelectedItem).Value;

            MFSortedList<string, ToolStripMenuItem> builder = new MFSortedList<string, ToolStripMenuItem>();

            ClearFunctionMenu();

            functionMenu.Items.Add(breakpointMenu);
            functionMenu.Items.Add(breakpointSeparator);

            for (int index = 0; index < workflowEngine.Count; index++)
            {
                MFFunctionInterface functionInterface = workflowEngine[index];
                if ((functionInterface.SupportedEvent & workflowEvent) == workflowEvent ||
                    functionInterface.SupportedEvent == WorkflowEventType.AnyEvent)
                {
                    ToolStripMenuItem functionCategory = new ToolStripMenuItem();
                    if (builder.ContainsKey(functionInterface.Category))
                    {
                        functionCategory = builder[functionInterface.Category];
                    }
                    else
                    {
                        functionCategory = new ToolStripMenuItem();
                        functionCategory.Text = functionInterface.Category;
                        functionCategory.Image = GraphicCache.ImageBlankImage;
                        builder.Add(functionInterface.Category, functionCategory);
                        functionCategory.Tag = null;
                        // Category names start with category, which the dispatcher does not match,
                        // so clicking a category itself does nothing.
                        functionCategory.Name = "category" + functionInterface.Category.Replace(" ", "");
                        functionCategory.DropDownItemClicked += new ToolStripItemClickedEventHandler(toolbar_ItemClicked);
                    }

                    ToolStripMenuItem function = new ToolStripMenuItem();
                    function.Text = functionInterface.DisplayName;
                    // The function prefix routes a click to AddWorkflowLine; spaces are removed
                    // from the display name.
                    function.Name = "function" + functionInterface.DisplayName.Replace(" ", "");

                    // A failing Icon getter leaves the item with its default display style instead
                    // of dropping it from the menu.
                    try
                    {
                        if (functionInterface.Icon == null)
                        {
                            function.DisplayStyle = ToolStripItemDisplayStyle.Text;
                        }
                        else
                        {
                            function.Image = functionInterface.Icon;
                            function.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                        }
                    }
                    catch { }

                    // Tag carries the function to toolbar_ItemClicked.
                    function.Tag = functionInterface;

                    functionCategory.DropDownItems.Add(function);
                }
            }

            foreach (ToolStripMenuItem menuItem in builder.List)
            {
                functionMenu.Items.Add(menuItem);
            }
        }
        
        #endregion

        #region Find Stuff

        /// <summary>
        /// Fills the filter-value control for the filter kind chosen in cmbFilter: 0 shows the step
        /// combo, 1 lists the database connection's objects, and 2 lists engine functions as
        /// display name and ID pairs. Other indexes, including -1, change nothing but still set
        /// Sorted. Any exception is swallowed and leaves the list as far as it got.
        /// </summary>
        private void RefreshFilterValueList()
        {
            try
            {
                if (cmbFilter.SelectedIndex == 0)
                {
                    stepCombo.Visible = true;
                    cmbFilterValue.Visible = false;
                }
                else if (cmbFilter.SelectedIndex == 1)
                {
                    cmbFilterValue.BeginUpdate();
                    cmbFilterValue.Items.Clear();

                    DBConnection database = task.Task.DBConnection;
                    // The count and the indexed reads are done while this code holds the
                    // connection's monitor.
                    lock (database)
                    {
                        int count = task.Task.DBConnection.ObjectCount;
                        for (int index = 0; index < count; index++)
                        {
                            cmbFilterValue.Items.Add(task.Task.DBConnection.GetObjectByIndex(index, false));
                        }
                    }

                    cmbFilterValue.EndUpdate();

                    stepCombo.Visible = false;
                    cmbFilterValue.Visible = true;
                }
                else if (cmbFilter.SelectedIndex == 2)
                {
                    cmbFilterValue.BeginUpdate();
                    cmbFilterValue.Items.Clear();

                    for (int index = 0; index < workflowEngine.Count; index++)
                    {
                        cmbFilterValue.Items.Add(
                            new ListEntry<string>(workflowEngine[index].DisplayName, workflowEngine[index].UniqueID));
                    }

                    cmbFilterValue.EndUpdate();

                    stepCombo.Visible = false;
                    cmbFilterValue.Visible = true;
                }

                cmbFilterValue.Sorted = true;
            }
            catch { }
        }

        /// <summary>
        /// Opens the find panel and selects the filter kind and target the caller names. Setting
        /// cmbFilter's index refills the value list through its change handler, because the panel
        /// is now shown, before the loop searches it; objects match on ObjectName and workflow
        /// functions on the ID value. No match leaves the value selection as it was, and any
        /// exception turns find back off.
        /// </summary>
        public void SetFilter(WorkflowControlFilterType ReferenceType, string TargetID)
        {
            cmdFind.Checked = true;
            EnableControls();

            try
            {
                if (ReferenceType == WorkflowControlFilterType.Step)
                {
                    cmbFilter.SelectedIndex = 0;
                    // The step combo's selection change reaches
                    // cmbFilterValue_SelectedIndexChanged, which applies the filter.
                    stepCombo.StepName = TargetID;
                }
                else if (ReferenceType == WorkflowControlFilterType.Object)
                {
                    cmbFilter.SelectedIndex = 1;

                    for (int item = 0; item < cmbFilterValue.Items.Count; item++)
                    {
                        if (((ObjectInfo)cmbFilterValue.Items[item]).ObjectName == TargetID)
                        {
                            cmbFilterValue.SelectedIndex = item;
                            break;
                        }
                    }
                }
                else if (ReferenceType == WorkflowControlFilterType.Workflow)
                {
                    cmbFilter.SelectedIndex = 2;

                    for (int item = 0; item < cmbFilterValue.Items.Count; item++)
                    {
                        if (((ListEntry<string>)cmbFilterValue.Items[item]).Value == TargetID)
                        {
                            cmbFilterValue.SelectedIndex = item;
                            break;
                        }
                    }
                }
            }
            catch 
            {
                cmdFind.Checked = false;
                EnableControls();
            }
        }

        /// <summary>
        /// Rows that were hidden before the find filter made them visible; null until a filter
        /// reveals them, so they are captured once and hidden again when the panel closes.
        /// </summary>
        private int[] shownDataRows = null;
        
        /// <summary>
        /// Takes at most one filter value from the active kind and passes all three to the grid's
        /// highlight filter, where null means no filter. When a filter is first set, hidden rows
        /// are recorded and shown so matches are not hidden; when the panel closes, those rows are
        /// hidden again and all three filters are passed as null. For example, with rows 2 and 5
        /// hidden, shownDataRows becomes {2, 5} and both are later hidden again.
        /// </summary>
        private void ApplyFilterToGrid()
        {
            try
            {
                string stepNameFilter = null;
                string functionIDFilter = null;
                string objectNameFilter = null;

                if (pnlFind.Visible)
                {
                    if (cmbFilter.SelectedIndex == 0 && stepCombo.StepName != null)
                    {
                        stepNameFilter = stepCombo.StepName;
                    }
                    else if (cmbFilter.SelectedIndex == 1 && cmbFilterValue.SelectedItem is ObjectInfo)
                    {
                        objectNameFilter = ((ObjectInfo)cmbFilterValue.SelectedItem).ObjectName;
                    }
                    else if (cmbFilter.SelectedIndex == 2 && cmbFilterValue.SelectedItem != null)
                    {
                        functionIDFilter = ((ListEntry<string>)cmbFilterValue.SelectedItem).Value;
                    }

                    if (shownDataRows == null && (stepNameFilter != null || objectNameFilter != null || functionIDFilter != null))
                    {
                        List<int> previousList = new List<int>();
                        int rowCount = gridWorkflow.TotalRows;
                        for (int i = 0; i < rowCount; i++)
                        {
                            if (!gridWorkflow.GetRowVisibility(i))
                            {
                                previousList.Add(i);
                            }
                        }

                        shownDataRows = previousList.ToArray();
                        gridWorkflow.SetRowVisibility(shownDataRows, true);
                    }
                }
                else if (shownDataRows != null && shownDataRows.Length > 0)
                {
                    gridWorkflow.SetRowVisibility(shownDataRows, false);
                    shownDataRows = null;
                }

                gridWorkflow.SetHighlightFilter(stepNameFilter, objectNameFilter, functionIDFilter);
            }
            catch { }
        }
        
        /// <summary>
        /// Shared by cmbFilterValue and the step combo.
        /// </summary>
        private void cmbFilterValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ApplyFilterToGrid();
            }
            catch { }
        }

        /// <summary>
        /// The value list needs rebuilding only while the panel is shown; otherwise EnableControls
        /// fills it when the panel opens.
        /// </summary>
        private void cmbFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pnlFind.Visible)
            {
                RefreshFilterValueList();
                ApplyFilterToGrid();
            }
        }

        #endregion

        #region Events and Interface Hooks

        /// <summary>
        /// Shortcuts act only while focus is inside this control. Edit, clipboard, undo and redo
        /// keys are left to the find panel's own controls when it has focus; Ctrl+W goes on to the
        /// base handling unchanged; Ctrl+F toggles find even from the panel. Each shortcut runs the
        /// same path as its toolbar button through PerformClick.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (ContainsFocus)
            {
                if (!pnlFind.ContainsFocus)
                {
                    switch (keyData)
                    {
                        case Keys.Control | Keys.W:
                            break;
                        case Keys.Control | Keys.C:
                            MFToolStripUtility.PerformClick(cmdCopy, toolbar_ItemClicked);
                            return true;
                        case Keys.Control | Keys.X:
                            MFToolStripUtility.PerformClick(cmdCut, toolbar_ItemClicked);
                            return true;
                        case Keys.Control | Keys.V:
                            MFToolStripUtility.PerformClick(cmdPaste, toolbar_ItemClicked);
                            return true;
                        case Keys.Delete:
                            MFToolStripUtility.PerformClick(cmdDelete, toolbar_ItemClicked);
                            return true;
                        case Keys.Control | Keys.Z:
                            MFToolStripUtility.PerformClick(cmdUndo, toolbar_ItemClicked);
                            return true;
                        case Keys.Control | Keys.Y:
                            MFToolStripUtility.PerformClick(cmdRedo, toolbar_ItemClicked);
                            return true;
                    }
                }

                if (keyData == (Keys.Control | Keys.F))
                {
                    MFToolStripUtility.PerformClick(cmdFind, toolbar_ItemClicked);
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Command states depend on ContainsFocus, so they are recomputed as focus enters.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            Focus();
            EnableControls();
        }

        /// <summary>
        /// Ignores changes made while Bind fills the list; a user's choice rebuilds the function
        /// menu for the new event and then the grid.
        /// </summary>
        private void cmbWorkflowEvent_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cmbWorkflowEvent.Tag != null && cmbWorkflowEvent.Tag.ToString() == "UPDATING")
            {
                return;
            }

            CreateFunctionMenu();
            RefreshScreen();
        }
        #endregion

        #region Utility Functions

        /// <summary>
        /// Pushes a snapshot of Workflow onto the undo list and drops the oldest once it holds 26,
        /// keeping 25; the redo list is not cleared here.
        /// </summary>
        private void Checkpoint(LibraryWorkflowCollection Workflow)
        {
            undo.Add(Workflow.Checkpoint());
            if (undo.Count > 25)
            { undo.RemoveAt(0); }
        }

        /// <summary>
        /// Selects and scrolls to LineNumber under EventType, first switching the event combo when
        /// another event is shown; that switch rebuilds the grid through the combo's change
        /// handler. Returns without selecting when the event is not offered for this binding, and
        /// swallows any failure.
        /// </summary>
        public void SelectWorkflowLine(WorkflowEventType EventType, int LineNumber)
        {
            try
            {
                if (cmbWorkflowEvent.SelectedItem is EnumDescription<WorkflowEventType> &&
                    ((EnumDescription<WorkflowEventType>)cmbWorkflowEvent.SelectedItem).Value != EventType)
                {
                    bool found = false;
                    for (int i = 0; i < cmbWorkflowEvent.Items.Count; i++)
                    {
                        if (((EnumDescription<WorkflowEventType>)cmbWorkflowEvent.Items[i]).Value == EventType)
                        {
                            found = true;
                            cmbWorkflowEvent.SelectedIndex = i;
                            break;
                        }
                    }

                    if (!found)
                    {
                        return;
                    }
                }

                // Pending window messages are processed before the selection is set.
                Application.DoEvents();
                gridWorkflow.CurrentSelection = new List<int>() { LineNumber };
                gridWorkflow.EnsureVisible(LineNumber);
            }
            catch { }
        }

        /// <summary>
        /// Creates a line for ForFunction, at the current line's evaluation order when inserting
        /// with a current row and otherwise at the end, then opens its configuration. Meanwhile the
        /// line is held in newWorkflow so refreshes skip it. On confirm it becomes visible and
        /// current; on cancel it is marked deleted, though the undo snapshot stays. When Insert is
        /// true but no row was current, the line is appended and CurrentRow is set to -1.
        /// </summary>
        private void AddWorkflowLine(MFFunctionInterface ForFunction, bool Insert)
        {
            // Captured before any change because it places the cursor afterwards.
            int index = gridWorkflow.CurrentRow;
            try
            {
                if (BeforeWorkflowChange != null) { BeforeWorkflowChange(this, null); }
                Checkpoint(WorkflowCollection);

                if (Insert && index >= 0)
                {
                    newWorkflow = WorkflowCollection.Insert(gridWorkflow.GetWorkflowLineAt(index).EvaluationOrder);
                }
                else
                {
                    newWorkflow = WorkflowCollection.Add();
                }

                newWorkflow.FunctionID = ForFunction.UniqueID;
                newWorkflow.WorkflowType = ((EnumDescription<WorkflowEventType>)cmbWorkflowEvent.SelectedItem).Value;
                if (workflowEngine.Configure(ForFunction.UniqueID, task, newWorkflow, false))
                {
                    // Cleared before the refresh so RefreshScreen shows the new line.
                    newWorkflow = null;
                    RefreshScreen();

                    if (Insert)
                    {
                        gridWorkflow.CurrentRow = index;
                    }
                    else
                    {
                        gridWorkflow.CurrentRow = gridWorkflow.TotalRows - 1;
                    }

                    if (AfterWorkflowChange != null) { AfterWorkflowChange(this, null); }
                    return;
                }
                else
                {
                    newWorkflow.MarkAsDeleted();
                    newWorkflow = null;
                }
            }
            catch (Exception ex)
            {
                Err.ShowError(this, "An error occurred while adding this workflow function.  " + ex.Message, MessageBoxIcon.Warning);
            }

            EnableControls();
        }

        #endregion

        #region Misc screen events
        private void gridWorkflow_SelectionChanged(object sender, EventArgs e)
        {
            EnableControls();
        }

        /// <summary>
        /// HitTest returns a column in X and a grid row in Y, and Y below 1 is treated as outside
        /// the data rows; such clicks append and others insert at the current row. The breakpoint
        /// item shows only for clicks in column 0 on a data row while a row is current, and its
        /// label follows the clicked line's state.
        /// </summary>
        private void gridWorkflow_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                System.Drawing.Point here = gridWorkflow.HitTest(e.X, e.Y);

                if (here.Y < 1)
                {
                    functionMenu.Tag = "Add";
                }
                else
                {
                    functionMenu.Tag = "Insert";
                }

                if (here.X == 0 && here.Y > 0 && gridWorkflow.CurrentRow >= 0)
                {
                    // Grid row Y corresponds to workflow line Y - 1.
                    LibraryWorkflow wf = gridWorkflow.GetWorkflowLineAt(here.Y - 1);
                    if (wf.Breakpoint)
                    {
                        breakpointMenu.Text = "Clear Breakpoint";
                        breakpointMenu.Image = null;
                    }
                    else
                    {
                        breakpointMenu.Text = "Set Breakpoint";
                        breakpointMenu.Image = GraphicCache.ImageBreakpoint;
                    }

                    breakpointMenu.Visible = true;
                    breakpointSeparator.Visible = true;
                }
                else
                {
                    breakpointMenu.Visible = false;
                    breakpointSeparator.Visible = false;
                }

                functionMenu.Show(gridWorkflow, new System.Drawing.Point(e.X, e.Y));
            }
        }

        /// <summary>
        /// Double-click edits only when the edit command is enabled, so the focus and selection
        /// rules still apply.
        /// </summary>
        private void gridWorkflow_DoubleClick(object sender, EventArgs e)
        {
            if (cmdEdit.Enabled)
            {
                MFToolStripUtility.PerformClick(cmdEdit, toolbar_ItemClicked);
            }
        }

        private void gridWorkflow_BeforeRowPositionChange(int Row, int NewPosition, ref bool Cancel)
        {
            bool moveDown = NewPosition > Row;

            LibraryWorkflow dest = gridWorkflow.GetWorkflowLineAt(moveDown ? NewPosition : NewPosition - 1);
            List<LibraryWorkflow> toMove = gridWorkflow.SelectedWorkflow;

            try
            {
                Checkpoint(WorkflowCollection);

                LibraryWorkflowCollection workflow = WorkflowCollection;
                foreach (LibraryWorkflow line in toMove)
                {
                    workflow.MoveWorkflow(line, dest);
                }
            }
            catch (Exception ex)
            {
                Err.ShowError(this, "Error moving workflow: " + ex.Message, MessageBoxIcon.Warning);
            }

            RefreshScreen();

            // Stops the grid from moving the rows itself; the rebuild already shows the new order.
            Cancel = true;
        }
        
        /// <summary>
        /// Paints each event entry into an off-screen bitmap, then copies it to the target bounds.
        /// The edit area and the list entries draw the same content; only list entries get the
        /// translucent highlight when selected. An Index of -1 makes the item lookup throw, and the
        /// catch leaves the entry blank.
        /// </summary>
        private void cmbWorkflowEvent_DrawItem(object sender, DrawItemEventArgs e)
        {
            try
            {
                EnumDescription<WorkflowEventType> eventType = (EnumDescription<WorkflowEventType>)cmbWorkflowEvent.Items[e.Index];

                Color back = DesktopUI.Current.TextEditBackColor;
                Color fore = DesktopUI.Current.TextEditForeColor;

                Rectangle here = e.Bounds;
                using (Bitmap bitmap = new Bitmap(here.Width, e.Bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        Rectangle bounds = new Rectangle(0, 0, e.Bounds.Width, e.Bounds.Height);

                        using (SolidBrush brush = new SolidBrush(back))
                        {
                            graphics.FillRectangle(brush, bounds);
                        }

                        if (e.State.HasFlag(DrawItemState.ComboBoxEdit))
                        {
                            DrawWorkflowEventContent(graphics, eventType, bounds, fore, e.Font);
                        }
                        else
                        {
                            DrawWorkflowEventContent(graphics, eventType, bounds, fore, e.Font);
                            if (e.State.HasFlag(DrawItemState.Selected))
                            {
                                graphics.FillRectangle(UI.TransparentHighlight, bounds);
                            }
                        }
                    }

                    e.Graphics.DrawImage(bitmap, e.Bounds);
                }
            }
            catch { }
        }

        /// <summary>
        /// Text starts 2 px in, and for the two icon events the icon is fitted 2 px inside that
        /// area. For example, with a 384 px wide item and a 20 px wide icon, the text starts 30 px
        /// in and is 354 px wide.
        /// </summary>
        private void DrawWorkflowEventContent(Graphics Graphics, EnumDescription<WorkflowEventType> Event, Rectangle Bounds, Color TextColor, Font Font)
        {
            Rectangle nameRect = new Rectangle(Bounds.Left + 2, Bounds.Top, Bounds.Width - 2, Bounds.Height);
            // The server workflow and app start events get an icon; the text then starts after the
            // icon width plus 8 px.
            if (Event.Value == WorkflowEventType.ServerWorkflow || Event.Value == WorkflowEventType.TaskStart)
            {
                Bitmap image = Event.Value == WorkflowEventType.ServerWorkflow ? GraphicCache.ImageServerWorkflow : GraphicCache.ImageAppStart;
                Rectangle pictureLocation = nameRect;
                pictureLocation.Inflate(-2, -2);
                Rectangle pictureBounds = UI.DrawPictureZoomed(Graphics, image, pictureLocation, StringAlignment.Near, StringAlignment.Center, 1, false);

                nameRect = new Rectangle(nameRect.Left + pictureBounds.Width + 8, nameRect.Top, nameRect.Width - pictureBounds.Width - 8, nameRect.Height);
            }

            using (SolidBrush brush = new SolidBrush(TextColor))
            {
                Graphics.DrawString(Event.DisplayName, Font, brush, nameRect, GraphicCache.LeftCenterSingleLineFormat);
            }
        }

        #endregion

        #endregion

        #region Designer
        /// <summary>
        /// Disposes the designer container; child controls are disposed by the base Dispose.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		
		/// <summary>
		/// Lays out a toolbar over a three-row table: the event label and combo, then the find
		/// label and find panel, then the grid spanning both columns. The find panel holds the
		/// filter kind, a colon label and the value combo, over which Bind lays the step combo.
		/// cmbFilter's item order must stay step, object, function, because the filter code uses
		/// indexes 0, 1 and 2.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkflowControl));
            this.workflowToolbar = new System.Windows.Forms.ToolStrip();
            this.cmdAdd = new System.Windows.Forms.ToolStripDropDownButton();
            this.cmdUndo = new System.Windows.Forms.ToolStripButton();
            this.cmdRedo = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdCut = new System.Windows.Forms.ToolStripButton();
            this.cmdCopy = new System.Windows.Forms.ToolStripButton();
            this.cmdPaste = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdEdit = new System.Windows.Forms.ToolStripButton();
            this.cmdDelete = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdComment = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdDisable = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.cmdFind = new System.Windows.Forms.ToolStripButton();
            this.cmbWorkflowEvent = new TelleRa.DotNet.Controls.MFComboBox();
            this.lblWFFindPerform = new System.Windows.Forms.Label();
            this.pnlFind = new System.Windows.Forms.TableLayoutPanel();
            this.lblWFFindSeparator = new System.Windows.Forms.Label();
            this.cmbFilterValue = new TelleRa.DotNet.Controls.MFComboBox();
            this.cmbFilter = new TelleRa.DotNet.Controls.MFComboBox();
            this.lblWFFindLines = new System.Windows.Forms.Label();
            this.pnlContent = new System.Windows.Forms.TableLayoutPanel();
            this.gridWorkflow = new TelleRa.DotNet.Controls.WorkflowGrid();
            this.label2 = new System.Windows.Forms.Label();
            this.workflowToolbar.SuspendLayout();
            this.pnlFind.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // workflowToolbar
            // 
            this.workflowToolbar.BackColor = System.Drawing.Color.Transparent;
            this.workflowToolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.workflowToolbar.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.workflowToolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmdAdd,
            this.cmdUndo,
            this.cmdRedo,
            this.toolStripSeparator1,
            this.cmdCut,
            this.cmdCopy,
            this.cmdPaste,
            this.toolStripSeparator2,
            this.cmdEdit,
            this.cmdDelete,
            this.toolStripSeparator3,
            this.cmdComment,
            this.toolStripSeparator4,
            this.cmdDisable,
            this.toolStripSeparator5,
            this.cmdFind});
            this.workflowToolbar.Location = new System.Drawing.Point(1, 1);
            this.workflowToolbar.MinimumSize = new System.Drawing.Size(0, 31);
            this.workflowToolbar.Name = "workflowToolbar";
            this.workflowToolbar.Size = new System.Drawing.Size(530, 31);
            this.workflowToolbar.TabIndex = 8;
            this.workflowToolbar.Text = "Workflow Toolbar";
            this.workflowToolbar.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolbar_ItemClicked);
            // 
            // cmdAdd
            // 
            this.cmdAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cmdAdd.Image = ((System.Drawing.Image)(resources.GetObject("cmdAdd.Image")));
            this.cmdAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdAdd.Margin = new System.Windows.Forms.Padding(0, 1, 5, 2);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Padding = new System.Windows.Forms.Padding(10, 0, 10, 0);
            this.cmdAdd.Size = new System.Drawing.Size(62, 28);
            this.cmdAdd.Text = "&Add";
            // 
            // cmdUndo
            // 
            this.cmdUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdUndo.Image = ((System.Drawing.Image)(resources.GetObject("cmdUndo.Image")));
            this.cmdUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdUndo.Name = "cmdUndo";
            this.cmdUndo.Size = new System.Drawing.Size(28, 28);
            this.cmdUndo.Text = "&Undo";
            // 
            // cmdRedo
            // 
            this.cmdRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdRedo.Image = ((System.Drawing.Image)(resources.GetObject("cmdRedo.Image")));
            this.cmdRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdRedo.Name = "cmdRedo";
            this.cmdRedo.Size = new System.Drawing.Size(28, 28);
            this.cmdRedo.Text = "&Redo";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // cmdCut
            // 
            this.cmdCut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdCut.Image = ((System.Drawing.Image)(resources.GetObject("cmdCut.Image")));
            this.cmdCut.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdCut.Name = "cmdCut";
            this.cmdCut.Size = new System.Drawing.Size(28, 28);
            this.cmdCut.Text = "&Cut";
            // 
            // cmdCopy
            // 
            this.cmdCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdCopy.Image = ((System.Drawing.Image)(resources.GetObject("cmdCopy.Image")));
            this.cmdCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdCopy.Name = "cmdCopy";
            this.cmdCopy.Size = new System.Drawing.Size(28, 28);
            this.cmdCopy.Text = "C&opy";
            // 
            // cmdPaste
            // 
            this.cmdPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdPaste.Image = ((System.Drawing.Image)(resources.GetObject("cmdPaste.Image")));
            this.cmdPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdPaste.Name = "cmdPaste";
            this.cmdPaste.Size = new System.Drawing.Size(28, 28);
            this.cmdPaste.Text = "&Paste";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // cmdEdit
            // 
            this.cmdEdit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdEdit.Image = ((System.Drawing.Image)(resources.GetObject("cmdEdit.Image")));
            this.cmdEdit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdEdit.Name = "cmdEdit";
            this.cmdEdit.Size = new System.Drawing.Size(28, 28);
            this.cmdEdit.Text = "Configure &Workflow";
            // 
            // cmdDelete
            // 
            this.cmdDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdDelete.Image = ((System.Drawing.Image)(resources.GetObject("cmdDelete.Image")));
            this.cmdDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdDelete.Name = "cmdDelete";
            this.cmdDelete.Size = new System.Drawing.Size(28, 28);
            this.cmdDelete.Text = "&Delete";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 31);
            // 
            // cmdComment
            // 
            this.cmdComment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdComment.Image = ((System.Drawing.Image)(resources.GetObject("cmdComment.Image")));
            this.cmdComment.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdComment.Name = "cmdComment";
            this.cmdComment.Size = new System.Drawing.Size(28, 28);
            this.cmdComment.Text = "Insert &Comment";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 31);
            // 
            // cmdDisable
            // 
            this.cmdDisable.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.cmdDisable.Image = ((System.Drawing.Image)(resources.GetObject("cmdDisable.Image")));
            this.cmdDisable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdDisable.Name = "cmdDisable";
            this.cmdDisable.Size = new System.Drawing.Size(28, 28);
            this.cmdDisable.Text = "Disable selected workflow lines";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 31);
            // 
            // cmdFind
            // 
            this.cmdFind.Image = ((System.Drawing.Image)(resources.GetObject("cmdFind.Image")));
            this.cmdFind.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cmdFind.Name = "cmdFind";
            this.cmdFind.Size = new System.Drawing.Size(58, 28);
            this.cmdFind.Text = "&Find";
            // 
            // cmbWorkflowEvent
            // 
            this.cmbWorkflowEvent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbWorkflowEvent.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbWorkflowEvent.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbWorkflowEvent.ItemHeight = 24;
            this.cmbWorkflowEvent.Location = new System.Drawing.Point(146, 2);
            this.cmbWorkflowEvent.Margin = new System.Windows.Forms.Padding(3, 2, 0, 2);
            this.cmbWorkflowEvent.Name = "cmbWorkflowEvent";
            this.cmbWorkflowEvent.Size = new System.Drawing.Size(384, 30);
            this.cmbWorkflowEvent.TabIndex = 1;
            this.cmbWorkflowEvent.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.cmbWorkflowEvent_DrawItem);
            this.cmbWorkflowEvent.SelectedIndexChanged += new System.EventHandler(this.cmbWorkflowEvent_SelectedIndexChanged);
            // 
            // lblWFFindPerform
            // 
            this.lblWFFindPerform.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblWFFindPerform.AutoSize = true;
            this.lblWFFindPerform.Location = new System.Drawing.Point(0, 9);
            this.lblWFFindPerform.Margin = new System.Windows.Forms.Padding(0, 2, 3, 2);
            this.lblWFFindPerform.Name = "lblWFFindPerform";
            this.lblWFFindPerform.Size = new System.Drawing.Size(140, 15);
            this.lblWFFindPerform.TabIndex = 0;
            this.lblWFFindPerform.Text = "Perform these operations";
            this.lblWFFindPerform.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlFind
            // 
            this.pnlFind.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlFind.AutoSize = true;
            this.pnlFind.BackColor = System.Drawing.Color.Transparent;
            this.pnlFind.ColumnCount = 3;
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlFind.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlFind.Controls.Add(this.lblWFFindSeparator, 1, 0);
            this.pnlFind.Controls.Add(this.cmbFilterValue, 2, 0);
            this.pnlFind.Controls.Add(this.cmbFilter, 0, 0);
            this.pnlFind.Location = new System.Drawing.Point(143, 35);
            this.pnlFind.Margin = new System.Windows.Forms.Padding(0, 1, 0, 2);
            this.pnlFind.Name = "pnlFind";
            this.pnlFind.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
            this.pnlFind.RowCount = 1;
            this.pnlFind.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlFind.Size = new System.Drawing.Size(387, 25);
            this.pnlFind.TabIndex = 10;
            this.pnlFind.Visible = false;
            // 
            // lblWFFindSeparator
            // 
            this.lblWFFindSeparator.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblWFFindSeparator.AutoSize = true;
            this.lblWFFindSeparator.Location = new System.Drawing.Point(207, 4);
            this.lblWFFindSeparator.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblWFFindSeparator.Name = "lblWFFindSeparator";
            this.lblWFFindSeparator.Size = new System.Drawing.Size(10, 15);
            this.lblWFFindSeparator.TabIndex = 3;
            this.lblWFFindSeparator.Text = ":";
            // 
            // cmbFilterValue
            // 
            this.cmbFilterValue.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFilterValue.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFilterValue.FormattingEnabled = true;
            this.cmbFilterValue.Location = new System.Drawing.Point(221, 0);
            this.cmbFilterValue.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.cmbFilterValue.Name = "cmbFilterValue";
            this.cmbFilterValue.Size = new System.Drawing.Size(166, 23);
            this.cmbFilterValue.TabIndex = 1;
            this.cmbFilterValue.SelectedIndexChanged += new System.EventHandler(this.cmbFilterValue_SelectedIndexChanged);
            // 
            // cmbFilter
            // 
            this.cmbFilter.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cmbFilter.BackColor = System.Drawing.Color.AliceBlue;
            this.cmbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFilter.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbFilter.Items.AddRange(new object[] {
            "referencing step",
            "referencing object",
            "using workflow operation"});
            this.cmbFilter.Location = new System.Drawing.Point(2, 0);
            this.cmbFilter.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.cmbFilter.Name = "cmbFilter";
            this.cmbFilter.Size = new System.Drawing.Size(201, 23);
            this.cmbFilter.TabIndex = 2;
            this.cmbFilter.SelectedIndexChanged += new System.EventHandler(this.cmbFilter_SelectedIndexChanged);
            // 
            // lblWFFindLines
            // 
            this.lblWFFindLines.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblWFFindLines.AutoSize = true;
            this.lblWFFindLines.Location = new System.Drawing.Point(0, 39);
            this.lblWFFindLines.Margin = new System.Windows.Forms.Padding(0, 0, 3, 2);
            this.lblWFFindLines.Name = "lblWFFindLines";
            this.lblWFFindLines.Size = new System.Drawing.Size(136, 15);
            this.lblWFFindLines.TabIndex = 0;
            this.lblWFFindLines.Text = "Highlight workflow lines";
            this.lblWFFindLines.Visible = false;
            // 
            // pnlContent
            // 
            this.pnlContent.ColumnCount = 2;
            this.pnlContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlContent.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlContent.Controls.Add(this.gridWorkflow, 0, 2);
            this.pnlContent.Controls.Add(this.lblWFFindLines, 0, 1);
            this.pnlContent.Controls.Add(this.lblWFFindPerform, 0, 0);
            this.pnlContent.Controls.Add(this.cmbWorkflowEvent, 1, 0);
            this.pnlContent.Controls.Add(this.pnlFind, 1, 1);
            this.pnlContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContent.Location = new System.Drawing.Point(1, 32);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.RowCount = 3;
            this.pnlContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlContent.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlContent.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlContent.Size = new System.Drawing.Size(530, 229);
            this.pnlContent.TabIndex = 12;
            // 
            // gridWorkflow
            // 
            this.gridWorkflow.AllowRowDrag = true;
            this.gridWorkflow.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gridWorkflow.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQQAAAAKAAAABAAeAAAAAQABABQAAAAEAQlPcGVyYXRpb26WAAAAAQABABYAAAAEAQtEZXNjcmlwd" +
                "GlvbpYAAAABAAEACwAAAAQBABgAAAABAAEA");
            this.pnlContent.SetColumnSpan(this.gridWorkflow, 2);
            this.gridWorkflow.ExtendedColumn = 2;
            this.gridWorkflow.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.gridWorkflow.Location = new System.Drawing.Point(0, 62);
            this.gridWorkflow.Margin = new System.Windows.Forms.Padding(0);
            this.gridWorkflow.Name = "gridWorkflow";
            this.gridWorkflow.ShowVerticalGridLines = false;
            this.gridWorkflow.Size = new System.Drawing.Size(530, 167);
            this.gridWorkflow.TabIndex = 11;
            this.gridWorkflow.Text = "workflowGrid1";
            this.gridWorkflow.TotalRows = 0;
            this.gridWorkflow.SelectionChanged += new System.EventHandler(this.gridWorkflow_SelectionChanged);
            this.gridWorkflow.BeforeRowPositionChange += new TelleRa.DotNet.Controls.InfoGrid.RowPositionChangeHandler(this.gridWorkflow_BeforeRowPositionChange);
            this.gridWorkflow.DoubleClick += new System.EventHandler(this.gridWorkflow_DoubleClick);
            this.gridWorkflow.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridWorkflow_MouseUp);
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(0, 6);
            this.label2.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(136, 15);
            this.label2.TabIndex = 0;
            this.label2.Text = "Highlight workflow lines";
            // 
            // WorkflowControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pnlContent);
            this.Controls.Add(this.workflowToolbar);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "WorkflowControl";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.Size = new System.Drawing.Size(532, 262);
            this.workflowToolbar.ResumeLayout(false);
            this.workflowToolbar.PerformLayout();
            this.pnlFind.ResumeLayout(false);
            this.pnlFind.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip workflowToolbar;
        private System.Windows.Forms.ToolStripDropDownButton cmdAdd;
        private System.Windows.Forms.ToolStripButton cmdUndo;
        private System.Windows.Forms.ToolStripButton cmdRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton cmdCut;
        private System.Windows.Forms.ToolStripButton cmdCopy;
        private System.Windows.Forms.ToolStripButton cmdPaste;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton cmdEdit;
        private System.Windows.Forms.ToolStripButton cmdDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton cmdComment;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton cmdFind;
        private System.Windows.Forms.ToolStripButton cmdDisable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;

        /// <summary>
        /// Shared by the Add button's drop-down and the grid's right-click menu; created in the
        /// constructor, not in InitializeComponent.
        /// </summary>
        private ContextMenuStrip functionMenu;

        private MFComboBox cmbWorkflowEvent;
        private System.Windows.Forms.Label lblWFFindPerform;
        private System.Windows.Forms.TableLayoutPanel pnlFind;
        private System.Windows.Forms.Label lblWFFindSeparator;
        private MFComboBox cmbFilterValue;
        private System.Windows.Forms.Label lblWFFindLines;
        private MFComboBox cmbFilter;
        private WorkflowGrid gridWorkflow;
        private System.Windows.Forms.TableLayoutPanel pnlContent;
        private System.Windows.Forms.Label label2;
        #endregion
    }
}
