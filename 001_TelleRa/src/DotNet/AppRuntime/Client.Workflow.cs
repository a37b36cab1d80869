using System;
using System.Collections.Generic;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using SetStepValueTypes = TelleRa.Workflow.SetStepValueTypes;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// Running an app's workflow on its events through the workflow engine, with what only the
	/// running app can do (prompts, jumps, step properties, app and system operations, its own
	/// predefined values, other function steps, its devices and layouts) handed to the engine's
	/// functions.
	/// </summary>
	public partial class Client
	{
		/// <summary>
		/// Where a workflow line's request to the repository's server, and its message to the
		/// device monitor, are sent; the program sets them. Unset, such a line fails saying so.
		/// </summary>
		public Func<TelleRa.Communication.RequestType, object, int, object> ServerRequestSender { get; set; }
		public Func<Enum, byte[], int, object> ClientMonitorRequestSender { get; set; }

		/// <summary>
		/// Runs the lines of the workflow that are for EventType. An error stops the run and is
		/// logged and shown; the steps whose values changed are told to the notification host.
		/// </summary>
		private void RunWorkflow(RunningApp App, List<WorkflowLine> Workflow, WorkflowEventType EventType, string StepName)
		{
			List<KeyValuePair<string, byte[]>> lines = new List<KeyValuePair<string, byte[]>>();
			foreach (WorkflowLine line in Workflow)
				if (line.EventType == EventType)
					lines.Add(new KeyValuePair<string, byte[]>(line.FunctionID, line.Parameters));
			if (lines.Count == 0)
				return;
			WorkflowExecuteInfo info = new WorkflowExecuteInfo(connection, App.Values);
			info.StepName = StepName;
			info.EventType = EventType;
			info.RunningAppSessionID = App.SessionID;
			info.CurrentRunningAppSessionID = CurrentSessionID;
			info.executeFunction = delegate(string Function) { RunWorkflow(App, App.GetStep(Function).Workflow, WorkflowEventType.AfterStepValueChange, Function); };
			if (notificationHost != null)
				info.promptUser = notificationHost.PromptUser;
			info.jumpToStep = delegate(int JumpType, string Target) { JumpTo(App, JumpType, Target); };
			info.setStepProperty = delegate(string Step, string Property, object Value)
			{
				SetStepProperty(App.SessionID, Step, Property, Value);
				if (notificationHost != null && App == currentApp)
					notificationHost.CurrentAppStepPropertyChanged(Step, Property);
			};
			info.appOperation = delegate(AppOperationConfig Config) { return AppOperation(App, Config); };
			info.systemOperation = delegate(SystemOperationType Operation) { SystemOperation(App, Operation); };
			info.predefinedValue = delegate(SetStepValueTypes.PredefinedValue Value) { return GetPredefinedValue(App, Value); };
			info.deviceManager = deviceManager;
			info.serverRequest = ServerRequestSender ?? delegate { throw new WorkflowException("This client knows no server to send the request to.", true); };
			info.clientMonitorRequest = ClientMonitorRequestSender ?? delegate { throw new WorkflowException("This client knows no device monitor to send the request to.", true); };
			info.screenLayouts = App.Layouts;

			Dictionary<string, ResultValue> before = new Dictionary<string, ResultValue>(App.Values, StringComparer.OrdinalIgnoreCase);
			if (notificationHost != null)
				notificationHost.UserOperationStarting();
			try
			{
				new WorkflowEngine(workflowEngineHost, null).Execute(info, lines);
			}
			catch (Exception e)
			{
				connection.LogMessage("Workflow of the app \"" + App.Info.TaskName + "\": " + e.Message, TelleRa.Database.MessageSource.Other, TelleRa.Database.MessageSeverity.Error, App.SessionID, connection.UserID);
				if (notificationHost != null)
					notificationHost.PromptUser(e.Message, "Workflow", PromptButtonType.OK, PromptIconType.Critical);
			}
			finally
			{
				foreach (RunningStep step in App.Steps)
				{
					if (!ReferenceEquals(before[step.Name], App.Values[step.Name]))
					{
						SetValue(App, step, App.Values[step.Name]);
						NotifyValueChanged(App, step.Name, TaskChangeType.StepValueChanged, null);
					}
				}
				if (notificationHost != null)
					notificationHost.UserOperationEnded();
			}
		}

		/// <summary>
		/// Jump To Step: 0 to the step Target, 2 to the next page, 3 to the previous one, 4 to the
		/// page shown before, 5 to the page Target.
		/// </summary>
		private void JumpTo(RunningApp App, int JumpType, string Target)
		{
			switch (JumpType)
			{
				case 0:
					ChangeCurrentStep(App, App.GetStep(Target).Name);
					break;
				case 2:
					ChangeCurrentPage(App, (App.CurrentPage + 2).ToString());
					break;
				case 3:
					ChangeCurrentPage(App, App.CurrentPage.ToString());
					break;
				case 4:
					ChangeCurrentPage(App, (App.PreviousPage + 1).ToString());
					break;
				default:
					ChangeCurrentPage(App, Target);
					break;
			}
		}

		/// <summary>
		/// An App Operation line on the runtime's own sessions. The app's workflow stops when the
		/// app is closed or no longer shown; what needs a sync server is refused.
		/// </summary>
		private WorkflowOperation AppOperation(RunningApp App, AppOperationConfig Config)
		{
			AppOperationType Operation = Config.OperationType;
			WorkflowExecuteInfo values = new WorkflowExecuteInfo(connection, App.Values);
			if (Operation == AppOperationType.SaveAndClose)
				SaveAndCloseApp(App.SessionID);
			else if (Operation == AppOperationType.CancelApp && Config.SessionIDStep.Length > 0)
			{
				string session = Convert.ToString(App.Values[App.GetStep(Utility.ConvertStepName(Config.SessionIDStep)).Name].GetValueAsObject());
				CloseApp(session);
				if (session != App.SessionID)
					return null;
			}
			else if (Operation == AppOperationType.CancelApp)
				CloseApp(App.SessionID);
			else if (Operation == AppOperationType.ResumeParent)
				ShowApp(GetParent(App));
			else if (Operation == AppOperationType.CloseParent)
			{
				CloseApp(GetParent(App).SessionID);
				App.Parent = null;
				return null;
			}
			else if (Operation == AppOperationType.StartNewApp)
			{
				TaskInfo app = new TaskInfo(connection, FindApp(App, values.ConvertStepReferencesOnText(Config.AppName, false)), false);
				string session = StartApp(app, delegate(RunningApp Child)
				{
					Child.Parent = App;
					if (Config.UseAsDefaults)
						CopyValues(App, Child, Config, true);
				});
				if (!Config.UseAsDefaults && runningApps.ContainsKey(session))
					CopyValues(App, runningApps[session], Config, false);
				if (Config.SessionIDStep.Length > 0)
				{
					RunningStep step = App.GetStep(Utility.ConvertStepName(Config.SessionIDStep));
					SetValue(App, step, new ResultValue(session, step.Type));
				}
				return null;
			}
			else if (Operation == AppOperationType.ResumeRunningApp)
			{
				RunningApp resumed = Config.AppName.Length == 0 ? GetParent(App) : GetApp(Convert.ToString(BuiltInFunctions.GetValue(values, Config.AppName)));
				CopyValues(App, resumed, Config, false);
				ShowApp(resumed);
			}
			else if (Operation == AppOperationType.ParentResults)
			{
				RunningApp parent = GetParent(App);
				foreach (RunningStep step in App.Steps)
					if ((Config.ResultSteps.Count == 0 || Config.ResultSteps.Exists(s => string.Equals(s, step.Name, StringComparison.OrdinalIgnoreCase)))
						&& App.Info.CanStepStoreData(step.Name) && parent.Info.HasStepName(step.Name))
						SetValue(parent, parent.GetStep(step.Name), App.Values[step.Name]);
				return null;
			}
			else if (Operation == AppOperationType.ChangeName)
			{
				App.Name = values.ConvertStepReferencesOnText(Config.AppName, true);
				if (notificationHost != null)
					notificationHost.RunningAppsChanged();
				return null;
			}
			else if (Operation == AppOperationType.GetCellLockedValue)
			{
				// The cell edited last gets back the value it held before the edit.
				if (App.EditedCell == null)
					throw new WorkflowException("No grid cell has been edited.", true);
				int row = (int)App.EditedCell[1], column = (int)App.EditedCell[2];
				((ResultGrid)App.Values[(string)App.EditedCell[0]].GetValueAsObject()).SetRowValue(row, column, (ResultValue)App.EditedCell[3]);
				App.GridDataRevision++;
				NotifyValueChanged(App, (string)App.EditedCell[0], TaskChangeType.GridDataChanged, new GridChangeInfo(false, false, (uint)row, (uint)column));
				return null;
			}
			else
				throw new WorkflowException("The app operation " + Operation + " is not available in this client.", true);
			return new WorkflowOperation(WorkflowOperationType.StopProcessing);
		}

		private RunningApp GetParent(RunningApp App)
		{
			if (App.Parent == null || !runningApps.ContainsValue(App.Parent))
				throw new WorkflowException("The app \"" + App.Info.TaskName + "\" was not started by an app that still runs.", true);
			return App.Parent;
		}

		/// <summary>
		/// The app of that name deployed to the user, else the one of that name in the running
		/// app's own project.
		/// </summary>
		private long FindApp(RunningApp App, string Name)
		{
			foreach (KeyValuePair<long, string> deployed in GetDeployedApps())
				if (string.Equals(deployed.Value, Name, StringComparison.OrdinalIgnoreCase))
					return deployed.Key;
			MFDBValues values = new MFDBValues();
			values.AddString(Name, "NAME", false);
			values.AddInt64(App.Info.ScheduledTaskID, "ID");
			object id = connection.ExecuteSingleValue("SELECT ID FROM MF_SCHEDULED_TASK WHERE DELETED_BY<0 AND NAME=? AND PROJECTID IN (SELECT PROJECTID FROM MF_SCHEDULED_TASK WHERE ID=?)", values, true);
			if (id == null)
				throw new WorkflowException("No app \"" + Name + "\" is deployed to you.", true);
			return Convert.ToInt64(id);
		}

		/// <summary>
		/// Each of the line's source values (a step or text) into its target step of To: as the
		/// step's default, or as a value given to it.
		/// </summary>
		private void CopyValues(RunningApp From, RunningApp To, AppOperationConfig Config, bool AsDefaults)
		{
			WorkflowExecuteInfo source = new WorkflowExecuteInfo(connection, From.Values);
			List<string> sources = Config.SourceSteps, targets = Config.TargetSteps;
			for (int i = 0; i < targets.Count; i++)
			{
				if (targets[i].Length == 0)
					continue;
				RunningStep step = To.GetStep(Utility.ConvertStepName(targets[i]));
				ResultValue value = new ResultValue(BuiltInFunctions.GetValue(source, sources[i]), step.Type);
				if (AsDefaults)
					To.Values[step.Name] = value;
				else
				{
					SetValue(To, step, value);
					NotifyValueChanged(To, step.Name, TaskChangeType.StepValueChanged, null);
				}
			}
		}

		private void SystemOperation(RunningApp App, SystemOperationType Operation)
		{
			if (Operation == SystemOperationType.DeleteCurrentInstance)
				CloseApp(App.SessionID);
			else if (Operation == SystemOperationType.CompleteCurrentInstance)
				SaveAndCloseApp(App.SessionID);
			else if ((Operation == SystemOperationType.Logoff || Operation == SystemOperationType.Exit) && notificationHost != null)
				notificationHost.ClientExited();
			else if (Operation == SystemOperationType.CompactDatabase)
				connection.ExecuteNonQuery("VACUUM", null, false);
			else if (Operation == SystemOperationType.ShowMessaging && notificationHost != null)
				notificationHost.MessageReceived(null, null);
			else
				throw new WorkflowException("The system operation " + Operation + " is not available in this client.", true);
		}

		private object GetPredefinedValue(RunningApp App, SetStepValueTypes.PredefinedValue Value)
		{
			switch (Value)
			{
				case SetStepValueTypes.PredefinedValue.AppID:
					return App.Info.ScheduledTaskID;
				case SetStepValueTypes.PredefinedValue.AppLibraryID:
					return App.Info.LibraryTaskID;
				case SetStepValueTypes.PredefinedValue.AppVersionNumber:
					return App.Info.LibraryTaskVersion;
				case SetStepValueTypes.PredefinedValue.Page:
					return App.Layout == null ? "" : App.Layout[(uint)App.CurrentPage].Name;
				case SetStepValueTypes.PredefinedValue.Appform:
					return App.CurrentPage + 1;
				case SetStepValueTypes.PredefinedValue.DeviceID:
					return Utility.DeviceID;
				case SetStepValueTypes.PredefinedValue.ParentAppInstanceID:
					return App.Parent == null ? null : App.Parent.SessionID;
				case SetStepValueTypes.PredefinedValue.RunningAppList:
					return string.Join(",", runningApps.Keys);
				case SetStepValueTypes.PredefinedValue.ProjectID:
					MFDBValues values = new MFDBValues();
					values.AddInt64(App.Info.ScheduledTaskID, "ID");
					return connection.ExecuteSingleValue("SELECT PROJECTID FROM MF_SCHEDULED_TASK WHERE ID=?", values, true);
			}
			throw new WorkflowException("The value \"" + Value + "\" is not known to this client.", true);
		}
	}
}
