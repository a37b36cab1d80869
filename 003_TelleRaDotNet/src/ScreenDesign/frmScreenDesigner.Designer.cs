using TelleRa.DotNet.Controls;
using System.ComponentModel;
using System.Windows.Forms;

namespace TelleRa.DotNet.ScreenDesign
{
public partial class frmScreenDesigner
{

	[System.Diagnostics.DebuggerNonUserCode()]
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmScreenDesigner));
        this.menuStrip = new System.Windows.Forms.MenuStrip();
        this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdSaveClose = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdExit = new System.Windows.Forms.ToolStripMenuItem();
        this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdUndo = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdRedo = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdCut = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdCopy = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdPaste = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdDelete = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdSelectAll = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdSelectNotOnPage = new System.Windows.Forms.ToolStripMenuItem();
        this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdLayoutNavigator = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdToolbox = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdProperties = new System.Windows.Forms.ToolStripMenuItem();
        this.themeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdThemeManager = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdSelectedTheme2 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdSelectedThemeMenu = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator29 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdApplyTheme = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator27 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdSaveStyle = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator28 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdApplyStyle = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdApplyPageStyle = new System.Windows.Forms.ToolStripMenuItem();
        this.formatToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdBringToFront = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdSendToBack = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator24 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdGroupItems2 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdUngroupItems2 = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
        this.menuAlign = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdAlignLefts = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdAlignRights = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdAlignTops = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdAlignBottoms = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdMakeSameWidth = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdMakeSameHeight = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdDistributeVertically = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdDistributeHorizontally = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdTabOrder = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
        this.menuResize = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdNoResize = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdResizeWidth = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdRightJustify = new System.Windows.Forms.ToolStripMenuItem();
        this.layoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdNewLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdEditLayoutDetails = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdDuplicate = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdDeleteLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator21 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdTranslate = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdImportLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdViewLayoutStatistics = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator22 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdClearLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdGenerateLayout = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator23 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdAddPage = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdEditPage = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdDeletePage = new System.Windows.Forms.ToolStripMenuItem();
        this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdHelp = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator19 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdWeb = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator20 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdAbout = new System.Windows.Forms.ToolStripMenuItem();
        this.toolbar = new System.Windows.Forms.ToolStrip();
        this.cmdSaveClose2 = new System.Windows.Forms.ToolStripButton();
        this.cmdSave = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdCut2 = new System.Windows.Forms.ToolStripButton();
        this.cmdCopy2 = new System.Windows.Forms.ToolStripButton();
        this.cmdPaste3 = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdUndo2 = new System.Windows.Forms.ToolStripButton();
        this.cmdRedo2 = new System.Windows.Forms.ToolStripButton();
        this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
        this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
        this.cmdSelectedTheme = new System.Windows.Forms.ToolStripDropDownButton();
        this.toolStripSeparator26 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdLayoutNavigator2 = new System.Windows.Forms.ToolStripButton();
        this.cmdToolbox2 = new System.Windows.Forms.ToolStripButton();
        this.cmdProperties2 = new System.Windows.Forms.ToolStripButton();
        this.cmdPropertiesOptions = new System.Windows.Forms.ToolStripDropDownButton();
        this.cmdPropOptionAlphaSort = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdPropOptionGrouped = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdPropOptionShowHelp = new System.Windows.Forms.ToolStripMenuItem();
        this.toolbarTabs = new System.Windows.Forms.ToolStrip();
        this.cmdTabOrder2 = new System.Windows.Forms.ToolStripButton();
        this.pnlViewHost = new System.Windows.Forms.Panel();
        this.contextMenuDesigner = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.cmdEditStep = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdSelectGroup = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdBringToFront2 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdSendToBack2 = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdGroupItems = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdUngroupItems = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator25 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdCopy3 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdPaste2 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdPasteStyle = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
        this.menuResize2 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdNoResize2 = new System.Windows.Forms.ToolStripMenuItem();
        this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdResizeWidth2 = new System.Windows.Forms.ToolStripMenuItem();
        this.cmdRightJustify2 = new System.Windows.Forms.ToolStripMenuItem();
        this.pnlToolArea = new System.Windows.Forms.Panel();
        this.flatTabToolbox = new TelleRa.DotNet.Controls.FlatTabs();
        this.tabSteps = new System.Windows.Forms.TabPage();
        this.lstSteps = new TelleRa.DotNet.ScreenDesign.DragListBox();
        this.unusedStepsContext = new System.Windows.Forms.ContextMenuStrip(this.components);
        this.cmdEditStep2 = new System.Windows.Forms.ToolStripMenuItem();
        this.panel1 = new System.Windows.Forms.Panel();
        this.searchUnusedSteps = new TelleRa.DotNet.Controls.SearchBar();
        this.chkSortUnused = new System.Windows.Forms.CheckBox();
        this.lblNone = new TelleRa.DotNet.Controls.CustomLabel();
        this.tabNewSteps = new System.Windows.Forms.TabPage();
        this.lstNewSteps = new TelleRa.DotNet.ScreenDesign.DragListBox();
        this.tabControls = new System.Windows.Forms.TabPage();
        this.lstToolbox = new TelleRa.DotNet.ScreenDesign.DragListBox();
        this.tabStyles = new System.Windows.Forms.TabPage();
        this.gridStyles = new TelleRa.DotNet.ScreenDesign.StylesGrid();
        this.btnSaveStyle = new TelleRa.DotNet.Controls.MFButton();
        this.splitter2 = new TelleRa.DotNet.Controls.MFSplitter();
        this.pnlProperties = new System.Windows.Forms.TableLayoutPanel();
        this.cmbJumpStep = new TelleRa.DotNet.Controls.MFComboBox();
        this.propertyGrid = new System.Windows.Forms.PropertyGrid();
        this.splitter1 = new TelleRa.DotNet.Controls.MFSplitter();
        this.splitterNavigator = new TelleRa.DotNet.Controls.MFSplitter();
        this.pnlStatusBar = new System.Windows.Forms.Panel();
        this.lblSelection = new TelleRa.DotNet.Controls.CustomLabel();
        this.lblSize = new TelleRa.DotNet.Controls.CustomLabel();
        this.lblWorkflow = new TelleRa.DotNet.Controls.CustomLabel();
        this.lblFileSize = new TelleRa.DotNet.Controls.CustomLabel();
        this.layoutNavigator = new TelleRa.DotNet.ScreenDesign.LayoutNavigator();
        this.toolStripSeparator30 = new System.Windows.Forms.ToolStripSeparator();
        this.cmdCenterOnForm = new System.Windows.Forms.ToolStripMenuItem();
        this.menuStrip.SuspendLayout();
        this.toolbar.SuspendLayout();
        this.toolbarTabs.SuspendLayout();
        this.contextMenuDesigner.SuspendLayout();
        this.pnlToolArea.SuspendLayout();
        this.flatTabToolbox.SuspendLayout();
        this.tabSteps.SuspendLayout();
        this.unusedStepsContext.SuspendLayout();
        this.panel1.SuspendLayout();
        this.tabNewSteps.SuspendLayout();
        this.tabControls.SuspendLayout();
        this.tabStyles.SuspendLayout();
        this.pnlProperties.SuspendLayout();
        this.pnlStatusBar.SuspendLayout();
        this.SuspendLayout();
		//
		//menuStrip
		//
        this.menuStrip.BackColor = System.Drawing.SystemColors.Control;
        this.menuStrip.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.menuStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
        this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.fileToolStripMenuItem, this.editToolStripMenuItem, this.viewToolStripMenuItem, this.themeToolStripMenuItem, this.formatToolStripMenuItem, this.layoutToolStripMenuItem, this.helpToolStripMenuItem });
        this.menuStrip.Location = new System.Drawing.Point(7, 1);
        this.menuStrip.MinimumSize = new System.Drawing.Size(0, 30);
        this.menuStrip.Name = "menuStrip";
        this.menuStrip.Size = new System.Drawing.Size(935, 30);
        this.menuStrip.TabIndex = 21;
        this.menuStrip.Text = "Menu";
        this.menuStrip.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//fileToolStripMenuItem
		//
        this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdSaveClose, this.toolStripSeparator12, this.cmdExit });
        this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
        this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 26);
        this.fileToolStripMenuItem.Text = "&File";
        this.fileToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdSaveClose
		//
        this.cmdSaveClose.Image = (System.Drawing.Image)resources.GetObject("cmdSaveClose.Image");
        this.cmdSaveClose.Name = "cmdSaveClose";
        this.cmdSaveClose.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.S | System.Windows.Forms.Keys.Control));
        this.cmdSaveClose.Size = new System.Drawing.Size(191, 30);
        this.cmdSaveClose.Text = "&Save && Close";
		//
		//toolStripSeparator12
		//
        this.toolStripSeparator12.Name = "toolStripSeparator12";
        this.toolStripSeparator12.Size = new System.Drawing.Size(188, 6);
		//
		//cmdExit
		//
        this.cmdExit.Name = "cmdExit";
        this.cmdExit.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.F4 | System.Windows.Forms.Keys.Alt));
        this.cmdExit.Size = new System.Drawing.Size(191, 30);
        this.cmdExit.Text = "&Exit";
		//
		//editToolStripMenuItem
		//
        this.editToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdUndo, this.cmdRedo, this.toolStripSeparator13, this.cmdCut, this.cmdCopy, this.cmdPaste, this.cmdDelete, this.toolStripSeparator14, this.cmdSelectAll, this.cmdSelectNotOnPage });
        this.editToolStripMenuItem.Name = "editToolStripMenuItem";
        this.editToolStripMenuItem.Size = new System.Drawing.Size(39, 26);
        this.editToolStripMenuItem.Text = "&Edit";
        this.editToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdUndo
		//
        this.cmdUndo.Image = (System.Drawing.Image)resources.GetObject("cmdUndo.Image");
        this.cmdUndo.Name = "cmdUndo";
        this.cmdUndo.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Z | System.Windows.Forms.Keys.Control));
        this.cmdUndo.Size = new System.Drawing.Size(216, 30);
        this.cmdUndo.Text = "&Undo";
		//
		//cmdRedo
		//
        this.cmdRedo.Image = (System.Drawing.Image)resources.GetObject("cmdRedo.Image");
        this.cmdRedo.Name = "cmdRedo";
        this.cmdRedo.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Y | System.Windows.Forms.Keys.Control));
        this.cmdRedo.Size = new System.Drawing.Size(216, 30);
        this.cmdRedo.Text = "&Redo";
		//
		//toolStripSeparator13
		//
        this.toolStripSeparator13.Name = "toolStripSeparator13";
        this.toolStripSeparator13.Size = new System.Drawing.Size(213, 6);
		//
		//cmdCut
		//
        this.cmdCut.Image = (System.Drawing.Image)resources.GetObject("cmdCut.Image");
        this.cmdCut.Name = "cmdCut";
        this.cmdCut.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Control));
        this.cmdCut.Size = new System.Drawing.Size(216, 30);
        this.cmdCut.Text = "&Cut";
		//
		//cmdCopy
		//
        this.cmdCopy.Image = (System.Drawing.Image)resources.GetObject("cmdCopy.Image");
        this.cmdCopy.Name = "cmdCopy";
        this.cmdCopy.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control));
        this.cmdCopy.Size = new System.Drawing.Size(216, 30);
        this.cmdCopy.Text = "C&opy";
		//
		//cmdPaste
		//
        this.cmdPaste.Image = (System.Drawing.Image)resources.GetObject("cmdPaste.Image");
        this.cmdPaste.Name = "cmdPaste";
        this.cmdPaste.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control));
        this.cmdPaste.Size = new System.Drawing.Size(216, 30);
        this.cmdPaste.Text = "&Paste";
		//
		//cmdDelete
		//
        this.cmdDelete.Image = (System.Drawing.Image)resources.GetObject("cmdDelete.Image");
        this.cmdDelete.Name = "cmdDelete";
        this.cmdDelete.ShortcutKeys = System.Windows.Forms.Keys.Delete;
        this.cmdDelete.Size = new System.Drawing.Size(216, 30);
        this.cmdDelete.Text = "&Delete";
		//
		//toolStripSeparator14
		//
        this.toolStripSeparator14.Name = "toolStripSeparator14";
        this.toolStripSeparator14.Size = new System.Drawing.Size(213, 6);
		//
		//cmdSelectAll
		//
        this.cmdSelectAll.Name = "cmdSelectAll";
        this.cmdSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.A | System.Windows.Forms.Keys.Control));
        this.cmdSelectAll.Size = new System.Drawing.Size(216, 30);
        this.cmdSelectAll.Text = "Select &All";
		//
		//cmdSelectNotOnPage
		//
        this.cmdSelectNotOnPage.Name = "cmdSelectNotOnPage";
        this.cmdSelectNotOnPage.Size = new System.Drawing.Size(216, 30);
        this.cmdSelectNotOnPage.Text = "Select Items &Not On Page";
		//
		//viewToolStripMenuItem
		//
        this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdLayoutNavigator, this.cmdToolbox, this.cmdProperties });
        this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
        this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 26);
        this.viewToolStripMenuItem.Text = "&View";
        this.viewToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdLayoutNavigator
		//
        this.cmdLayoutNavigator.Image = (System.Drawing.Image)resources.GetObject("cmdLayoutNavigator.Image");
        this.cmdLayoutNavigator.Name = "cmdLayoutNavigator";
        this.cmdLayoutNavigator.ShortcutKeys = System.Windows.Forms.Keys.F3;
        this.cmdLayoutNavigator.Size = new System.Drawing.Size(198, 30);
        this.cmdLayoutNavigator.Text = "&Layout Navigator";
		//
		//cmdToolbox
		//
        this.cmdToolbox.Image = (System.Drawing.Image)resources.GetObject("cmdToolbox.Image");
        this.cmdToolbox.Name = "cmdToolbox";
        this.cmdToolbox.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.X | System.Windows.Forms.Keys.Shift) | System.Windows.Forms.Keys.Control));
        this.cmdToolbox.Size = new System.Drawing.Size(198, 30);
        this.cmdToolbox.Text = "&Toolbox";
		//
		//cmdProperties
		//
        this.cmdProperties.Image = (System.Drawing.Image)resources.GetObject("cmdProperties.Image");
        this.cmdProperties.Name = "cmdProperties";
        this.cmdProperties.ShortcutKeys = System.Windows.Forms.Keys.F4;
        this.cmdProperties.Size = new System.Drawing.Size(198, 30);
        this.cmdProperties.Text = "&Properties";
		//
		//themeToolStripMenuItem
		//
        this.themeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdThemeManager, this.cmdSelectedTheme2, this.toolStripSeparator29, this.cmdApplyTheme, this.toolStripSeparator27, this.cmdSaveStyle, this.toolStripSeparator28, this.cmdApplyStyle, this.cmdApplyPageStyle });
        this.themeToolStripMenuItem.Name = "themeToolStripMenuItem";
        this.themeToolStripMenuItem.Size = new System.Drawing.Size(61, 26);
        this.themeToolStripMenuItem.Text = "&Themes";
        this.themeToolStripMenuItem.DropDownOpening += new System.EventHandler(this.cmdTheme_DropDownOpening);
        this.themeToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdThemeManager
		//
        this.cmdThemeManager.Image = (System.Drawing.Image)resources.GetObject("cmdThemeManager.Image");
        this.cmdThemeManager.Name = "cmdThemeManager";
        this.cmdThemeManager.Size = new System.Drawing.Size(252, 30);
        this.cmdThemeManager.Text = "Theme &Manager...";
		//
		//cmdSelectedTheme2
		//
        this.cmdSelectedTheme2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdSelectedThemeMenu });
        this.cmdSelectedTheme2.Name = "cmdSelectedTheme2";
        this.cmdSelectedTheme2.Size = new System.Drawing.Size(252, 30);
        this.cmdSelectedTheme2.Text = "&Current Theme";
        this.cmdSelectedTheme2.DropDownOpening += new System.EventHandler(this.cmdSelectedTheme_DropDownOpening);
        this.cmdSelectedTheme2.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.cmdSelectedTheme_DropDownItemClicked);
		//
		//cmdSelectedThemeMenu
		//
        this.cmdSelectedThemeMenu.Name = "cmdSelectedThemeMenu";
        this.cmdSelectedThemeMenu.Size = new System.Drawing.Size(120, 22);
        this.cmdSelectedThemeMenu.Text = "(Default)";
		//
		//toolStripSeparator29
		//
        this.toolStripSeparator29.Name = "toolStripSeparator29";
        this.toolStripSeparator29.Size = new System.Drawing.Size(249, 6);
		//
		//cmdApplyTheme
		//
        this.cmdApplyTheme.Image = (System.Drawing.Image)resources.GetObject("cmdApplyTheme.Image");
        this.cmdApplyTheme.Name = "cmdApplyTheme";
        this.cmdApplyTheme.Size = new System.Drawing.Size(252, 30);
        this.cmdApplyTheme.Text = "Apply Current &Theme To Layout";
		//
		//toolStripSeparator27
		//
        this.toolStripSeparator27.Name = "toolStripSeparator27";
        this.toolStripSeparator27.Size = new System.Drawing.Size(249, 6);
		//
		//cmdSaveStyle
		//
        this.cmdSaveStyle.Image = (System.Drawing.Image)resources.GetObject("cmdSaveStyle.Image");
        this.cmdSaveStyle.Name = "cmdSaveStyle";
        this.cmdSaveStyle.Size = new System.Drawing.Size(252, 30);
        this.cmdSaveStyle.Text = "&Save Style To";
		//
		//toolStripSeparator28
		//
        this.toolStripSeparator28.Name = "toolStripSeparator28";
        this.toolStripSeparator28.Size = new System.Drawing.Size(249, 6);
		//
		//cmdApplyStyle
		//
        this.cmdApplyStyle.Name = "cmdApplyStyle";
        this.cmdApplyStyle.Size = new System.Drawing.Size(252, 30);
        this.cmdApplyStyle.Text = "&Apply Style";
		//
		//cmdApplyPageStyle
		//
        this.cmdApplyPageStyle.Name = "cmdApplyPageStyle";
        this.cmdApplyPageStyle.Size = new System.Drawing.Size(252, 30);
        this.cmdApplyPageStyle.Text = "&Apply Page Style";
		//
		//formatToolStripMenuItem
		//
        this.formatToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdBringToFront, this.cmdSendToBack, this.toolStripSeparator24, this.cmdGroupItems2, this.cmdUngroupItems2, this.toolStripSeparator6, this.menuAlign, this.toolStripSeparator7, this.cmdTabOrder, this.toolStripSeparator8, this.menuResize });
        this.formatToolStripMenuItem.Name = "formatToolStripMenuItem";
        this.formatToolStripMenuItem.Size = new System.Drawing.Size(57, 26);
        this.formatToolStripMenuItem.Text = "F&ormat";
        this.formatToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdBringToFront
		//
        this.cmdBringToFront.Image = (System.Drawing.Image)resources.GetObject("cmdBringToFront.Image");
        this.cmdBringToFront.Name = "cmdBringToFront";
        this.cmdBringToFront.Size = new System.Drawing.Size(199, 30);
        this.cmdBringToFront.Text = "Bring To &Front";
		//
		//cmdSendToBack
		//
        this.cmdSendToBack.Image = (System.Drawing.Image)resources.GetObject("cmdSendToBack.Image");
        this.cmdSendToBack.Name = "cmdSendToBack";
        this.cmdSendToBack.Size = new System.Drawing.Size(199, 30);
        this.cmdSendToBack.Text = "Send to &Back";
		//
		//toolStripSeparator24
		//
        this.toolStripSeparator24.Name = "toolStripSeparator24";
        this.toolStripSeparator24.Size = new System.Drawing.Size(196, 6);
		//
		//cmdGroupItems2
		//
        this.cmdGroupItems2.Image = (System.Drawing.Image)resources.GetObject("cmdGroupItems2.Image");
        this.cmdGroupItems2.Name = "cmdGroupItems2";
        this.cmdGroupItems2.Size = new System.Drawing.Size(199, 30);
        this.cmdGroupItems2.Text = "&Group Items";
		//
		//cmdUngroupItems2
		//
        this.cmdUngroupItems2.Name = "cmdUngroupItems2";
        this.cmdUngroupItems2.Size = new System.Drawing.Size(199, 30);
        this.cmdUngroupItems2.Text = "&Ungroup Items";
		//
		//toolStripSeparator6
		//
        this.toolStripSeparator6.Name = "toolStripSeparator6";
        this.toolStripSeparator6.Size = new System.Drawing.Size(196, 6);
		//
		//menuAlign
		//
        this.menuAlign.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdAlignLefts, this.cmdAlignRights, this.cmdAlignTops, this.cmdAlignBottoms, this.toolStripSeparator10, this.cmdMakeSameWidth, this.cmdMakeSameHeight, this.toolStripSeparator11, this.cmdDistributeVertically, this.cmdDistributeHorizontally, this.toolStripSeparator30, this.cmdCenterOnForm });
        this.menuAlign.Name = "menuAlign";
        this.menuAlign.Size = new System.Drawing.Size(199, 30);
        this.menuAlign.Text = "&Align";
        this.menuAlign.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdAlignLefts
		//
        this.cmdAlignLefts.Image = (System.Drawing.Image)resources.GetObject("cmdAlignLefts.Image");
        this.cmdAlignLefts.Name = "cmdAlignLefts";
        this.cmdAlignLefts.Size = new System.Drawing.Size(200, 30);
        this.cmdAlignLefts.Text = "&Lefts";
		//
		//cmdAlignRights
		//
        this.cmdAlignRights.Image = (System.Drawing.Image)resources.GetObject("cmdAlignRights.Image");
        this.cmdAlignRights.Name = "cmdAlignRights";
        this.cmdAlignRights.Size = new System.Drawing.Size(200, 30);
        this.cmdAlignRights.Text = "&Rights";
		//
		//cmdAlignTops
		//
        this.cmdAlignTops.Image = (System.Drawing.Image)resources.GetObject("cmdAlignTops.Image");
        this.cmdAlignTops.Name = "cmdAlignTops";
        this.cmdAlignTops.Size = new System.Drawing.Size(200, 30);
        this.cmdAlignTops.Text = "&Tops";
		//
		//cmdAlignBottoms
		//
        this.cmdAlignBottoms.Image = (System.Drawing.Image)resources.GetObject("cmdAlignBottoms.Image");
        this.cmdAlignBottoms.Name = "cmdAlignBottoms";
        this.cmdAlignBottoms.Size = new System.Drawing.Size(200, 30);
        this.cmdAlignBottoms.Text = "&Bottoms";
		//
		//toolStripSeparator10
		//
        this.toolStripSeparator10.Name = "toolStripSeparator10";
        this.toolStripSeparator10.Size = new System.Drawing.Size(197, 6);
		//
		//cmdMakeSameWidth
		//
        this.cmdMakeSameWidth.Image = (System.Drawing.Image)resources.GetObject("cmdMakeSameWidth.Image");
        this.cmdMakeSameWidth.Name = "cmdMakeSameWidth";
        this.cmdMakeSameWidth.Size = new System.Drawing.Size(200, 30);
        this.cmdMakeSameWidth.Text = "Make Same &Width";
		//
		//cmdMakeSameHeight
		//
        this.cmdMakeSameHeight.Image = (System.Drawing.Image)resources.GetObject("cmdMakeSameHeight.Image");
        this.cmdMakeSameHeight.Name = "cmdMakeSameHeight";
        this.cmdMakeSameHeight.Size = new System.Drawing.Size(200, 30);
        this.cmdMakeSameHeight.Text = "Make Same &Height";
		//
		//toolStripSeparator11
		//
        this.toolStripSeparator11.Name = "toolStripSeparator11";
        this.toolStripSeparator11.Size = new System.Drawing.Size(197, 6);
		//
		//cmdDistributeVertically
		//
        this.cmdDistributeVertically.Image = (System.Drawing.Image)resources.GetObject("cmdDistributeVertically.Image");
        this.cmdDistributeVertically.Name = "cmdDistributeVertically";
        this.cmdDistributeVertically.Size = new System.Drawing.Size(200, 30);
        this.cmdDistributeVertically.Text = "Distribute &Vertically";
		//
		//cmdDistributeHorizontally
		//
        this.cmdDistributeHorizontally.Image = (System.Drawing.Image)resources.GetObject("cmdDistributeHorizontally.Image");
        this.cmdDistributeHorizontally.Name = "cmdDistributeHorizontally";
        this.cmdDistributeHorizontally.Size = new System.Drawing.Size(200, 30);
        this.cmdDistributeHorizontally.Text = "Distribute &Horizontally";
		//
		//toolStripSeparator7
		//
        this.toolStripSeparator7.Name = "toolStripSeparator7";
        this.toolStripSeparator7.Size = new System.Drawing.Size(196, 6);
		//
		//cmdTabOrder
		//
        this.cmdTabOrder.Name = "cmdTabOrder";
        this.cmdTabOrder.Size = new System.Drawing.Size(199, 30);
        this.cmdTabOrder.Text = "&Define Tab Order";
		//
		//toolStripSeparator8
		//
        this.toolStripSeparator8.Name = "toolStripSeparator8";
        this.toolStripSeparator8.Size = new System.Drawing.Size(196, 6);
		//
		//menuResize
		//
        this.menuResize.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdNoResize, this.toolStripSeparator9, this.cmdResizeWidth, this.cmdRightJustify });
        this.menuResize.Name = "menuResize";
        this.menuResize.Size = new System.Drawing.Size(199, 30);
        this.menuResize.Text = "&Resizing && Movement";
        this.menuResize.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdNoResize
		//
        this.cmdNoResize.Image = (System.Drawing.Image)resources.GetObject("cmdNoResize.Image");
        this.cmdNoResize.Name = "cmdNoResize";
        this.cmdNoResize.Size = new System.Drawing.Size(208, 30);
        this.cmdNoResize.Text = "Do Not Move Or Resize";
		//
		//toolStripSeparator9
		//
        this.toolStripSeparator9.Name = "toolStripSeparator9";
        this.toolStripSeparator9.Size = new System.Drawing.Size(205, 6);
		//
		//cmdResizeWidth
		//
        this.cmdResizeWidth.Image = (System.Drawing.Image)resources.GetObject("cmdResizeWidth.Image");
        this.cmdResizeWidth.Name = "cmdResizeWidth";
        this.cmdResizeWidth.Size = new System.Drawing.Size(208, 30);
        this.cmdResizeWidth.Text = "Resize &Width With Form";
		//
		//cmdRightJustify
		//
        this.cmdRightJustify.Image = (System.Drawing.Image)resources.GetObject("cmdRightJustify.Image");
        this.cmdRightJustify.Name = "cmdRightJustify";
        this.cmdRightJustify.Size = new System.Drawing.Size(208, 30);
        this.cmdRightJustify.Text = "Right &Justify With Form";
		//
		//layoutToolStripMenuItem
		//
        this.layoutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdNewLayout, this.cmdEditLayoutDetails, this.cmdDuplicate, this.cmdDeleteLayout, this.toolStripSeparator21, this.cmdTranslate, this.toolStripSeparator18, this.cmdImportLayout, this.cmdViewLayoutStatistics, this.toolStripSeparator22, this.cmdClearLayout, this.cmdGenerateLayout, this.toolStripSeparator23, this.cmdAddPage, this.cmdEditPage, this.cmdDeletePage });
        this.layoutToolStripMenuItem.Name = "layoutToolStripMenuItem";
        this.layoutToolStripMenuItem.Size = new System.Drawing.Size(55, 26);
        this.layoutToolStripMenuItem.Text = "&Layout";
        this.layoutToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdNewLayout
		//
        this.cmdNewLayout.Image = (System.Drawing.Image)resources.GetObject("cmdNewLayout.Image");
        this.cmdNewLayout.Name = "cmdNewLayout";
        this.cmdNewLayout.Size = new System.Drawing.Size(255, 30);
        this.cmdNewLayout.Text = "&New Layout...";
		//
		//cmdEditLayoutDetails
		//
        this.cmdEditLayoutDetails.Name = "cmdEditLayoutDetails";
        this.cmdEditLayoutDetails.Size = new System.Drawing.Size(255, 30);
        this.cmdEditLayoutDetails.Text = "&Edit Layout Details...";
		//
		//cmdDuplicate
		//
        this.cmdDuplicate.Image = (System.Drawing.Image)resources.GetObject("cmdDuplicate.Image");
        this.cmdDuplicate.Name = "cmdDuplicate";
        this.cmdDuplicate.Size = new System.Drawing.Size(255, 30);
        this.cmdDuplicate.Text = "D&uplicate Layout...";
		//
		//cmdDeleteLayout
		//
        this.cmdDeleteLayout.Name = "cmdDeleteLayout";
        this.cmdDeleteLayout.Size = new System.Drawing.Size(255, 30);
        this.cmdDeleteLayout.Text = "&Delete Layout";
		//
		//toolStripSeparator21
		//
        this.toolStripSeparator21.Name = "toolStripSeparator21";
        this.toolStripSeparator21.Size = new System.Drawing.Size(252, 6);
		//
		//cmdTranslate
		//
        this.cmdTranslate.Name = "cmdTranslate";
        this.cmdTranslate.Size = new System.Drawing.Size(255, 30);
        this.cmdTranslate.Text = "&Translate Layout...";
		//
		//toolStripSeparator18
		//
        this.toolStripSeparator18.Name = "toolStripSeparator18";
        this.toolStripSeparator18.Size = new System.Drawing.Size(252, 6);
		//
		//cmdImportLayout
		//
        this.cmdImportLayout.Name = "cmdImportLayout";
        this.cmdImportLayout.Size = new System.Drawing.Size(255, 30);
        this.cmdImportLayout.Text = "&Import Layout From Other App...";
		//
		//cmdViewLayoutStatistics
		//
        this.cmdViewLayoutStatistics.Image = (System.Drawing.Image)resources.GetObject("cmdViewLayoutStatistics.Image");
        this.cmdViewLayoutStatistics.Name = "cmdViewLayoutStatistics";
        this.cmdViewLayoutStatistics.Size = new System.Drawing.Size(255, 30);
        this.cmdViewLayoutStatistics.Text = "In&formation...";
		//
		//toolStripSeparator22
		//
        this.toolStripSeparator22.Name = "toolStripSeparator22";
        this.toolStripSeparator22.Size = new System.Drawing.Size(252, 6);
		//
		//cmdClearLayout
		//
        this.cmdClearLayout.Name = "cmdClearLayout";
        this.cmdClearLayout.Size = new System.Drawing.Size(255, 30);
        this.cmdClearLayout.Text = "&Clear Current Layout";
		//
		//cmdGenerateLayout
		//
        this.cmdGenerateLayout.Image = (System.Drawing.Image)resources.GetObject("cmdGenerateLayout.Image");
        this.cmdGenerateLayout.Name = "cmdGenerateLayout";
        this.cmdGenerateLayout.Size = new System.Drawing.Size(255, 30);
        this.cmdGenerateLayout.Text = "&Generate Default Layout";
		//
		//toolStripSeparator23
		//
        this.toolStripSeparator23.Name = "toolStripSeparator23";
        this.toolStripSeparator23.Size = new System.Drawing.Size(252, 6);
		//
		//cmdAddPage
		//
        this.cmdAddPage.Image = (System.Drawing.Image)resources.GetObject("cmdAddPage.Image");
        this.cmdAddPage.Name = "cmdAddPage";
        this.cmdAddPage.Size = new System.Drawing.Size(255, 30);
        this.cmdAddPage.Text = "New &Page";
		//
		//cmdEditPage
		//
        this.cmdEditPage.Name = "cmdEditPage";
        this.cmdEditPage.Size = new System.Drawing.Size(255, 30);
        this.cmdEditPage.Text = "Edi&t Page Details...";
		//
		//cmdDeletePage
		//
        this.cmdDeletePage.Image = (System.Drawing.Image)resources.GetObject("cmdDeletePage.Image");
        this.cmdDeletePage.Name = "cmdDeletePage";
        this.cmdDeletePage.Size = new System.Drawing.Size(255, 30);
        this.cmdDeletePage.Text = "Delete Pag&e";
		//
		//helpToolStripMenuItem
		//
        this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdHelp, this.toolStripSeparator19, this.cmdWeb, this.toolStripSeparator20, this.cmdAbout });
        this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
        this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 26);
        this.helpToolStripMenuItem.Text = "&Help";
        this.helpToolStripMenuItem.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdHelp
		//
        this.cmdHelp.Image = (System.Drawing.Image)resources.GetObject("cmdHelp.Image");
        this.cmdHelp.Name = "cmdHelp";
        this.cmdHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
        this.cmdHelp.Size = new System.Drawing.Size(286, 30);
        this.cmdHelp.Text = "TelleRa Screen Designer Help";
		//
		//toolStripSeparator19
		//
        this.toolStripSeparator19.Name = "toolStripSeparator19";
        this.toolStripSeparator19.Size = new System.Drawing.Size(283, 6);
		//
		//cmdWeb
		//
        this.cmdWeb.Name = "cmdWeb";
        this.cmdWeb.Size = new System.Drawing.Size(286, 30);
        this.cmdWeb.Text = "TelleRa On The &Web";
		//
		//toolStripSeparator20
		//
        this.toolStripSeparator20.Name = "toolStripSeparator20";
        this.toolStripSeparator20.Size = new System.Drawing.Size(283, 6);
		//
		//cmdAbout
		//
        this.cmdAbout.Name = "cmdAbout";
        this.cmdAbout.Size = new System.Drawing.Size(286, 30);
        this.cmdAbout.Text = "&About TelleRa Screen Designer";
		//
		//toolbar
		//
        this.toolbar.BackColor = System.Drawing.Color.Transparent;
        this.toolbar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.toolbar.ImageScalingSize = new System.Drawing.Size(24, 24);
        this.toolbar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdSaveClose2, this.cmdSave, this.toolStripSeparator15, this.cmdCut2, this.cmdCopy2, this.cmdPaste3, this.toolStripSeparator16, this.cmdUndo2, this.cmdRedo2, this.toolStripSeparator17, this.toolStripLabel1, this.cmdSelectedTheme, this.toolStripSeparator26, this.cmdLayoutNavigator2, this.cmdToolbox2, this.cmdProperties2, this.cmdPropertiesOptions });
        this.toolbar.Location = new System.Drawing.Point(7, 62);
        this.toolbar.MinimumSize = new System.Drawing.Size(0, 31);
        this.toolbar.Name = "toolbar";
        this.toolbar.Size = new System.Drawing.Size(935, 31);
        this.toolbar.TabIndex = 22;
        this.toolbar.Text = "Toolbar";
        this.toolbar.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdSaveClose2
		//
        this.cmdSaveClose2.Image = (System.Drawing.Image)resources.GetObject("cmdSaveClose2.Image");
        this.cmdSaveClose2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdSaveClose2.Name = "cmdSaveClose2";
        this.cmdSaveClose2.Size = new System.Drawing.Size(104, 28);
        this.cmdSaveClose2.Text = "&Save && Close";
        this.cmdSaveClose2.ToolTipText = "Save & Close";
		//
		//cmdSave
		//
        this.cmdSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdSave.Image = (System.Drawing.Image)resources.GetObject("cmdSave.Image");
        this.cmdSave.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdSave.Name = "cmdSave";
        this.cmdSave.Size = new System.Drawing.Size(28, 28);
        this.cmdSave.Text = "Save";
		//
		//toolStripSeparator15
		//
        this.toolStripSeparator15.Name = "toolStripSeparator15";
        this.toolStripSeparator15.Size = new System.Drawing.Size(6, 31);
		//
		//cmdCut2
		//
        this.cmdCut2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdCut2.Image = (System.Drawing.Image)resources.GetObject("cmdCut2.Image");
        this.cmdCut2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdCut2.Name = "cmdCut2";
        this.cmdCut2.Size = new System.Drawing.Size(28, 28);
        this.cmdCut2.Text = "Cut";
		//
		//cmdCopy2
		//
        this.cmdCopy2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdCopy2.Image = (System.Drawing.Image)resources.GetObject("cmdCopy2.Image");
        this.cmdCopy2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdCopy2.Name = "cmdCopy2";
        this.cmdCopy2.Size = new System.Drawing.Size(28, 28);
        this.cmdCopy2.Text = "Copy";
		//
		//cmdPaste3
		//
        this.cmdPaste3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdPaste3.Image = (System.Drawing.Image)resources.GetObject("cmdPaste3.Image");
        this.cmdPaste3.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdPaste3.Name = "cmdPaste3";
        this.cmdPaste3.Size = new System.Drawing.Size(28, 28);
        this.cmdPaste3.Text = "Paste";
		//
		//toolStripSeparator16
		//
        this.toolStripSeparator16.Name = "toolStripSeparator16";
        this.toolStripSeparator16.Size = new System.Drawing.Size(6, 31);
		//
		//cmdUndo2
		//
        this.cmdUndo2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdUndo2.Image = (System.Drawing.Image)resources.GetObject("cmdUndo2.Image");
        this.cmdUndo2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdUndo2.Name = "cmdUndo2";
        this.cmdUndo2.Size = new System.Drawing.Size(28, 28);
        this.cmdUndo2.Text = "Undo";
		//
		//cmdRedo2
		//
        this.cmdRedo2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdRedo2.Image = (System.Drawing.Image)resources.GetObject("cmdRedo2.Image");
        this.cmdRedo2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdRedo2.Name = "cmdRedo2";
        this.cmdRedo2.Size = new System.Drawing.Size(28, 28);
        this.cmdRedo2.Text = "Redo";
		//
		//toolStripSeparator17
		//
        this.toolStripSeparator17.Name = "toolStripSeparator17";
        this.toolStripSeparator17.Size = new System.Drawing.Size(6, 31);
		//
		//toolStripLabel1
		//
        this.toolStripLabel1.ForeColor = System.Drawing.Color.DimGray;
        this.toolStripLabel1.Name = "toolStripLabel1";
        this.toolStripLabel1.Size = new System.Drawing.Size(47, 28);
        this.toolStripLabel1.Text = "Theme:";
		//
		//cmdSelectedTheme
		//
        this.cmdSelectedTheme.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.cmdSelectedTheme.Image = (System.Drawing.Image)resources.GetObject("cmdSelectedTheme.Image");
        this.cmdSelectedTheme.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdSelectedTheme.Name = "cmdSelectedTheme";
        this.cmdSelectedTheme.Size = new System.Drawing.Size(106, 28);
        this.cmdSelectedTheme.Text = "(Default Theme)";
        this.cmdSelectedTheme.DropDownOpening += new System.EventHandler(this.cmdSelectedTheme_DropDownOpening);
        this.cmdSelectedTheme.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.cmdSelectedTheme_DropDownItemClicked);
		//
		//toolStripSeparator26
		//
        this.toolStripSeparator26.Name = "toolStripSeparator26";
        this.toolStripSeparator26.Size = new System.Drawing.Size(6, 31);
		//
		//cmdLayoutNavigator2
		//
        this.cmdLayoutNavigator2.Image = (System.Drawing.Image)resources.GetObject("cmdLayoutNavigator2.Image");
        this.cmdLayoutNavigator2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdLayoutNavigator2.Name = "cmdLayoutNavigator2";
        this.cmdLayoutNavigator2.Size = new System.Drawing.Size(126, 28);
        this.cmdLayoutNavigator2.Text = "Layout Navigator";
		//
		//cmdToolbox2
		//
        this.cmdToolbox2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdToolbox2.Image = (System.Drawing.Image)resources.GetObject("cmdToolbox2.Image");
        this.cmdToolbox2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdToolbox2.Name = "cmdToolbox2";
        this.cmdToolbox2.Size = new System.Drawing.Size(28, 28);
        this.cmdToolbox2.Text = "Toolbox";
		//
		//cmdProperties2
		//
        this.cmdProperties2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.cmdProperties2.Image = (System.Drawing.Image)resources.GetObject("cmdProperties2.Image");
        this.cmdProperties2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdProperties2.Name = "cmdProperties2";
        this.cmdProperties2.Size = new System.Drawing.Size(28, 28);
        this.cmdProperties2.Text = "Properties";
		//
		//cmdPropertiesOptions
		//
        this.cmdPropertiesOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
        this.cmdPropertiesOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdPropOptionAlphaSort, this.cmdPropOptionGrouped, this.toolStripSeparator5, this.cmdPropOptionShowHelp });
        this.cmdPropertiesOptions.Image = (System.Drawing.Image)resources.GetObject("cmdPropertiesOptions.Image");
        this.cmdPropertiesOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdPropertiesOptions.Name = "cmdPropertiesOptions";
        this.cmdPropertiesOptions.Size = new System.Drawing.Size(13, 28);
        this.cmdPropertiesOptions.Text = "toolStripDropDownButton1";
        this.cmdPropertiesOptions.ToolTipText = "Properties Options";
        this.cmdPropertiesOptions.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdPropOptionAlphaSort
		//
        this.cmdPropOptionAlphaSort.Checked = true;
        this.cmdPropOptionAlphaSort.CheckState = System.Windows.Forms.CheckState.Checked;
        this.cmdPropOptionAlphaSort.Name = "cmdPropOptionAlphaSort";
        this.cmdPropOptionAlphaSort.Size = new System.Drawing.Size(219, 22);
        this.cmdPropOptionAlphaSort.Text = "Show Alphabetically";
		//
		//cmdPropOptionGrouped
		//
        this.cmdPropOptionGrouped.Name = "cmdPropOptionGrouped";
        this.cmdPropOptionGrouped.Size = new System.Drawing.Size(219, 22);
        this.cmdPropOptionGrouped.Text = "Show Grouped by Category";
		//
		//toolStripSeparator5
		//
        this.toolStripSeparator5.Name = "toolStripSeparator5";
        this.toolStripSeparator5.Size = new System.Drawing.Size(216, 6);
		//
		//cmdPropOptionShowHelp
		//
        this.cmdPropOptionShowHelp.Checked = true;
        this.cmdPropOptionShowHelp.CheckState = System.Windows.Forms.CheckState.Checked;
        this.cmdPropOptionShowHelp.Name = "cmdPropOptionShowHelp";
        this.cmdPropOptionShowHelp.Size = new System.Drawing.Size(219, 22);
        this.cmdPropOptionShowHelp.Text = "Show Help";
		//
		//toolbarTabs
		//
        this.toolbarTabs.BackColor = System.Drawing.Color.Transparent;
        this.toolbarTabs.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.toolbarTabs.ImageScalingSize = new System.Drawing.Size(24, 24);
        this.toolbarTabs.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdTabOrder2 });
        this.toolbarTabs.Location = new System.Drawing.Point(7, 31);
        this.toolbarTabs.MinimumSize = new System.Drawing.Size(0, 31);
        this.toolbarTabs.Name = "toolbarTabs";
        this.toolbarTabs.Size = new System.Drawing.Size(935, 31);
        this.toolbarTabs.TabIndex = 24;
        this.toolbarTabs.Text = "Tabs Toolbar";
        this.toolbarTabs.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdTabOrder2
		//
        this.cmdTabOrder2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
        this.cmdTabOrder2.ImageTransparentColor = System.Drawing.Color.Magenta;
        this.cmdTabOrder2.Name = "cmdTabOrder2";
        this.cmdTabOrder2.Size = new System.Drawing.Size(98, 28);
        this.cmdTabOrder2.Text = "&Finish Tab Order";
		//
		//pnlViewHost
		//
        this.pnlViewHost.BackColor = System.Drawing.SystemColors.ControlDarkDark;
        this.pnlViewHost.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.pnlViewHost.ContextMenuStrip = this.contextMenuDesigner;
        this.pnlViewHost.Dock = System.Windows.Forms.DockStyle.Fill;
        this.pnlViewHost.ForeColor = System.Drawing.SystemColors.ControlText;
        this.pnlViewHost.ImeMode = System.Windows.Forms.ImeMode.Off;
        this.pnlViewHost.Location = new System.Drawing.Point(246, 93);
        this.pnlViewHost.Name = "pnlViewHost";
        this.pnlViewHost.Size = new System.Drawing.Size(402, 432);
        this.pnlViewHost.TabIndex = 26;
		//
		//contextMenuDesigner
		//
        this.contextMenuDesigner.ImageScalingSize = new System.Drawing.Size(24, 24);
        this.contextMenuDesigner.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdEditStep, this.cmdSelectGroup, this.toolStripSeparator1, this.cmdBringToFront2, this.cmdSendToBack2, this.toolStripSeparator2, this.cmdGroupItems, this.cmdUngroupItems, this.toolStripSeparator25, this.cmdCopy3, this.cmdPaste2, this.cmdPasteStyle, this.toolStripSeparator3, this.menuResize2 });
        this.contextMenuDesigner.MinimumSize = new System.Drawing.Size(0, 30);
        this.contextMenuDesigner.Name = "contextMenuDesigner";
        this.contextMenuDesigner.Size = new System.Drawing.Size(200, 328);
        this.contextMenuDesigner.Text = "Designer Context Menu";
        this.contextMenuDesigner.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuDesigner_Opening);
        this.contextMenuDesigner.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdEditStep
		//
        this.cmdEditStep.Name = "cmdEditStep";
        this.cmdEditStep.Size = new System.Drawing.Size(199, 30);
        this.cmdEditStep.Text = "&Edit Step...";
		//
		//cmdSelectGroup
		//
        this.cmdSelectGroup.Name = "cmdSelectGroup";
        this.cmdSelectGroup.Size = new System.Drawing.Size(199, 30);
        this.cmdSelectGroup.Text = "Select &Group";
		//
		//toolStripSeparator1
		//
        this.toolStripSeparator1.Name = "toolStripSeparator1";
        this.toolStripSeparator1.Size = new System.Drawing.Size(196, 6);
		//
		//cmdBringToFront2
		//
        this.cmdBringToFront2.Image = (System.Drawing.Image)resources.GetObject("cmdBringToFront2.Image");
        this.cmdBringToFront2.Name = "cmdBringToFront2";
        this.cmdBringToFront2.Size = new System.Drawing.Size(199, 30);
        this.cmdBringToFront2.Text = "Bring To &Front";
		//
		//cmdSendToBack2
		//
        this.cmdSendToBack2.Image = (System.Drawing.Image)resources.GetObject("cmdSendToBack2.Image");
        this.cmdSendToBack2.Name = "cmdSendToBack2";
        this.cmdSendToBack2.Size = new System.Drawing.Size(199, 30);
        this.cmdSendToBack2.Text = "Send to &Back";
		//
		//toolStripSeparator2
		//
        this.toolStripSeparator2.Name = "toolStripSeparator2";
        this.toolStripSeparator2.Size = new System.Drawing.Size(196, 6);
		//
		//cmdGroupItems
		//
        this.cmdGroupItems.Image = (System.Drawing.Image)resources.GetObject("cmdGroupItems.Image");
        this.cmdGroupItems.Name = "cmdGroupItems";
        this.cmdGroupItems.Size = new System.Drawing.Size(199, 30);
        this.cmdGroupItems.Text = "&Group Items";
		//
		//cmdUngroupItems
		//
        this.cmdUngroupItems.Name = "cmdUngroupItems";
        this.cmdUngroupItems.Size = new System.Drawing.Size(199, 30);
        this.cmdUngroupItems.Text = "&Ungroup Items";
		//
		//toolStripSeparator25
		//
        this.toolStripSeparator25.Name = "toolStripSeparator25";
        this.toolStripSeparator25.Size = new System.Drawing.Size(196, 6);
		//
		//cmdCopy3
		//
        this.cmdCopy3.Image = (System.Drawing.Image)resources.GetObject("cmdCopy3.Image");
        this.cmdCopy3.Name = "cmdCopy3";
        this.cmdCopy3.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control));
        this.cmdCopy3.Size = new System.Drawing.Size(199, 30);
        this.cmdCopy3.Text = "&Copy";
		//
		//cmdPaste2
		//
        this.cmdPaste2.Image = (System.Drawing.Image)resources.GetObject("cmdPaste2.Image");
        this.cmdPaste2.Name = "cmdPaste2";
        this.cmdPaste2.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.V | System.Windows.Forms.Keys.Control));
        this.cmdPaste2.Size = new System.Drawing.Size(199, 30);
        this.cmdPaste2.Text = "&Paste";
		//
		//cmdPasteStyle
		//
        this.cmdPasteStyle.Name = "cmdPasteStyle";
        this.cmdPasteStyle.Size = new System.Drawing.Size(199, 30);
        this.cmdPasteStyle.Text = "Paste &Style...";
		//
		//toolStripSeparator3
		//
        this.toolStripSeparator3.Name = "toolStripSeparator3";
        this.toolStripSeparator3.Size = new System.Drawing.Size(196, 6);
		//
		//menuResize2
		//
        this.menuResize2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdNoResize2, this.toolStripSeparator4, this.cmdResizeWidth2, this.cmdRightJustify2 });
        this.menuResize2.Name = "menuResize2";
        this.menuResize2.Size = new System.Drawing.Size(199, 30);
        this.menuResize2.Text = "&Resizing && Movement";
        this.menuResize2.DropDownItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdNoResize2
		//
        this.cmdNoResize2.Image = (System.Drawing.Image)resources.GetObject("cmdNoResize2.Image");
        this.cmdNoResize2.Name = "cmdNoResize2";
        this.cmdNoResize2.Size = new System.Drawing.Size(208, 30);
        this.cmdNoResize2.Text = "Do Not Move Or Resize";
		//
		//toolStripSeparator4
		//
        this.toolStripSeparator4.Name = "toolStripSeparator4";
        this.toolStripSeparator4.Size = new System.Drawing.Size(205, 6);
		//
		//cmdResizeWidth2
		//
        this.cmdResizeWidth2.Image = (System.Drawing.Image)resources.GetObject("cmdResizeWidth2.Image");
        this.cmdResizeWidth2.Name = "cmdResizeWidth2";
        this.cmdResizeWidth2.Size = new System.Drawing.Size(208, 30);
        this.cmdResizeWidth2.Text = "Resize &Width With Form";
		//
		//cmdRightJustify2
		//
        this.cmdRightJustify2.Image = (System.Drawing.Image)resources.GetObject("cmdRightJustify2.Image");
        this.cmdRightJustify2.Name = "cmdRightJustify2";
        this.cmdRightJustify2.Size = new System.Drawing.Size(208, 30);
        this.cmdRightJustify2.Text = "Right &Justify With Form";
		//
		//pnlToolArea
		//
        this.pnlToolArea.BackColor = System.Drawing.Color.Transparent;
        this.pnlToolArea.Controls.Add(this.flatTabToolbox);
        this.pnlToolArea.Controls.Add(this.splitter2);
        this.pnlToolArea.Controls.Add(this.pnlProperties);
        this.pnlToolArea.Dock = System.Windows.Forms.DockStyle.Right;
        this.pnlToolArea.Location = new System.Drawing.Point(657, 93);
        this.pnlToolArea.Name = "pnlToolArea";
        this.pnlToolArea.Size = new System.Drawing.Size(285, 432);
        this.pnlToolArea.TabIndex = 27;
        this.pnlToolArea.Resize += new System.EventHandler(this.pnlToolArea_Resize);
		//
		//flatTabToolbox
		//
        this.flatTabToolbox.Controls.Add(this.tabSteps);
        this.flatTabToolbox.Controls.Add(this.tabNewSteps);
        this.flatTabToolbox.Controls.Add(this.tabControls);
        this.flatTabToolbox.Controls.Add(this.tabStyles);
        this.flatTabToolbox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.flatTabToolbox.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.flatTabToolbox.ItemSize = new System.Drawing.Size(0, 22);
        this.flatTabToolbox.Location = new System.Drawing.Point(0, 0);
        this.flatTabToolbox.Name = "flatTabToolbox";
        this.flatTabToolbox.SelectedIndex = 0;
        this.flatTabToolbox.ShowToolTips = true;
        this.flatTabToolbox.Size = new System.Drawing.Size(285, 229);
        this.flatTabToolbox.TabIndex = 9;
        this.flatTabToolbox.Text = "Tabs";
        this.flatTabToolbox.SelectedIndexChanged += new System.EventHandler(this.flatTabToolbox_SelectedIndexChanged);
		//
		//tabSteps
		//
        this.tabSteps.BackColor = System.Drawing.SystemColors.Window;
        this.tabSteps.Controls.Add(this.lstSteps);
        this.tabSteps.Controls.Add(this.panel1);
        this.tabSteps.Controls.Add(this.lblNone);
        this.tabSteps.Location = new System.Drawing.Point(4, 26);
        this.tabSteps.Name = "tabSteps";
        this.tabSteps.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.tabSteps.Size = new System.Drawing.Size(277, 199);
        this.tabSteps.TabIndex = 0;
        this.tabSteps.Text = "Unused Steps";
        this.tabSteps.ToolTipText = "Unused Steps";
		//
		//lstSteps
		//
        this.lstSteps.BackColor = System.Drawing.SystemColors.Window;
        this.lstSteps.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lstSteps.ContextMenuStrip = this.unusedStepsContext;
        this.lstSteps.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lstSteps.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.lstSteps.FormattingEnabled = true;
        this.lstSteps.IntegralHeight = false;
        this.lstSteps.ItemHeight = 23;
        this.lstSteps.Location = new System.Drawing.Point(0, 31);
        this.lstSteps.Name = "lstSteps";
        this.lstSteps.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
        this.lstSteps.Size = new System.Drawing.Size(277, 168);
        this.lstSteps.TabIndex = 4;
		//
		//unusedStepsContext
		//
        this.unusedStepsContext.ImageScalingSize = new System.Drawing.Size(24, 24);
        this.unusedStepsContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.cmdEditStep2 });
        this.unusedStepsContext.Name = "unusedStepsContext";
        this.unusedStepsContext.Size = new System.Drawing.Size(130, 26);
        this.unusedStepsContext.Text = "Unused Steps Context Menu";
        this.unusedStepsContext.Opening += new System.ComponentModel.CancelEventHandler(this.unusedStepsContext_Opening);
        this.unusedStepsContext.ItemClicked += new ToolStripItemClickedEventHandler(this.menuStrip1_ItemClicked);
		//
		//cmdEditStep2
		//
        this.cmdEditStep2.Name = "cmdEditStep2";
        this.cmdEditStep2.Size = new System.Drawing.Size(129, 22);
        this.cmdEditStep2.Text = "&Edit Step...";
		//
		//panel1
		//
        this.panel1.BackColor = System.Drawing.Color.Transparent;
        this.panel1.Controls.Add(this.searchUnusedSteps);
        this.panel1.Controls.Add(this.chkSortUnused);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
        this.panel1.Location = new System.Drawing.Point(0, 2);
        this.panel1.Name = "panel1";
        this.panel1.Padding = new System.Windows.Forms.Padding(4, 3, 2, 2);
        this.panel1.Size = new System.Drawing.Size(277, 29);
        this.panel1.TabIndex = 3;
        this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
		//
		//searchUnusedSteps
		//
        this.searchUnusedSteps.BackColor = System.Drawing.Color.Transparent;
        this.searchUnusedSteps.BorderColor = System.Drawing.Color.Gray;
        this.searchUnusedSteps.Dock = System.Windows.Forms.DockStyle.Fill;
        this.searchUnusedSteps.EditBackColor = System.Drawing.SystemColors.Window;
        this.searchUnusedSteps.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.searchUnusedSteps.ForeColor = System.Drawing.SystemColors.ControlText;
        this.searchUnusedSteps.Location = new System.Drawing.Point(59, 3);
        this.searchUnusedSteps.Name = "searchUnusedSteps";
        this.searchUnusedSteps.ShowBorder = true;
        this.searchUnusedSteps.Size = new System.Drawing.Size(216, 22);
        this.searchUnusedSteps.TabIndex = 4;
        this.searchUnusedSteps.PerformSearch += new TelleRa.DotNet.Controls.SearchBar.PerformSearchHandler(this.searchUnusedSteps_PerformSearch);
		//
		//chkSortUnused
		//
        this.chkSortUnused.AutoSize = true;
        this.chkSortUnused.BackColor = System.Drawing.Color.Transparent;
        this.chkSortUnused.Dock = System.Windows.Forms.DockStyle.Left;
        this.chkSortUnused.ForeColor = System.Drawing.SystemColors.ControlText;
        this.chkSortUnused.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.chkSortUnused.Location = new System.Drawing.Point(4, 3);
        this.chkSortUnused.Name = "chkSortUnused";
        this.chkSortUnused.Padding = new System.Windows.Forms.Padding(0, 0, 8, 0);
        this.chkSortUnused.Size = new System.Drawing.Size(55, 24);
        this.chkSortUnused.TabIndex = 3;
        this.chkSortUnused.Text = "Sort";
        this.chkSortUnused.UseVisualStyleBackColor = false;
        this.chkSortUnused.CheckedChanged += new System.EventHandler(this.chkSortUnused_CheckedChanged);
		//
		//lblNone
		//
        this.lblNone.AlignmentCenterCenter = true;
        this.lblNone.AlignmentTopCenter = false;
        this.lblNone.CornerWidthInches = 0D;
        this.lblNone.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblNone.ForeColorAlpha = ((byte)(223));
        this.lblNone.Image = null;
        this.lblNone.Location = new System.Drawing.Point(0, 2);
        this.lblNone.Name = "lblNone";
        this.lblNone.ShowBorder = false;
        this.lblNone.Size = new System.Drawing.Size(277, 197);
        this.lblNone.TabIndex = 5;
        this.lblNone.Text = "No available steps";
		//
		//tabNewSteps
		//
        this.tabNewSteps.BackColor = System.Drawing.SystemColors.Window;
        this.tabNewSteps.Controls.Add(this.lstNewSteps);
        this.tabNewSteps.Location = new System.Drawing.Point(4, 26);
        this.tabNewSteps.Name = "tabNewSteps";
        this.tabNewSteps.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.tabNewSteps.Size = new System.Drawing.Size(192, 70);
        this.tabNewSteps.TabIndex = 1;
        this.tabNewSteps.Text = "Create Steps";
        this.tabNewSteps.ToolTipText = "Create New Steps";
		//
		//lstNewSteps
		//
        this.lstNewSteps.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lstNewSteps.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lstNewSteps.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.lstNewSteps.FormattingEnabled = true;
        this.lstNewSteps.IntegralHeight = false;
        this.lstNewSteps.ItemHeight = 23;
        this.lstNewSteps.Location = new System.Drawing.Point(0, 2);
        this.lstNewSteps.Name = "lstNewSteps";
        this.lstNewSteps.Size = new System.Drawing.Size(192, 68);
        this.lstNewSteps.TabIndex = 5;
		//
		//tabControls
		//
        this.tabControls.BackColor = System.Drawing.SystemColors.Window;
        this.tabControls.Controls.Add(this.lstToolbox);
        this.tabControls.Location = new System.Drawing.Point(4, 26);
        this.tabControls.Name = "tabControls";
        this.tabControls.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.tabControls.Size = new System.Drawing.Size(192, 70);
        this.tabControls.TabIndex = 2;
        this.tabControls.Text = "Tools";
        this.tabControls.ToolTipText = "Tools and Decorations";
		//
		//lstToolbox
		//
        this.lstToolbox.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.lstToolbox.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lstToolbox.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
        this.lstToolbox.FormattingEnabled = true;
        this.lstToolbox.IntegralHeight = false;
        this.lstToolbox.ItemHeight = 23;
        this.lstToolbox.Location = new System.Drawing.Point(0, 2);
        this.lstToolbox.Name = "lstToolbox";
        this.lstToolbox.Size = new System.Drawing.Size(192, 68);
        this.lstToolbox.TabIndex = 6;
		//
		//tabStyles
		//
        this.tabStyles.BackColor = System.Drawing.SystemColors.Window;
        this.tabStyles.Controls.Add(this.gridStyles);
        this.tabStyles.Controls.Add(this.btnSaveStyle);
        this.tabStyles.Location = new System.Drawing.Point(4, 26);
        this.tabStyles.Name = "tabStyles";
        this.tabStyles.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.tabStyles.Size = new System.Drawing.Size(192, 70);
        this.tabStyles.TabIndex = 3;
        this.tabStyles.Text = "Styles";
        this.tabStyles.ToolTipText = "Styles";
		//
		//gridStyles
		//
        this.gridStyles.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQIAAAAQAAAABAEFU3R5bGUAAAAAAAABABYAAAAEAQtEZXNjcmlwdGlvbsgAAAABAAEA");
        this.gridStyles.CurrentRow = 0;
        this.gridStyles.DataRowHeight = 48;
        this.gridStyles.Dock = System.Windows.Forms.DockStyle.Fill;
        this.gridStyles.ExtendedColumn = 1;
        this.gridStyles.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.gridStyles.Location = new System.Drawing.Point(0, 2);
        this.gridStyles.Name = "gridStyles";
        this.gridStyles.ShowBorder = false;
        this.gridStyles.ShowFixedRow = false;
        this.gridStyles.ShowVerticalGridLines = false;
        this.gridStyles.Size = new System.Drawing.Size(192, 43);
        this.gridStyles.TabIndex = 0;
        this.gridStyles.Text = "stylesGrid1";
        this.gridStyles.TotalRows = 0;
        this.gridStyles.UnusedAreaColor = System.Drawing.SystemColors.Window;
        this.gridStyles.UserLogin = null;
        this.gridStyles.StyleEdited += new TelleRa.DotNet.ScreenDesign.StylesGrid.StyleEditedDelegate(this.gridStyles_StyleEdited);
        this.gridStyles.GridCellClicked += new TelleRa.DotNet.Controls.InfoGrid.GridCellClickedHandler(this.stylesGrid1_GridCellClicked);
		//
		//btnSaveStyle
		//
        this.btnSaveStyle.BackColor = System.Drawing.Color.Transparent;
        this.btnSaveStyle.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.btnSaveStyle.Image = (System.Drawing.Bitmap)resources.GetObject("btnSaveStyle.Image");
        this.btnSaveStyle.ImageOver = null;
        this.btnSaveStyle.Location = new System.Drawing.Point(0, 45);
        this.btnSaveStyle.Name = "btnSaveStyle";
        this.btnSaveStyle.ShowFocus = false;
        this.btnSaveStyle.ShowText = true;
        this.btnSaveStyle.Size = new System.Drawing.Size(192, 25);
        this.btnSaveStyle.TabIndex = 2;
        this.btnSaveStyle.Text = "Save Style";
        this.btnSaveStyle.Click += new System.EventHandler(this.btnSaveStyle_Click);
		//
		//splitter2
		//
        this.splitter2.BackColor = System.Drawing.Color.Transparent;
        this.splitter2.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.splitter2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        this.splitter2.Location = new System.Drawing.Point(0, 229);
        this.splitter2.MinExtra = 100;
        this.splitter2.MinSize = 100;
        this.splitter2.Name = "splitter2";
        this.splitter2.Size = new System.Drawing.Size(285, 9);
        this.splitter2.TabIndex = 1;
        this.splitter2.TabStop = false;
		//
		//pnlProperties
		//
        this.pnlProperties.ColumnCount = 1;
        this.pnlProperties.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.pnlProperties.Controls.Add(this.cmbJumpStep, 0, 0);
        this.pnlProperties.Controls.Add(this.propertyGrid, 0, 1);
        this.pnlProperties.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.pnlProperties.Location = new System.Drawing.Point(0, 238);
        this.pnlProperties.Name = "pnlProperties";
        this.pnlProperties.RowCount = 2;
        this.pnlProperties.RowStyles.Add(new System.Windows.Forms.RowStyle());
        this.pnlProperties.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
        this.pnlProperties.Size = new System.Drawing.Size(285, 194);
        this.pnlProperties.TabIndex = 3;
        this.pnlProperties.Visible = false;
		//
		//cmbJumpStep
		//
        this.cmbJumpStep.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
        this.cmbJumpStep.BackColor = System.Drawing.SystemColors.Window;
        this.cmbJumpStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbJumpStep.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
        this.cmbJumpStep.FormattingEnabled = true;
        this.cmbJumpStep.Location = new System.Drawing.Point(0, 0);
        this.cmbJumpStep.Margin = new System.Windows.Forms.Padding(0);
        this.cmbJumpStep.Name = "cmbJumpStep";
        this.cmbJumpStep.Size = new System.Drawing.Size(285, 23);
        this.cmbJumpStep.TabIndex = 2;
        this.cmbJumpStep.SelectedIndexChanged += new System.EventHandler(this.cmbJumpStep_SelectedIndexChanged);
		//
		//propertyGrid
		//
        this.propertyGrid.BackColor = System.Drawing.SystemColors.Control;
        this.propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
        this.propertyGrid.Location = new System.Drawing.Point(0, 25);
        this.propertyGrid.Margin = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.propertyGrid.Name = "propertyGrid";
        this.propertyGrid.PropertySort = System.Windows.Forms.PropertySort.Alphabetical;
        this.propertyGrid.Size = new System.Drawing.Size(285, 169);
        this.propertyGrid.TabIndex = 1;
        this.propertyGrid.ToolbarVisible = false;
		//
		//splitter1
		//
        this.splitter1.BackColor = System.Drawing.Color.Transparent;
        this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
        this.splitter1.Location = new System.Drawing.Point(648, 93);
        this.splitter1.MinExtra = 200;
        this.splitter1.MinSize = 200;
        this.splitter1.Name = "splitter1";
        this.splitter1.Size = new System.Drawing.Size(9, 432);
        this.splitter1.TabIndex = 28;
        this.splitter1.TabStop = false;
		//
		//splitterNavigator
		//
        this.splitterNavigator.BackColor = System.Drawing.Color.Transparent;
        this.splitterNavigator.Location = new System.Drawing.Point(237, 93);
        this.splitterNavigator.MinExtra = 200;
        this.splitterNavigator.MinSize = 200;
        this.splitterNavigator.Name = "splitterNavigator";
        this.splitterNavigator.Size = new System.Drawing.Size(9, 432);
        this.splitterNavigator.TabIndex = 30;
        this.splitterNavigator.TabStop = false;
		//
		//pnlStatusBar
		//
        this.pnlStatusBar.BackColor = System.Drawing.Color.Transparent;
        this.pnlStatusBar.Controls.Add(this.lblSelection);
        this.pnlStatusBar.Controls.Add(this.lblSize);
        this.pnlStatusBar.Controls.Add(this.lblWorkflow);
        this.pnlStatusBar.Controls.Add(this.lblFileSize);
        this.pnlStatusBar.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.pnlStatusBar.ForeColor = System.Drawing.SystemColors.ControlText;
        this.pnlStatusBar.Location = new System.Drawing.Point(7, 525);
        this.pnlStatusBar.Name = "pnlStatusBar";
        this.pnlStatusBar.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
        this.pnlStatusBar.Size = new System.Drawing.Size(935, 24);
        this.pnlStatusBar.TabIndex = 31;
		//
		//lblSelection
		//
        this.lblSelection.AlignmentCenterCenter = false;
        this.lblSelection.AlignmentTopCenter = false;
        this.lblSelection.CornerWidthInches = 0D;
        this.lblSelection.Dock = System.Windows.Forms.DockStyle.Fill;
        this.lblSelection.Image = null;
        this.lblSelection.Location = new System.Drawing.Point(0, 2);
        this.lblSelection.Name = "lblSelection";
        this.lblSelection.Padding = new System.Windows.Forms.Padding(0, 0, 4, 0);
        this.lblSelection.ShowBorder = false;
        this.lblSelection.Size = new System.Drawing.Size(522, 22);
        this.lblSelection.TabIndex = 0;
        this.lblSelection.Text = "TelleRa Screen Designer";
		//
		//lblSize
		//
        this.lblSize.AlignmentCenterCenter = false;
        this.lblSize.AlignmentTopCenter = false;
        this.lblSize.CornerWidthInches = 0D;
        this.lblSize.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblSize.Image = null;
        this.lblSize.Location = new System.Drawing.Point(522, 2);
        this.lblSize.Name = "lblSize";
        this.lblSize.ShowBorder = false;
        this.lblSize.Size = new System.Drawing.Size(135, 22);
        this.lblSize.TabIndex = 1;
		//
		//lblWorkflow
		//
        this.lblWorkflow.AlignmentCenterCenter = false;
        this.lblWorkflow.AlignmentTopCenter = false;
        this.lblWorkflow.CornerWidthInches = 0D;
        this.lblWorkflow.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblWorkflow.Image = null;
        this.lblWorkflow.Location = new System.Drawing.Point(657, 2);
        this.lblWorkflow.Name = "lblWorkflow";
        this.lblWorkflow.ShowBorder = false;
        this.lblWorkflow.Size = new System.Drawing.Size(173, 22);
        this.lblWorkflow.TabIndex = 2;
		//
		//lblFileSize
		//
        this.lblFileSize.AlignmentCenterCenter = false;
        this.lblFileSize.AlignmentTopCenter = false;
        this.lblFileSize.CornerWidthInches = 0D;
        this.lblFileSize.Dock = System.Windows.Forms.DockStyle.Right;
        this.lblFileSize.Image = null;
        this.lblFileSize.Location = new System.Drawing.Point(830, 2);
        this.lblFileSize.Name = "lblFileSize";
        this.lblFileSize.ShowBorder = false;
        this.lblFileSize.Size = new System.Drawing.Size(105, 22);
        this.lblFileSize.TabIndex = 3;
        this.lblFileSize.Text = "0 bytes";
        this.lblFileSize.Click += new System.EventHandler(this.lblFileSize_Click);
		//
		//layoutNavigator
		//
        this.layoutNavigator.BackColor = System.Drawing.SystemColors.Window;
        this.layoutNavigator.ComboBackColor = System.Drawing.SystemColors.Control;
        this.layoutNavigator.ComboBorderColor = System.Drawing.SystemColors.ControlDark;
        this.layoutNavigator.ComboForeColor = System.Drawing.SystemColors.WindowText;
        this.layoutNavigator.Dock = System.Windows.Forms.DockStyle.Left;
        this.layoutNavigator.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.layoutNavigator.Location = new System.Drawing.Point(7, 93);
        this.layoutNavigator.Name = "layoutNavigator";
        this.layoutNavigator.Padding = new System.Windows.Forms.Padding(1);
        this.layoutNavigator.PageListBackColor = System.Drawing.SystemColors.Window;
        this.layoutNavigator.Size = new System.Drawing.Size(230, 432);
        this.layoutNavigator.TabIndex = 29;
        this.layoutNavigator.SelectionChanged += new TelleRa.DotNet.ScreenDesign.LayoutNavigator.PageSelectionHandler(this.layoutNavigator_SelectionChanged);
		//
		//toolStripSeparator30
		//
        this.toolStripSeparator30.Name = "toolStripSeparator30";
        this.toolStripSeparator30.Size = new System.Drawing.Size(197, 6);
		//
		//cmdCenterOnForm
		//
        this.cmdCenterOnForm.Name = "cmdCenterOnForm";
        this.cmdCenterOnForm.Size = new System.Drawing.Size(200, 30);
        this.cmdCenterOnForm.Text = "&Center Horizontally";
		//
		//frmScreenDesigner
		//
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.ClientSize = new System.Drawing.Size(949, 551);
        this.Controls.Add(this.pnlViewHost);
        this.Controls.Add(this.splitterNavigator);
        this.Controls.Add(this.layoutNavigator);
        this.Controls.Add(this.splitter1);
        this.Controls.Add(this.pnlToolArea);
        this.Controls.Add(this.toolbar);
        this.Controls.Add(this.toolbarTabs);
        this.Controls.Add(this.menuStrip);
        this.Controls.Add(this.pnlStatusBar);
        this.Font = new System.Drawing.Font("Segoe UI", 9F);
        this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        this.MinimumSize = new System.Drawing.Size(669, 502);
        this.Name = "frmScreenDesigner";
        this.Padding = new System.Windows.Forms.Padding(7, 1, 7, 2);
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
        this.Text = "TelleRa Screen Designer";
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmScreenDesigner_FormClosing);
        this.Load += new System.EventHandler(this.frmScreenDesigner_Load);
        this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmScreenDesigner_Paint);
        this.menuStrip.ResumeLayout(false);
        this.menuStrip.PerformLayout();
        this.toolbar.ResumeLayout(false);
        this.toolbar.PerformLayout();
        this.toolbarTabs.ResumeLayout(false);
        this.toolbarTabs.PerformLayout();
        this.contextMenuDesigner.ResumeLayout(false);
        this.pnlToolArea.ResumeLayout(false);
        this.flatTabToolbox.ResumeLayout(false);
        this.tabSteps.ResumeLayout(false);
        this.unusedStepsContext.ResumeLayout(false);
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        this.tabNewSteps.ResumeLayout(false);
        this.tabControls.ResumeLayout(false);
        this.tabStyles.ResumeLayout(false);
        this.pnlProperties.ResumeLayout(false);
        this.pnlStatusBar.ResumeLayout(false);
        this.ResumeLayout(false);
        this.PerformLayout();
	}

}
}
