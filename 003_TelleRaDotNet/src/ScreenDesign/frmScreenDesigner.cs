/*
 * Hosts a design surface for editing a task's screen layout inside a Windows Forms window,
 * together with a toolbox, a property grid, a layout navigator and a status bar. The constructor
 * requires a parent designer request interface and stores a reference to the task's current screen
 * layout for rollback. It then builds the designer services and the root form, and wires up the
 * drag lists, the property grid and the host's transaction events. Selection changes from the
 * designer's selection service flow into OnSelectionChanged, which fills the property grid and the
 * status labels, and uses GetWorkflowDetail for the workflow tooltip. The Set*Visible helpers keep
 * paired menu and toolbar check states in step with the panels, and ArrangeToolbox derives the
 * panel layout from those check states.
 */
using System;
using System.Collections;
using System.ComponentModel; 
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Workflow;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.ScreenDesign
{
	public partial class frmScreenDesigner : System.Windows.Forms.Form
	{
        /// <summary>
        /// Receives requests from this window; the constructor throws if none is supplied, so code
        /// can rely on it being non-null.
        /// </summary>
        private IScreenDesignerRequest parentDesigner;
        private TaskDesigner task;
        /// <summary>
        /// Undo and redo histories; both are created in the constructor and cleared in Dispose.
        /// </summary>
        private List<UndoEntry> undoList;
        private List<UndoEntry> redoList;
        private bool saveClose = false;
        private bool inSetup = false;
        private bool sizeActual = false;
        /// <summary>
        /// Created empty in the constructor, before any designer event can fire.
        /// </summary>
        private List<MFControl> editedComponents = null;
        /// <summary>
        /// Reference to the task's screen layout as it stood when the designer opened, taken before
        /// any designer setup runs.
        /// </summary>
        private byte[] rollbackToScreenLayout = null;
        private int maxUndoCount = 100;

        /// <summary>
        /// Created in InitializeDesignerInterfaces over serviceContainer; it is cast to
        /// DesignerHost wherever TransactionClosed is needed.
        /// </summary>
        IDesignerHost host;
        /// <summary>
        /// Root component of the design surface; when it is the only selection, the property grid
        /// shows formProperties instead.
        /// </summary>
        baseForm form;
        /// <summary>
        /// Wraps the root form so the property grid edits the proxy rather than the form object
        /// itself.
        /// </summary>
        FormPropertiesProxy formProperties;
        /// <summary>
        /// Supplies the view control that is docked into pnlViewHost.
        /// </summary>
        IRootDesigner rootDesigner;
        ServiceContainer serviceContainer;
        MenuCommandService menuService;
        UIService uiService;
        ToolboxService toolboxService;
        /// <summary>
        /// Created in the constructor with its ControlDropped handler, then unhooked and disposed
        /// in Dispose.
        /// </summary>
        frmDragControl dragControl = null;

        /// <summary>
        /// Its tooltip on lblWorkflow carries the multi-line text built by GetWorkflowDetail for
        /// the current single selection.
        /// </summary>
        private System.Windows.Forms.ToolTip workflowSummary = new System.Windows.Forms.ToolTip();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmdSaveClose;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripMenuItem cmdExit;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmdUndo;
        private System.Windows.Forms.ToolStripMenuItem cmdRedo;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripMenuItem cmdCut;
        private System.Windows.Forms.ToolStripMenuItem cmdCopy;
        private System.Windows.Forms.ToolStripMenuItem cmdPaste;
        private System.Windows.Forms.ToolStripMenuItem cmdDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem cmdSelectAll;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmdToolbox;
        private System.Windows.Forms.ToolStripMenuItem cmdProperties;
        private System.Windows.Forms.ToolStripMenuItem formatToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmdBringToFront;
        private System.Windows.Forms.ToolStripMenuItem cmdSendToBack;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator24;
        private System.Windows.Forms.ToolStripMenuItem cmdGroupItems2;
        private System.Windows.Forms.ToolStripMenuItem cmdUngroupItems2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem menuAlign;
        private System.Windows.Forms.ToolStripMenuItem cmdAlignLefts;
        private System.Windows.Forms.ToolStripMenuItem cmdAlignRights;
        private System.Windows.Forms.ToolStripMenuItem cmdAlignTops;
        private System.Windows.Forms.ToolStripMenuItem cmdAlignBottoms;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripMenuItem cmdMakeSameWidth;
        private System.Windows.Forms.ToolStripMenuItem cmdMakeSameHeight;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator11;
        private System.Windows.Forms.ToolStripMenuItem cmdDistributeVertically;
        private System.Windows.Forms.ToolStripMenuItem cmdDistributeHorizontally;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem cmdTabOrder;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem menuResize;
        private System.Windows.Forms.ToolStripMenuItem cmdNoResize;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem cmdResizeWidth;
        private System.Windows.Forms.ToolStripMenuItem cmdRightJustify;
        private System.Windows.Forms.ToolStripMenuItem layoutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmdNewLayout;
        private System.Windows.Forms.ToolStripMenuItem cmdEditLayoutDetails;
        private System.Windows.Forms.ToolStripMenuItem cmdDuplicate;
        private System.Windows.Forms.ToolStripMenuItem cmdDeleteLayout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator21;
        private System.Windows.Forms.ToolStripMenuItem cmdImportLayout;
        private System.Windows.Forms.ToolStripMenuItem cmdViewLayoutStatistics;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator22;
        private System.Windows.Forms.ToolStripMenuItem cmdClearLayout;
        private System.Windows.Forms.ToolStripMenuItem cmdGenerateLayout;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator23;
        private System.Windows.Forms.ToolStripMenuItem cmdAddPage;
        private System.Windows.Forms.ToolStripMenuItem cmdDeletePage;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmdHelp;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator19;
        private System.Windows.Forms.ToolStripMenuItem cmdWeb;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator20;
        private System.Windows.Forms.ToolStripMenuItem cmdAbout;
        private System.Windows.Forms.ToolStrip toolbar;
        private System.Windows.Forms.ToolStripButton cmdSaveClose2;
        private System.Windows.Forms.ToolStripButton cmdSave;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator15;
        private System.Windows.Forms.ToolStripButton cmdCut2;
        private System.Windows.Forms.ToolStripButton cmdCopy2;
        private System.Windows.Forms.ToolStripButton cmdPaste3;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripButton cmdUndo2;
        private System.Windows.Forms.ToolStripButton cmdRedo2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
        private System.Windows.Forms.ToolStripButton cmdToolbox2;
        private System.Windows.Forms.ToolStrip toolbarTabs;
        private System.Windows.Forms.ToolStripButton cmdTabOrder2;
        private System.Windows.Forms.Panel pnlViewHost;
        private System.Windows.Forms.Panel pnlToolArea;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox chkSortUnused;
        private TelleRa.DotNet.Controls.MFSplitter splitter2;
        private System.Windows.Forms.PropertyGrid propertyGrid;
        private TelleRa.DotNet.Controls.MFComboBox cmbJumpStep;
        private TelleRa.DotNet.Controls.MFSplitter splitter1;
        private LayoutNavigator layoutNavigator;
        private TelleRa.DotNet.Controls.MFSplitter splitterNavigator;
        private System.Windows.Forms.ToolStripButton cmdLayoutNavigator2;
        private System.Windows.Forms.ToolStripMenuItem cmdLayoutNavigator;
        private System.Windows.Forms.ToolStripMenuItem cmdEditPage;
        private System.Windows.Forms.ContextMenuStrip unusedStepsContext;
        private System.Windows.Forms.ToolStripMenuItem cmdEditStep2;
        private System.Windows.Forms.ContextMenuStrip contextMenuDesigner;
        private System.Windows.Forms.ToolStripMenuItem cmdEditStep;
        private System.Windows.Forms.ToolStripMenuItem cmdSelectGroup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem cmdBringToFront2;
        private System.Windows.Forms.ToolStripMenuItem cmdSendToBack2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem cmdGroupItems;
        private System.Windows.Forms.ToolStripMenuItem cmdUngroupItems;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator25;
        private System.Windows.Forms.ToolStripMenuItem cmdCopy3;
        private System.Windows.Forms.ToolStripMenuItem cmdPaste2;
        private System.Windows.Forms.ToolStripMenuItem cmdPasteStyle;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem menuResize2;
        private System.Windows.Forms.ToolStripMenuItem cmdNoResize2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem cmdResizeWidth2;
        private System.Windows.Forms.ToolStripMenuItem cmdRightJustify2;
        private System.Windows.Forms.Panel pnlStatusBar;
        private TelleRa.DotNet.Controls.CustomLabel lblFileSize;
        private TelleRa.DotNet.Controls.CustomLabel lblWorkflow;
        private TelleRa.DotNet.Controls.CustomLabel lblSize;
        private TelleRa.DotNet.Controls.CustomLabel lblSelection;
        private DragListBox lstSteps;
        private DragListBox lstNewSteps;
        private DragListBox lstToolbox;
        private TelleRa.DotNet.Controls.SearchBar searchUnusedSteps;
        private System.Windows.Forms.ToolStripMenuItem cmdSelectNotOnPage;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripDropDownButton cmdSelectedTheme;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator26;
        private System.Windows.Forms.ToolStripMenuItem themeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem cmdThemeManager;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator27;
        private System.Windows.Forms.ToolStripMenuItem cmdSaveStyle;
        private System.Windows.Forms.ToolStripMenuItem cmdApplyStyle;
        private System.Windows.Forms.ToolStripMenuItem cmdApplyPageStyle;
        private System.Windows.Forms.ToolStripMenuItem cmdSelectedTheme2;
        private System.Windows.Forms.ToolStripMenuItem cmdSelectedThemeMenu;
        private System.Windows.Forms.ToolStripMenuItem cmdApplyTheme;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator28;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator29;
        private StylesGrid gridStyles;
        private System.Windows.Forms.ToolStripButton cmdProperties2;
        private System.Windows.Forms.ToolStripDropDownButton cmdPropertiesOptions;
        private System.Windows.Forms.ToolStripMenuItem cmdPropOptionAlphaSort;
        private System.Windows.Forms.ToolStripMenuItem cmdPropOptionGrouped;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem cmdPropOptionShowHelp;
        private System.Windows.Forms.TableLayoutPanel pnlProperties;
        private System.Windows.Forms.ToolStripMenuItem cmdTranslate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
        private TelleRa.DotNet.Controls.FlatTabs flatTabToolbox;
        private System.Windows.Forms.TabPage tabSteps;
        private System.Windows.Forms.TabPage tabNewSteps;
        private System.Windows.Forms.TabPage tabControls;
        private System.Windows.Forms.TabPage tabStyles;
        private TelleRa.DotNet.Controls.MFButton btnSaveStyle;
        private TelleRa.DotNet.Controls.CustomLabel lblNone;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator30;
        private System.Windows.Forms.ToolStripMenuItem cmdCenterOnForm;

		/// <summary>
		/// Construction order matters: the generated controls must exist before the designer
		/// services use pnlViewHost and lstSteps, and host must exist before its TransactionClosed
		/// event is hooked.
		/// </summary>
		public frmScreenDesigner(TaskDesigner TaskDesigner, IScreenDesignerRequest ParentDesigner) : base()
		{
			InitializeComponent();

            // The null check comes after InitializeComponent but before any field is assigned, so
            // a missing interface leaves the task untouched.
            if (ParentDesigner == null)
            {
                throw new Exception("The parent app designer screen designer request interface must be specified an implemented.");
            }

            task = TaskDesigner;
            parentDesigner = ParentDesigner;
            // Captured before InitializeDesignerInterfaces runs, so it reflects the layout from
            // before anything the designer does.
            rollbackToScreenLayout = task.Task.ScreenLayout;

            // Creates host, so it must come before the TransactionClosed subscription below.
            InitializeDesignerInterfaces();

            toolbarTabs.Visible = false;            
            this.Text = "TelleRa Screen Designer - " + task.Task.Name;

            // the drag/drop thing
            dragControl = new frmDragControl();
            // All three drag lists share one BeginDrag handler, and drops come back through
            // dragControl_ControlDropped.
            dragControl.ControlDropped += new frmDragControl.ControlDroppedEvent(dragControl_ControlDropped);
            lstNewSteps.BeginDrag += new DragListBox.BeginDragEvent(lstDragList_BeginDrag);
            lstSteps.BeginDrag += new DragListBox.BeginDragEvent(lstDragList_BeginDrag);
            lstToolbox.BeginDrag += new DragListBox.BeginDragEvent(lstDragList_BeginDrag);

            // property grid event handling
            propertyGrid.PropertyValueChanged += new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
            // The grid handlers are removed again in Dispose using matching delegates.
            propertyGrid.SelectedObjectsChanged += new EventHandler(propertyGrid_SelectedObjectsChanged);
            propertyGrid.Enter += new EventHandler(propertyGrid_Enter);
            propertyGrid.Leave += new EventHandler(propertyGrid_Leave);

            // sub-transaction/modification monitoring
            ((DesignerHost)host).TransactionClosed += new DesignerTransactionCloseEventHandler(designHost_TransactionClosed);
            // modification tracking
            undoList = new List<UndoEntry>();
            redoList = new List<UndoEntry>();
            editedComponents = new List<MFControl>();

            // paint the no-selection image
            lblNone.Paint += new PaintEventHandler(lblNone_Paint);

            // style support
            themeToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(cmdApplyStyle_DropDownItemClicked);
            cmdApplyStyle.DropDownItemClicked += new ToolStripItemClickedEventHandler(cmdApplyStyle_DropDownItemClicked);
            // The styles grid takes its login from the task's database connection, so the task
            // must already have that connection when the designer opens.
            gridStyles.UserLogin = task.Task.DBConnection.UserLogin;
		}

		/// <summary>
		/// Tears down roughly in reverse of setup: designer objects, event subscriptions, drag
		/// helper, grid handlers, history and then the generated components.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// clean up
			if( disposing )
			{
                // A non-null container means the designer was set up. The root form is destroyed
                // through the host while the container still holds the host's services, and only
                // then is the container disposed.
                if (serviceContainer != null)
                {
                    host.DestroyComponent(form);
                    serviceContainer.Dispose();
                    serviceContainer = null;

                    menuService = null;
                    toolboxService = null;
                    uiService = null;
                }

                // Unsubscribing is wrapped so that any failure here does not stop the rest of the
                // teardown.
                try
                {
                    ((DesignerHost)host).TransactionClosed -= new DesignerTransactionCloseEventHandler(designHost_TransactionClosed);
                }
                catch
                {
                }

                // Dropping these references after the container is gone keeps stale designer
                // objects from being reached through this window.
                host = null;
                form = null;
                formProperties = null;
                rootDesigner = null;

                // Handlers are detached before the lists are emptied, and any failure is swallowed
                // so that disposal continues.
                try
                {
                    lstNewSteps.BeginDrag -= new DragListBox.BeginDragEvent(lstDragList_BeginDrag);
                    lstSteps.BeginDrag -= new DragListBox.BeginDragEvent(lstDragList_BeginDrag);
                    lstToolbox.BeginDrag -= new DragListBox.BeginDragEvent(lstDragList_BeginDrag);
                    lstSteps.Items.Clear();
                    lstToolbox.Items.Clear();
                    lstNewSteps.Items.Clear();
                }
                catch
                {
                }

                // The null check lets Dispose run safely after dragControl has already been
                // released.
                if (dragControl != null)
                {
                    dragControl.ControlDropped -= new frmDragControl.ControlDroppedEvent(dragControl_ControlDropped);                   
                    dragControl.Dispose();
                    dragControl = null;
                }

                try
                {
                    // The removal uses the same handler methods as the constructor, so it matches
                    // the original subscriptions.
                    propertyGrid.PropertyValueChanged -= new PropertyValueChangedEventHandler(propertyGrid_PropertyValueChanged);
                    propertyGrid.SelectedObjectsChanged -= new EventHandler(propertyGrid_SelectedObjectsChanged);
                    propertyGrid.Enter -= new EventHandler(propertyGrid_Enter);
                    propertyGrid.Leave -= new EventHandler(propertyGrid_Leave);
                }
                catch
                {
                }
                // Both history lists are emptied during a disposing call.
                undoList.Clear();
                redoList.Clear();

                // finished cleanup

                if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base class is disposed whether or not managed cleanup ran.
			base.Dispose(disposing);
		}


        #region Designer Initialization/Support Methods

        /// <summary>
        /// Registers the name creation and UI services before the host is built over the container,
        /// and then adds the menu and toolbox services. The tool and step lists are filled before
        /// the root form is created, and the root form's designer view is docked into the window.
        /// The selection service is then read from the container and hooked, and the host is
        /// activated last.
        /// </summary>
        private void InitializeDesignerInterfaces()
        {
            serviceContainer = new ServiceContainer();
            serviceContainer.AddService(typeof(INameCreationService), new NameCreationService());
            uiService = new UIService(this);
            serviceContainer.AddService(typeof(IUIService), uiService);
            host = new DesignerHost(serviceContainer);
            
            menuService = new MenuCommandService();
            serviceContainer.AddService(typeof(IMenuCommandService), menuService);

            // The toolbox service works against the view host panel and the steps list.
            toolboxService = new ToolboxService(this.pnlViewHost, this.lstSteps);
            serviceContainer.AddService(typeof(IToolboxService), toolboxService);

            PopulateTools();
            PopulateNewStepTemplates();

            // Creating the form through the host makes it the designed root component; the host
            // supplies its designer, which is then read as a root designer.
            form = (baseForm)host.CreateComponent(typeof(baseForm));
            formProperties = new FormPropertiesProxy(form);

            // The root form starts with an empty caption, placed at 8,8 inside the design view.
            form.Text = "";
            form.Location = new Point(8, 8);

            rootDesigner = (IRootDesigner)host.GetDesigner(form);
            // The default view technology returns a control that fills pnlViewHost.
            Control resultView = (Control)(rootDesigner.GetView(ViewTechnology.Default));

            // Change from default values
            resultView.Dock = System.Windows.Forms.DockStyle.Fill;
            pnlViewHost.Controls.Add(resultView);

            ISelectionService svcSelection = (ISelectionService)serviceContainer.GetService(typeof(ISelectionService));
            // Every selection change on the surface, including clearing it, runs
            // OnSelectionChanged.
            svcSelection.SelectionChanged += new EventHandler(OnSelectionChanged);

            // Activation comes last, after the view has been placed and the selection handler
            // attached.
            host.Activate();
        }

        /// <summary>
        /// Acts only when the given control is among the grid's current objects. Assigning the same
        /// array back makes the grid re-read its values, and OnSelectionChanged is then run with
        /// null arguments to refresh the status bar. Because a lone root form is shown through
        /// formProperties, passing the form itself does nothing.
        /// </summary>
        public void PropertiesChanged(Control Control)
        {
            object[] aControls = propertyGrid.SelectedObjects;
            foreach (object o in aControls)
            {
                if (o == Control)
                {
                    // force the properties to update
                    propertyGrid.SelectedObjects = aControls;
                    OnSelectionChanged(null, null);
                    return;
                }
            }
        }

        #endregion

        #region Designer Accessors

        public TaskDesigner Task
        {
            get { return task; } 
        }

        /// <summary>
        /// Each read builds a new list from the selection service, so changing the returned list
        /// does not change the selection.
        /// </summary>
        public List<Control> CurrentSelection
        {
            get { return GetSelectedComponents(); }
        }

        #endregion

        #region Selection Handling/Methods

        /// <summary>
        /// Fills the property grid and then the status bar from the selection service. Status texts
        /// are built for four cases: nothing selected or only the root form, a single step or grid
        /// proxy, any other single control, and several items.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            ISelectionService svcSelection = (ISelectionService)serviceContainer.GetService(typeof(ISelectionService));

            object[] selectedObjects = null;
            // With nothing selected the grid is cleared and selectedObjects stays null, which the
            // status logic below treats as empty.
            if (svcSelection.SelectionCount == 0)
            {
                propertyGrid.SelectedObject = null;
            }
            else
            {
                selectedObjects = new object[svcSelection.SelectionCount];
                svcSelection.GetSelectedComponents().CopyTo(selectedObjects, 0);
                // A lone root form is shown through its properties proxy, while any mix that
                // includes other controls goes to the grid as is.
                if ((selectedObjects.Length == 1) && (selectedObjects[0] == form))
                {
                    propertyGrid.SelectedObjects = new object[] { formProperties };
                }
                else
                {
                    propertyGrid.SelectedObjects = selectedObjects;
                }
            }

            // Command enabling and the style list are refreshed for every selection, including an
            // empty one.
            EnableControls();
            PopulateAvailableStyles();

            string sName = "";
            string sWorkFlow = "";
            string sWorkflowDetail = "";
            string sSize = "";

            // An empty selection or the root form alone leaves the name and workflow texts blank;
            // the root form still gets a size below.
            if ((selectedObjects == null) || (selectedObjects.Length == 0) || ((selectedObjects.Length == 1) && (selectedObjects[0] is baseForm)))
            {
                sName = "";
                sWorkFlow = "";
                sWorkflowDetail = "";
            }
            else if (selectedObjects.Length == 1)
            {
                // The control name doubles as the key into the task's library steps.
                string thisLib = "";
                thisLib = ((Control)(selectedObjects[0])).Name;

                LibraryStep libStep = null;

                sName = thisLib;

                string sResultType = "";
                // Only step and grid proxies get a result type and workflow summary; any other
                // single control shows just its name.
                if ((selectedObjects[0] is StepControlProxy) || (selectedObjects[0] is ClientGridProxy))
                {
                    // no result type for a grid or for a deleted step
                    if (((Control)(selectedObjects[0])).Parent == null)
                    {
                        // A control without a parent returns here before any label is set, so the
                        // status bar keeps the text from the previous selection.
                        return;
                    }

                    try
                    {
                        // Any failure in the lookup shows an error naming the step in the
                        // selection label and stops, leaving the other labels unchanged.
                        libStep = task.Task.LibrarySteps[thisLib];
                    }
                    catch
                    {
                        lblSelection.Text = "Invalid step (step \"" + (thisLib == null ? "(null)" : thisLib) + "\" does not exist in the app, please remove this control)";
                        return;
                    }

                    // Appends the display name of the step's input type, giving for example "Name
                    // (Text)" when that display name is "Text".
                    sResultType = "  (" + EnumDescription<TelleRa.AppRuntime.ResultType>.GetDisplayName(libStep.InputType);
                    sResultType += ")";
                    sName += sResultType;

                    // Counts only non-deleted workflow items: 0 gives no text, 1 gives "1 workflow
                    // item" and 3 gives "3 workflow items".
                    if (libStep.LibraryWorkflow.CountNonDeleted == 0)
                    {
                        sWorkFlow = "";
                    }
                    else if (libStep.LibraryWorkflow.CountNonDeleted == 1)
                    {
                        sWorkFlow = "1 workflow item";
                    }
                    else
                    {
                        sWorkFlow = libStep.LibraryWorkflow.CountNonDeleted.ToString() + " workflow items";
                    }

                    sWorkflowDetail = GetWorkflowDetail(libStep);
                }

            }
            else
            {
                // With several objects selected, the name becomes a count, for example 4 objects
                // give "4 items".
                if (selectedObjects.Length == 1)
                {
                    sName = "1 item";
                }
                else
                {
                    sName = selectedObjects.Length.ToString() + " items";
                }
                sWorkFlow = "";
                sWorkflowDetail = "";
            }

            // Size text is shown for a single control only: the root form shows "(W x H)" and
            // other controls show "X,Y  (W x H)", for example "10,20  (100 x 25)".
            if (selectedObjects != null && selectedObjects.Length == 1 && selectedObjects[0] is Control)
            {
                Control ctrl = ((Control)(selectedObjects[0]));
                if (ctrl is baseForm)
                {
                    sSize = "(" + ctrl.Size.Width + " x " + ctrl.Size.Height + ")";
                }
                else
                {
                    sSize = ctrl.Location.X + "," + ctrl.Location.Y + "  (" + ctrl.Size.Width + " x " + ctrl.Size.Height + ")";
                }
            }
            else
            {
                sSize = "";
            }

            // The selection text gets a leading space.
            this.lblSelection.Text = " " + sName;
            this.lblWorkflow.Text = sWorkFlow;
            // The workflow icon appears only when there is workflow text, so selections without
            // workflow items show a bare label.
            if (sWorkFlow != null && sWorkFlow.Length > 0)
            {
                lblWorkflow.Image = GraphicCache.ImageWorkflow;
            }
            else
            {
                lblWorkflow.Image = null;
            }
            this.lblSize.Text = sSize;
            
            // The tooltip is set even when its text is empty.
            this.workflowSummary.SetToolTip(this.lblWorkflow, sWorkflowDetail);

        }

        /// <summary>
        /// Builds one section per screen-time event type, in the fixed order validation then
        /// completion. Each section has a heading line followed by one configuration summary line
        /// per workflow item. Sections are separated by a blank line and event types with no items
        /// are skipped. Any exception outside the per-item try replaces the whole result with a
        /// fallback sentence.
        /// </summary>
        private string GetWorkflowDetail(LibraryStep Step)
        {
            try
            {
                // select only the ones that get executed from a screen
                List<WorkflowEventType> aDoInOrder = new List<WorkflowEventType>();
                aDoInOrder.Add(WorkflowEventType.DuringValidation);
                aDoInOrder.Add(WorkflowEventType.AfterCompletion);
                string sAll = "";
                string thisDesc = "";
                int n;
                List<LibraryWorkflow> libList;
                for (n = 0; n < aDoInOrder.Count; n++)
                {
                    thisDesc = "";
                    // Items come back in execution order for the given event type; an empty list
                    // adds no heading.
                    libList = Step.LibraryWorkflow.GetInExecuteOrder(aDoInOrder[n]);
                    if (libList.Count != 0)
                    {
                        if (aDoInOrder[n] == WorkflowEventType.DuringValidation)
                        {
                            thisDesc = "During step validation";
                        }
                        else if (aDoInOrder[n] == WorkflowEventType.AfterCompletion &&
                            Step.InputType == ResultType.Function)
                        {
                            thisDesc = "When the button is pressed";
                        }
                        else if (aDoInOrder[n] == WorkflowEventType.AfterCompletion)
                        {
                            thisDesc = "After the value has been changed";
                        }
                        else
                        {
                            thisDesc = aDoInOrder[n].ToString();
                        }

                        thisDesc += ":\r\n";

                        foreach (LibraryWorkflow wf in libList)
                        {
                            // The engine is indexed by the workflow item's function ID. A failure
                            // in this lookup falls to the outer catch and loses the whole summary,
                            // while a failing summary call below skips only that item.
                            MFFunctionInterface functionIce = task.WorkflowDesignEngine[wf.FunctionID];
                            try
                            {
                                thisDesc += functionIce.GetConfigSummary(wf);
                                thisDesc += "\r\n";
                            }
                            catch { /* this generated an exception, just pass it be and carry on */ }
                        }

                        // Strips the final line break so sections join cleanly, for example
                        // "During step validation:\r\nA\r\n" becomes "During step
                        // validation:\r\nA".
                        if (thisDesc.EndsWith("\r\n"))
                        {
                            thisDesc = thisDesc.Substring(0, thisDesc.Length - 2);
                        }

                        // The blank-line separator goes only between sections, never before the
                        // first one.
                        if (thisDesc.Length > 0 && sAll.Length > 0)
                        {
                            sAll += "\r\n\r\n";
                        }

                        sAll += thisDesc;
                    }
                }
                return sAll;
            }
            catch
            {
                return "No information is available.";
            }
        }

        /// <summary>
        /// A null target becomes an empty list, which clears the selection.
        /// </summary>
        private void SelectComponents(Control Target)
        {
            SelectComponents(Target == null ? new List<Control>() : new List<Control>(new Control[] { Target }));
        }
        /// <summary>
        /// Replaces the whole selection; a null list is treated as empty, which clears it.
        /// </summary>
        private void SelectComponents(List<Control> TargetList)
        {
            ISelectionService selSvc = (ISelectionService)serviceContainer.GetService(typeof(ISelectionService));
            selSvc.SetSelectedComponents(TargetList == null ? new List<Control>() : TargetList);
        }
        /// <summary>
        /// Copies the service's selection into a new list, casting each selected component to
        /// Control.
        /// </summary>
        private List<Control> GetSelectedComponents()
        {

            ISelectionService selSvc = (ISelectionService)serviceContainer.GetService(typeof(ISelectionService));

            ICollection selectedCols = selSvc.GetSelectedComponents();

            List<Control> selectedComponents = new List<Control>();
            foreach (Control ctrl in selectedCols)
            {
                selectedComponents.Add(ctrl);
            }

            return selectedComponents;
        }

        /// <summary>
        /// Runs two passes. The first gathers the names of the direct children of every selected
        /// group box, skipping children with empty names. The second keeps only selected controls
        /// that are neither the root form nor named in that set. For example, selecting group box
        /// G, its child B1 and the form returns only G. Children nested deeper than one level are
        /// not gathered.
        /// </summary>
        private List<Control> CleanSelection(List<Control> Selection)
        {
            // prevent group boxes and the controls in them from both being selected
            // (causes screwed up re-build)
            Dictionary<string, object> aControlNames = new Dictionary<string, object>();
            foreach (Control ctrl in Selection)
            {
                if (ctrl is TelleRa.DotNet.Controls.GroupBox || ctrl is GroupBoxProxy)
                {
                    if (ctrl.Controls.Count > 0)
                    {
                        foreach (Control childCtrl in ctrl.Controls)
                        {
                            if (childCtrl.Name != null && childCtrl.Name.Length > 0)
                            {
                                aControlNames.Add(childCtrl.Name, childCtrl);
                            }
                        }
                    }
                }
            }

            // do not select the form
            List<Control> aNewSelection = new List<Control>();
            foreach (Control ctrl in Selection)
            {
                if (!(ctrl is baseForm))
                {
                    if (!aControlNames.ContainsKey(ctrl.Name))
                    {
                        aNewSelection.Add(ctrl);
                    }
                }
            }

            return aNewSelection;
        }

        #endregion

        #region Browser Utility Functions

        /// <summary>
        /// The menu item, toolbar button, navigator and its splitter are switched together so they
        /// never disagree.
        /// </summary>
        private void SetNavigatorVisible(bool Visible)
        {
            this.cmdLayoutNavigator.Checked = Visible;
            this.cmdLayoutNavigator2.Checked = Visible;
            layoutNavigator.Visible = Visible;
            splitterNavigator.Visible = Visible;
        }

        /// <summary>
        /// ArrangeToolbox reads the check states, so they are set first. Styles are refreshed only
        /// when the toolbox becomes visible.
        /// </summary>
        private void SetToolboxVisible(bool Visible)
        {
            this.cmdToolbox.Checked = Visible;
            this.cmdToolbox2.Checked = Visible;
            flatTabToolbox.Visible = Visible;
            ArrangeToolbox();
            if (Visible)
            {
                PopulateAvailableStyles();
            }
        }

        /// <summary>
        /// Each call also applies the current help and sort options from the options menu, so
        /// toggling those options can reuse this method.
        /// </summary>
        private void SetPropertiesVisible(bool Visible)
        {
            cmdProperties.Checked = Visible;
            cmdProperties2.Checked = Visible;
            pnlProperties.Visible = Visible;
            propertyGrid.HelpVisible = cmdPropOptionShowHelp.Checked;
            if (cmdPropOptionAlphaSort.Checked)
            {
                propertyGrid.PropertySort = PropertySort.Alphabetical;
            }
            else
            {
                propertyGrid.PropertySort = PropertySort.Categorized;
            }
            ArrangeToolbox();
        }

        /// <summary>
        /// Shows the tool area and main splitter when either the toolbox or the properties check is
        /// set. With the toolbox showing, properties dock to the bottom and the second splitter
        /// shows only if properties are also on. Without the toolbox, properties fill the area and
        /// the second splitter is hidden.
        /// </summary>
        private void ArrangeToolbox()
        {
            pnlToolArea.Visible = (cmdToolbox.Checked || cmdProperties.Checked);

            splitter1.Visible = (cmdToolbox.Checked || cmdProperties.Checked);
            if (cmdToolbox.Checked)
            {
                // toolbox is showing
                splitter2.Visible = cmdProperties.Checked;
                pnlProperties.Dock = DockStyle.Bottom;
            }
            else
            {
                // it's not
                splitter2.Visible = false;
                pnlProperties.Dock = DockStyle.Fill;
            }
        }
        #endregion

	}
}
