/*
 * Runs a dialog that edits the settings of a workflow step which acts on an app instance. It can
 * start or resume an app, cancel it, rename it, or save results to the parent. The constructor
 * decodes the step's current settings from workflow.Parameters and fills the operation combo, step
 * combos and grid editors. RefreshScreen copies those settings into the controls, and
 * EnableControls shows the one panel that matches the chosen operation. On OK, RealizeChanges
 * checks the input, builds a new config (using SaveSourceTargetInfo for the copy grid) and writes
 * its bytes back to workflow.Parameters. The event handlers added in the constructor are removed
 * again when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.Help;
namespace TelleRa.DotNet.Workflow
{
	/// <summary>
	/// Shown as a dialog: it sets DialogResult to OK only after the settings have been written
	/// back, and to Cancel otherwise.
	/// </summary>
	public class frmAppOperation : Form
	{
		#region Constructor
		/// <summary>
		/// Order matters here. The operation items must exist before RefreshScreen selects the
		/// stored operation. EnableControls casts cmbOperation.SelectedItem, so it has to run after
		/// RefreshScreen has made a selection.
		/// </summary>
		public frmAppOperation(LibraryWorkflow Workflow)
		{
			InitializeComponent();
			workflow=Workflow;
			config=AppOperationConfig.GetConfig(workflow.Parameters);
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.ResumeParent));
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.CancelApp));
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.CloseParent));
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.StartNewApp));
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.ResumeRunningApp));
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.ParentResults));
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.ChangeName));
			cmbOperation.Items.Add(new EnumDescription<AppOperationType>(AppOperationType.GetCellLockedValue));
			cmbSessionIDStep.Bind(workflow.TaskDesigner,new ResultType[1],null);
			cmbResumeApp.Bind(workflow.TaskDesigner,new ResultType[1],null);
			cmbCancelSessionID.Bind(workflow.TaskDesigner,new ResultType[1],null);
			gridSourceTarget.BeforeEditCell+=new GeneralDesktopList.BeforeEditCellHandler(gridSourceTarget_BeforeEditCell);
			// The step lists in these combo editors start empty. They are filled on demand: column
			// 1 of both grids by the BeforeEditCell handlers, and column 2 of gridSourceTarget by
			// cmbTask_SelectedIndexChanged.
			gridSourceTarget.AddEditor(1,new GridComboColumnEditor<LibraryStep>(true,new List<ListEntry<LibraryStep>>(),false));
			gridSourceTarget.AddEditor(2,new GridComboColumnEditor<string>(true,new List<ListEntry<string>>(),false));
			gridSourceTarget.AddEditor(3,new GridColumnDeleteButton());
			gridSourceTarget.AllowDeleteWithKeyboard=true;
			gridResults.BeforeEditCell+=new GeneralDesktopList.BeforeEditCellHandler(gridResults_BeforeEditCell);
			gridResults.AddEditor(1,new GridComboColumnEditor<string>(false,new List<ListEntry<string>>(),false));
			gridResults.AddEditor(2,new GridColumnDeleteButton());
			gridResults.AllowDeleteWithKeyboard=true;
			workflow.TaskDesigner.TaskChanged+=new StepChangeHandler(TaskDesigner_TaskChanged);
			RefreshScreen();
			EnableControls();
		}

		/// <summary>
		/// When steps are added, deleted or renamed, the cached step lists are emptied. The next
		/// BeforeEditCell then rebuilds them from the current steps. Other change types leave the
		/// lists untouched.
		/// </summary>
		private void TaskDesigner_TaskChanged(LibraryStepChange ChangeType,LibraryStep ChangedStep,object OldData)
		{
			switch (ChangeType)
			{
				case LibraryStepChange.StepAdded:
				case LibraryStepChange.StepDeleted:
				case LibraryStepChange.StepRenamed:
					((GridComboColumnEditor<LibraryStep>) gridSourceTarget.GetEditor(1)).ChangeValues(new List<ListEntry<LibraryStep>>());
					((GridComboColumnEditor<string>) gridResults.GetEditor(1)).ChangeValues(new List<ListEntry<string>>());
					break;
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// The step being edited. Its Parameters are read once in the constructor and replaced only
		/// when RealizeChanges succeeds.
		/// </summary>
		LibraryWorkflow workflow;
		/// <summary>
		/// Snapshot of the stored settings, used only to fill the controls. RealizeChanges builds a
		/// separate config instead of changing this one.
		/// </summary>
		AppOperationConfig config;
		#endregion

		#region Field Reactions
		/// <summary>
		/// The source column is rebuilt only when its list is empty. The list holds the parent
		/// app's steps that can store data. Each entry's value is the LibraryStep object itself, so
		/// a chosen cell holds a LibraryStep, which DrawGridCell and SaveSourceTargetInfo
		/// recognize.
		/// </summary>
		private void gridSourceTarget_BeforeEditCell(int Row,ref int Column,ref bool Cancel)
		{
			if (Column==1)
			{
				// populate the list of fields
				GridComboColumnEditor<LibraryStep> e=(GridComboColumnEditor<LibraryStep>) gridSourceTarget.GetEditor(1);
				if (e.Count==0)
				{
					List<ListEntry<LibraryStep>> colList=new List<ListEntry<LibraryStep>>();
					foreach (LibraryStep ls in workflow.ParentTask.LibrarySteps)
						if (ls.CanStoreData) colList.Add(new ListEntry<LibraryStep>(ls.StepName,ls));
					e.ChangeValues(colList);
				}
			}
		}

		/// <summary>
		/// Same lazy fill as the source grid, but the values are plain step names. Row 0 is
		/// skipped.
		/// </summary>
		private void gridResults_BeforeEditCell(int Row,ref int Column,ref bool Cancel)
		{
			if (Row>0 && Column==1)
			{
				// populate the list of fields
				GridComboColumnEditor<string> e=(GridComboColumnEditor<string>) gridResults.GetEditor(1);
				if (e.Count==0)
				{
					List<ListEntry<string>> colList=new List<ListEntry<string>>();
					if (e.Count==0)
					{
						foreach (LibraryStep ls in workflow.ParentTask.LibrarySteps)
							if (ls.CanStoreData) colList.Add(new ListEntry<string>(ls.StepName,ls.StepName));
					}
					e.ChangeValues(colList);
				}
			}
		}

		/// <summary>
		/// Row 0 is the header, so data row Row-1 is read. Source cells that hold a LibraryStep are
		/// painted as underlined blue text on white. Returning true only when the cell was painted
		/// here leaves typed values and other columns to the grid's own drawing.
		/// </summary>
		private bool gridSourceTarget_DrawGridCell(InfoGrid Grid,Graphics Graphics,int Row,int Col,Rectangle DisplayRectangle,bool Fixed)
		{
			if (Col==1 && Row>0)
			{
				object o=gridSourceTarget.GetRowDataAt(Row-1)[1];
				if (o is LibraryStep)
				{
					Graphics.FillRectangle(GraphicCache.GetBrush(Color.White),DisplayRectangle);
					// The underlined font is created and disposed on every paint of such a cell.
					using(Font f=new Font(gridSourceTarget.Font,FontStyle.Underline))
						Graphics.DrawString(((LibraryStep) o).StepName,f,GraphicCache.GetBrush(Color.Blue),DisplayRectangle,GraphicCache.LeftCenterSingleLineFormat);
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Utility Methods
		/// <summary>
		/// Each operation's controls are loaded from config only when config holds that operation;
		/// otherwise they are reset to defaults. Switching operation in the combo therefore shows
		/// an empty section, not leftover values.
		/// </summary>
		private void RefreshScreen()
		{
			EnumDescription<AppOperationType>.SelectEnumValueOnCombo(cmbOperation,config.OperationType,true);
			if (config.OperationType==AppOperationType.ChangeName)
				pnlChangeName.Bind(config.AppName,null,workflow.TaskDesigner);
			else
				pnlChangeName.Bind("",null,workflow.TaskDesigner);
			if (config.OperationType==AppOperationType.ResumeRunningApp)
			{
				// An empty AppName means resume the app that started this one.
				chkResumeParent.Checked=config.AppName.Length==0;
				// AppName may hold a step reference (as written by Utility.MakeStepName in
				// RealizeChanges) or a plain name. Only a recognized reference goes through
				// Utility.ConvertStepName.
				cmbResumeApp.StepName=(Utility.IsStep(config.AppName) ? Utility.ConvertStepName(config.AppName) : config.AppName);
			}
			else
			{
				chkResumeParent.Checked=true;
				cmbResumeApp.StepName=null;
			}
			if (config.OperationType==AppOperationType.CancelApp)
			{
				// An empty SessionIDStep means cancel the current app. Both a step-reference form
				// and a plain step name are accepted.
				chkCancelCurrent.Checked=config.SessionIDStep.Length==0;
				cmbCancelSessionID.StepName=(Utility.IsStep(config.SessionIDStep) ? Utility.ConvertStepName(config.SessionIDStep) : config.SessionIDStep);
			}
			else
			{
				chkCancelCurrent.Checked=true;
				cmbCancelSessionID.StepName=null;
			}
			if (config.OperationType==AppOperationType.StartNewApp)
			{
				try
				{
					cmbStartTask.BeginUpdate();
					MFDBValues vals=new MFDBValues();
					vals.AddString(config.AppName,"NAME");
					// Looks up the stored app name and gets -1 when no row matches. A known app
					// becomes the only combo item, and selecting it triggers
					// cmbTask_SelectedIndexChanged to load that app's steps. Otherwise the text is
					// shown as typed, for example a step reference or a name not in the database.
					long taskID=workflow.DBConnection.SelectSingleInt64("SELECT ID FROM MF_LIBRARY_TASK WHERE NAME=?",vals,-1);
					if (taskID>-1)
					{
						cmbStartTask.Items.Add(new ListEntry<long>(config.AppName,taskID));
						cmbStartTask.SelectedIndex=0;
					}
					else
					{
						cmbStartTask.Text=config.AppName;
					}
				}
				finally
				{
					cmbStartTask.EndUpdate();
				}
			}
			else
			{
				cmbStartTask.Text="";
			}
			chkUseAsDefaults.Checked=config.UseAsDefaults;
			// Read for every operation. A non-empty SessionIDStep checks the box and selects the
			// step.
			if (config.SessionIDStep.Length>0)
			{
				chkSessionID.Checked=true;
				cmbSessionIDStep.StepName=config.SessionIDStep;
			}
			else
			{
				chkSessionID.Checked=false;
			}
			List<string> sourceSteps=config.SourceSteps;
			List<string> targetSteps=config.TargetSteps;
			List<object[]> list=new List<object[]>();
			// sourceSteps and targetSteps are parallel lists, so targetSteps must have an entry at
			// every index used here. A source that refers to a step existing in the parent becomes
			// a LibraryStep, so it draws as a link. For example, a literal "42" or a reference to
			// a deleted step stays a string. Column 0 is always null.
			for (int t=0;t<sourceSteps.Count;t++)
			{
				object val=sourceSteps[t];
				if (Utility.IsStep(val.ToString()) && workflow.ParentTask.LibrarySteps.HasStepName(Utility.ConvertStepName(val.ToString())))
					// is the referenced step in this parent app
					val=workflow.ParentTask.LibrarySteps[Utility.ConvertStepName(val.ToString())];
				list.Add(new object[]{null,val,targetSteps[t]});
			}
			gridSourceTarget.ChangeData(list);
			// Result steps that no longer exist in the parent, or can no longer store data, are
			// silently dropped. For example, stored ["A","B"] with B deleted shows only A, and the
			// box stays unchecked. An empty list checks the box, which means using the sync
			// settings from the step options.
			if (config.OperationType==AppOperationType.ParentResults)
			{
				// prep for parent results
				List<object[]> resultList=new List<object[]>();
				List<string> resultSteps=config.ResultSteps;
				LibraryStepCollection steps=workflow.ParentTask.LibrarySteps;
				foreach (string stepName in resultSteps)
					if (steps.HasStepName(stepName) && steps[stepName].CanStoreData) resultList.Add(new object[]{null,stepName});
				gridResults.ChangeData(resultList);
				chkResults.Checked=(resultList.Count==0);
			}
			else
			{
				chkResults.Checked=true;
			}
		}

		/// <summary>
		/// Docks and shows one panel for the selected operation and hides the rest. ResumeParent,
		/// CloseParent and GetCellLockedValue have no panel, so all four panels are hidden. Every
		/// checkbox's CheckedChanged also comes here, so the enabled states below follow each
		/// click.
		/// </summary>
		private void EnableControls()
		{
			AppOperationType op=((EnumDescription<AppOperationType>) cmbOperation.SelectedItem).Value;
			if (op==AppOperationType.ChangeName)
			{
				pnlChangeName.Dock=DockStyle.Fill;
				pnlChangeName.Visible=true;
				pnlChangeName.BringToFront();
				pnlStartResume.Visible=false;
				pnlResults.Visible=false;
				pnlCancelApp.Visible=false;
			}
			else if (op==AppOperationType.StartNewApp || op==AppOperationType.ResumeRunningApp)
			{
				// Start and resume share pnlStartResume. This flag picks which rows are visible
				// and which header column 2 of the copy grid shows.
				bool start=(op==AppOperationType.StartNewApp);
				lblStart.Visible=start;
				cmbStartTask.Visible=start;
				chkSessionID.Visible=start;
				cmbSessionIDStep.Visible=start;
				chkUseAsDefaults.Visible=start;
				chkResumeParent.Visible=!start;
				lblResume.Visible=!start;
				cmbResumeApp.Visible=!start;
				pnlStartResume.Dock=DockStyle.Fill;
				pnlStartResume.Visible=true;
				pnlStartResume.BringToFront();
				pnlChangeName.Visible=false;
				pnlResults.Visible=false;
				pnlCancelApp.Visible=false;
				gridSourceTarget.ColumnSetup[2].DisplayName=(start ? "...to this step in the new app" : "...to this step in the resumed app");
			}
			else if (op==AppOperationType.ParentResults)
			{
				pnlResults.Dock=DockStyle.Fill;
				pnlResults.Visible=true;
				pnlResults.BringToFront();
				pnlChangeName.Visible=false;
				pnlStartResume.Visible=false;
				pnlCancelApp.Visible=false;
			}
			else if (op==AppOperationType.CancelApp)
			{
				pnlCancelApp.Dock=DockStyle.Fill;
				pnlCancelApp.Visible=true;
				pnlCancelApp.BringToFront();
				pnlResults.Visible=false;
				pnlChangeName.Visible=false;
				pnlStartResume.Visible=false;
			}
			else
			{
				pnlChangeName.Visible=false;
				pnlStartResume.Visible=false;
				pnlResults.Visible=false;
				pnlCancelApp.Visible=false;
			}
			cmbCancelSessionID.Enabled=!chkCancelCurrent.Checked;
			cmbSessionIDStep.Enabled=chkSessionID.Checked;
			if (op==AppOperationType.ResumeRunningApp)
			{
				chkUseAsDefaults.Visible=false;
				chkResumeParent.Visible=true;
				cmbResumeApp.Enabled=!chkResumeParent.Checked;
			}
			else if (op==AppOperationType.StartNewApp)
			{
				chkResumeParent.Visible=false;
				chkUseAsDefaults.Visible=true;
				cmbStartTask.Enabled=true;
			}
			// A checked results box means the step options decide, so the grid is locked.
			gridResults.Enabled=!chkResults.Checked;
		}

		/// <summary>
		/// Starts from an empty config (GetConfig(null)), so only the fields of the selected
		/// operation are set. Input errors are thrown as exceptions, and btnOK_Click shows their
		/// messages. Returns false without writing anything when the user declines an unknown app
		/// name.
		/// </summary>
		private bool RealizeChanges()
		{
			AppOperationConfig cfg=AppOperationConfig.GetConfig(null);
			cfg.OperationType=((EnumDescription<AppOperationType>) cmbOperation.SelectedItem).Value;
			if (cfg.OperationType==AppOperationType.StartNewApp)
			{
				if (cmbStartTask.Text.Length==0) throw new Exception("Please select or enter the name of the app you would like to start.");
				// A plain name is checked against the database, and a name not found there needs
				// the user's confirmation. A step reference is checked against the parent app's
				// steps.
				if (!Utility.IsStep(cmbStartTask.Text))
				{
					MFDBValues vals=new MFDBValues();
					vals.AddString(cmbStartTask.Text,"NAME");
					long taskID=workflow.DBConnection.SelectSingleInt64("SELECT ID FROM MF_LIBRARY_TASK WHERE NAME=?",vals,-1);
					if (taskID==-1 && Err.AskQuestion(this,"There is currently no app with the name \"" + cmbStartTask.Text + "\" in your database.  Are you sure you want to use this name?",MessageBoxButtons.YesNo,"TelleRa",null,null)==DialogResult.No) return false;
				}
				else
				{
					AuthoringUtility.ConfirmStepReference(cmbStartTask.Text,workflow.ParentTask,false);
				}
			}
			// Resuming another app needs a step that holds its instance id, unless resuming the
			// parent is chosen.
			if (cfg.OperationType==AppOperationType.ResumeRunningApp && !chkResumeParent.Checked && cmbResumeApp.StepName==null) throw new Exception("Please select the step that contains the app instance id you would like to resume.");
			if (cfg.OperationType==AppOperationType.CancelApp && !chkCancelCurrent.Checked && cmbCancelSessionID.StepName==null) throw new Exception("Please select the step that contains the app instance id of the app you would like to cancel and close.");
			if (cfg.OperationType==AppOperationType.ChangeName)
				cfg.AppName=pnlChangeName.SQL;
			else if (cfg.OperationType==AppOperationType.StartNewApp)
			{
				cfg.AppName=cmbStartTask.Text;
				cfg.UseAsDefaults=chkUseAsDefaults.Checked;
				// The step is saved only when the box is checked and a step is chosen; otherwise
				// an empty string is saved, which RefreshScreen reads back as unchecked.
				if (chkSessionID.Checked && cmbSessionIDStep.StepName!=null) cfg.SessionIDStep=cmbSessionIDStep.StepName;
				else cfg.SessionIDStep="";
				SaveSourceTargetInfo(cfg);
			}
			else if (cfg.OperationType==AppOperationType.ResumeRunningApp)
			{
				// An empty AppName stands for the parent app. Otherwise the step name is stored in
				// reference form, which RefreshScreen converts back.
				if (chkResumeParent.Checked) cfg.AppName="";
				else cfg.AppName=Utility.MakeStepName(cmbResumeApp.StepName);
				SaveSourceTargetInfo(cfg);
			}
			else if (cfg.OperationType==AppOperationType.CancelApp)
			{
				if (chkCancelCurrent.Checked) cfg.SessionIDStep="";
				else cfg.SessionIDStep=cmbCancelSessionID.StepName;
			}
			else if (cfg.OperationType==AppOperationType.ParentResults)
			{
				// The loop stops one short of TotalRows, so the trailing add-new-row line is
				// skipped. For example, 3 entries give TotalRows 4 and i runs 0..2. An unchecked
				// box with an empty grid saves an empty list, which reloads as checked.
				List<string> resultSteps=new List<string>();
				if (!chkResults.Checked)
					for (int t=gridResults.TotalRows-1,i=0;i<t;i++)
						resultSteps.Add(gridResults.GetRowDataAt(i)[1].ToString());
				cfg.ResultSteps=resultSteps;
			}
			// This is the only point where the workflow step itself is changed.
			workflow.Parameters=cfg.SaveToBytes();
			return true;
		}

		/// <summary>
		/// Builds the parallel source and target lists from every grid row except the trailing
		/// add-new row. A LibraryStep source is stored in step-reference form. Null cells become
		/// "", so both lists keep one entry per row and stay aligned by index. Every entry is
		/// checked against the parent app before SetStepReferences stores the lists.
		/// </summary>
		private void SaveSourceTargetInfo(AppOperationConfig Config)
		{
			int rows=gridSourceTarget.TotalRows-1;
			List<string> sources=new List<string>();
			List<string> targets=new List<string>();
			for (int t=0;t<rows;t++)
			{
				object[] rowVals=gridSourceTarget.GetRowDataAt(t);
				object source=rowVals[1];
				object target=rowVals[2];
				if (source is LibraryStep) source=Utility.MakeStepName(((LibraryStep) source).StepName);
				sources.Add((source==null) ? "" : source.ToString());
				targets.Add((target==null) ? "" : target.ToString());
			}
			foreach (string s in sources) AuthoringUtility.ConfirmStepReferences(s,workflow.ParentTask,true);
			foreach (string s in targets) AuthoringUtility.ConfirmStepReferences(s,workflow.ParentTask,true);
			Config.SetStepReferences(sources,targets);
		}
		#endregion

		#region Form Reactions
		private void cmbOperation_SelectedIndexChanged(object sender,EventArgs e)
		{
			EnableControls();
		}

		/// <summary>
		/// Shared CheckedChanged handler for all checkboxes on the form.
		/// </summary>
		private void chkUseAsDefaults_CheckedChanged(object sender,EventArgs e)
		{
			EnableControls();
		}

		private void btnCancel_Click(object sender,System.EventArgs e)
		{
			DialogResult=DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// The TaskDesigner lives longer than this dialog, so its event must be detached or it
		/// would keep calling this form. Removing a new delegate works because delegates compare
		/// equal by target and method.
		/// </summary>
		private void frmAppOperation_FormClosing(object sender,FormClosingEventArgs e)
		{
			gridSourceTarget.BeforeEditCell-=new GeneralDesktopList.BeforeEditCellHandler(gridSourceTarget_BeforeEditCell);
			gridResults.BeforeEditCell-=new GeneralDesktopList.BeforeEditCellHandler(gridResults_BeforeEditCell);
			workflow.TaskDesigner.TaskChanged-=new StepChangeHandler(TaskDesigner_TaskChanged);
		}

		/// <summary>
		/// Fills the target-step list with the steps of the chosen app, but only when the list is
		/// empty and the selection is a known app (a ListEntry&lt;long&gt;). If loading the app
		/// fails, the list stays empty. If the list already has entries, or the text is not a
		/// listed app, the list is emptied.
		/// </summary>
		private void cmbTask_SelectedIndexChanged(object sender,EventArgs e)
		{
			GridComboColumnEditor<string> ed=(GridComboColumnEditor<string>) gridSourceTarget.GetEditor(2);
			if (ed.Count==0 && cmbStartTask.SelectedItem is ListEntry<long>)
			{
				// populate the list of steps
				List<ListEntry<string>> colList=new List<ListEntry<string>>();
				try
				{
					ListEntry<long> le=(ListEntry<long>) cmbStartTask.SelectedItem;
					LibraryTask t=new LibraryTask(workflow.DBConnection,le.Value,null);
					foreach (LibraryStep ls in t.LibrarySteps) if (ls.CanStoreData) colList.Add(new ListEntry<string>(ls.StepName,ls.StepName));
					t.Dispose();
					t=null;
				}
				catch
				{
				}
				ed.ChangeValues(colList);
			}
			else
				ed.ChangeValues(new List<ListEntry<string>>());
		}

		/// <summary>
		/// Reloads all apps whose DELETED_BY is below zero, ordered by name. Clearing the items
		/// first drops the previous selection. When sender is a string, the matching name is
		/// selected, or the string is put back as text if there is no match. On an error the apps
		/// loaded so far stay in the list and a warning is shown.
		/// </summary>
		private void cmbTask_DropDown(object sender,EventArgs e)
		{
			cmbStartTask.Items.Clear();
			try
			{
				Cursor.Current=Cursors.Default;
				MFRecords recs;
				lock (workflow.DBConnection)
					recs=workflow.DBConnection.ExecuteReader("SELECT ID,NAME FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 ORDER BY NAME",null).GetAsRecords();
				for (int t=0;t<recs.RecordCount;t++)
				{
					cmbStartTask.Items.Add(new ListEntry<long>(recs[t].GetString("name"),recs[t].GetInt64("id")));
					if (sender is string && recs[t].GetString("name")==sender.ToString()) cmbStartTask.SelectedIndex=cmbStartTask.Items.Count-1;
				}
				if (sender is string && cmbStartTask.SelectedIndex==-1)
				{
					cmbStartTask.SelectedIndex=-1;
					cmbStartTask.Text=sender.ToString();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error getting list of apps.  Not all apps may be in the list.  " + ex.Message,"TelleRa",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			finally
			{
				Cursor.Current=Cursors.Default;
			}
		}

		/// <summary>
		/// Any exception from RealizeChanges is shown as a warning and the dialog stays open. The
		/// settings are written only when it returns true.
		/// </summary>
		private void btnOK_Click(object sender,EventArgs e)
		{
			try
			{
				if (!RealizeChanges()) return;
				DialogResult=DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				Err.ShowError(this,"The app operation configuration is invalid.\r\n\r\n" + ex.Message,MessageBoxIcon.Warning,"TelleRa",null,null,"&Don't tell me this again");
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		private TelleRa.Help.MFHelpButton btnMFHelp;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbOperation;
		private TelleRa.DotNet.Controls.CommonSQLConfigure pnlChangeName;
		private System.Windows.Forms.TableLayoutPanel pnlStartResume;
		private System.Windows.Forms.Label lblStart;
		private System.Windows.Forms.ComboBox cmbStartTask;
		private System.Windows.Forms.CheckBox chkResumeParent;
		private System.Windows.Forms.CheckBox chkSessionID;
		private TelleRa.DotNet.Controls.CommonStepCombo cmbSessionIDStep;
		private TelleRa.DotNet.Controls.GeneralDesktopList gridSourceTarget;
		private System.Windows.Forms.CheckBox chkUseAsDefaults;
		private System.Windows.Forms.TableLayoutPanel pnlResults;
		private System.Windows.Forms.CheckBox chkResults;
		private TelleRa.DotNet.Controls.GeneralDesktopList gridResults;
		private System.Windows.Forms.Label lblResume;
		private TelleRa.DotNet.Controls.CommonStepCombo cmbResumeApp;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.TableLayoutPanel pnlCancelApp;
		private System.Windows.Forms.CheckBox chkCancelCurrent;
		private TelleRa.DotNet.Controls.CommonStepCombo cmbCancelSessionID;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Holds designer components that Dispose releases.
		/// </summary>
		private System.ComponentModel.Container components=null;

		/// <summary>
		/// All four operation panels are added to the form hidden or undocked. EnableControls later
		/// docks one of them to fill the space and brings it to the front.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.cmbOperation = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pnlStartResume = new System.Windows.Forms.TableLayoutPanel();
			this.lblStart = new System.Windows.Forms.Label();
			this.cmbStartTask = new System.Windows.Forms.ComboBox();
			this.chkSessionID = new System.Windows.Forms.CheckBox();
			this.chkUseAsDefaults = new System.Windows.Forms.CheckBox();
			this.chkResumeParent = new System.Windows.Forms.CheckBox();
			this.lblResume = new System.Windows.Forms.Label();
			this.pnlResults = new System.Windows.Forms.TableLayoutPanel();
			this.chkResults = new System.Windows.Forms.CheckBox();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.btnMFHelp = new TelleRa.Help.MFHelpButton();
			this.pnlCancelApp = new System.Windows.Forms.TableLayoutPanel();
			this.chkCancelCurrent = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbCancelSessionID = new TelleRa.DotNet.Controls.CommonStepCombo();
			this.gridResults = new TelleRa.DotNet.Controls.GeneralDesktopList();
			this.cmbSessionIDStep = new TelleRa.DotNet.Controls.CommonStepCombo();
			this.gridSourceTarget = new TelleRa.DotNet.Controls.GeneralDesktopList();
			this.cmbResumeApp = new TelleRa.DotNet.Controls.CommonStepCombo();
			this.pnlChangeName = new TelleRa.DotNet.Controls.CommonSQLConfigure();
			this.tableLayoutPanel1.SuspendLayout();
			this.pnlStartResume.SuspendLayout();
			this.pnlResults.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.pnlCancelApp.SuspendLayout();
			this.SuspendLayout();
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.AutoSize = true;
			this.btnOK.Location = new System.Drawing.Point(5, 0);
			this.btnOK.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 25);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.AutoSize = true;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(5, 28);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 25);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel1.Controls.Add(this.cmbOperation, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 7);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(456, 26);
			this.tableLayoutPanel1.TabIndex = 11;
			this.cmbOperation.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbOperation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOperation.Location = new System.Drawing.Point(89, 0);
			this.cmbOperation.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.cmbOperation.Name = "cmbOperation";
			this.cmbOperation.Size = new System.Drawing.Size(364, 23);
			this.cmbOperation.TabIndex = 12;
			this.cmbOperation.SelectedIndexChanged += new System.EventHandler(this.cmbOperation_SelectedIndexChanged);
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(0, 4);
			this.label1.Margin = new System.Windows.Forms.Padding(0, 0, 24, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(62, 15);
			this.label1.TabIndex = 0;
			this.label1.Text = "I &want to...";
			this.pnlStartResume.ColumnCount = 2;
			this.pnlStartResume.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlStartResume.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlStartResume.Controls.Add(this.lblStart, 0, 0);
			this.pnlStartResume.Controls.Add(this.cmbStartTask, 0, 1);
			this.pnlStartResume.Controls.Add(this.chkSessionID, 0, 7);
			this.pnlStartResume.Controls.Add(this.cmbSessionIDStep, 1, 7);
			this.pnlStartResume.Controls.Add(this.gridSourceTarget, 0, 6);
			this.pnlStartResume.Controls.Add(this.chkUseAsDefaults, 0, 2);
			this.pnlStartResume.Controls.Add(this.chkResumeParent, 0, 3);
			this.pnlStartResume.Controls.Add(this.lblResume, 0, 4);
			this.pnlStartResume.Controls.Add(this.cmbResumeApp, 0, 5);
			this.pnlStartResume.Location = new System.Drawing.Point(13, 90);
			this.pnlStartResume.Name = "pnlStartResume";
			this.pnlStartResume.RowCount = 8;
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.pnlStartResume.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlStartResume.Size = new System.Drawing.Size(427, 277);
			this.pnlStartResume.TabIndex = 13;
			this.pnlStartResume.Visible = false;
			this.lblStart.AutoSize = true;
			this.pnlStartResume.SetColumnSpan(this.lblStart, 2);
			this.lblStart.Location = new System.Drawing.Point(3, 0);
			this.lblStart.Name = "lblStart";
			this.lblStart.Size = new System.Drawing.Size(123, 15);
			this.lblStart.TabIndex = 0;
			this.lblStart.Text = "&Start the app named...";
			this.cmbStartTask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStartResume.SetColumnSpan(this.cmbStartTask, 2);
			this.cmbStartTask.Location = new System.Drawing.Point(3, 18);
			this.cmbStartTask.Name = "cmbStartTask";
			this.cmbStartTask.Size = new System.Drawing.Size(421, 23);
			this.cmbStartTask.TabIndex = 14;
			this.cmbStartTask.DropDown += new System.EventHandler(this.cmbTask_DropDown);
			this.cmbStartTask.SelectedIndexChanged += new System.EventHandler(this.cmbTask_SelectedIndexChanged);
			this.chkSessionID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.chkSessionID.AutoSize = true;
			this.chkSessionID.Location = new System.Drawing.Point(3, 251);
			this.chkSessionID.Name = "chkSessionID";
			this.chkSessionID.Size = new System.Drawing.Size(238, 19);
			this.chkSessionID.TabIndex = 16;
			this.chkSessionID.Text = "&Put the new app\'s instance id into step...";
			this.chkSessionID.UseVisualStyleBackColor = true;
			this.chkSessionID.CheckedChanged += new System.EventHandler(this.chkUseAsDefaults_CheckedChanged);
			this.chkUseAsDefaults.AutoSize = true;
			this.pnlStartResume.SetColumnSpan(this.chkUseAsDefaults, 2);
			this.chkUseAsDefaults.Location = new System.Drawing.Point(3, 47);
			this.chkUseAsDefaults.Name = "chkUseAsDefaults";
			this.chkUseAsDefaults.Size = new System.Drawing.Size(371, 19);
			this.chkUseAsDefaults.TabIndex = 19;
			this.chkUseAsDefaults.Text = "Use the copied values as the default values (don\'t copy after start)";
			this.chkUseAsDefaults.UseVisualStyleBackColor = true;
			this.chkUseAsDefaults.CheckedChanged += new System.EventHandler(this.chkUseAsDefaults_CheckedChanged);
			this.chkResumeParent.AutoSize = true;
			this.pnlStartResume.SetColumnSpan(this.chkResumeParent, 2);
			this.chkResumeParent.Location = new System.Drawing.Point(3, 72);
			this.chkResumeParent.Name = "chkResumeParent";
			this.chkResumeParent.Size = new System.Drawing.Size(219, 19);
			this.chkResumeParent.TabIndex = 15;
			this.chkResumeParent.Text = "&Resume the app that started this app";
			this.chkResumeParent.UseVisualStyleBackColor = true;
			this.chkResumeParent.CheckedChanged += new System.EventHandler(this.chkUseAsDefaults_CheckedChanged);
			this.lblResume.AutoSize = true;
			this.pnlStartResume.SetColumnSpan(this.lblResume, 2);
			this.lblResume.Location = new System.Drawing.Point(3, 94);
			this.lblResume.Name = "lblResume";
			this.lblResume.Size = new System.Drawing.Size(245, 15);
			this.lblResume.TabIndex = 0;
			this.lblResume.Text = "&Resume the app with the instance id in step...";
			this.pnlResults.ColumnCount = 1;
			this.pnlResults.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.pnlResults.Controls.Add(this.chkResults, 0, 0);
			this.pnlResults.Controls.Add(this.gridResults, 0, 1);
			this.pnlResults.Location = new System.Drawing.Point(388, 298);
			this.pnlResults.Name = "pnlResults";
			this.pnlResults.RowCount = 2;
			this.pnlResults.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlResults.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.pnlResults.Size = new System.Drawing.Size(349, 83);
			this.pnlResults.TabIndex = 14;
			this.pnlResults.Visible = false;
			this.chkResults.AutoSize = true;
			this.chkResults.Location = new System.Drawing.Point(3, 3);
			this.chkResults.Name = "chkResults";
			this.chkResults.Size = new System.Drawing.Size(291, 19);
			this.chkResults.TabIndex = 0;
			this.chkResults.Text = "&Use the sync settings specified on the step options";
			this.chkResults.UseVisualStyleBackColor = true;
			this.chkResults.CheckedChanged += new System.EventHandler(this.chkUseAsDefaults_CheckedChanged);
			this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.btnMFHelp, 0, 2);
			this.tableLayoutPanel2.Controls.Add(this.btnOK, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.btnCancel, 0, 1);
			this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.tableLayoutPanel2.Location = new System.Drawing.Point(463, 7);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 3;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(80, 485);
			this.tableLayoutPanel2.TabIndex = 15;
			this.btnMFHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnMFHelp.AutoSize = true;
			this.btnMFHelp.BackColor = System.Drawing.SystemColors.Control;
			this.btnMFHelp.HelpID = "WF_TASKOP";
			this.btnMFHelp.Location = new System.Drawing.Point(5, 76);
			this.btnMFHelp.Margin = new System.Windows.Forms.Padding(3, 0, 0, 3);
			this.btnMFHelp.Name = "btnMFHelp";
			this.btnMFHelp.Size = new System.Drawing.Size(75, 25);
			this.btnMFHelp.TabIndex = 7;
			this.btnMFHelp.Text = "&Help";
			this.btnMFHelp.UseVisualStyleBackColor = true;
			this.pnlCancelApp.AutoSize = true;
			this.pnlCancelApp.ColumnCount = 2;
			this.pnlCancelApp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.pnlCancelApp.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.pnlCancelApp.Controls.Add(this.label2, 0, 1);
			this.pnlCancelApp.Controls.Add(this.chkCancelCurrent, 0, 0);
			this.pnlCancelApp.Controls.Add(this.cmbCancelSessionID, 0, 2);
			this.pnlCancelApp.Location = new System.Drawing.Point(19, 384);
			this.pnlCancelApp.Name = "pnlCancelApp";
			this.pnlCancelApp.RowCount = 4;
			this.pnlCancelApp.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlCancelApp.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlCancelApp.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.pnlCancelApp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.pnlCancelApp.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.pnlCancelApp.Size = new System.Drawing.Size(393, 93);
			this.pnlCancelApp.TabIndex = 16;
			this.chkCancelCurrent.AutoSize = true;
			this.pnlCancelApp.SetColumnSpan(this.chkCancelCurrent, 2);
			this.chkCancelCurrent.Location = new System.Drawing.Point(3, 3);
			this.chkCancelCurrent.Name = "chkCancelCurrent";
			this.chkCancelCurrent.Size = new System.Drawing.Size(146, 19);
			this.chkCancelCurrent.TabIndex = 17;
			this.chkCancelCurrent.Text = "&Cancel the current app";
			this.chkCancelCurrent.UseVisualStyleBackColor = true;
			this.chkCancelCurrent.CheckedChanged += new System.EventHandler(this.chkUseAsDefaults_CheckedChanged);
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(3, 25);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(238, 15);
			this.label2.TabIndex = 22;
			this.label2.Text = "C&ancel the app with this instance id in step...";
			this.cmbCancelSessionID.AllowCustomValues = false;
			this.cmbCancelSessionID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlCancelApp.SetColumnSpan(this.cmbCancelSessionID, 2);
			this.cmbCancelSessionID.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cmbCancelSessionID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbCancelSessionID.FormattingEnabled = true;
			this.cmbCancelSessionID.Location = new System.Drawing.Point(3, 43);
			this.cmbCancelSessionID.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
			this.cmbCancelSessionID.Name = "cmbCancelSessionID";
			this.cmbCancelSessionID.ShowStepContextMenu = true;
			this.cmbCancelSessionID.Size = new System.Drawing.Size(387, 24);
			this.cmbCancelSessionID.StepName = null;
			this.cmbCancelSessionID.TabIndex = 21;
			this.cmbCancelSessionID.Value = null;
			this.gridResults.AddNewRowPrompt = "(Click here to add a new step)";
			this.gridResults.AllowAddNewRow = true;
			this.gridResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.gridResults.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQMAAAATAAAABAEIQ29sdW1uIDBgAAAAAAABACoAAAAEAR9TYXZlIHRoZSByZXN1bHRzIG9mIHRoZXNlIHN0ZXBzYAAAAAEAAQALAAAABAEAGAAAAAEAAQA=");
			this.gridResults.ExtendedColumn = 1;
			this.gridResults.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.gridResults.GridLineColor = System.Drawing.Color.Gainsboro;
			this.gridResults.Location = new System.Drawing.Point(3, 28);
			this.gridResults.Name = "gridResults";
			this.gridResults.Size = new System.Drawing.Size(343, 52);
			this.gridResults.TabIndex = 1;
			this.gridResults.Text = "generalDesktopList1";
			this.gridResults.TotalRows = 1;
			this.cmbSessionIDStep.AllowCustomValues = false;
			this.cmbSessionIDStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.cmbSessionIDStep.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cmbSessionIDStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSessionIDStep.FormattingEnabled = true;
			this.cmbSessionIDStep.Location = new System.Drawing.Point(247, 247);
			this.cmbSessionIDStep.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
			this.cmbSessionIDStep.Name = "cmbSessionIDStep";
			this.cmbSessionIDStep.ShowStepContextMenu = true;
			this.cmbSessionIDStep.Size = new System.Drawing.Size(177, 24);
			this.cmbSessionIDStep.StepName = null;
			this.cmbSessionIDStep.TabIndex = 17;
			this.cmbSessionIDStep.Value = null;
			this.gridSourceTarget.AllowAddNewRow = true;
			this.gridSourceTarget.AllowMultiSelect = false;
			this.gridSourceTarget.AllowRowDrag = true;
			this.gridSourceTarget.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.gridSourceTarget.ColumnSetup = new TelleRa.DotNet.Controls.InfoGridColumns("AQQAAAATAAAABAEIQ29sdW1uIDAYAAAAAQABACsAAAAEASBDb3B5IHRoaXMgdmFsdWUgb3Igc3RlcCB2YWx1ZS4uLngAAAABAAEAKQAAAAQBHi4uLnRvIHRoaXMgc3RlcCBpbiB0aGUgbmV3IGFwcNIAAAABAgEACwAAAAQBABgAAAABAAEA");
			this.pnlStartResume.SetColumnSpan(this.gridSourceTarget, 2);
			this.gridSourceTarget.ExtendedColumn = 1;
			this.gridSourceTarget.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.gridSourceTarget.GridLineColor = System.Drawing.Color.Gainsboro;
			this.gridSourceTarget.Location = new System.Drawing.Point(3, 145);
			this.gridSourceTarget.Name = "gridSourceTarget";
			this.gridSourceTarget.Size = new System.Drawing.Size(421, 96);
			this.gridSourceTarget.TabIndex = 18;
			this.gridSourceTarget.Text = "generalDesktopList1";
			this.gridSourceTarget.TotalRows = 1;
			this.gridSourceTarget.DrawGridCell += new TelleRa.DotNet.Controls.InfoGrid.DrawGridCellHandler(this.gridSourceTarget_DrawGridCell);
			this.cmbResumeApp.AllowCustomValues = false;
			this.cmbResumeApp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlStartResume.SetColumnSpan(this.cmbResumeApp, 2);
			this.cmbResumeApp.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.cmbResumeApp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbResumeApp.FormattingEnabled = true;
			this.cmbResumeApp.Location = new System.Drawing.Point(3, 112);
			this.cmbResumeApp.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
			this.cmbResumeApp.Name = "cmbResumeApp";
			this.cmbResumeApp.ShowStepContextMenu = true;
			this.cmbResumeApp.Size = new System.Drawing.Size(421, 24);
			this.cmbResumeApp.StepName = null;
			this.cmbResumeApp.TabIndex = 20;
			this.cmbResumeApp.Value = null;
			this.pnlChangeName.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.pnlChangeName.Location = new System.Drawing.Point(13, 34);
			this.pnlChangeName.Margin = new System.Windows.Forms.Padding(3, 0, 3, 3);
			this.pnlChangeName.MaxLength = 2147483647;
			this.pnlChangeName.Multiline = true;
			this.pnlChangeName.Name = "pnlChangeName";
			this.pnlChangeName.ObjectName = null;
			this.pnlChangeName.Prompt = "&Change the name of the app instance to...";
			this.pnlChangeName.ShowColumnButton = false;
			this.pnlChangeName.Size = new System.Drawing.Size(388, 50);
			this.pnlChangeName.SQL = "";
			this.pnlChangeName.SQLFont = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.pnlChangeName.TabIndex = 12;
			this.pnlChangeName.Visible = false;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(550, 499);
			this.ControlBox = false;
			this.Controls.Add(this.pnlCancelApp);
			this.Controls.Add(this.pnlResults);
			this.Controls.Add(this.pnlStartResume);
			this.Controls.Add(this.pnlChangeName);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.tableLayoutPanel2);
			this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MinimumSize = new System.Drawing.Size(540, 300);
			this.Name = "frmAppOperation";
			this.Padding = new System.Windows.Forms.Padding(7);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "App Operation";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmAppOperation_FormClosing);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.pnlStartResume.ResumeLayout(false);
			this.pnlStartResume.PerformLayout();
			this.pnlResults.ResumeLayout(false);
			this.pnlResults.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.pnlCancelApp.ResumeLayout(false);
			this.pnlCancelApp.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
