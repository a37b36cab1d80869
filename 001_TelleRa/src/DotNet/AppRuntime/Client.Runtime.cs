using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.DeviceManager;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// The app runtime of the client: the apps the logged-in user runs, each a session holding its
	/// steps' values, its page and current step. Each change runs the app's workflow for that
	/// event, the results are saved to MF_RESULTSET, and the notification host hears of every
	/// change it has to show.
	/// </summary>
	public partial class Client
	{
		private DBConnection connection;
		private IClientNotificationHost notificationHost;
		private IWorkflowEngineHost workflowEngineHost;
		private MFDeviceManager deviceManager;
		private Dictionary<string, RunningApp> runningApps = new Dictionary<string, RunningApp>();
		private RunningApp currentApp;

		/// <summary>
		/// A runtime for the user logged in on Connection. WorkflowEngineHost (may be null) runs
		/// the workflow functions the runtime does not run itself, such as plugins.
		/// </summary>
		public Client(DBConnection Connection, IClientNotificationHost NotificationHost, IWorkflowEngineHost WorkflowEngineHost)
		{
			connection = Connection;
			notificationHost = NotificationHost;
			workflowEngineHost = WorkflowEngineHost;
		}

		/// <summary>
		/// A runtime whose apps use the devices DeviceEngineHost (may be null) creates: printer,
		/// PDF writer, audio player and the others it lists.
		/// </summary>
		public Client(DBConnection Connection, IClientNotificationHost NotificationHost, IWorkflowEngineHost WorkflowEngineHost, IDeviceEngineHost DeviceEngineHost)
			: this(Connection, NotificationHost, WorkflowEngineHost)
		{
			if (DeviceEngineHost != null)
				deviceManager = new MFDeviceManager(DeviceEngineHost);
		}

		#region Running apps

		/// <summary>
		/// A step of a running app as deployed.
		/// </summary>
		private class RunningStep
		{
			public long ID;
			public string Name;
			public ResultType Type;
			public ResultInputMechanism InputMechanism;
			public StepAttributesBase Attributes;
			public List<WorkflowLine> Workflow = new List<WorkflowLine>();
		}

		/// <summary>
		/// One line of a workflow: the event it runs on, its function and the function's settings.
		/// </summary>
		private class WorkflowLine
		{
			public WorkflowEventType EventType;
			public string FunctionID;
			public byte[] Parameters;
		}

		/// <summary>
		/// One session of an app: its steps in order, their values (one entry per step), the
		/// order steps got a value in, the page and the step shown, and what the screen keeps.
		/// </summary>
		private class RunningApp
		{
			public string SessionID = Guid.NewGuid().ToString();
			public TaskInfo Info;
			public List<RunningStep> Steps = new List<RunningStep>();
			public Dictionary<string, ResultValue> Values = new Dictionary<string, ResultValue>(StringComparer.OrdinalIgnoreCase);
			public List<string> Answered = new List<string>();
			public List<WorkflowLine> TaskWorkflow = new List<WorkflowLine>();
			public MFScreenLayoutCollection Layouts;
			public MFScreenLayout Layout;
			public int CurrentPage;
			public int PreviousPage;
			public string CurrentStep;
			public int GridDataRevision;
			public RunningApp Parent;
			public string Name;
			public object[] EditedCell;
			public Dictionary<string, Dictionary<string, object>> Properties = new Dictionary<string, Dictionary<string, object>>(StringComparer.OrdinalIgnoreCase);

			public RunningStep GetStep(string StepName)
			{
				foreach (RunningStep step in Steps)
					if (string.Equals(step.Name, StepName, StringComparison.OrdinalIgnoreCase))
						return step;
				throw new Exception("The app \"" + Info.TaskName + "\" has no step \"" + StepName + "\".");
			}

			/// <summary>
			/// The index of the page whose views show the step, or -1.
			/// </summary>
			public int GetPageIndex(string StepName)
			{
				for (uint i = 0; Layout != null && StepName != null && i < Layout.PageCount; i++)
					foreach (string name in Layout[i].AllControlNames)
						if (string.Equals(name, StepName, StringComparison.OrdinalIgnoreCase))
							return (int)i;
				return -1;
			}
		}

		/// <summary>
		/// The session of the app shown, or null when none runs.
		/// </summary>
		public string CurrentSessionID
		{
			get { return currentApp == null ? null : currentApp.SessionID; }
		}

		private RunningApp GetApp(string SessionID)
		{
			RunningApp app;
			if (SessionID == null || !runningApps.TryGetValue(SessionID, out app))
				throw new Exception("No app runs in the session \"" + SessionID + "\".");
			return app;
		}

		/// <summary>
		/// The apps deployed to the logged-in user: those of the active projects the user is
		/// assigned to, as their MF_SCHEDULED_TASK ID and name.
		/// </summary>
		public List<KeyValuePair<long, string>> GetDeployedApps()
		{
			MFDBValues values = new MFDBValues();
			values.AddInt64(connection.UserID, "ASSIGNEDUSER");
			MFRecords records = connection.ExecuteReader("SELECT ID,NAME FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND PROJECTID IN " +
				"(SELECT PROJECTID FROM MF_SCHEDULED_PROJECT_ASSIGN WHERE DELETED_BY<0 AND ASSIGNEDUSER=?) AND PROJECTID IN " +
				"(SELECT ID FROM MF_SCHEDULED_PROJECT WHERE DELETED_BY<0 AND STATUS=1) ORDER BY NAME", values).GetAsRecords();
			List<KeyValuePair<long, string>> apps = new List<KeyValuePair<long, string>>();
			for (int i = 0; i < records.RecordCount; i++)
				apps.Add(new KeyValuePair<long, string>(records[i].GetInt64("ID"), records[i].GetString("NAME")));
			return apps;
		}

		/// <summary>
		/// Starts a session of the deployed app, shows it and runs its App Start workflow; returns
		/// the session's ID.
		/// </summary>
		public string StartApp(TaskInfo App)
		{
			return StartApp(App, null);
		}

		/// <summary>
		/// The instance name the app's workflow gave the session, else the app's name.
		/// </summary>
		public string GetAppName(string SessionID)
		{
			RunningApp app = GetApp(SessionID);
			return app.Name ?? app.Info.TaskName;
		}

		/// <summary>
		/// Starts a session; Prepare (may be null) works on it before it is shown and its App Start
		/// workflow runs.
		/// </summary>
		private string StartApp(TaskInfo App, Action<RunningApp> Prepare)
		{
			RunningApp app = new RunningApp();
			app.Info = App;
			foreach (MFRecord record in App.StepRecords)
			{
				RunningStep step = new RunningStep();
				step.ID = record.GetInt64("ID");
				step.Name = record.GetString("REPORTCOLUMNNAME");
				step.Type = (ResultType)record.GetInt32("INPUTTYPE");
				step.InputMechanism = (ResultInputMechanism)record.GetInt32("INPUTMECHANISM");
				step.Attributes = App.GetStepAttributes(step.Name) ?? new StepAttributesBase();
				step.Workflow = ReadWorkflow("STEPID", step.ID);
				app.Steps.Add(step);
				if (step.Type == ResultType.MultiValueGrid)
					app.Values[step.Name] = new ResultValue(new ResultGrid(step.Attributes.GridDefinition ?? new GridDefinition()), step.Type);
				else if (step.Attributes.DefaultValue != null && !step.Attributes.DefaultValue.IsNull)
					SetValue(app, step, new ResultValue(step.Attributes.DefaultValue.GetValueAsObject(), step.Type));
				else
					app.Values[step.Name] = new ResultValue(null, step.Type);
			}
			app.TaskWorkflow = ReadWorkflow("TASKID", App.ScheduledTaskID);

			MFDBValues values = new MFDBValues();
			values.AddInt64(App.ScheduledTaskID, "ID");
			byte[] layouts = App.connection.ExecuteSingleValue("SELECT SCREENLAYOUT FROM MF_SCHEDULED_TASK WHERE ID=?", values, true) as byte[];
			app.Layout = ChooseLayout(layouts);
			if (layouts != null && layouts.Length > 0)
				app.Layouts = MFScreenLayoutCollection.LoadFromBytes(layouts);
			foreach (RunningStep step in app.Steps)
			{
				if (app.GetPageIndex(step.Name) >= 0)
				{
					app.CurrentStep = step.Name;
					app.CurrentPage = app.GetPageIndex(step.Name);
					break;
				}
			}

			if (Prepare != null)
				Prepare(app);
			runningApps.Add(app.SessionID, app);
			ShowApp(app);
			RunWorkflow(app, app.TaskWorkflow, WorkflowEventType.TaskStart, null);
			return app.SessionID;
		}

		private void ShowApp(RunningApp App)
		{
			currentApp = App;
			if (notificationHost != null)
			{
				notificationHost.RunningAppsChanged();
				notificationHost.CurrentAppScreenChanged();
			}
		}

		/// <summary>
		/// The workflow lines of a step (STEPID) or of the app itself (TASKID), in their order.
		/// </summary>
		private List<WorkflowLine> ReadWorkflow(string ParentColumn, long ParentID)
		{
			MFDBValues values = new MFDBValues();
			values.AddInt64(ParentID, ParentColumn);
			MFRecords records = connection.ExecuteReader("SELECT WORKFLOWTYPE,FUNCTIONID,PARAMETERS FROM MF_SCHEDULED_WORKFLOW WHERE DELETED_BY<0 AND " + ParentColumn + "=? AND " +
				(ParentColumn == "TASKID" ? "STEPID" : "TASKID") + " IS NULL ORDER BY EVALUATIONORDER", values).GetAsRecords();
			List<WorkflowLine> lines = new List<WorkflowLine>();
			for (int i = 0; i < records.RecordCount; i++)
			{
				WorkflowLine line = new WorkflowLine();
				line.EventType = (WorkflowEventType)records[i].GetInt32("WORKFLOWTYPE");
				line.FunctionID = records[i].GetString("FUNCTIONID");
				line.Parameters = records[i].IsNull("PARAMETERS") ? null : records[i].GetByteArray("PARAMETERS");
				lines.Add(line);
			}
			return lines;
		}

		/// <summary>
		/// The layout for a desktop: the device layout meant for "Desktop", else the first device
		/// layout.
		/// </summary>
		private static MFScreenLayout ChooseLayout(byte[] Bytes)
		{
			if (Bytes == null || Bytes.Length == 0)
				return null;
			MFScreenLayoutCollection layouts = MFScreenLayoutCollection.LoadFromBytes(Bytes);
			MFScreenLayout found = null;
			for (uint i = 0; i < layouts.Count; i++)
			{
				if (layouts[i].TargetDevice != TelleRa.ScreenDesign.ScreenLayoutType.Device || layouts[i].ServerSideOnly)
					continue;
				if (layouts[i].TargetSystemTags.Contains("Desktop"))
					return layouts[i];
				if (found == null)
					found = layouts[i];
			}
			return found;
		}

		/// <summary>
		/// Saves the session's results as a row of MF_RESULTSET, closes the session and returns
		/// the row's ID.
		/// </summary>
		public long SaveAndCloseApp(string SessionID)
		{
			RunningApp app = GetApp(SessionID);
			Resultset results = new Resultset(app.SessionID, app.Info.ScheduledTaskID, app.Info.LibraryTaskVersion, connection.UserID, connection.MasterDBID);
			List<string> names = new List<string>(app.Answered);
			foreach (RunningStep step in app.Steps)
				if (!names.Contains(step.Name))
					names.Add(step.Name);
			foreach (string name in names)
				if (app.Info.CanStepStoreData(name) && !app.Values[name].IsNull)
					results.Add(name, app.Values[name]);
			MFDBValues values = new MFDBValues();
			values.AddString(app.SessionID, "SESSIONID", false);
			values.AddInt64(app.Info.ScheduledTaskID, "TASKID");
			values.AddInt64(connection.UserID, "USERID");
			values.AddByteArray(MFSerializer.Serialize(results), "DATA");
			long id = connection.Insert("MF_RESULTSET", values);
			CloseApp(SessionID);
			return id;
		}

		/// <summary>
		/// Ends the session without saving its results.
		/// </summary>
		public void CloseApp(string SessionID)
		{
			RunningApp app = GetApp(SessionID);
			runningApps.Remove(SessionID);
			if (currentApp == app)
			{
				currentApp = null;
				foreach (RunningApp other in runningApps.Values)
					currentApp = other;
			}
			if (notificationHost != null)
			{
				notificationHost.RunningAppsChanged();
				if (currentApp != null)
					notificationHost.CurrentAppScreenChanged();
			}
		}

		#endregion

		#region Display

		/// <summary>
		/// The page of the current app for a window of that size: the view for its orientation
		/// (when the layout has several) and a page at least as large as its elements.
		/// </summary>
		public PageDisplayInfo GetCurrentAppDisplay(int Width, int Height)
		{
			if (currentApp == null)
				throw new Exception("No app is running.");
			RunningApp app = currentApp;
			MFPageView view;
			if (app.Layout == null)
				view = new MFPageView(null, "", false);
			else
			{
				MFPage page = app.Layout[(uint)app.CurrentPage];
				view = app.Layout.SupportsMultipleViews ? page[page.FindViewIndex("", Width > Height)] : page[0];
			}
			int right = 0, bottom = 0;
			for (uint i = 0; i < view.Controls.Count; i++)
			{
				MFControl control = view.Controls.GetControlByIndex(i);
				right = Math.Max(right, control.Left + control.Width);
				bottom = Math.Max(bottom, control.Top + control.Height);
			}
			return new PageDisplayInfo(app.SessionID, app.Layout, view, app.CurrentStep, Math.Max(Width, right + 4), Math.Max(Height, bottom + 4));
		}

		/// <summary>
		/// The step's value as shown: a list entry's name, the value in the step's format, or for
		/// a grid its definition, rows, current row and data revision.
		/// </summary>
		public StepDisplayInfo GetStepDisplayInfo(string SessionID, string StepName)
		{
			RunningApp app = GetApp(SessionID);
			RunningStep step = app.GetStep(StepName);
			ResultValue value = app.Values[step.Name];
			ResultGrid grid = value.GetValueAsObject() as ResultGrid;
			if (grid != null)
				return new StepDisplayInfo(grid.GridDefinition, (uint)grid.Count, (uint)grid.CurrentRow, app.GridDataRevision);
			if (value.IsNull)
				return new StepDisplayInfo("");
			if (step.Attributes.ListDefinition != null)
				foreach (RunningListEntry entry in GetStepListValues(SessionID, StepName))
					if (entry.Value != null && string.Equals(Convert.ToString(entry.Value, CultureInfo.InvariantCulture), Convert.ToString(value.GetValueAsObject(), CultureInfo.InvariantCulture)))
						return new StepDisplayInfo(entry.DisplayName);
			IFormattable formattable = value.GetValueAsObject() as IFormattable;
			if (formattable != null && !string.IsNullOrEmpty(step.Attributes.Format))
			{
				try
				{
					return new StepDisplayInfo(formattable.ToString(step.Attributes.Format, CultureInfo.CurrentCulture));
				}
				catch (FormatException)
				{
				}
			}
			return new StepDisplayInfo(Convert.ToString(value.GetValueAsObject(), CultureInfo.CurrentCulture));
		}

		public object GetStepEditValue(string SessionID, string StepName)
		{
			RunningApp app = GetApp(SessionID);
			return app.Values[app.GetStep(StepName).Name].GetValueAsObject();
		}

		public ResultType GetStepResultType(string SessionID, string StepName)
		{
			return GetApp(SessionID).GetStep(StepName).Type;
		}

		/// <summary>
		/// The entries of a list step: typed in, from a table or a custom query of the database,
		/// or from a grid step's rows; a table or grid list keeps the rows that pass its filters.
		/// </summary>
		public List<RunningListEntry> GetStepListValues(string SessionID, string StepName)
		{
			RunningApp app = GetApp(SessionID);
			ListDefinition list = app.GetStep(StepName).Attributes.ListDefinition;
			List<RunningListEntry> entries = new List<RunningListEntry>();
			if (list == null)
				return entries;
			List<object[]> rows = new List<object[]>();
			switch (list.ListType)
			{
				case TelleRa.Database.ListType.Static:
					for (int i = 0; i < list.Count; i++)
						entries.Add(new RunningListEntry(list.GetDisplayName(i), list.GetDatabaseValue(i)));
					return entries;
				case TelleRa.Database.ListType.Grid:
					ResultGrid grid = (ResultGrid)app.Values[app.GetStep(list.GridStepName).Name].GetValueAsObject();
					List<string> columns = new List<string>();
					columns.Add(list.DisplayNameColumn);
					columns.Add(list.DatabaseValueColumn);
					for (int f = 0; f < list.FilterCount; f++)
						columns.Add(list.GetFilterColumn(f));
					for (int r = 1; r <= grid.Count; r++)
					{
						object[] row = new object[columns.Count];
						for (int c = 0; c < columns.Count; c++)
							row[c] = grid.GetRowValue(r, grid.GridDefinition.GetColumnIndex(columns[c])).GetValueAsObject();
						rows.Add(row);
					}
					break;
				default:
					string sql = list.ListType == TelleRa.Database.ListType.Dynamic ? "SELECT " + list.DisplayNameColumn + "," + list.DatabaseValueColumn : list.SQL;
					if (list.ListType == TelleRa.Database.ListType.Dynamic)
					{
						for (int f = 0; f < list.FilterCount; f++)
							sql += "," + list.GetFilterColumn(f);
						sql += " FROM " + list.TableName;
					}
					MFRecords records = connection.ExecuteReader(sql, null).GetAsRecords();
					for (int r = 0; r < records.RecordCount; r++)
					{
						object[] row = new object[Math.Max(2, records[r].ColumnCount)];
						for (int c = 0; c < records[r].ColumnCount; c++)
							row[c] = records[r][c];
						if (records[r].ColumnCount == 1)
							row[1] = row[0];
						rows.Add(row);
					}
					break;
			}
			WorkflowExecuteInfo info = new WorkflowExecuteInfo(connection, app.Values);
			foreach (object[] row in rows)
			{
				bool passes = true;
				for (int f = 0; list.ListType != TelleRa.Database.ListType.CustomQuery && f < list.FilterCount && passes; f++)
					passes = MFOperandCompare.Compare(row[2 + f], info.ConvertStepReferencesOnText(list.GetFilterValue(f), false), list.GetFilterOperation(f), ColumnDataType.MF_String);
				if (passes)
					entries.Add(new RunningListEntry(Convert.ToString(row[0], CultureInfo.CurrentCulture), row[1] is DBNull ? null : row[1]));
			}
			return entries;
		}

		/// <summary>
		/// What a grid cell shows, in the given style.
		/// </summary>
		public GridDisplayInfo GetGridCellDisplayInfo(string SessionID, string StepName, GridStyle Style, uint Row, uint Column)
		{
			RunningApp app = GetApp(SessionID);
			return Style.GetDisplayInfo((ResultGrid)app.Values[app.GetStep(StepName).Name].GetValueAsObject(), Row, Column);
		}

		/// <summary>
		/// A property the screen or the workflow keeps for the step (e.g. a grid's scroll state),
		/// or DefaultValue when none is kept.
		/// </summary>
		public object GetStepProperty(string SessionID, string StepName, string PropertyName, object DefaultValue)
		{
			Dictionary<string, object> properties;
			object value;
			if (GetApp(SessionID).Properties.TryGetValue(StepName, out properties) && properties.TryGetValue(PropertyName, out value))
				return value;
			return DefaultValue;
		}

		public void SetStepProperty(string SessionID, string StepName, string PropertyName, object Value)
		{
			RunningApp app = GetApp(SessionID);
			if (!app.Properties.ContainsKey(StepName))
				app.Properties[StepName] = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			app.Properties[StepName][PropertyName] = Value;
		}

		#endregion

		#region Input

		/// <summary>
		/// A value typed or chosen for the step: converted to the step's type (an empty text
		/// clears it), checked against its minimum and maximum, the step's before-change lines
		/// run, then kept and its after-change lines run. A value the step refuses throws.
		/// </summary>
		public void SetStepValue(string SessionID, string StepName, ResultValue Value)
		{
			RunningApp app = GetApp(SessionID);
			RunningStep step = app.GetStep(StepName);
			if (!app.Info.CanStepStoreData(step.Name) || step.Type == ResultType.MultiValueGrid)
				throw new Exception("The step \"" + step.Name + "\" does not take a value.");
			object given = Value == null ? null : Value.GetValueAsObject();
			if (given is string && ((string)given).Trim().Length == 0)
				given = null;
			ResultValue value = new ResultValue(given, step.Type);
			if (given != null && value.IsNull)
				throw new Exception("\"" + given + "\" is not a valid value for the step \"" + step.Name + "\".");
			Utility.ValidateRange(value, step.Attributes.MinValue, step.Attributes.MaxValue);
			RunWorkflow(app, step.Workflow, WorkflowEventType.BeforeStepValueChanged, step.Name);
			SetValue(app, step, value);
			NotifyValueChanged(app, step.Name, TaskChangeType.StepValueChanged, null);
			RunWorkflow(app, step.Workflow, WorkflowEventType.AfterStepValueChange, step.Name);
		}

		private static void SetValue(RunningApp App, RunningStep Step, ResultValue Value)
		{
			App.Values[Step.Name] = Value;
			if (!App.Answered.Contains(Step.Name))
				App.Answered.Add(Step.Name);
		}

		/// <summary>
		/// A function step's button was pressed: its workflow runs.
		/// </summary>
		public void FunctionStepPressed(string SessionID, string StepName)
		{
			RunningApp app = GetApp(SessionID);
			RunningStep step = app.GetStep(StepName);
			ChangeCurrentStep(app, step.Name);
			RunWorkflow(app, step.Workflow, WorkflowEventType.AfterStepValueChange, step.Name);
		}

		/// <summary>
		/// A step's link was clicked: the file viewer device shows a file the step holds; an empty
		/// step that takes its input from a device (file, camera, signature, sketch, sound), or a
		/// sketch step, reads it from that device.
		/// </summary>
		public void StepLinkPressed(string SessionID, string StepName)
		{
			ResultBlobValue file = GetStepEditValue(SessionID, StepName) as ResultBlobValue;
			if (file == null || file.Length == 0 || GetApp(SessionID).GetStep(StepName).InputMechanism == ResultInputMechanism.SketchPad)
			{
				ReadFromDevice(GetApp(SessionID), GetApp(SessionID).GetStep(StepName));
				return;
			}
			if (deviceManager != null)
				deviceManager.RequestOutputSend(GetApp(SessionID).Values[GetApp(SessionID).GetStep(StepName).Name], TelleRa.DeviceManager.IODeviceType.OutputFileViewer, null);
		}

		private static readonly Dictionary<ResultInputMechanism, TelleRa.DeviceManager.IODeviceType> inputDevices = new Dictionary<ResultInputMechanism, TelleRa.DeviceManager.IODeviceType>
		{
			{ ResultInputMechanism.FileAttachment, TelleRa.DeviceManager.IODeviceType.InputFileAttachment },
			{ ResultInputMechanism.Camera, TelleRa.DeviceManager.IODeviceType.InputCamera },
			{ ResultInputMechanism.DigitalSignatureCapture, TelleRa.DeviceManager.IODeviceType.InputSignatureCapture },
			{ ResultInputMechanism.SketchPad, TelleRa.DeviceManager.IODeviceType.InputSketchPad },
			{ ResultInputMechanism.AudioRecorder, TelleRa.DeviceManager.IODeviceType.InputAudio },
		};

		/// <summary>
		/// The value the step's input device gives (none when the user cancels) is kept and the
		/// step's workflow run.
		/// </summary>
		private void ReadFromDevice(RunningApp App, RunningStep Step)
		{
			TelleRa.DeviceManager.IODeviceType device;
			ResultValue value = App.Values[Step.Name];
			if (deviceManager == null || !inputDevices.TryGetValue(Step.InputMechanism, out device) || !deviceManager.RequestInputRead(ref value, Step.Type, device) || value == null)
				return;
			SetValue(App, Step, value);
			NotifyValueChanged(App, Step.Name, TaskChangeType.StepValueChanged, null);
			RunWorkflow(App, Step.Workflow, WorkflowEventType.AfterStepValueChange, Step.Name);
		}

		/// <summary>
		/// Moves to the next (or previous) step shown on a page, turning the page when it lies on
		/// another one.
		/// </summary>
		public void NextStepChangeRequest(string SessionID, bool Backwards)
		{
			RunningApp app = GetApp(SessionID);
			int index = app.Steps.FindIndex(s => string.Equals(s.Name, app.CurrentStep, StringComparison.OrdinalIgnoreCase));
			for (int i = index + (Backwards ? -1 : 1); i >= 0 && i < app.Steps.Count; i += Backwards ? -1 : 1)
			{
				if (app.GetPageIndex(app.Steps[i].Name) >= 0)
				{
					ChangeCurrentStep(app, app.Steps[i].Name);
					return;
				}
			}
		}

		/// <summary>
		/// The user put the focus on a step.
		/// </summary>
		public void CurrentStepChangeRequest(string SessionID, string StepName)
		{
			RunningApp app = GetApp(SessionID);
			ChangeCurrentStep(app, app.GetStep(StepName).Name);
		}

		private void ChangeCurrentStep(RunningApp App, string StepName)
		{
			if (string.Equals(App.CurrentStep, StepName, StringComparison.OrdinalIgnoreCase))
				return;
			App.CurrentStep = StepName;
			int page = App.GetPageIndex(StepName);
			bool pageChanged = page >= 0 && page != App.CurrentPage;
			if (pageChanged)
			{
				App.PreviousPage = App.CurrentPage;
				App.CurrentPage = page;
			}
			if (notificationHost != null && App == currentApp)
			{
				if (pageChanged)
					notificationHost.CurrentAppScreenChanged();
				notificationHost.CurrentStepChanged(StepName);
			}
		}

		/// <summary>
		/// Shows the page of that name (or index, counted from 1) of the layout.
		/// </summary>
		private void ChangeCurrentPage(RunningApp App, string PageName)
		{
			for (uint i = 0; App.Layout != null && i < App.Layout.PageCount; i++)
			{
				if (string.Equals(App.Layout[i].Name, PageName, StringComparison.OrdinalIgnoreCase) || PageName == (i + 1).ToString())
				{
					foreach (RunningStep step in App.Steps)
						if (App.GetPageIndex(step.Name) == i)
						{
							ChangeCurrentStep(App, step.Name);
							break;
						}
					if (App.CurrentPage != i)
					{
						App.PreviousPage = App.CurrentPage;
						App.CurrentPage = (int)i;
						if (notificationHost != null && App == currentApp)
							notificationHost.CurrentAppScreenChanged();
					}
					return;
				}
			}
			throw new WorkflowException("The app has no page \"" + PageName + "\".", true);
		}

		/// <summary>
		/// What the user did in a grid: picked, moved or sorted rows, edited a cell, or
		/// pressed a cell's button (which runs the column's function step on that row).
		/// </summary>
		public void GridActionRequest(string SessionID, string StepName, GridActionRequest Request)
		{
			RunningApp app = GetApp(SessionID);
			RunningStep step = app.GetStep(StepName);
			ResultGrid grid = (ResultGrid)app.Values[step.Name].GetValueAsObject();
			ChangeCurrentStep(app, step.Name);
			int row = (int)Request.Row;
			int column = (int)Request.Column;
			switch (Request.RequestType)
			{
				case GridActionRequestType.CurrentRowChange:
					if (row < 1 || row > grid.Count)
						return;
					grid.CurrentRow = row;
					NotifyValueChanged(app, step.Name, TaskChangeType.GridCurrentRowChanged, new GridChangeInfo(false, true, (uint)row, 0));
					RunWorkflow(app, step.Workflow, WorkflowEventType.GridRowChange, step.Name);
					break;
				case GridActionRequestType.GridCellEdit:
					app.EditedCell = new object[] { step.Name, row, column, grid.GetRowValue(row, column) };
					grid.SetRowValue(row, column, new ResultValue(Request.Value == null ? null : Request.Value.GetValueAsObject(), grid.GridDefinition[column - 1].DataType));
					grid.CurrentRow = row;
					app.GridDataRevision++;
					SetValue(app, step, app.Values[step.Name]);
					NotifyValueChanged(app, step.Name, TaskChangeType.GridDataChanged, new GridChangeInfo(false, false, (uint)row, (uint)column));
					RunWorkflow(app, step.Workflow, WorkflowEventType.GridCellEdited, step.Name);
					break;
				case GridActionRequestType.FunctionButtonClick:
				case GridActionRequestType.PictureInImage:
					grid.CurrentRow = row;
					string function = grid.GridDefinition[column - 1].LinkStepName;
					if (!string.IsNullOrEmpty(function))
						FunctionStepPressed(SessionID, function);
					break;
				case GridActionRequestType.UserSort:
					bool descending = Convert.ToInt32(GetStepProperty(SessionID, step.Name, "SortColumn", 0)) == column;
					grid.SortRows(column, descending);
					SetStepProperty(SessionID, step.Name, "SortColumn", descending ? -column : column);
					app.GridDataRevision++;
					NotifyValueChanged(app, step.Name, TaskChangeType.StepValueChanged, null);
					break;
				case GridActionRequestType.RowPositionChange:
					grid.MoveRow(row, Convert.ToInt32(Request.Value.GetValueAsObject()));
					app.GridDataRevision++;
					NotifyValueChanged(app, step.Name, TaskChangeType.StepValueChanged, null);
					break;
			}
		}

		private void NotifyValueChanged(RunningApp App, string StepName, TaskChangeType ChangeType, GridChangeInfo GridChangeDetails)
		{
			if (notificationHost != null && App == currentApp)
				notificationHost.CurrentAppStepValueChanged(StepName, ChangeType, GridChangeDetails);
		}

		#endregion
	}
}
