using System;
using System.Collections.Generic;
using TelleRa.AppRuntime;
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
			info.appOperation = delegate(AppOperationConfig Config) { return AppOperation(App, Config.OperationType); };
			info.systemOperation = delegate(SystemOperationType Operation) { SystemOperation(App, Operation); };
			info.predefinedValue = delegate(SetStepValueTypes.PredefinedValue Value) { return GetPredefinedValue(App, Value); };
			info.deviceManager = deviceManager;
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

		private WorkflowOperation AppOperation(RunningApp App, AppOperationType Operation)
		{
			if (Operation == AppOperationType.SaveAndClose)
				SaveAndCloseApp(App.SessionID);
			else if (Operation == AppOperationType.CancelApp)
				CloseApp(App.SessionID);
			else
				throw new WorkflowException("The app operation " + Operation + " is not available in this client.", true);
			return new WorkflowOperation(WorkflowOperationType.StopProcessing);
		}

		private void SystemOperation(RunningApp App, SystemOperationType Operation)
		{
			if (Operation == SystemOperationType.DeleteCurrentInstance)
				CloseApp(App.SessionID);
			else if ((Operation == SystemOperationType.Logoff || Operation == SystemOperationType.Exit) && notificationHost != null)
				notificationHost.ClientExited();
			else
				throw new WorkflowException("The system operation " + Operation + " is not available in this client.", true);
		}

		private static object GetPredefinedValue(RunningApp App, SetStepValueTypes.PredefinedValue Value)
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
			}
			throw new WorkflowException("The value \"" + Value + "\" is not known to this client.", true);
		}
	}
}
