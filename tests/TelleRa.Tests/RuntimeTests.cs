/*
 * Builds a throwaway SQLite database holding one scheduled app, then drives the runtime Client
 * against it to check workflow lines, result rows, page turns, messages, logged errors and the
 * host's page cache. xUnit makes a new instance for every test, so each test gets its own database
 * file, which Dispose closes and deletes. A test starts a session with StartApp, feeds values
 * through SetStepValue, and reads them back as display or edit values, or from the saved
 * MF_RESULTSET row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;
using Xunit;

namespace TelleRa.Tests
{
	using Client = TelleRa.DotNet.AppRuntime.Client;

	public class RuntimeTests : IDisposable
	{
		/// <summary>
		/// A GUID in the name keeps each instance on its own database file.
		/// </summary>
		private string file = Path.Combine(Path.GetTempPath(), "TelleRaRuntimeTests-" + Guid.NewGuid().ToString("N") + ".db");
		private DBConnection connection;
		/// <summary>
		/// Row id of the inserted MF_SCHEDULED_TASK; steps point at it through TASKID, and tests
		/// hand it to TaskInfo to start the app.
		/// </summary>
		private long taskID;

		/// <summary>
		/// A deployed app as publishing leaves it: a text step "Customer", a numeric step
		/// "Quantity", and on Quantity's change: If {S:Quantity} &gt;= 100, set Customer to
		/// "{S:Customer} (wholesale)", End If.
		/// </summary>
		public RuntimeTests()
		{
			// The app is run as user admin; the message test expects that name among the message
			// users.
			connection = new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", "secret");
			MFDBValues values = new MFDBValues();
			values.AddString("Order", "NAME", false);
			values.AddInt64(1, "LIBRARYTASKID");
			values.AddInt64(3, "LIBRARYTASKVERSION");
			taskID = connection.Insert("MF_SCHEDULED_TASK", values);
			AddStep("Customer", ResultType.String, ResultInputMechanism.TextBox, 0);
			// Quantity's row id is kept because the workflow lines below attach to it through
			// STEPID.
			long quantity = AddStep("Quantity", ResultType.Integer, ResultInputMechanism.NumericKeypad, 1);

			IfConfig condition = IfConfig.GetConfig(null);
			condition.Operand1.Add("{S:Quantity}");
			condition.Operator.Add(">=");
			condition.Operand2.Add("100");
			SetStepValueConfig setValue = SetStepValueConfig.GetConfig(null);
			setValue.TargetStep = "{S:Customer}";
			setValue.Option = TelleRa.Workflow.SetStepValueTypes.ValueOption.DesignatedValue;
			setValue.SourceValue = "{S:Customer} (wholesale)";
			// EVALUATIONORDER 0, 1 and 2 put If, Set Step Value and End If in that sequence. Tests
			// that add a line use order 3, after the End If, so their line runs whatever the
			// condition gives.
			AddLine(quantity, "*IF", condition.SaveToBytes(), 0);
			AddLine(quantity, "*SSV", setValue.SaveToBytes(), 1);
			// End If takes no parameters, so its PARAMETERS column is null.
			AddLine(quantity, "*EIF", null, 2);
		}

		/// <summary>
		/// The name tests use goes into REPORTCOLUMNNAME, which their SQL searches on; NAME holds
		/// the same text with a trailing question mark.
		/// </summary>
		private long AddStep(string Name, ResultType Type, ResultInputMechanism InputMechanism, int Ordinal)
		{
			MFDBValues values = new MFDBValues();
			values.AddString(Name + "?", "NAME", false);
			values.AddString(Name, "REPORTCOLUMNNAME", false);
			values.AddInt64(taskID, "TASKID");
			values.AddInt32(Ordinal, "ORDINAL");
			values.AddInt32((int)Type, "INPUTTYPE");
			values.AddInt32((int)InputMechanism, "INPUTMECHANISM");
			values.AddByteArray(new StepAttributesBase().SaveToBytes(), "ATTRIBUTES");
			return connection.Insert("MF_SCHEDULED_STEP", values);
		}

		/// <summary>
		/// Lines default to running after a step's value changes; only the before-change test
		/// passes another event type.
		/// </summary>
		private void AddLine(long StepID, string FunctionID, byte[] Parameters, int Order, WorkflowEventType EventType = WorkflowEventType.AfterStepValueChange)
		{
			MFDBValues values = new MFDBValues();
			values.AddInt64(StepID, "STEPID");
			values.AddInt32((int)EventType, "WORKFLOWTYPE");
			values.AddString(FunctionID, "FUNCTIONID", false);
			values.AddByteArray(Parameters, "PARAMETERS");
			values.AddInt32(Order, "EVALUATIONORDER");
			connection.Insert("MF_SCHEDULED_WORKFLOW", values);
		}

		/// <summary>
		/// The connection is disposed first so the database file is no longer held open when it is
		/// deleted.
		/// </summary>
		public void Dispose()
		{
			connection.Dispose();
			if (File.Exists(file))
				File.Delete(file);
		}

		[Fact]
		public void PagesDroppedFromTheCacheAreReleased()
		{
			Client client = new Client(connection, null, null);
			RunningAppHost host = new RunningAppHost();
			// The host sits on a shown form, so it has a live window while pages are added.
			using (System.Windows.Forms.Form form = new System.Windows.Forms.Form())
			{
				form.Controls.Add(host);
				form.Show();
				// Each app shown gets its own page; the host keeps 25 of them.
				for (int i = 0; i < 30; i++)
				{
					// Each loop opens a new session, and binding the host shows that app on a page
					// of its own.
					client.StartApp(new TaskInfo(connection, taskID, false));
					host.Bind(client);
				}
				// 30 pages bound with 25 kept means the 5 oldest were removed from the host.
				Assert.Equal(25, host.Controls.Count);
			}
		}

		[Fact]
		public void AppRunsItsWorkflowAndSavesAResultRow()
		{
			Client client = new Client(connection, null, null);
			string session = client.StartApp(new TaskInfo(connection, taskID, false));
			client.SetStepValue(session, "Customer", new ResultValue("Ann", ResultType.String));
			// 150 is sent as text; the If compares it with 100, and since 150 >= 100 the Set Step
			// Value line appends " (wholesale)" to Customer.
			client.SetStepValue(session, "Quantity", new ResultValue("150", ResultType.String));
			Assert.Equal("Ann (wholesale)", client.GetStepDisplayInfo(session, "Customer").DisplayText);

			// Saving returns the MF_RESULTSET row id and ends the session, which the final
			// CurrentSessionID check confirms.
			long id = client.SaveAndCloseApp(session);
			MFDBValues values = new MFDBValues();
			values.AddInt64(id, "ID");
			MFRecords row = connection.ExecuteReader("SELECT SESSIONID,TASKID,DATA FROM MF_RESULTSET WHERE ID=?", values).GetAsRecords();
			Assert.Equal(session, row[0].GetString("SESSIONID"));
			Resultset results = MFSerializer.Deserialize<Resultset>(row[0].GetByteArray("DATA"));
			Assert.Equal(taskID, results.ScheduledTaskID);
			// The text "150" comes back as 150L, so the value was stored as the step's Integer
			// type.
			Assert.Equal(150L, results.GetResultValue("Quantity").GetValueAsObject());
			Assert.Equal("Ann (wholesale)", results.GetResultValue("Customer").GetValueAsObject());
			Assert.Null(client.CurrentSessionID);
		}

		[Fact]
		public void FalseConditionSkipsTheLineAndABadNumberIsRefused()
		{
			Client client = new Client(connection, null, null);
			string session = client.StartApp(new TaskInfo(connection, taskID, false));
			client.SetStepValue(session, "Customer", new ResultValue("Bob", ResultType.String));
			// 99 fails the >= 100 test, so the Set Step Value line is skipped and Customer keeps
			// its text.
			client.SetStepValue(session, "Quantity", new ResultValue("99", ResultType.String));
			Assert.Equal("Bob", client.GetStepEditValue(session, "Customer"));

			// "many" cannot become an Integer; the test expects an exception and the earlier 99 to
			// be kept.
			Assert.ThrowsAny<Exception>(() => client.SetStepValue(session, "Quantity", new ResultValue("many", ResultType.String)));
			Assert.Equal(99L, client.GetStepEditValue(session, "Quantity"));
		}
			/// <summary>
			/// Records received messages and counts CurrentAppScreenChanged calls; every other
			/// callback does nothing, and PromptUser always answers OK so no prompt waits for a
			/// person.
			/// </summary>
			private class TestHost : IClientNotificationHost
		{
			public List<ClientInstantMessage> Received = new List<ClientInstantMessage>();
			public int ScreenChanges;

			public void MessageReceived(string SwitchToConversation, ClientInstantMessage NewMessage) { Received.Add(NewMessage); }
			public void StatusUpdate(string Message, int PercentComplete) { }
			public PromptResponseType PromptUser(string Message, string TitleBar, PromptButtonType Buttons, PromptIconType PromptIconType) { return PromptResponseType.ResponseOK; }
			public void UserOperationStarting() { }
			public void UserOperationEnded() { }
			public void CurrentClientScreenChanged() { }
			public void CurrentAppStepValueChanged(string StepName, TaskChangeType ChangeType, GridChangeInfo GridChangeDetails) { }
			public void CurrentStepChanged(string StepName) { }
			public void CurrentAppStepPropertyChanged(string StepName, string PropertyName) { }
			public void CurrentAppScreenChanged() { ScreenChanges++; }
			public void ProjectsChanged() { }
			public void RunningAppsChanged() { }
			public void ClientLogsChanged() { }
			public void SyncStateChange(SyncButtonState CurrentState, string SyncMessage, double SyncProgress) { }
			public void ClientPreferencesChanged() { }
			public void ClientExited() { }
			public void ServerChangeCompleted(string NewServerID) { }
		}

		[Fact]
		public void NextStepOnAnotherPageTurnsThePage()
		{
			MFScreenLayoutCollection layouts = new MFScreenLayoutCollection();
			layouts.Add(TelleRa.ScreenDesign.ScreenLayoutType.Device, null, new List<string> { "Desktop" }, "Desktop", false);
			// Indexing page 1u below needs two pages, so this one is added on top of the page the
			// new layout already has.
			layouts[0].AddPage();
			foreach (string step in new string[] { "Customer", "Quantity" })
			{
				ClientStep control = new ClientStep();
				control.Name = step;
				// Customer goes on page 0 and Quantity on page 1, each as the only control of that
				// page's first view.
				layouts[0][step == "Customer" ? 0u : 1u][0].ReplaceControls(new List<MFControl> { new MFControl(control) });
			}
			MFDBValues values = new MFDBValues();
			values.AddByteArray(layouts.SaveToBytes(), "SCREENLAYOUT");
			connection.Update("MF_SCHEDULED_TASK", values, taskID);

			TestHost host = new TestHost();
			Client client = new Client(connection, host, null);
			string session = client.StartApp(new TaskInfo(connection, taskID, false));
			Assert.True(client.GetCurrentAppDisplay(640, 480).PageView.Controls.HasControl("Customer"));
			// Screen changes raised while starting the app are taken as the baseline, so the next
			// check sees only those caused by the page turn.
			int shown = host.ScreenChanges;
			client.NextStepChangeRequest(session, false);
			Assert.Equal(shown + 1, host.ScreenChanges);
			Assert.True(client.GetCurrentAppDisplay(640, 480).PageView.Controls.HasControl("Quantity"));
		}

		[Fact]
		public void MessageReachesItsRecipientsOnce()
		{
			TestHost host = new TestHost();
			Client client = new Client(connection, host, null);
			Assert.Contains("admin", client.GetMessageUsers().Keys);
			// The message goes to admin, who is the sender, and to bob. The host only receives
			// admin's copy, and its conversation id joins the recipients with ';' in the order
			// given.
			client.SendMessage(new List<string> { "admin", "bob" }, "Hello");
			client.CheckMessages();

			Assert.Single(host.Received);
			Assert.Equal("Hello", host.Received[0].Message);
			Assert.Equal("admin;bob", host.Received[0].ConversationID);
			MFDBValues values = new MFDBValues();
			values.AddString("bob", "RECIPIENT", false);
			// Exactly one MF_MESSAGE row for bob with DELETED_BY below zero, so the message was
			// stored once for him.
			Assert.Equal(1L, connection.ExecuteSingleValue("SELECT COUNT(*) FROM MF_MESSAGE WHERE DELETED_BY<0 AND RECIPIENT=?", values, false));
		}

		[Fact]
		public void FailedLineIsNamedByItsFunction()
		{
			SetStepValueConfig setValue = SetStepValueConfig.GetConfig(null);
			setValue.TargetStep = "{S:Nobody}";
			setValue.Option = TelleRa.Workflow.SetStepValueTypes.ValueOption.DesignatedValue;
			setValue.SourceValue = "x";
			// The constructor did not keep Quantity's id, so it is read back from the table.
			long quantity = Convert.ToInt64(connection.ExecuteSingleValue("SELECT ID FROM MF_SCHEDULED_STEP WHERE REPORTCOLUMNNAME='Quantity'", null, true));
			AddLine(quantity, "*SSV", setValue.SaveToBytes(), 3);

			Client client = new Client(connection, null, null);
			client.SetStepValue(client.StartApp(new TaskInfo(connection, taskID, false)), "Quantity", new ResultValue("5", ResultType.String));
			// SetStepValue does not throw here; the failure only shows up as a message in MF_LOG,
			// and the newest row is read.
			Assert.Contains("Set Step Value (workflow line 4): The app has no step \"Nobody\".", (string)connection.ExecuteSingleValue("SELECT MESSAGE FROM MF_LOG ORDER BY ID DESC", null, true));
		}

		[Fact]
		public void BeforeChangeLinesRunBeforeTheValueIsKept()
		{
			SetStepValueConfig setValue = SetStepValueConfig.GetConfig(null);
			setValue.TargetStep = "{S:Customer}";
			setValue.Option = TelleRa.Workflow.SetStepValueTypes.ValueOption.DesignatedValue;
			setValue.SourceValue = "was {S:Quantity}";
			long quantity = Convert.ToInt64(connection.ExecuteSingleValue("SELECT ID FROM MF_SCHEDULED_STEP WHERE REPORTCOLUMNNAME='Quantity'", null, true));
			// This line runs before Quantity's new value is stored, so {S:Quantity} still holds
			// the old value.
			AddLine(quantity, "*SSV", setValue.SaveToBytes(), 3, WorkflowEventType.BeforeStepValueChanged);

			Client client = new Client(connection, null, null);
			string session = client.StartApp(new TaskInfo(connection, taskID, false));
			client.SetStepValue(session, "Quantity", new ResultValue("5", ResultType.String));
			// When 7 arrives, the before-change line sees Quantity still at 5 and sets Customer to
			// "was 5"; 7 is below 100, so the If skips its line and Customer is not changed again.
			client.SetStepValue(session, "Quantity", new ResultValue("7", ResultType.String));
			Assert.Equal("was 5", client.GetStepDisplayInfo(session, "Customer").DisplayText);
			Assert.Equal(7L, client.GetStepEditValue(session, "Quantity"));
		}
	}
}
