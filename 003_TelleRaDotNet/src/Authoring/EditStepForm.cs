/*
 * Edits one LibraryStep of the task held by a TaskDesigner: its prompt, input type and mechanism,
 * attributes, sync choice and name, plus its workflow through an embedded WorkflowControl. The
 * constructor rejects a step from another task or one already open in another instance, and for
 * existing steps it takes a byte snapshot of the task. Load expands or collapses the tab area,
 * binds the workflow control and copies the step's values into the controls through RefreshScreen.
 * Changing the input type refills the mechanism and format combos, and EnableControls decides
 * which fields apply to the current type and mechanism. RealizeStepData writes the controls back
 * into the step before every workflow change and on OK, where the attributes are then validated.
 * Cancel either marks a new step deleted or restores the snapshot, and the step stays registered
 * in a static list from Load until FormClosing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Database;
using TelleRa.Database;
using TelleRa.AppRuntime;
using TelleRa.Help;

namespace TelleRa.DotNet.Authoring
{
    /// <summary>
    /// A dialog for editing the basic-related store for a LibraryStep.
    /// </summary>
    public partial class EditStepForm : Form
    {
        /// <summary>
        /// Steps open in any instance of this dialog. The constructor throws when the step is
        /// already listed, Load adds it and FormClosing removes it, so a step already loaded in one
        /// dialog cannot be opened in another.
        /// </summary>
        static List<LibraryStep> currentlyEditing = new List<LibraryStep>();
        /// <summary>
        /// True when the caller created the step for this dialog. In that case no snapshot is
        /// taken, Cancel marks the step deleted, the step name may be regenerated from the prompt,
        /// and the grid definition dialog opens even if a grid already exists.
        /// </summary>
        bool newStepCreated;
        TaskDesigner task;
        /// <summary>
        /// Serialized task, taken in the constructor only for existing steps, so it stays null for
        /// new ones; Cancel compares it with the current bytes and restores it when they differ.
        /// </summary>
        byte[] savedTask;
        /// <summary>
        /// quickAdd keeps the tab area collapsed on Load. inRefresh is true only while
        /// RefreshScreen selects the input type, so the combo handlers skip their blocks that force
        /// mechanisms or open definition dialogs. filter records that a workflow filter was
        /// requested.
        /// </summary>
        bool quickAdd, inRefresh, filter;
        /// <summary>
        /// Stored only when filter is true, and applied in Load only if the step already has
        /// workflow lines.
        /// </summary>
        TelleRa.DotNet.Controls.WorkflowControlFilterType filterType;
        string filterTarget;
        LibraryStep step;
        /// <summary>
        /// Workflow line requested before the form was visible; a line number of -1 means none is
        /// pending, and Shown consumes it once unless a filter is active.
        /// </summary>
        WorkflowEventType selectOnShowEvent;
        int selectOnShowLineNumber = -1;
        /// <summary>
        /// Mechanism seen on the previous mechanism change, so that leaving External_CSV can reset
        /// the sync choice.
        /// </summary>
        ResultInputMechanism LastInputMechanism;
        /// <summary>
        /// Replaced in the constructor by the designer's MinimumSize, so with the shown designer
        /// values minWidth becomes 538 and minHeight 432; btnMore_Click reapplies them when
        /// expanding.
        /// </summary>
        int minWidth = 300;
        int minHeight = 400;
        /// <summary>
        /// Client height of the expanded form. OnResize updates it, the MF_EDITSTEP_MORESIZE
        /// setting loads and saves it, and btnMore_Click uses it to restore the expanded height.
        /// </summary>
        int lastFullHeight = 400;

        /// <summary>
        /// Both checks run before InitializeComponent, so a step from another task, or one already
        /// open, raises a plain Exception before any controls are created. The filter arguments are
        /// kept only when Filter is true.
        /// </summary>
        public EditStepForm(TaskDesigner Task, LibraryStep Step, bool NewStepCreated, bool ForQuickAdd, bool Filter, WorkflowControlFilterType FilterType, string FilterTargetID)
        {
            // The step's grandparent must be the task that the designer holds.
            if (Step.Parent.Parent != Task.Task)
            {
                throw new Exception("The step specified to edit is not part of this app.");
            }
            if (EditStepForm.currentlyEditing.Contains(Step))
            {
                throw new Exception("The step \"" + Step.StepName + "\" is currently being edited already.");
            }

            // Initialize this form
            InitializeComponent();

            // Save current minimum size since we are going to change it often
            minWidth = this.MinimumSize.Width;
            minHeight = this.MinimumSize.Height;
            
            // Store some information
            newStepCreated = NewStepCreated;

            // Populate the input type combo (the null and path types are filtered out)
            EnumDescription<TelleRa.AppRuntime.ResultType>.PopulateEnumToCombo(cbInputType,
                new TelleRa.AppRuntime.ResultType[] { TelleRa.AppRuntime.ResultType.Null, TelleRa.AppRuntime.ResultType.Path });
            // The mechanism combo starts with every value; the input type change handler later
            // replaces these with the subset that GetValidInputMechanisms allows for the selected
            // type.
            EnumDescription<TelleRa.AppRuntime.ResultInputMechanism>.PopulateEnumToCombo(cbInputMech);

            // Set members
            this.task = Task;

            // Save the task definition in case the user cancels
            if (!newStepCreated)
            {
                // A new step needs no snapshot because Cancel undoes it with MarkAsDeleted instead
                // of a restore.
                savedTask = task.Task.SaveToBytes();
            }
            this.step = Step;
            this.quickAdd = ForQuickAdd;

            // Save filter criteria if provided
            if (Filter)
            {
                this.filter = true;
                this.filterType = FilterType;
                this.filterTarget = FilterTargetID;
            }
        }

        /// <summary>
        /// Returns a list of default format strings for the given input type.
        /// </summary>
        /// <param name="InputType"></param>
        /// <returns></returns>
        public static List<ListEntry<string>> GetDefaultFormats(ResultType InputType)
        {
            // Each entry pairs a label, showing a sample rendered now in the current culture, with
            // the format string stored in the step's Format attribute; an empty value stands for
            // the system default. In en-US the Integer entry reads "General Number (1,234)" with
            // the value "#,##0". Types with no case, such as String, get an empty list, which
            // leaves the format combo empty.
            List<ListEntry<string>> defaults = new List<ListEntry<string>>();
            switch (InputType)
            {
                case ResultType.Currency:
                    defaults.Add(new ListEntry<string>("General Currency (" + (1234.56).ToString("c") + ")", "c"));
                    break;
                case ResultType.Integer:
                    defaults.Add(new ListEntry<string>("System Default (" + Convert.ToInt64(1234).ToString() + ")", ""));
                    defaults.Add(new ListEntry<string>("General Number (" + (1234).ToString("#,##0") + ")", "#,##0"));                    
                    break;
                case ResultType.Double:
                    defaults.Add(new ListEntry<string>("System Default (" + (1234.56).ToString() + ")", ""));
                    defaults.Add(new ListEntry<string>("General Number (" + (1234.56).ToString("#,##0.######") + ")", "#,##0.######"));
                    defaults.Add(new ListEntry<string>("Scientific Notation (" + (1234.56).ToString("e") + ")", "e"));
                    defaults.Add(new ListEntry<string>("Percent (" + (0.1234).ToString("0%") + ")", "0%"));
                    break;
                case ResultType.DateTime:
                    // The date samples are built from the current moment, so the labels differ
                    // each time the list is built.
                    DateTime d = DateTime.Now;
                    defaults.Add(new ListEntry<string>("General Date (" + d.ToString("g") + ")", "g"));
                    defaults.Add(new ListEntry<string>("Short Date (" + d.ToString("d") + ")", "d"));
                    defaults.Add(new ListEntry<string>("Long Date (" + d.ToString("D") + ")", "D"));
                    defaults.Add(new ListEntry<string>("Short Time (" + d.ToString("t") + ")", "t"));
                    defaults.Add(new ListEntry<string>("Long Time (" + d.ToString("T") + ")", "T"));
                    defaults.Add(new ListEntry<string>("Full (" + d.ToString("f") + ")", "f"));
                    break;
            }
            return defaults;
        }

        /// <summary>
        /// Lists the mechanisms offered for an input type, in the order they appear in the
        /// mechanism combo. Types without a case return an empty list, and EnableControls then
        /// disables the combo. For example, Photo yields Camera and FileAttachment, while
        /// DataImport yields only External_CSV.
        /// </summary>
        public static List<ResultInputMechanism> GetValidInputMechanisms(ResultType InputType)
        {
            List<ResultInputMechanism> lst = new List<ResultInputMechanism>();
            switch (InputType)
            {
                case ResultType.String:
                    lst.Add(ResultInputMechanism.Password);
                    lst.Add(ResultInputMechanism.NotSpecified);
                    lst.Add(ResultInputMechanism.MultilineTextBox);
                    lst.Add(ResultInputMechanism.ComboBox);
                    lst.Add(ResultInputMechanism.ComboList);
                    lst.Add(ResultInputMechanism.TextBox);
                    break;
                case ResultType.Integer:
                    lst.Add(ResultInputMechanism.TextBox);
                    lst.Add(ResultInputMechanism.NotSpecified);
                    lst.Add(ResultInputMechanism.ComboBox);
                    lst.Add(ResultInputMechanism.ComboList);
                    lst.Add(ResultInputMechanism.External_XML);
                    break;
                case ResultType.Double:
                case ResultType.Currency:
                    lst.Add(ResultInputMechanism.TextBox);
                    lst.Add(ResultInputMechanism.NotSpecified);
                    lst.Add(ResultInputMechanism.ComboBox);
                    lst.Add(ResultInputMechanism.ComboList);
                    break;
                case ResultType.DateTime:
                    lst.Add(ResultInputMechanism.Calendar);
                    lst.Add(ResultInputMechanism.NotSpecified);
                    lst.Add(ResultInputMechanism.ComboBox);
                    lst.Add(ResultInputMechanism.ComboList);
                    break;
                case ResultType.DigitalSignature:
                    lst.Add(ResultInputMechanism.DigitalSignatureCapture);
                    break;
                case ResultType.Photo:
                    lst.Add(ResultInputMechanism.Camera);
                    lst.Add(ResultInputMechanism.FileAttachment);
                    break;
                case ResultType.File:
                    lst.Add(ResultInputMechanism.FileAttachment);
                    break;
                case ResultType.Drawing:
                    lst.Add(ResultInputMechanism.FileAttachment);
                    lst.Add(ResultInputMechanism.SketchPad);
                    break;
                case ResultType.Sound:
                    lst.Add(ResultInputMechanism.FileAttachment);
                    lst.Add(ResultInputMechanism.AudioRecorder);
                    break;
                case ResultType.Video:
                    lst.Add(ResultInputMechanism.VideoRecorder);
                    break;
                case ResultType.Barcode:
                    lst.Add(ResultInputMechanism.BarcodeReader);
                    break;
                case ResultType.GPSCoordinate:
                    lst.Add(ResultInputMechanism.GPSReceiver);
                    lst.Add(ResultInputMechanism.MapPicker);
                    break;
                case ResultType.MultiValueGrid:
                    lst.Add(ResultInputMechanism.Grid);
                    break;
                case ResultType.DataImport:
                    lst.Add(ResultInputMechanism.External_CSV);
                    break;
            }
            return lst;
        }

        /// <summary>
        /// Runs after FormClosing. It detaches the handler added in Load and unbinds the workflow
        /// control.
        /// </summary>
        private void EditStepForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            workflow.BeforeWorkflowChange -= new EventHandler(workflow_BeforeWorkflowChange);
            workflow.Unbind();
        }

        /// <summary>
        /// Work happens in a fixed order: the tab area is collapsed or expanded, the workflow
        /// control is bound and filtered, the controls are filled from the step, and then the saved
        /// size and position are applied.
        /// </summary>
        private void EditStepForm_Load(object sender, EventArgs e)
        {
            // Initialize 
            Cursor.Current = Cursors.WaitCursor;

            // Show or hide the workflow panel based on whether the workflow has steps

            if (!quickAdd && (step.LibraryWorkflow.Count > 0 || Utility.AppSettings.GetSetting<bool>("STEPOPEN", false)))
            {
                // The "OPEN" sender skips the collapse branch of btnMore_Click, so the form always
                // expands and shows the workflow tab. Otherwise a null sender is passed, which
                // collapses the form when it is taller than the basics panel.
                btnMore_Click("OPEN", null);
                flatTabs.SelectedTab = flatTabs.TabPages[1];
                flatTabs.Visible = true;
            }
            else
                btnMore_Click(null, new System.EventArgs());

            // Subscribing before Bind means that any workflow edit first pushes the pending
            // control values into the step through RealizeStepData.
            workflow.BeforeWorkflowChange += new EventHandler(workflow_BeforeWorkflowChange);
            workflow.Bind(task, step.StepName);

            // A filter is applied only when one was requested and the step has workflow lines.
            if (filter && step.LibraryWorkflow.Count > 0)
            {
                workflow.SetFilter(filterType, filterTarget);
            }

            // Copies the step's values into the controls once the workflow control is bound.
            RefreshScreen();

            // Retrieve the last size and location of the form from the database and apply them to the form
            FormUI.RetrieveFormSettings(task.Task.DBConnection.UserLogin, this);

            // Save the y-size of the full-sized editor
            lastFullHeight = Utility.AppSettings.GetSetting<int>("MF_EDITSTEP_MORESIZE", minHeight);

            // The window state is reset to Normal after the stored settings are applied.
            WindowState = FormWindowState.Normal;

            // Remember this step being edited
            EditStepForm.currentlyEditing.Add(step);

            // Restores the cursor that was set at the start of Load.
            Cursor.Current = Cursors.Default;
            
        }

        /// <summary>
        /// Size and position are stored only while the tab area is visible, so the saved settings
        /// describe the expanded form; lastFullHeight is saved in every case. A lost database
        /// connection is reconnected first, and any failure is reported without cancelling the
        /// close.
        /// </summary>
        void EditStepForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save the last "uncollapsed" form positions to the database
            if (flatTabs.Visible)
            {
                if (!task.Task.DBConnection.Connected)
                {
                    TelleRa.DotNet.Database.DBConnection conn;
                    // Reconnect to database
                    try
                    {
                        // The connection object is locked during Reconnect, so other code that
                        // locks on the same object waits; conn only holds the locked reference.
                        lock (conn = task.Task.DBConnection)
                        {
                            task.Task.DBConnection.Reconnect();
                        }
                    }
                    catch (Exception E)
                    {
                        Err.ShowError(this, "The connection to the database was severed and could not be reconnected.  Error: " + E.Message);
                    }
                }
                // Save UI layout
                this.WindowState = FormWindowState.Normal;
                try
                {
                    // A failure here only skips saving the layout; the message is shown and
                    // closing continues.
                    FormUI.SaveFormSettings(task.Task.DBConnection.UserLogin, this);
                }
                catch (Exception)
                {
                    Err.ShowError(this, "The user could not be retrieved from the database connection.  The form settings (size and position) will not be saved.");
                }
            }
            // Save the last collapsed or expanded size
            Utility.AppSettings.SetSetting("MF_EDITSTEP_MORESIZE", lastFullHeight);

            // Remove note that we are editing this step
            try
            {
                // Removing a step that is not in the list leaves the list unchanged.
                EditStepForm.currentlyEditing.Remove(step);
            }
            catch
            {
                // It's not a big deal. Prevents overstay in the currently editing
                // cache, anyway.
            }

        }

        /// <summary>
        /// A new step gets focus in the prompt box, and an existing step gets focus in the workflow
        /// control when that control is expanded. The list or grid definition dialog then opens if
        /// the chosen mechanism needs one, and a pending workflow line is selected.
        /// </summary>
        private void EditStepForm_Shown(object sender, EventArgs e)
        {
            // Stick the cursor in the prompt if this is new
            if (step.IsNew)
            {
                this.ActiveControl = txtPrompt;
                txtPrompt.Focus();
            }
            else
            {
                if (flatTabs.Visible && workflow.Visible)
                {
                    this.ActiveControl = workflow;
                    workflow.Focus();
                }
            }

            // Force a definition of the list if one has not already been defined.
            if (step.Attributes.ListDefinition == null && btnDefineList.Enabled)
            {
                // btnDefineList is enabled only for ComboBox or ComboList on scalar types, so the
                // list dialog opens automatically only when such a step has no list yet.
                btnDefineList_Click(null, new EventArgs());
            }

            // For a newly created grid step, the grid dialog opens even when a definition already
            // exists.
            if (CurrentInputMechanism == ResultInputMechanism.Grid)
            {
                if (step.Attributes.GridDefinition == null || newStepCreated)
                {
                    if (btnDefineGrid.Enabled)
                    {
                        btnDefineGrid_Click(null, new EventArgs());
                    }
                }
            }

            // The pending line is reset to -1 after selection so it is applied only once; while a
            // filter is active it is left untouched.
            if (!filter && selectOnShowLineNumber >= 0)
            {
                workflow.SelectWorkflowLine(this.selectOnShowEvent, this.selectOnShowLineNumber);
                selectOnShowLineNumber = -1;
            }

        }

        void EditStepForm_Paint(object sender, PaintEventArgs e)
        {
            // Draws the shared form background through FormUI.
            FormUI.DrawBackground(this, e.Graphics);
        }

        /// <summary>
        /// Records the client height as lastFullHeight only while the form is expanded. Collapsing
        /// hides flatTabs before shrinking, so the collapsed height is never stored. The check
        /// compares the outer Height with minHeight, while the value stored is the client height.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Ignore resizes that take place when we are collapsing the form
            if (flatTabs.Visible && this.Height >= minHeight)
            {
                this.lastFullHeight = this.ClientSize.Height;
            }
        }

        /// <summary>
        /// Sets the caption and copies the step into the controls. For a step "Age" with no prompt
        /// in a task named "Survey", the caption reads New Step "Age" - Survey. It ends with
        /// RefreshListLabel and EnableControls, which both depend on the input type selected here.
        /// </summary>
        private void RefreshScreen()
        {
            // Set the caption
            string caption = "Step \"" + step.StepName + "\" - ";
            if (step.DefaultPrompt == null || step.DefaultPrompt.Length == 0)
                caption = "New " + caption;
            caption += this.step.Parent.Parent.Name;
            this.Text = caption;

            txtPrompt.Text = step.DefaultPrompt;
            if (step.IsNew)
            {
                // If this is a new step, then the user needs to type in the
                // prompt, so preselect all of the text in the prompt.
                txtPrompt.SelectAll();
            }

            // Null attributes are shown as empty text.
            textDefaultValue.Text = step.Attributes.DefaultValue == null ? "" : step.Attributes.DefaultValue.ToString();
            txtMinLength.Text = step.Attributes.MinimumValue == null ? "" : step.Attributes.MinimumValue.ToString();
            txtMaxLength.Text = step.Attributes.MaximumValue == null ? "" : step.Attributes.MaximumValue.ToString();
            txtStepName.Text = step.StepName;

            // The combo index and the SyncType value are cast to each other here and in
            // RealizeStepData, so the three combo items must stay in the enum's order.
            cmbSyncResults.SelectedIndex = (int)step.SyncType;

            // These six types are the same set for which EnableControls enables the web checkbox;
            // for any other type the checkbox is forced off.
            if (step.InputType == ResultType.String
                || step.InputType == ResultType.Integer
                || step.InputType == ResultType.Double
                || step.InputType == ResultType.DateTime
                || step.InputType == ResultType.Barcode
                || step.InputType == ResultType.Currency)
            {
                chkAllowWeb.Enabled = true;
                chkAllowWeb.Checked = step.Attributes.AllowSetFromWeb;
            }
            else
            {
                chkAllowWeb.Enabled = false;
                chkAllowWeb.Checked = false;
            }

            // While inRefresh is set, the combo handlers keep the step's stored mechanism instead
            // of forcing Calendar or TextBox, and they do not open the definition dialogs.
            inRefresh = true;
            EnumDescription<ResultType>.SelectEnumValueOnCombo(cbInputType, step.InputType, true);
            inRefresh = false;

            RefreshListLabel();

            this.EnableControls();

        }

        /// <summary>
        /// Builds the short summary beside the Define buttons from the step's list or grid
        /// definition. Any exception thrown while describing the definition produces the
        /// invalid-list message.
        /// </summary>
        private void RefreshListLabel()
        {
            try
            {
                // Grid steps describe their grid; all other types describe their pick list.
                if (this.CurrentInputType != ResultType.MultiValueGrid)
                {
                    ListDefinition listDefintion = step.Attributes.ListDefinition;
                    if (listDefintion == null)
                    {
                        lblList.Text = "No list defined";
                    }
                    else if (listDefintion.ListType == ListType.Dynamic)
                    {
                        // The table's display name comes from the database connection; a
                        // "(filtered)" suffix marks a list with at least one filter.
                        lblList.Text = step.Parent.Parent.DBConnection.GetObjectInfo(listDefintion.TableName, false).DisplayName + " list";
                        if (listDefintion.FilterCount > 0)
                        {
                            lblList.Text += " (filtered)";
                        }
                    }
                    else if (listDefintion.ListType == ListType.CustomQuery)
                    {
                        lblList.Text = "Custom list query";
                    }
                    else if (listDefintion.ListType == ListType.Static)
                    {
                        // Shows at most the first four display names, so a five-entry list A to E
                        // reads "A,B,C,D..." and a two-entry list reads "A,B".
                        lblList.Text = listDefintion.GetDisplayName(0);
                        if (listDefintion.Count > 1) lblList.Text += "," + listDefintion.GetDisplayName(1);
                        if (listDefintion.Count > 2) lblList.Text += "," + listDefintion.GetDisplayName(2);
                        if (listDefintion.Count > 3) lblList.Text += "," + listDefintion.GetDisplayName(3);
                        if (listDefintion.Count > 4) lblList.Text += "...";
                    }
                    else if (listDefintion.ListType == TelleRa.Database.ListType.Grid)
                    {
                        lblList.Text = "List from \"" + listDefintion.GridStepName + "\" grid step";
                    }
                    else
                        lblList.Text = "Invalid list.";
                }
                else
                {
                    // One column reads "Grid defined (1 column)", and three read "Grid defined (3
                    // columns)".
                    GridDefinition gridDefintion = step.Attributes.GridDefinition;
                    if (gridDefintion == null)
                        lblList.Text = "No grid defined";
                    else
                        lblList.Text = "Grid defined (" + gridDefintion.Count + " column" + (gridDefintion.Count == 1 ? "" : "s") + ")";
                }
            }
            catch
            {
                lblList.Text = "Invalid list.  It may refer to missing objects.";
            }

        }

        /// <summary>
        /// Enables or disables the different user interface controls that are available on this screen.
        /// </summary>
        private void EnableControls()
        {
            // An empty mechanism list, which comes from a type that GetValidInputMechanisms does
            // not handle, disables the combo.
            cbInputMech.Enabled = (cbInputMech.Items.Count == 0 ? false : true);

            ResultType rt = this.CurrentInputType;
            ResultInputMechanism mech = this.CurrentInputMechanism;

            bool enableMinMax = false;
            bool enableDefaultValue = false;
            bool enableFormat = false;
            bool enableSync = false;
            bool enableAllowWeb = false;
            bool enableGrid = false;
            bool enableList = false;

            // The flags start false, so any type not listed here, such as DataImport, leaves every
            // optional field and both Define buttons disabled.
            switch (rt)
            {
                case ResultType.String:
                case ResultType.Integer:
                case ResultType.Double:
                case ResultType.DateTime:
                case ResultType.Currency:
                    // Min and max apply to the scalar types except DateTime, and not when values
                    // come from a list or External_XML. For example, Integer with TextBox enables
                    // them, but Integer with ComboList does not.
                    enableMinMax = true;
                    if (rt == ResultType.DateTime || (mech == ResultInputMechanism.ComboBox 
                        || mech == ResultInputMechanism.ComboList || mech == ResultInputMechanism.External_XML))
                        enableMinMax = false;

                    enableDefaultValue = true;
                    // Format applies to the numeric, currency and date types, the same types that
                    // GetDefaultFormats fills.
                    enableFormat = (rt == ResultType.Integer || rt == ResultType.Double || rt == ResultType.DateTime
                        || rt == ResultType.Currency);
                    enableSync = true;
                    enableAllowWeb = true;
                    
                    enableList = (mech == ResultInputMechanism.ComboBox || mech == ResultInputMechanism.ComboList);
                    // For String the bounds are lengths; for the other types they are values.
                    if (rt == ResultType.String)
                    {
                        labelMaxLength.Text = "&Maximum Length:";
                        labelMinLength.Text = "&Minimum Length:";
                    }
                    else
                    {
                        labelMaxLength.Text = "&Maximum Value:";
                        labelMinLength.Text = "&Minimum Value:";
                    }
                    break;
                case ResultType.MultiValueGrid:
                    enableGrid = true;
                    enableSync = true;
                    break;
                case ResultType.Barcode:
                    enableSync = true;
                    enableAllowWeb = true;
                    break;
                case ResultType.DigitalSignature:
                case ResultType.Photo:
                case ResultType.File:
                case ResultType.Video:
                case ResultType.Drawing:
                case ResultType.GPSCoordinate:
                case ResultType.Sound:
                    enableSync = true;
                    break;
            }

            // The default value box is rebuilt only when its multiline state actually changes. A
            // multiline box is half an inch tall, which is 48 pixels at 96 DPI.
            bool newMultiline = (mech == ResultInputMechanism.MultilineTextBox);
            if (newMultiline != this.textDefaultValue.Multiline)
            {
                this.textDefaultValue.ScrollBars = (newMultiline ? System.Windows.Forms.ScrollBars.Vertical : System.Windows.Forms.ScrollBars.None);
                this.textDefaultValue.Multiline = newMultiline;
                this.textDefaultValue.Height = newMultiline ? System.Convert.ToInt32(UI.CurrentDPI.Height * 0.5) : 0; // Convert.To...(0.5 inch)
                this.textDefaultValue.AcceptsReturn = newMultiline;
                
                // Pending window messages are processed before the frame and client area are
                // invalidated and repainted.
                Application.DoEvents();
                MFTextBox.InvalidateFrame(this.textDefaultValue);
                textDefaultValue.Invalidate( true );
                textDefaultValue.Refresh();
            }


            textDefaultValue.Enabled = enableDefaultValue;
            txtMaxLength.Enabled = enableMinMax;
            txtMinLength.Enabled = enableMinMax;
            cmbFormat.Enabled = enableFormat;
            chkAllowWeb.Enabled = enableAllowWeb;
            cmbSyncResults.Enabled = enableSync;

            btnDefineGrid.Enabled = enableGrid;
            btnDefineList.Enabled = enableList;
            // Define List sits in column 1 and Define Grid in column 2 of the same row. The hidden
            // button's column is made absolute with zero width and the visible button's column is
            // auto-sized, so the shown button takes the left slot.
            if (rt == ResultType.MultiValueGrid)
            {
                btnDefineGrid.Visible = true;
                btnDefineList.Visible = false;
                pnlStepInfo.ColumnStyles[2].SizeType = SizeType.AutoSize;
                pnlStepInfo.ColumnStyles[2].Width = 0.0f;
                pnlStepInfo.ColumnStyles[1].SizeType = SizeType.Absolute;
                pnlStepInfo.ColumnStyles[1].Width = 0.0f;

            }
            else
            {
                btnDefineGrid.Visible = false;
                btnDefineList.Visible = true;
                pnlStepInfo.ColumnStyles[1].SizeType = SizeType.AutoSize;
                pnlStepInfo.ColumnStyles[1].Width = 0.0f;
                pnlStepInfo.ColumnStyles[2].SizeType = SizeType.Absolute;
                pnlStepInfo.ColumnStyles[2].Width = 0.0f;
            }
        }

        /// <summary>
        /// Puts the entered step prompt and attributes into the step object.
        /// </summary>
        /// <returns></returns>
        private bool RealizeStepData()
        {
            // Returns false only when the user rejects an automatic step-name change; the step
            // then keeps its previous name, but the fields written before that point stay changed.
            // The workflow handler ignores the result, while OK stays open when it is false.
            ResultInputMechanism mech = this.CurrentInputMechanism;

            step.DefaultPrompt = txtPrompt.Text;
            // Min and max text is stored as typed even when the boxes are disabled; btnOK_Click
            // checks the values only while they are enabled.
            step.Attributes.MinimumValue = txtMinLength.Text;
            step.Attributes.MaximumValue = txtMaxLength.Text;
            if (chkAllowWeb.Enabled)
                step.Attributes.AllowSetFromWeb = chkAllowWeb.Checked;
            else
                step.Attributes.AllowSetFromWeb = false;
            step.SyncType = (ResultSyncTypes)cmbSyncResults.SelectedIndex;

            // (re)generate the step name from the prompt if this is a new step 
            try
            {
                // Runs only for a newly created step whose name box still shows the current step
                // name, meaning the user has not typed a different name. The prompt "Your Age
                // (years)" becomes "YourAgeyears", which is used only if it is 1 to 31 characters
                // long and is not already a step name in the parent. Any exception just skips the
                // rename.
                if (newStepCreated && step.IsNew && step.StepName == txtStepName.Text)
                {
                    string stepName = step.DefaultPrompt.Replace(" ", "").Replace("(", "").Replace(")", "").Trim();
                    if (stepName.Length > 0 && stepName.Length < 32 && !step.Parent.HasStepName(stepName))
                        txtStepName.Text = stepName;
                }
            }
            catch { }

            // Stores the typed text when no entry is selected, the selected entry's value
            // otherwise, and an empty string when the combo is disabled.
            if (cmbFormat.Enabled)
            {
                if (cmbFormat.SelectedIndex == -1)
                {
                    step.Attributes.Format = cmbFormat.Text;
                }
                else
                {
                    step.Attributes.Format = ((ListEntry<string>)cmbFormat.SelectedItem).Value;
                }
            }
            else
            {
                step.Attributes.Format = "";
            }

            // Clear list attributes that we don't need first, since this can impact whether we are allowed to set the attributes we need to set.
            if (mech != ResultInputMechanism.ComboList && mech != ResultInputMechanism.ComboBox && step.Attributes.ListDefinition != null)
                step.Attributes.ListDefinition = null;

            // A grid definition is dropped when the mechanism is not Grid, in the same way as the
            // list above.
            if (mech != ResultInputMechanism.Grid && step.Attributes.GridDefinition != null)
                step.Attributes.GridDefinition = null;

            // oldStepName holds the name from the text box and requestedStepName the step's
            // previous name. If the name read back after assignment differs from the typed one,
            // the step has altered it, and the user chooses whether to keep the change or return
            // to the previous name.
            string oldStepName = this.txtStepName.Text, requestedStepName = step.StepName;
            step.StepName = txtStepName.Text;

            if (oldStepName != step.StepName)
            {
                if (Err.AskQuestion(this, "The step name was automatically renamed from \"" + oldStepName + "\" to \"" + step.StepName + "\" in order to ensure it is unique.  Do you want to keep this change and continue?", MessageBoxButtons.YesNo, "TelleRa", null, null) == DialogResult.No)
                {
                    step.StepName = requestedStepName;
                    if (txtStepName.Visible)
                        txtStepName.Focus();
                    return false;
                }
                txtStepName.Text = step.StepName;
            }

            // "[NOW]" is matched regardless of case and stored in upper case, so "[now]" becomes
            // "[NOW]"; any other text is stored as typed.
            if (textDefaultValue.Text.ToUpper() == "[NOW]")
                step.Attributes.DefaultValue = "[NOW]";
            else
                step.Attributes.DefaultValue = textDefaultValue.Text;

            // Type and mechanism are written last, after any unneeded list and grid definitions
            // have been cleared.
            step.InputType = this.CurrentInputType;
            step.InputMechanism = this.CurrentInputMechanism;

            return true;
        }

        /// <summary>
        /// Falls back to String when nothing is selected or the item is not an EnumDescription of
        /// ResultType, because the cast or the Value read then throws.
        /// </summary>
        private ResultType CurrentInputType
        {
            get
            {
                try
                {
                    return ((EnumDescription<ResultType>)cbInputType.SelectedItem).Value;
                }
                catch
                {
                    return ResultType.String;
                }
            }
        }

        /// <summary>
        /// Falls back to NotSpecified when the selection cannot be read.
        /// </summary>
        private ResultInputMechanism CurrentInputMechanism
        {
            get
            {
                try
                {
                    // A null selection or an empty combo makes the Value read throw, and the catch
                    // turns that into the fallback.
                    return ((EnumDescription<ResultInputMechanism>)cbInputMech.SelectedItem).Value;
                }
                catch
                {
                    return ResultInputMechanism.NotSpecified;
                }
            }
        }

        /// <summary>
        /// Pushes unsaved control values into the step before the workflow control changes
        /// anything. The return value is ignored, so a declined rename does not stop the change.
        /// </summary>
        internal void workflow_BeforeWorkflowChange(object sender, EventArgs e)
        {
            RealizeStepData();
        }

        /// <summary>
        /// Outside a refresh, the step's mechanism is first forced to suit the new type: Calendar
        /// for DateTime, and TextBox for Integer, Double and Currency. The handler then refills the
        /// mechanism combo and selects the step's mechanism, refills the formats, and finishes with
        /// the list label and the control states.
        /// </summary>
        private void cbInputType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Update the input mechanism in case this is PickList and they changed the type to datetime, etc...            
            if (!inRefresh)
            {
                // If this is date, set to calendar no matter what the data direction is.
                if (this.CurrentInputType == ResultType.DateTime && step.InputMechanism != ResultInputMechanism.Calendar)
                    step.InputMechanism = ResultInputMechanism.Calendar;

                // If this is a number or currency, set to keyboard no matter what the data direction is.
                if (CurrentInputType == TelleRa.AppRuntime.ResultType.Currency
                    || CurrentInputType == TelleRa.AppRuntime.ResultType.Integer
                    || CurrentInputType == TelleRa.AppRuntime.ResultType.Double)
                {
                    if (step.InputMechanism != ResultInputMechanism.TextBox)
                        step.InputMechanism = ResultInputMechanism.TextBox;
                }
            }

            // Fill the input mechanism combo box based on input type
            List<ResultInputMechanism> validInputMechanisms = GetValidInputMechanisms(CurrentInputType);
            try
            {
                // EndUpdate sits in finally, so drawing resumes even if adding an item throws.
                cbInputMech.BeginUpdate();
                cbInputMech.Items.Clear();
                foreach (ResultInputMechanism mech in validInputMechanisms)
                {
                    cbInputMech.Items.Add(new EnumDescription<ResultInputMechanism>(mech));
                }
            }
            finally
            {
                cbInputMech.EndUpdate();
            }
            // Selects the step's mechanism, which may have just been forced above.
            EnumDescription<ResultInputMechanism>.SelectEnumValueOnCombo(cbInputMech, this.step.InputMechanism, true);

            // Fill Format combo box
            {
                List<ListEntry<string>> formats = GetDefaultFormats(CurrentInputType);
                // An entry is selected when its value equals the step's Format. Otherwise a
                // non-empty Format is shown as free text, such as "yyyy" on a DateTime step, and
                // an empty one selects the first entry, which is "General Date" for DateTime.
                cmbFormat.Items.Clear();
                foreach (ListEntry<string> entry in formats)
                {
                    cmbFormat.Items.Add(entry);
                    if (step.Attributes.Format == entry.Value)
                    {
                        cmbFormat.SelectedItem = entry;
                    }
                }

                if (cmbFormat.SelectedIndex == -1)
                {
                    if (step.Attributes.Format != null && step.Attributes.Format.Length > 0)
                    {
                        // Select a non-matching entry in the combo to show them their old format.
                        cmbFormat.Text = step.Attributes.Format;
                    }
                    else
                    {
                        // Attempt to select the first value in the list.
                        if (cmbFormat.Items.Count > 0) cmbFormat.SelectedIndex = 0;
                    }
                }
            }

            this.RefreshListLabel();
            this.EnableControls();
        }

        /// <summary>
        /// EnableControls runs first, so the Enabled states of the Define buttons reflect the new
        /// mechanism before the auto-open checks below use them.
        /// </summary>
        private void cbInputMech_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableControls();

            // If there is no currently defined list yet, force the definition of such a list.
            if (!inRefresh)
            {
                // Open up the list definition if necessary
                if (step.Attributes.ListDefinition == null && btnDefineList.Enabled)
                {
                    btnDefineList_Click(null, new EventArgs());
                }

				// Open up the grid definition if necessary
				if (CurrentInputMechanism == ResultInputMechanism.Grid)
				{
					// For a newly created step, the grid dialog opens even when a grid already
					// exists.
					if (step.Attributes.GridDefinition == null || newStepCreated)
					{
						if (btnDefineGrid.Enabled)
						{
							btnDefineGrid_Click(null, new EventArgs());
						}
					}
				}
			}

			// Choosing External_CSV expands a collapsed form and shows the workflow tab; a null
			// sender makes btnMore_Click expand when the form is at its collapsed height. After
			// that, the sync combo is set to index 0 (Never) for External_CSV, and to index 2
			// (Only if the step was modified) when leaving it.
			if (CurrentInputMechanism == ResultInputMechanism.External_CSV)
			{
				if (!flatTabs.Visible)
				{
					btnMore_Click(null, new System.EventArgs());
					flatTabs.SelectedTab = tabWorkflow;
				}
			}

            // Auto-set the sync type for this step to "Don't sync" on data import, if a CSV.
            if (CurrentInputMechanism == ResultInputMechanism.External_CSV)
                cmbSyncResults.SelectedIndex = 0;
            else if (LastInputMechanism == ResultInputMechanism.External_CSV)
                cmbSyncResults.SelectedIndex = 2;

            // Changed type and mechanism are written to the step immediately, even during a
            // refresh, and the workflow control is then rebound by step name.
            if (step.InputType != CurrentInputType || step.InputMechanism != CurrentInputMechanism)
            {
                step.InputType = CurrentInputType;
                step.InputMechanism = CurrentInputMechanism;
                workflow.Bind(task, step.StepName);
            }
			
			RefreshListLabel();
            // Remembered so that the next change can tell it is leaving External_CSV.
            LastInputMechanism = CurrentInputMechanism;
        }

        /// <summary>
        /// Any sender that is not a string collapses the tab area when the client area is taller
        /// than the basics panel plus padding. Otherwise a null sender, btnMore or "OPEN" expands
        /// it, and Load passes "OPEN" to force expansion. While collapsed, the form can change only
        /// its width.
        /// </summary>
        private void btnMore_Click(object sender, EventArgs e)
        {
            if (!(sender is string))
            {
                // Determine if we are collapsing or expanding
                if (ClientSize.Height > this.Padding.Vertical + pnlBasics.Height)
                {
                    // Set button caption
                    btnMore.Text = "&More >>";

                    // Hide the tab portion
                    flatTabs.Dock = DockStyle.None;
                    flatTabs.Visible = false;

                    // Change max and min heights
                    this.MinimumSize = new Size(0, 0);
                    // A MaximumSize of 0,0 means no limit. Both limits are cleared before the
                    // client height shrinks, and the height is then pinned by setting the minimum
                    // and maximum to the collapsed outer height.
                    this.MaximumSize = new Size(0, 0);
                    this.ClientSize = new Size(ClientSize.Width, pnlBasics.Height + this.Padding.Vertical);
                    this.MaximumSize = new Size(Screen.PrimaryScreen.Bounds.Width, this.Height);
                    this.MinimumSize = new Size(minWidth, this.Height);
                    return;
                }
            }
            if (sender == null || sender == btnMore || ((sender is string) && ((string)sender) == "OPEN"))
            {
                // Set button caption
                btnMore.Text = "<< &Less";

                // Change max and min heights
                this.MinimumSize = new Size(this.minWidth, this.minHeight);
                this.MaximumSize = new Size(0, 0);
                // The expanded height is lastFullHeight but never below minHeight, so a stored 300
                // becomes 432 with the designer's minimum. minHeight comes from the outer
                // MinimumSize, although here it is applied to ClientSize.
                if (this.lastFullHeight < this.minHeight)
                {
                    ClientSize = new Size(ClientSize.Width, this.minHeight);
                }
                else
                {
                    ClientSize = new Size(ClientSize.Width, this.lastFullHeight);
                }
                
                // Show workflow panel
                flatTabs.Dock = DockStyle.Fill;
                // Bringing flatTabs to the front makes it dock last, so Fill takes the space left
                // below pnlBasics, which is docked to the top.
                flatTabs.BringToFront();
                flatTabs.Visible = true;
                return;
            }
        }

        /// <summary>
        /// Opens the list editor on the current definition. On OK the new definition is stored, the
        /// label is refreshed and the attributes are validated; a validation error is only
        /// reported, and the new definition is kept. Cancel changes nothing. The wait cursor covers
        /// only the building of the editor.
        /// </summary>
        private void btnDefineList_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            using (EditListDefinitionForm frm = new EditListDefinitionForm(step.Attributes.ListDefinition, task))
            {
                Cursor.Current = Cursors.Default;
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    step.Attributes.ListDefinition = frm.ListDefinition;
                    this.RefreshListLabel();
                    try
                    {
                        step.Attributes.ValidateLibraryStepAttributes();
                    }
                    catch (Exception E2)
                    {
                        Err.ShowError(this, "Error in step \"" + step.StepName + "\": " + E2.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Applies each definition in GridChanges to the step in order, so the last successful one
        /// remains. Each failure is reported and the loop continues, and the label is refreshed
        /// whether or not the dialog was accepted.
        /// </summary>
        private void btnDefineGrid_Click(object sender, EventArgs e)
        {
            
            Cursor.Current = Cursors.WaitCursor;
            using (EditGridDefinitionForm frm = new EditGridDefinitionForm(step, task))
            {
                Cursor.Current = Cursors.Default;
                if (frm.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (GridDefinition gridChanges in frm.GridChanges)
                    {
                        try
                        {
                            step.Attributes.GridDefinition = gridChanges;
                        }
                        catch (Exception E)
                        {
                            Err.ShowError(this, "Unexpected error while applying grid changes: " + E.Message, MessageBoxIcon.Warning, "TelleRa", null, null, "&Don't tell me this again");
                        }
                    }
                }
            }
            this.RefreshListLabel();
        }

        private void flatTabs_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The workflow control is enabled only while its tab is selected.
            workflow.Enabled = (tabWorkflow == flatTabs.SelectedTab);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.txtPrompt.Text == null || this.txtPrompt.Text.Length == 0)
            {
                Err.ShowError(this, "Please enter the step prompt.");
                return;
            }
            try
            {
                if (this.txtMinLength.Enabled && this.txtMinLength.Text.Length > 0 && this.txtMaxLength.Text.Length > 0)
                {
                    if (Convert.ToDouble(txtMinLength.Text) > Convert.ToDouble(txtMaxLength.Text))
                    {
                        Err.ShowError(this, "The minimum value cannot be greater than the maximum value.");
                        return;
                    }
                }
            }
            catch
            {
                Err.ShowError(this, "Either the minimum length or maximum length isn't a valid number.  Both must be valid numbers.");
                return;
            }

            try
            {
                // Perform final save
                if (!RealizeStepData())
                    return;

                // Validate attributes
                step.Attributes.ValidateLibraryStepAttributes();

                // DialogResult is set before Close so that the caller sees OK.
                this.DialogResult = DialogResult.OK;

                // Close the form
                this.Close();
            }
            catch (Exception E2)
            {
                Err.ShowError(this, "Error saving step information: " + E2.Message);
            }
        }

        /// <summary>
        /// A new step is marked deleted. For an existing step, the task is restored from the
        /// snapshot only if its bytes differ, since any workflow change has already written the
        /// controls into the step through RealizeStepData. Errors are reported and the form closes
        /// anyway. The designer also makes this the form's CancelButton, so pressing Escape runs
        /// it.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            try
            {
                if (newStepCreated)
                {
                    step.MarkAsDeleted();
                }
                else if (!Utility.BytesEqual(savedTask, task.Task.SaveToBytes()))
                {
                    // The restored task receives the current task as its second argument and
                    // replaces task.Task.
                    task.Task = LibraryTask.RestoreFromBytes(savedTask, task.Task);
                }
            }
            catch (Exception E2)
            {
                Err.ShowError(this, "Unexpected error while leaving step editor: " + E2.Message);
            }
            this.Close();
        }

        /// <summary>
        /// Selects the line at once if the form is visible; otherwise the line is stored for Shown
        /// to apply.
        /// </summary>
        public void SelectWorkflowLine(WorkflowEventType EventType, int LineNumber)
        {
            if (this.Visible)
            {
                this.workflow.SelectWorkflowLine(EventType, LineNumber);
            }
            else
            {
                selectOnShowEvent = EventType;
                selectOnShowLineNumber = LineNumber;
            }
        }
    }
}
