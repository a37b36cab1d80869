using System;
using System.Collections.Generic;
using System.Globalization;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;

namespace TelleRa.DotNet.AppRuntime
{
	/// <summary>
	/// Running an app's workflow on its events. The lines that steer the run (If, Else If, Else,
	/// End If, Go To If, For Each and its Go To, Continue and Break, Stop) and the built-in
	/// functions below run here; any other function runs through the workflow engine host, and
	/// the WorkflowOperation it returns says which line comes next.
	/// </summary>
	public partial class Client
	{
		private const string ForEachBreakID = "{ABB2E5E4-E8EE-4a4d-884C-A0F5E40D1E73}";

		/// <summary>
		/// Runs the lines of the workflow that are for EventType. An error stops the run and is
		/// shown and logged; the steps whose values changed are told to the notification host.
		/// </summary>
		private void RunWorkflow(RunningApp App, List<WorkflowLine> Workflow, WorkflowEventType EventType, string StepName)
		{
			List<WorkflowLine> lines = Workflow.FindAll(l => l.EventType == EventType);
			if (lines.Count == 0)
				return;
			Dictionary<string, ResultValue> before = new Dictionary<string, ResultValue>(App.Values, StringComparer.OrdinalIgnoreCase);
			if (notificationHost != null)
				notificationHost.UserOperationStarting();
			try
			{
				RunLines(App, lines, EventType, StepName);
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

		private void RunLines(RunningApp App, List<WorkflowLine> Lines, WorkflowEventType EventType, string StepName)
		{
			Dictionary<int, int> forEachRows = new Dictionary<int, int>();
			int line = 0;
			while (line < Lines.Count && runningApps.ContainsKey(App.SessionID))
			{
				WorkflowLine current = Lines[line];
				switch (current.FunctionID)
				{
					case "*IF":
						line = EvaluateIf(App, Lines, line);
						break;
					case "*ELF":
					case "*ELS":
						// Reached at the end of the branch that ran: the rest of the If is skipped.
						line = FindBlockEnd(Lines, line, "*IF", "*EIF") + 1;
						break;
					case "*GIF":
						line = FindBlockStart(Lines, line, "*IF", "*EIF");
						break;
					case "*FOR":
						ResultGrid grid = (ResultGrid)App.Values[App.GetStep(ForEachConfig.GetConfig(current.Parameters).GridStep).Name].GetValueAsObject();
						int row = forEachRows.ContainsKey(line) ? forEachRows[line] + 1 : 1;
						if (row > grid.Count)
						{
							forEachRows.Remove(line);
							line = FindBlockEnd(Lines, line, "*FOR", "*GFR") + 1;
						}
						else
						{
							forEachRows[line] = row;
							grid.CurrentRow = row;
							line++;
						}
						break;
					case "*GFR":
						line = FindBlockStart(Lines, line, "*FOR", "*GFR");
						break;
					case "*CFR":
						line = FindBlockEnd(Lines, FindBlockStart(Lines, line, "*FOR", "*GFR"), "*FOR", "*GFR");
						break;
					case ForEachBreakID:
						int forEach = FindBlockStart(Lines, line, "*FOR", "*GFR");
						forEachRows.Remove(forEach);
						line = FindBlockEnd(Lines, forEach, "*FOR", "*GFR") + 1;
						break;
					case "*END":
						return;
					default:
						WorkflowOperation operation = RunFunction(App, current, line, EventType, StepName);
						if (operation == null || operation.NextOperationType == WorkflowOperationType.ProcessNext)
							line++;
						else if (operation.NextOperationType == WorkflowOperationType.StopProcessing)
							return;
						else if (operation.NextOperationType == WorkflowOperationType.GotoRelativeLine)
							line += (int)operation.LineNumber;
						else
							line = (int)operation.LineNumber;
						break;
				}
			}
		}

		/// <summary>
		/// The line after the If (or Else If) whose condition holds, after the Else, or after the
		/// End If when none holds.
		/// </summary>
		private int EvaluateIf(RunningApp App, List<WorkflowLine> Lines, int Line)
		{
			while (true)
			{
				if (Lines[Line].FunctionID == "*ELS" || Lines[Line].FunctionID == "*EIF" || IsTrue(App, IfConfig.GetConfig(Lines[Line].Parameters)))
					return Line + 1;
				Line = FindNextBranch(Lines, Line);
			}
		}

		/// <summary>
		/// The comparisons of an If, joined by AND or OR; each operand is a value or a step
		/// reference, compared as numbers when both are numbers.
		/// </summary>
		private bool IsTrue(RunningApp App, IfConfig Config)
		{
			if (!string.IsNullOrEmpty(Config.Advanced))
				throw new WorkflowException("This client cannot evaluate the expression \"" + Config.Advanced + "\".", true);
			WorkflowExecuteInfo info = new WorkflowExecuteInfo(connection, App.Values);
			bool result = true;
			for (int i = 0; i < Config.Operand1.Count; i++)
			{
				string operand1 = info.ConvertStepReferencesOnText(Config.Operand1[i], false);
				string operand2 = info.ConvertStepReferencesOnText(Config.Operand2[i], false);
				double number;
				bool numbers = double.TryParse(operand1, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && double.TryParse(operand2, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
				bool compared = MFOperandCompare.Compare(operand1, operand2, Config.Operator[i], numbers ? ColumnDataType.MF_Double : ColumnDataType.MF_String);
				if (i == 0)
					result = compared;
				else if (Config.Aggregate.Count > 0 && string.Equals(Config.Aggregate[0], "OR", StringComparison.OrdinalIgnoreCase))
					result = result || compared;
				else
					result = result && compared;
			}
			return result;
		}

		/// <summary>
		/// The Else If, Else or End If that follows the branch starting at Line, at the same depth.
		/// </summary>
		private static int FindNextBranch(List<WorkflowLine> Lines, int Line)
		{
			int depth = 0;
			for (int i = Line + 1; i < Lines.Count; i++)
			{
				string id = Lines[i].FunctionID;
				if (id == "*IF")
					depth++;
				else if (depth == 0 && (id == "*ELF" || id == "*ELS" || id == "*EIF"))
					return i;
				else if (id == "*EIF")
					depth--;
			}
			throw new WorkflowException("An If has no End If.", true);
		}

		/// <summary>
		/// The line that closes the block holding Line (End If, or the For Each's Go To).
		/// </summary>
		private static int FindBlockEnd(List<WorkflowLine> Lines, int Line, string StartID, string EndID)
		{
			int depth = 0;
			for (int i = Line + 1; i < Lines.Count; i++)
			{
				if (Lines[i].FunctionID == StartID)
					depth++;
				else if (Lines[i].FunctionID == EndID && depth-- == 0)
					return i;
			}
			throw new WorkflowException("A block of the workflow has no end (" + EndID + ").", true);
		}

		/// <summary>
		/// The line that opens the block holding Line (its If, or its For Each).
		/// </summary>
		private static int FindBlockStart(List<WorkflowLine> Lines, int Line, string StartID, string EndID)
		{
			int depth = 0;
			for (int i = Line - 1; i >= 0; i--)
			{
				if (Lines[i].FunctionID == EndID)
					depth++;
				else if (Lines[i].FunctionID == StartID && depth-- == 0)
					return i;
			}
			throw new WorkflowException("A line of the workflow is outside the block it closes (" + StartID + ").", true);
		}

		/// <summary>
		/// Runs one function line: a built-in one here, any other through the engine host.
		/// </summary>
		private WorkflowOperation RunFunction(RunningApp App, WorkflowLine Line, int LineNumber, WorkflowEventType EventType, string StepName)
		{
			WorkflowExecuteInfo info = new WorkflowExecuteInfo(connection, App.Values);
			info.FunctionID = Line.FunctionID;
			info.Parameters = Line.Parameters;
			info.StepName = StepName;
			info.LineNumber = LineNumber;
			info.EventType = EventType;
			info.RunningAppSessionID = App.SessionID;
			info.CurrentRunningAppSessionID = CurrentSessionID;
			info.executeFunction = delegate(string Function) { RunWorkflow(App, App.GetStep(Function).Workflow, WorkflowEventType.AfterStepValueChange, Function); };
			switch (Line.FunctionID)
			{
				case "*CMT":
					return null;
				case "*SSV":
					SetStepValueConfig setStepValue = SetStepValueConfig.GetConfig(Line.Parameters);
					RunningStep target = App.GetStep(Utility.ConvertStepName(setStepValue.TargetStep));
					object value;
					if (setStepValue.Option == TelleRa.Workflow.SetStepValueTypes.ValueOption.DesignatedValue || setStepValue.Option == TelleRa.Workflow.SetStepValueTypes.ValueOption.User)
						value = info.ConvertStepReferencesOnText(setStepValue.SourceValue, false);
					else if ((setStepValue.Option == TelleRa.Workflow.SetStepValueTypes.ValueOption.ParsedStep || setStepValue.Option == TelleRa.Workflow.SetStepValueTypes.ValueOption.Step)
						&& (setStepValue.ParseOption == TelleRa.Workflow.SetStepValueTypes.ParseOption.Normal || setStepValue.ParseOption == TelleRa.Workflow.SetStepValueTypes.ParseOption.CopyValue))
						value = App.Values[App.GetStep(Utility.ConvertStepName(setStepValue.SourceValue)).Name].GetValueAsObject();
					else
						throw new WorkflowException("This client cannot set a step value from " + setStepValue.Option + " (" + setStepValue.ParseOption + ").", true);
					if (value is string && ((string)value).Length == 0)
						value = null;
					SetValue(App, target, new ResultValue(value, target.Type));
					return null;
				case "*JMP":
					JumpToStepConfig jump = JumpToStepConfig.GetConfig(Line.Parameters);
					if (jump.JumpType == 5)
						ChangeCurrentPage(App, jump.Target);
					else
						ChangeCurrentStep(App, App.GetStep(Utility.ConvertStepName(jump.Target)).Name);
					return null;
				case "*MSG":
					MessageBoxConfig message = MessageBoxConfig.GetConfig(Line.Parameters);
					PromptResponseType response = notificationHost == null ? PromptResponseType.ResponseOK :
						notificationHost.PromptUser(info.ConvertStepReferencesOnText(message.Message, true), info.ConvertStepReferencesOnText(message.Title, true), message.Buttons, PromptIconType.Information);
					if (!string.IsNullOrEmpty(message.TargetStep))
					{
						RunningStep answer = App.GetStep(Utility.ConvertStepName(message.TargetStep));
						App.Values[answer.Name] = new ResultValue(response.ToString().Replace("Response", ""), answer.Type);
					}
					return null;
				case "MF_LOGMSG":
					LogMessageConfig log = LogMessageConfig.GetConfig(Line.Parameters);
					connection.LogMessage(info.ConvertStepReferencesOnText(log.Message, true), TelleRa.Database.MessageSource.Other,
						log.Fail ? TelleRa.Database.MessageSeverity.Error : TelleRa.Database.MessageSeverity.Information, App.SessionID, connection.UserID);
					return null;
				case "*EWF":
					info.ExecuteFunction(App.GetStep(Utility.ConvertStepName(ExecuteFunctionConfig.GetConfig(Line.Parameters).StepName)).Name);
					return null;
				case "*TSK":
					AppOperationConfig operation = AppOperationConfig.GetConfig(Line.Parameters);
					if (operation.OperationType == AppOperationType.SaveAndClose)
						SaveAndCloseApp(App.SessionID);
					else if (operation.OperationType == AppOperationType.CancelApp)
						CloseApp(App.SessionID);
					else
						throw new WorkflowException("This client cannot carry out the app operation " + operation.OperationType + ".", true);
					return new WorkflowOperation(WorkflowOperationType.StopProcessing);
			}
			if (workflowEngineHost == null || !workflowEngineHost.HasFunctionID(Line.FunctionID))
				throw new WorkflowException("The workflow function \"" + Line.FunctionID + "\" cannot run in this client.", true);
			return workflowEngineHost.Execute(info);
		}
	}
}
