/*
 * Drives the client's windows end to end against a new SQLite repository per test instance. Each
 * test builds an app in the library with CreateApp, deploys it to a new project with Deploy, then
 * opens the run, designer, library or projects window and checks what reached the database. Modal
 * dialogs that the code under test opens are answered by Answer: its timer hands each newly
 * visible form to the next queued action while the caller is blocked in its modal loop. Click,
 * AllControls, List and Type find controls by text, type or name rather than through fields of the
 * forms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.Client;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;
using TelleRa.Help;
using TelleRa.Workflow;
using Xunit;

namespace TelleRa.Tests
{
	public class ClientProgramTests : IDisposable
	{
		/// <summary>
		/// A unique temporary file for each test instance, so no two tests share a repository;
		/// Dispose deletes it.
		/// </summary>
		private string file = Path.Combine(Path.GetTempPath(), "TelleRaClientProgram-" + Guid.NewGuid().ToString("N") + ".db");
		private DBConnection connection;

		public ClientProgramTests()
		{
			// xUnit creates a new instance of the class for each test, so every test starts with
			// its own empty repository in that file.
			connection = new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", "secret");
		}

		public void Dispose()
		{
			// The connection is disposed before the delete, so the file is no longer held open
			// when it is removed.
			connection.Dispose();
			File.Delete(file);
		}

		/// <summary>
		/// Answers the dialogs the code under test opens: each new form is handed to the next
		/// answer, on a timer, while the code waits in its modal loop.
		/// </summary>
		internal static Timer Answer(params Action<Form>[] Answers)
		{
			// Answers are used in the order given, one per new form; once the queue is empty,
			// later forms are left alone.
			Queue<Action<Form>> answers = new Queue<Action<Form>>(Answers);
			// Forms already open when Answer is called are marked as seen, so only forms that
			// appear afterwards are answered.
			List<Form> seen = Application.OpenForms.Cast<Form>().ToList();
			Timer timer = new Timer();
			// Every 200 ms the open forms are scanned. A Windows Forms timer ticks on the UI
			// thread, which keeps pumping inside a modal dialog's loop, so the answer runs while
			// the caller still waits in ShowDialog or MessageBox.Show.
			timer.Interval = 200;
			timer.Tick += delegate
			{
				// The list is copied first because an answer may close or open forms, which would
				// change Application.OpenForms during the loop.
				foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
				{
					// A form that is not yet visible is skipped without being marked, so it is
					// answered on a later tick once it shows.
					if (seen.Contains(open) || !open.Visible || answers.Count == 0)
						continue;
					// The form is marked before its answer runs, so a form the answer leaves open
					// is never handed to the next answer as well.
					seen.Add(open);
					answers.Dequeue()(open);
				}
			};
			timer.Start();
			// The caller disposes the timer once the modal call has returned; while it lives it
			// goes on answering any new form.
			return timer;
		}

		private static void Click(Control Parent, string Text)
		{
			// The buttons are searched depth first, and the first whose text matches exactly,
			// access-key ampersand included, is clicked. If none matches, the exception fails the
			// test at that point.
			foreach (Button button in AllControls(Parent).OfType<Button>())
				if (button.Text == Text)
				{
					button.PerformClick();
					return;
				}
			throw new Exception("No button " + Text);
		}

		private static IEnumerable<Control> AllControls(Control Parent)
		{
			// Yields each control before its children, recursing through every level of nesting.
			foreach (Control child in Parent.Controls)
			{
				yield return child;
				foreach (Control inner in AllControls(child))
					yield return inner;
			}
		}

		private static ListBox List(Form Window)
		{
			// Single fails the test when the window holds no list box or more than one.
			return AllControls(Window).OfType<ListBox>().Single();
		}

		private static void ShowIn(Form Main, Form Child)
		{
			// The window becomes an MDI child of the main window before it is shown.
			Child.MdiParent = Main;
			Child.Show();
		}

		private static Action<Form> Type(string Text)
		{
			return delegate(Form input)
			{
				// The input dialog's text box is found by its name, txtValue, anywhere in the
				// nested controls.
				input.Controls.Find("txtValue", true)[0].Text = Text;
				Click(input, "OK");
			};
		}

		/// <summary>
		/// Answers a file dialog (Mono's own form) with the given path.
		/// </summary>
		private static Action<Form> ChooseFile(string Path)
		{
			return delegate(Form dialog)
			{
				// The first combo box that can be typed into takes the path, and the dialog's
				// AcceptButton then confirms it.
				AllControls(dialog).OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = Path;
				((Button)dialog.AcceptButton).PerformClick();
			};
		}

		/// <summary>
		/// The app "Order" made in the library and added to the project "Sales" (see AddApp).
		/// </summary>
		private long CreateDeployedApp(params object[] Lines)
		{
			// Deploy returns the scheduled task's ID, which is what frmRunApp is opened with.
			return Deploy(CreateApp("Order", Lines));
		}

		/// <summary>
		/// The app added to a new project "Sales": its scheduled task's ID.
		/// </summary>
		private long Deploy(LibraryTask App)
		{
			// Each call creates a new deployment project, so calling Deploy twice gives two
			// projects, both named Sales.
			ScheduledProject project = new ScheduledProject(connection, TelleRa.Database.ScheduledProjectType.Deployment);
			project.Name = "Sales";
			project.Save(false, true);
			return App.SaveToProject(project.ID, false);
		}

		/// <summary>
		/// An app made in the library (and added to the project): a text step "Customer" (at most
		/// 20 characters), a whole-number step "Quantity" (at most 100) and, when Lines are
		/// given, a button step "Go" whose workflow they are (function ID, settings).
		/// </summary>
		private long AddApp(string Name, long ProjectID, object[] Lines)
		{
			// Unlike Deploy, this adds the app to a project that already exists, given by its ID.
			return CreateApp(Name, Lines).SaveToProject(ProjectID, false);
		}

		private LibraryTask CreateApp(string Name = "Order", params object[] Lines)
		{
			LibraryTask app = new LibraryTask(connection);
			app.Name = Name;
			LibraryStep step = app.LibrarySteps.Add();
			step.StepName = "Customer";
			step.InputType = ResultType.String;
			step.InputMechanism = ResultInputMechanism.TextBox;
			// The limits are stored as text. The 100 on Quantity is the limit that the refusal
			// test exceeds with 500.
			step.Attributes.MaximumValue = "20";
			step = app.LibrarySteps.Add();
			step.StepName = "Quantity";
			step.InputType = ResultType.Integer;
			step.InputMechanism = ResultInputMechanism.NumericKeypad;
			step.Attributes.MaximumValue = "100";
			// Without lines the app has only the two input steps, so there is no Go button to
			// click.
			if (Lines.Length > 0)
			{
				step = app.LibrarySteps.Add();
				step.StepName = "Go";
				step.InputType = ResultType.Function;
				step.InputMechanism = ResultInputMechanism.FunctionButton;
				for (int i = 0; i < Lines.Length; i += 2)
					step.LibraryWorkflow.Insert(i / 2, (string)Lines[i], WorkflowEventType.AfterStepValueChange, (byte[])Lines[i + 1]);
			}
			// The app is saved here so the library task has an ID before it is deployed or
			// reopened.
			app.Save();
			return app;
		}

		private static byte[] AppOperation(AppOperationType Operation, string AppName, string Source, string Target)
		{
			// GetConfig(null) gives a config with default values; the fields set below override
			// them.
			AppOperationConfig config = AppOperationConfig.GetConfig(null);
			config.OperationType = Operation;
			config.AppName = AppName;
			// The source and target lists pair a step reference of this app with a step of the app
			// being started. The child test uses this to pass {S:Quantity} into the child's
			// Quantity step.
			if (Source != null)
				config.SetStepReferences(new List<string> { Source }, new List<string> { Target });
			return config.SaveToBytes();
		}

		[Fact]
		public void RunAppWindowShowsTheFirstPageAndSavesTheResult()
		{
			long taskID = CreateDeployedApp();
			using (frmRunApp form = new frmRunApp(connection, taskID, "Order"))
			{
				form.Show();
				// DoEvents lets the shown window lay out its first page, so the step controls
				// exist before they are looked up.
				Application.DoEvents();
				// Each step control is named after its step, and its SessionID names the running
				// session in which the host sets values.
				ClientStep customer = (ClientStep)form.Controls.Find("Customer", true).Single();
				((RunningAppHost)form.Controls.Find("runningAppHost", true)[0]).SetStepValue(customer.SessionID, "Customer", "Ann");
				((Button)form.Controls.Find("btnSave", true)[0]).PerformClick();
			}
			// After Save the window is disposed by the using block. Exactly one result set row
			// must exist, and its serialized Resultset must hold the Customer value that was set.
			MFRecords rows = connection.ExecuteReader("SELECT DATA FROM MF_RESULTSET", null).GetAsRecords();
			Assert.Equal(1, rows.RecordCount);
			Assert.Equal("Ann", MFSerializer.Deserialize<Resultset>(rows[0].GetByteArray("DATA")).GetResultValue("Customer").GetValueAsObject());
		}

		private static RunningAppHost Host(frmRunApp Form)
		{
			return (RunningAppHost)Form.Controls.Find("runningAppHost", true)[0];
		}

		private static string Session(frmRunApp Form)
		{
			// The current session is read from frmRunApp's private field session by reflection.
			// The child-app test shows it changes when a child app starts and again when the
			// parent resumes.
			return (string)typeof(frmRunApp).GetField("session", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Form);
		}

		[Fact]
		public void TextWithinItsMaximumLengthIsKept()
		{
			using (frmRunApp form = new frmRunApp(connection, CreateDeployedApp(), "Order"))
			{
				form.Show();
				Application.DoEvents();
				// Seven characters is within the 20-character limit, so the edit value reads back
				// unchanged.
				Host(form).SetStepValue(Session(form), "Customer", "Ann Lee");
				Assert.Equal("Ann Lee", Host(form).GetStepEditValue(Session(form), "Customer"));
			}
		}

		[Fact]
		public void TabMovesFromATypedStepToTheNextStepsAndOnToTheNextPage()
		{
			// Three push buttons after Customer and Quantity: the default layout has no room for
			// the third on the first page, so it starts page 2.
			LibraryTask app = CreateApp();
			// Three function buttons follow the two input steps; the third is the one that has to
			// go to page 2.
			for (int i = 1; i <= 3; i++)
			{
				LibraryStep button = app.LibrarySteps.Add();
				button.StepName = "Button" + i;
				button.InputType = ResultType.Function;
				button.InputMechanism = ResultInputMechanism.FunctionButton;
			}
			app.Save();
			using (frmRunApp form = new frmRunApp(connection, Deploy(app), "Order"))
			{
				form.Show();
				Application.DoEvents();
				// The text box inside the Customer step control is filled, and Modified is set as
				// keyboard typing would set it.
				TextBox customer = form.Controls.Find("Customer", true)[0].Controls.OfType<TextBox>().Single();
				customer.Text = "Ann";
				customer.Modified = true;
				// Tab pressed four times, each passed through the window's key processing as its
				// message loop does.
				for (int i = 0; i < 4; i++)
				{
					// Each round finds the single focused control and passes it a key-down message
					// (0x100) for Tab through PreProcessControlMessage.
					Control focused = AllControls(form).Single(control => control.Focused);
					Message tab = Message.Create(focused.Handle, 0x100, (IntPtr)Keys.Tab, IntPtr.Zero);
					focused.PreProcessControlMessage(ref tab);
					Application.DoEvents();
				}
				// The four Tabs go from Customer to Quantity, Button1, Button2 and then Button3.
				// Button3 sits on page 2, so that page must be visible, page 1 hidden, and the
				// typed text must have survived leaving page 1.
				Control button3 = form.Controls.Find("Button3", true)[0];
				Assert.True(button3.Focused && button3.Parent.Visible);
				Assert.False(form.Controls.Find("Customer", true)[0].Parent.Visible);
				Assert.Equal("Ann", Host(form).GetStepEditValue(Session(form), "Customer"));
			}
		}

		[Fact]
		public void RefusedValueIsShownAndTheAppGoesOn()
		{
			using (frmRunApp form = new frmRunApp(connection, CreateDeployedApp(), "Order"))
			{
				form.Show();
				Application.DoEvents();
				// 50 is accepted first, so the step has a known value to keep when the next value
				// is refused.
				Host(form).SetStepValue(Session(form), "Quantity", "50");
				string refusal = null;
				// The refusal is a message box that opens while SetStepValue runs. The text of all
				// its controls is joined so the assertion can search it.
				Timer answer = Answer(delegate(Form message)
				{
					refusal = string.Join(" ", AllControls(message).Select(control => control.Text));
					message.Close();
				});
				// 500 is over the maximum of 100, so the step keeps 50, which reads back as a
				// long.
				Host(form).SetStepValue(Session(form), "Quantity", "500");
				answer.Dispose();
				Assert.Contains("maximum of 100", refusal);
				Assert.Equal(50L, Host(form).GetStepEditValue(Session(form), "Quantity"));
			}
		}

		[Fact]
		public void WindowClosesWhenTheAppCancelsItself()
		{
			// The only line of the Go workflow cancels the app.
			using (frmRunApp form = new frmRunApp(connection, CreateDeployedApp("*TSK", AppOperation(AppOperationType.CancelApp, "", null, null)), "Order"))
			{
				form.Show();
				Application.DoEvents();
				Host(form).ButtonClick(Session(form), "Go");
				// After the cancel the window is either disposed or hidden, and no result set row
				// has been written.
				Assert.True(form.IsDisposed || !form.Visible);
			}
			Assert.Equal(0, connection.ExecuteReader("SELECT ID FROM MF_RESULTSET", null).GetAsRecords().RecordCount);
		}

		[Fact]
		public void RetiredCompleteOperationValidatedStillSavesTheApp()
		{
			List<string> messages = new List<string>();
			LibraryTask app = CreateApp("Order", "*TSK", AppOperation(AppOperationType.CompleteApp, "", null, null));
			// The designer's validation must report no problem for the complete line. The engine
			// receives the messages list by ref.
			using (TaskDesigner designer = new TaskDesigner(app, new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages)))
				Assert.Empty(designer.ValidateTask());
			app.Save();
			using (frmRunApp form = new frmRunApp(connection, Deploy(app), "Order"))
			{
				form.Show();
				Host(form).SetStepValue(Session(form), "Customer", "Ann");
				Host(form).ButtonClick(Session(form), "Go");
			}
			// The line still runs: Go leads to exactly one saved result set.
			Assert.Equal(1, connection.ExecuteReader("SELECT ID FROM MF_RESULTSET", null).GetAsRecords().RecordCount);
		}

		[Fact]
		public void AppStartsAChildThatReturnsItsResultsAndResumesIt()
		{
			// Order's Go workflow first renames the app using the Quantity value, then starts the
			// app Pick, passing the value of {S:Quantity} into Pick's Quantity step.
			long order = CreateDeployedApp("*TSK", AppOperation(AppOperationType.ChangeName, "Order {S:Quantity}", null, null),
				"*TSK", AppOperation(AppOperationType.StartNewApp, "Pick", "{S:Quantity}", "Quantity"));
			MFDBValues id = new MFDBValues();
			id.AddInt64(order, "ID");
			// Pick is added to Order's own project, found through the PROJECTID of Order's
			// scheduled task row. Its Go workflow returns results to the parent and then resumes
			// it.
			AddApp("Pick", Convert.ToInt64(connection.ExecuteSingleValue("SELECT PROJECTID FROM MF_SCHEDULED_TASK WHERE ID=?", id, true)), new object[] {
				"*TSK", AppOperation(AppOperationType.ParentResults, "", null, null), "*TSK", AppOperation(AppOperationType.ResumeParent, "", null, null) });
			using (frmRunApp form = new frmRunApp(connection, order, "Order"))
			{
				form.Show();
				string parent = Session(form);
				Host(form).SetStepValue(parent, "Quantity", "7");
				Host(form).ButtonClick(parent, "Go");
				// Starting the child replaces the window's session, and the child receives 7 as
				// its Quantity.
				string child = Session(form);
				Assert.NotEqual(parent, child);
				Assert.Equal(7L, Host(form).GetStepEditValue(child, "Quantity"));

				Host(form).SetStepValue(child, "Customer", "Bob");
				Host(form).ButtonClick(child, "Go");
				// The child's Go brings back the parent session with the child's Customer value
				// copied into it. The title template Order {S:Quantity} with Quantity 7 reads
				// Order 7.
				Assert.Equal(parent, Session(form));
				Assert.Equal("Bob", Host(form).GetStepEditValue(parent, "Customer"));
				Assert.Equal("Order 7", form.Text);
			}
		}

		private static byte[] Predefined(string Target, TelleRa.Workflow.SetStepValueTypes.PredefinedValue Value)
		{
			// Builds one set-step-value line that fills the target step with the given predefined
			// value.
			SetStepValueConfig config = SetStepValueConfig.GetConfig(null);
			config.TargetStep = Target;
			config.Option = TelleRa.Workflow.SetStepValueTypes.ValueOption.PredefinedValue;
			config.PredefinedValue = Value;
			return config.SaveToBytes();
		}

		[Fact]
		public void PredefinedValuesAndCompactingRunInTheApp()
		{
			SystemOperationConfig compact = SystemOperationConfig.GetConfig(null);
			compact.OperationType = SystemOperationType.CompactDatabase;
			// Go sets Customer to the project ID and Quantity to the Appform value, then runs the
			// system operation line configured for compacting.
			long order = CreateDeployedApp("*SSV", Predefined("{S:Customer}", TelleRa.Workflow.SetStepValueTypes.PredefinedValue.ProjectID),
				"*SSV", Predefined("{S:Quantity}", TelleRa.Workflow.SetStepValueTypes.PredefinedValue.Appform),
				"{3C6CF31D-B630-4b0c-B71D-8E7FBD7B1A36}", compact.SaveToBytes());
			using (frmRunApp form = new frmRunApp(connection, order, "Order"))
			{
				form.Show();
				string shown = null;
				// Any message box that appears would have its title captured; the assertion
				// requires that none appears.
				Timer answer = Answer(delegate(Form message) { shown = message.Text; message.Close(); });
				Host(form).ButtonClick(Session(form), "Go");
				answer.Dispose();
				Assert.Null(shown);
				MFDBValues id = new MFDBValues();
				id.AddInt64(order, "ID");
				// The project ID comes from the task's scheduled row and is compared as text.
				// Quantity must end up as 1.
				Assert.Equal(Convert.ToString(connection.ExecuteSingleValue("SELECT PROJECTID FROM MF_SCHEDULED_TASK WHERE ID=?", id, true)), Host(form).GetStepEditValue(Session(form), "Customer"));
				Assert.Equal(1L, Host(form).GetStepEditValue(Session(form), "Quantity"));
			}
		}

		[Fact]
		public void LineAskingTheServerFailsSayingNoneIsRegistered()
		{
			// A workflow plugin whose line asks the server, in the plugins folder the client loads.
			string folder = Path.Combine(Path.GetTempPath(), "TelleRaClientProgram-" + Guid.NewGuid().ToString("N"));
			string documents = Utility.DocumentsPath;
			Directory.CreateDirectory(Path.Combine(folder, "Plugins"));
			// The plugin is compiled against the client assemblies into Plugins/MFAskFunction.dll.
			// Its UniqueID is ASK, the function ID that the Go line uses, and its Execute makes a
			// server request.
			System.CodeDom.Compiler.CompilerParameters options = new System.CodeDom.Compiler.CompilerParameters(new string[] { typeof(ResultType).Assembly.Location,
				typeof(TelleRa.DotNet.Workflow.WindowsClientWorkflowEngine).Assembly.Location, "System.Drawing.dll" }, Path.Combine(folder, "Plugins", "MFAskFunction.dll"));
			// HasErrors must be false, meaning the assembly was written before the client looks
			// for plugins.
			Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, "using TelleRa.DotNet.Workflow; using TelleRa.DotNet.Authoring;"
				+ " public class Ask : MFFunctionInterface { public string DisplayName { get { return \"Ask\"; } } public string GetConfigSummary(LibraryWorkflow W) { return \"\"; }"
				+ " public WorkflowEventType SupportedEvent { get { return WorkflowEventType.AfterStepValueChange; } } public string UniqueID { get { return \"ASK\"; } }"
				+ " public System.Drawing.Bitmap Icon { get { return null; } } public string Category { get { return \"\"; } } public string Description { get { return \"\"; } }"
				+ " public string Author { get { return \"\"; } } public bool Configure(LibraryWorkflow W, bool V) { return true; } public void AutoCorrect(ChangeType C, LibraryWorkflow W, object S, object T) { }"
				+ " public WorkflowOperation Execute(WorkflowExecuteInfo I) { I.ServerRequest(TelleRa.Communication.RequestType.ServerCheckForDBChanges, \"\", 5); return null; } }").Errors.HasErrors);
			// The documents path is pointed at the temporary folder so the client finds the plugin
			// there. The old path is restored in finally, before the folder is deleted.
			Utility.ChangeDocumentsPath(folder);
			try
			{
				using (frmRunApp form = new frmRunApp(connection, CreateDeployedApp("ASK", null), "Order"))
				{
					form.Show();
					// The error shown is closed. The newest MF_LOG row must name the function and
					// its line, and say that no server is registered.
					Timer answer = Answer(delegate(Form message) { message.Close(); });
					Host(form).ButtonClick(Session(form), "Go");
					answer.Dispose();
					Assert.Contains("Ask (workflow line 1): No server is registered in this repository",
						(string)connection.ExecuteSingleValue("SELECT MESSAGE FROM MF_LOG ORDER BY ID DESC", null, true));
				}
			}
			finally
			{
				Utility.ChangeDocumentsPath(documents);
				Directory.Delete(folder, true);
			}
		}

		[Theory]
		[InlineData("*C4C", "Check For Database Changes (workflow line 1): The Check For Changes function can only be used in the workflow of a Background Job")]
		[InlineData("*CCH", "Create Chart (workflow line 1): The Create Chart workflow cannot be used because you're not licensed for the Advanced Workflow Pack")]
		public void FunctionTheDesignerOffersRunsInTheAppOrIsRefusedUnlicensed(string Function, string Shown)
		{
			// Each data row gives a function ID that runs with null settings, and the message
			// expected in the newest log entry after Go.
			using (frmRunApp form = new frmRunApp(connection, CreateDeployedApp(Function, null), "Order"))
			{
				form.Show();
				Timer answer = Answer(delegate(Form message) { message.Close(); });
				Host(form).ButtonClick(Session(form), "Go");
				answer.Dispose();
				Assert.Contains(Shown, (string)connection.ExecuteSingleValue("SELECT MESSAGE FROM MF_LOG ORDER BY ID DESC", null, true));
			}
		}

		[Fact]
		public void MessageGoesToTheTickedUsers()
		{
			// A user with the login name bob is inserted so the user chooser has a row to tick.
			MFDBValues user = new MFDBValues();
			user.AddString("Bob Ray", "NAME", false);
			user.AddString("bob", "LOGINNAME", false);
			connection.Insert("MF_USER", user);
			using (TelleRa.DotNet.AppRuntime.Client client = new TelleRa.DotNet.AppRuntime.Client(connection, null, null))
			using (Form main = new Form())
			{
				main.Show();
				Timer answers = Answer(
					delegate(Form choose)
					{
						// The first dialog is the user chooser. ChangeCellValue takes the row as
						// GetRowDataAt's index plus one, and column 1 is the tick.
						GeneralDesktopList grid = (GeneralDesktopList)choose.Controls.Find("gridUsers", true)[0];
						for (int row = 0; row < grid.TotalRows; row++)
							if ((string)grid.GetRowDataAt(row)[0] == "bob")
								grid.ChangeCellValue(row + 1, 1, true);
						((Button)choose.Controls.Find("btnOK", true)[0]).PerformClick();
					},
					delegate(Form input)
					{
						input.Controls.Find("txtValue", true)[0].Text = "Lunch at noon";
						((Button)input.Controls.Find("btnOK", true)[0]).PerformClick();
					});
				// SendMessage opens the chooser and then the text input. Exactly one message row
				// whose DELETED_BY is below zero must exist, addressed to bob and holding the
				// typed text.
				Program.SendMessage(main, client);
				answers.Dispose();
			}
			MFRecords rows = connection.ExecuteReader("SELECT RECIPIENT,DATA FROM MF_MESSAGE WHERE DELETED_BY<0", null).GetAsRecords();
			Assert.Equal(1, rows.RecordCount);
			Assert.Equal("bob", rows[0].GetString("RECIPIENT"));
			Assert.Equal("Lunch at noon", MFSerializer.Deserialize<ClientInstantMessage>(rows[0].GetByteArray("DATA")).Message);
		}

		[Fact]
		public void ChooseUsersRefusesOkWithNobodyTickedAndReturnsTheTicked()
		{
			Dictionary<string, string> users = new Dictionary<string, string>();
			users.Add("ann", "Ann Lee");
			users.Add("bob", "Bob Ray");
			using (frmChooseUsers form = new frmChooseUsers(users))
			{
				form.Show();
				Button ok = (Button)form.Controls.Find("btnOK", true)[0];
				// OK with nobody ticked opens a refusal, which the answer closes; the dialog
				// result must then be anything but OK.
				Timer closer = Answer(delegate(Form refusal) { refusal.Close(); });
				ok.PerformClick();
				closer.Dispose();
				Assert.NotEqual(DialogResult.OK, form.DialogResult);

				((GeneralDesktopList)form.Controls.Find("gridUsers", true)[0]).ChangeCellValue(2, 1, true);
				// Row 2 is the second entry, so GetSelectedUsers returns only that login, and OK
				// now sets the result to OK.
				Assert.Equal("bob", form.GetSelectedUsers().Single().Value);
				ok.PerformClick();
				Assert.Equal(DialogResult.OK, form.DialogResult);
			}
		}

		[Fact]
		public void LibraryOpensAnAppWithItsStepsAndDeletesIt()
		{
			CreateDeployedApp();
			using (MFMDIFormBase main = Program.CreateMainWindow(connection))
			{
				main.Show();
				// The library lists the one app. Opening the first entry adds an MDI child titled
				// App - Order whose step list starts with Customer.
				frmList library = Program.CreateLibraryWindow(main, connection);
				ShowIn(main, library);
				List(library).SelectedIndex = 0;
				Click(library, "&Open");
				Form designer = main.MdiChildren.Single(child => child.Text == "App - Order");
				Assert.Equal("Customer", List(designer).Items[0].ToString());

				// Delete asks for confirmation; Yes is clicked, after which the library list is
				// empty.
				Timer confirm = Answer(delegate(Form question) { Click(question, "Yes"); });
				Click(library, "&Delete");
				confirm.Dispose();
				Assert.Empty(List(library).Items);
				main.Close();
			}
		}

		[Fact]
		public void ListAndGridStepsAreDefinedInTheirEditorsAndKeptWithTheSavedApp()
		{
			LibraryTask app = CreateApp();
			LibraryStep size = app.LibrarySteps.Add();
			size.StepName = "Size";
			size.DefaultPrompt = "Size";
			size.InputMechanism = ResultInputMechanism.ComboList;
			LibraryStep lines = app.LibrarySteps.Add();
			lines.StepName = "Lines";
			lines.DefaultPrompt = "Lines";
			lines.InputType = ResultType.MultiValueGrid;
			lines.InputMechanism = ResultInputMechanism.Grid;
			List<string> messages = new List<string>();
			// Each editor is opened in turn for the list step and then the grid step, both added
			// without a definition.
			using (TaskDesigner designer = new TaskDesigner(app, new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages)))
				foreach (LibraryStep step in new LibraryStep[] { size, lines })
					using (EditStepForm form = new EditStepForm(designer, step, false, false, false, WorkflowControlFilterType.Step, null))
					{
						// The step editor, once shown, opens the list or grid editor of a step that has none.
						Timer define = Answer(delegate(Form editor) { }, delegate(Form definition)
						{
							// The list editor gets three values, each typed and then added; the
							// grid editor gets Qty typed into its last row.
							if (definition is EditListDefinitionForm)
								foreach (string value in new string[] { "Small", "Medium", "Large" })
								{
									definition.Controls.Find("txtAddValue", true)[0].Text = value;
									((MFButton)definition.Controls.Find("btnAdd", true)[0]).PerformClick();
								}
							else
							{
								GeneralDesktopList columns = (GeneralDesktopList)definition.Controls.Find("gridColumnDefs", true)[0];
								columns.ChangeCellValue(columns.TotalRows, 1, "Qty");
							}
							Click(definition, "OK");
						});
						form.Show();
						Application.DoEvents();
						define.Dispose();
						Click(form, "OK");
					}
			app.Save();

			LibraryTask reopened = new LibraryTask(connection, app.ID);
			Assert.Equal(ResultType.String, reopened.LibrarySteps["Customer"].InputType);
			// Reopened from the database, the list keeps its three values and the grid its two
			// columns.
			Assert.Equal(3, reopened.LibrarySteps["Size"].Attributes.ListDefinition.Count);
			Assert.Equal(2, reopened.LibrarySteps["Lines"].Attributes.GridDefinition.Count);
		}

		/// <summary>
		/// The app "Order" (see CreateApp) with a grid step "Lines" (Item, Qty), added to the project.
		/// </summary>
		private long CreateDeployedGridApp()
		{
			LibraryTask app = CreateApp();
			LibraryStep lines = app.LibrarySteps.Add();
			lines.StepName = "Lines";
			lines.InputType = ResultType.MultiValueGrid;
			lines.InputMechanism = ResultInputMechanism.Grid;
			// The grid is defined up front with two columns, so the running app can show it with
			// no editor involved.
			lines.Attributes.GridDefinition = new GridDefinition();
			lines.Attributes.GridDefinition.AddColumn(new GridColumnDefinition("Item", ResultType.String, ResultInputMechanism.TextBox, null));
			lines.Attributes.GridDefinition.AddColumn(new GridColumnDefinition("Qty", ResultType.Integer, ResultInputMechanism.TextBox, null));
			app.Save();
			return Deploy(app);
		}

		[Fact]
		public void GridStepOnTheRunningAppsDefaultPageIsGivenItsDefaultHeight()
		{
			using (frmRunApp form = new frmRunApp(connection, CreateDeployedGridApp(), "Order"))
			{
				form.Show();
				// At 96 DPI, for example, the expected height is Convert.ToInt32(96 * 1.5) = 144
				// pixels.
				Application.DoEvents();
				// The layout's default for a grid: 1.5 inches high.
				Assert.Equal(Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Height * 1.5), form.Controls.Find("Lines", true).Single().Height);
			}
		}

		[Fact]
		public void AppWithAGridStepSavesInTheMainWindow()
		{
			using (MFMDIFormBase main = Program.CreateMainWindow(connection))
			{
				main.Show();
				frmRunApp form = new frmRunApp(connection, CreateDeployedGridApp(), "Order");
				ShowIn(main, form);
				Application.DoEvents();
				// Closed inside the main window, the window is disposed unless the close fails.
				Click(form, "&Save");
				// The window being disposed shows that the save and close went through; the count
				// then confirms one result set was stored.
				Assert.True(form.IsDisposed);
				main.Close();
			}
			Assert.Equal(1L, connection.SelectSingleInt64("SELECT COUNT(*) FROM MF_RESULTSET", null, -1));
		}

		[Fact]
		public void StepWithWorkflowOpensOnItsWorkflowWithAnEmptyClipboardAndItsKeysWork()
		{
			LibraryTask app = CreateApp();
			// A line with no settings is inserted on the first step, Customer, so the editor opens
			// on that step's workflow.
			app.LibrarySteps[0].LibraryWorkflow.Insert(0, "*CMT", WorkflowEventType.AfterStepValueChange, null);
			List<string> messages = new List<string>();
			using (TaskDesigner designer = new TaskDesigner(app, new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages)))
			using (EditStepForm form = new EditStepForm(designer, app.LibrarySteps[0], false, false, false, WorkflowControlFilterType.Step, null))
			{
				form.Show();
				Application.DoEvents();
				WorkflowControl workflow = (WorkflowControl)form.Controls.Find("workflow", true)[0];
				Assert.True(workflow.ContainsFocus);
				// The cmdPaste button on the workflow toolbars must be disabled, since nothing has
				// been copied.
				Assert.False(AllControls(workflow).OfType<ToolStrip>().SelectMany(bar => bar.Items.OfType<ToolStripButton>()).Single(button => button.Name == "cmdPaste").Enabled);
				// A double-click opens the line's dialog, and the Delete key removes the line.
				WorkflowGrid grid = (WorkflowGrid)form.Controls.Find("gridWorkflow", true)[0];
				// Row 0 is made current, so the double-click and the Delete key both act on the
				// only line.
				grid.CurrentRow = 0;
				string opened = null;
				using (Answer(delegate(Form dialog) { opened = dialog.Text; dialog.Close(); }))
					typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { EventArgs.Empty });
				// OnDoubleClick is invoked by reflection to stand for the mouse. The dialog it
				// opens has its title recorded and is closed by the answer.
				Assert.NotNull(opened);
				grid.Focus();
				// Delete is passed to the grid as a key-down message through PreProcessMessage;
				// the line is then gone.
				Message delete = Message.Create(grid.Handle, 0x100, (IntPtr)Keys.Delete, IntPtr.Zero);
				grid.PreProcessMessage(ref delete);
				Assert.Equal(0, grid.TotalRows);
			}
		}

		[Fact]
		public void StepEditorsMoreButtonShowsTheTabsInsideTheEditor()
		{
			LibraryTask app = CreateApp();
			List<string> messages = new List<string>();
			using (TaskDesigner designer = new TaskDesigner(app, new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages)))
			// The second editor opens after the first was closed expanded, which stores its full size:
			// it too must open collapsed, so that one More >> shows the tabs.
			for (int round = 0; round < 2; round++)
			using (EditStepForm form = new EditStepForm(designer, app.LibrarySteps[0], false, false, false, WorkflowControlFilterType.Step, null))
			{
				form.Show();
				// After More, the tab strip's location mapped through the form must equal its own
				// screen origin. That holds only when the tabs sit directly in the form's client
				// area at that location.
				Control tabs = form.Controls.Find("flatTabs", true)[0];
				((Button)form.Controls.Find("btnMore", true)[0]).PerformClick();
				Application.DoEvents();
				Assert.True(tabs.Visible);
				Assert.Equal(form.PointToScreen(tabs.Location), tabs.PointToScreen(System.Drawing.Point.Empty));
				form.Close();
			}
		}

		[Fact]
		public void SaveKeepsAnAppWithOnlyWarningsAndARefusedAppStaysUsable()
		{
			LibraryTask app = CreateApp();
			LibraryStep lines = app.LibrarySteps.Add();
			lines.StepName = "Lines";
			lines.InputType = ResultType.MultiValueGrid;
			// The designer window saves the app through its Save button; the first save meets the
			// grid step that has no grid defined.
			using (frmList window = new AppDesigner(app).CreateWindow())
			{
				window.Show();
				int shown = 0;
				// Two answers, one for the message of each save; each counts the message and
				// closes it.
				Timer answer = Answer(delegate(Form message) { shown++; message.Close(); }, delegate(Form message) { shown++; message.Close(); });
				// A grid step with no grid defined is an error.
				Click(window, "&Save");
				Assert.Equal(1, shown);
				Assert.True(window.Enabled);
				// Only the two step rows that CreateApp saved exist, so the refused save wrote no
				// Lines step.
				Assert.Equal(2L, connection.SelectSingleInt64("SELECT COUNT(*) FROM MF_LIBRARY_STEP", null, -1));

				// A compact database line on an app with web layouts (the version 5 layout
				// header's flag) is a warning.
				lines.MarkAsDeleted();
				app.ScreenLayout = new byte[] { 5, 0, 0, 1 };
				SystemOperationConfig compact = SystemOperationConfig.GetConfig(null);
				compact.OperationType = SystemOperationType.CompactDatabase;
				// The compact line is put in the app's own workflow at task start, which makes the
				// save give only a warning.
				app.Workflow.Insert(0, "{3C6CF31D-B630-4b0c-B71D-8E7FBD7B1A36}", WorkflowEventType.TaskStart, compact.SaveToBytes());
				Click(window, "&Save");
				answer.Dispose();
				Assert.Equal(2, shown);
			}
			// After the second save a single workflow row is stored: the warning did not stop the
			// save.
			Assert.Equal(1L, connection.SelectSingleInt64("SELECT COUNT(*) FROM MF_LIBRARY_WORKFLOW", null, -1));
		}

		[Fact]
		public void StepDeletedInTheAppWindowIsGoneOnceSaved()
		{
			LibraryTask app = CreateApp();
			app.LibrarySteps.Add().StepName = "Notes";
			app.Save();
			using (frmList window = new AppDesigner(new LibraryTask(connection, app.ID)).CreateWindow())
			{
				window.Show();
				// Index 2 is the third step, Notes; the delete is confirmed with Yes before the
				// save.
				List(window).SelectedIndex = 2;
				Timer confirm = Answer(delegate(Form question) { Click(question, "Yes"); });
				Click(window, "De&lete step");
				confirm.Dispose();
				Click(window, "&Save");
				Assert.Equal(new[] { "Customer", "Quantity" }, List(window).Items.Cast<object>().Select(item => item.ToString()));
			}
			Assert.Equal(new[] { "Customer", "Quantity" }, new LibraryTask(connection, app.ID).LibrarySteps.Cast<LibraryStep>().Select(step => step.StepName));
		}

		[Fact]
		public void AppSavedToAFileIsLoadedIntoASecondRepository()
		{
			string appFile = file + ".mfapp";
			string second = file + "-second.db";
			// Mono's file dialog opens on the Desktop folder, and notes it when it is missing.
			Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.GetTempPath());
			try
			{
				using (frmList window = new AppDesigner(CreateApp()).CreateWindow())
				{
					window.Show();
					// Save to file is answered with a path beside the repository file, and finally
					// deletes that path.
					Timer answer = Answer(ChooseFile(appFile));
					Click(window, "Save to &file...");
					answer.Dispose();
				}
				// A second repository, in its own file, receives the app through its library
				// window's load from file.
				using (DBConnection target = new DBConnection(TelleRa.Database.DBType.SQLite, second, "", "", "", "admin", "secret"))
				using (frmList library = Program.CreateLibraryWindow(null, target))
				{
					library.Show();
					Timer answer = Answer(ChooseFile(appFile));
					Click(library, "&Load from file...");
					answer.Dispose();
					Assert.Equal("Order", List(library).Items.Cast<object>().Single().ToString());
				}
			}
			finally
			{
				File.Delete(appFile);
				File.Delete(second);
			}
		}

		[Fact]
		public void SavedVersionOpensAsANewAppAndTheAppRollsBackToIt()
		{
			LibraryTask app = CreateApp();
			using (MFMDIFormBase main = Program.CreateMainWindow(connection))
			{
				main.Show();
				frmList designer = new AppDesigner(app).CreateWindow();
				ShowIn(main, designer);
				// Save version asks for a name, typed as First, and stores the two-step app as
				// version 1.
				Timer answer = Answer(Type("First"));
				Click(designer, "Save &version...");
				answer.Dispose();
				// The step added after the version makes the current app three steps long, while
				// version 1 has two.
				app.LibrarySteps.Add().StepName = "Notes";
				Click(designer, "&Save");

				frmList library = Program.CreateLibraryWindow(main, connection);
				ShowIn(main, library);
				List(library).SelectedIndex = 0;
				Action<Form> first = delegate(Form choose)
				{
					Assert.Equal("Version 1: First", List(choose).Items[0].ToString());
					List(choose).SelectedIndex = 0;
					Click(choose, "OK");
				};
				answer = Answer(first);
				Click(library, "Open &version...");
				answer.Dispose();
				// Two App - Order windows exist: the designer with three steps, and the version
				// opened as a new app with two.
				Assert.Equal(new[] { 3, 2 }, main.MdiChildren.Where(child => child.Text == "App - Order").Select(child => List(child).Items.Count));

				answer = Answer(first);
				// Roll back picks the same version, so the app stored afterwards has only Customer
				// and Quantity.
				Click(library, "&Roll back...");
				answer.Dispose();
				main.Close();
			}
			Assert.Equal(new[] { "Customer", "Quantity" }, new LibraryTask(connection, app.ID).LibrarySteps.Cast<LibraryStep>().Select(step => step.StepName));
		}

		[Fact]
		public void AppWithAPasswordAsksForItOnOpenAndRefusesAWrongOne()
		{
			LibraryTask app = CreateApp();
			using (MFMDIFormBase main = Program.CreateMainWindow(connection))
			{
				main.Show();
				frmList designer = new AppDesigner(app).CreateWindow();
				ShowIn(main, designer);
				// The password is set through its input dialog, then saved with the app before the
				// designer closes.
				Timer answer = Answer(Type("open sesame"));
				Click(designer, "&Password...");
				answer.Dispose();
				Click(designer, "&Save");
				designer.Close();

				frmList library = Program.CreateLibraryWindow(main, connection);
				ShowIn(main, library);
				List(library).SelectedIndex = 0;
				string refusal = null;
				// Open asks for the password; three wrong answers end in a message titled App
				// library, and no designer window opens.
				answer = Answer(Type("guess"), Type("guess"), Type("guess"), delegate(Form message)
				{
					refusal = message.Text;
					message.Close();
				});
				Click(library, "&Open");
				answer.Dispose();
				Assert.Equal("App library", refusal);
				Assert.DoesNotContain(main.MdiChildren, child => child.Text == "App - Order");

				answer = Answer(Type("open sesame"));
				Click(library, "&Open");
				answer.Dispose();
				Assert.Contains(main.MdiChildren, child => child.Text == "App - Order");
				main.Close();
			}
		}

		[Fact]
		public void ProjectWithAnAppIsNotActivatedUnlicensed()
		{
			// The project Sales holds the deployed app. Activating it is refused with a message
			// titled Projects, and the entry stays Sales, without (active).
			CreateDeployedApp();
			using (frmList projects = Program.CreateProjectsWindow(connection))
			{
				projects.Show();
				List(projects).SelectedIndex = 0;
				string refusal = null;
				Timer answer = Answer(delegate(Form message)
				{
					refusal = message.Text;
					message.Close();
				});
				Click(projects, "A&ctivate");
				answer.Dispose();
				Assert.Equal("Projects", refusal);
				Assert.Equal("Sales", List(projects).Items[0].ToString());
			}
		}

		[Fact]
		public void AppRefusedByTheLicenceIsNotDeployedOnAnActiveProject()
		{
			CreateDeployedApp();
			using (frmList projects = Program.CreateProjectsWindow(connection))
			{
				projects.Show();
				// A new project, Audit, is created with no app and is then activated.
				Timer answers = Answer(delegate(Form input)
				{
					input.Controls.Find("txtValue", true)[0].Text = "Audit";
					((Button)input.Controls.Find("btnOK", true)[0]).PerformClick();
				});
				Click(projects, "&New");
				answers.Dispose();
				List(projects).SelectedIndex = 0;
				Click(projects, "A&ctivate");
				string refusal = null;
				// Add app first offers a chooser, whose first app is picked, then shows a refusal
				// titled Projects.
				answers = Answer(delegate(Form choose)
				{
					List(choose).SelectedIndex = 0;
					Click(choose, "OK");
				}, delegate(Form message)
				{
					refusal = message.Text;
					message.Close();
				});
				Click(projects, "Add &app");
				answers.Dispose();
				Assert.Equal("Projects", refusal);
				// The refusal left Audit active, listed first, as the remaining checks rely on.
				Assert.Equal("Audit (active)", List(projects).Items[0].ToString());
			}
			// No app is deployed to clients, and the scheduled task table still holds only the one
			// task of Sales.
			using (TelleRa.DotNet.AppRuntime.Client client = new TelleRa.DotNet.AppRuntime.Client(connection, null, null))
				Assert.Empty(client.GetDeployedApps());
			Assert.Equal(1L, connection.SelectSingleInt64("SELECT COUNT(*) FROM MF_SCHEDULED_TASK", null, -1));
		}

		[Fact]
		public void AppChangedInTheLibraryIsFreshenedOnItsProject()
		{
			CreateDeployedApp();
			// The library app gains a step, Phone, after deployment, so the project's copy is an
			// older version.
			LibraryTask app = new LibraryTask(connection, connection.SelectSingleInt64("SELECT ID FROM MF_LIBRARY_TASK", null, -1));
			app.LibrarySteps.Add().StepName = "Phone";
			app.Save();
			using (frmList projects = Program.CreateProjectsWindow(connection))
			{
				projects.Show();
				List(projects).SelectedIndex = 0;
				string listed = null;
				Timer answer = Answer(delegate(Form choose)
				{
					listed = string.Join(",", List(choose).Items.Cast<object>());
					List(choose).SelectedIndex = 0;
					Click(choose, "OK");
				});
				// Freshen lists the apps that can be refreshed, here only Order. Afterwards the
				// project's task carries the library's version number and its step count.
				Click(projects, "&Freshen...");
				answer.Dispose();
				Assert.Equal("Order", listed);
			}
			ScheduledTask task = new ScheduledProject(connection, connection.SelectSingleInt64("SELECT ID FROM MF_SCHEDULED_PROJECT", null, -1)).ScheduledTasks[0];
			Assert.Equal(new LibraryTask(connection, app.ID).TaskVersionNumber, task.LibraryTaskVersion);
			Assert.Equal(app.LibrarySteps.Count, task.ScheduledSteps.Count);
		}

		[Fact]
		public void HelpMenuAndTheStepEditorsHelpButtonAskTheHelpSite()
		{
			// Port 0 lets the system pick a free port, which is read and released so HttpListener
			// can take the same port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			List<string> asked = new List<string>();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(site + "/");
			listener.Start();
			AsyncCallback answer = null;
			// Each request's raw URL is recorded under the lock, as the callbacks run on other
			// threads. It is answered with the text /topic.html, and the listener then waits for
			// the next request.
			answer = delegate(IAsyncResult Request)
			{
				HttpListenerContext context = listener.EndGetContext(Request);
				lock (asked)
					asked.Add(context.Request.RawUrl);
				byte[] topic = Encoding.UTF8.GetBytes("/topic.html");
				context.Response.OutputStream.Write(topic, 0, topic.Length);
				context.Response.Close();
				listener.BeginGetContext(answer, null);
			};
			listener.BeginGetContext(answer, null);
			// A topic counts as asked when a recorded URL starts with /gethelp.aspx?ID= followed
			// by the topic and an ampersand, for example /gethelp.aspx?ID=STEP&.
			Func<string, bool> wasAsked = delegate(string Topic)
			{
				lock (asked)
					return asked.Any(url => url.StartsWith("/gethelp.aspx?ID=" + Topic + "&"));
			};
			// HelpSiteURL points the client at the local listener; finally removes the setting
			// again.
			Utility.AppSettings.SetSetting("HelpSiteURL", site);
			LibraryTask app = new LibraryTask(connection);
			app.Name = "Order";
			app.LibrarySteps.Add().StepName = "Customer";
			app.Save();
			try
			{
				using (MFMDIFormBase main = Program.CreateMainWindow(connection))
				{
					main.Show();
					ToolStripMenuItem help = (ToolStripMenuItem)main.MainMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "&Help");
					// The first Help menu item opens the online help. Up to 100 rounds of 50 ms,
					// about five seconds, are given for the request to arrive.
					help.DropDownItems[0].PerformClick();
					for (int i = 0; i < 100 && !wasAsked("MF_ONLINEHELP"); i++, System.Threading.Thread.Sleep(50))
						Application.DoEvents();
					Assert.True(wasAsked("MF_ONLINEHELP"));
					// Escape closes the help window, as its Close button does once the page is asked for.
					frmHelp helpWindow = Application.OpenForms.OfType<frmHelp>().Single();
					// The toolbar being enabled is waited for in the same way before Escape is
					// sent as a key-down message.
					for (int i = 0; i < 100 && !helpWindow.Controls.Find("toolbar", true)[0].Enabled; i++, System.Threading.Thread.Sleep(50))
						Application.DoEvents();
					Message escape = Message.Create(helpWindow.Handle, 0x100, (IntPtr)Keys.Escape, IntPtr.Zero);
					helpWindow.PreProcessMessage(ref escape);
					Assert.False(helpWindow.Visible);

					// The step editor is modal; its Help opens the help as a dialog over it.
					frmList window = new AppDesigner(app).CreateWindow();
					window.Show();
					List(window).SelectedIndex = 0;
					// Edit step opens the modal step editor. The answer clicks its help button,
					// which blocks in the help dialog until the inner timer closes it, and then
					// cancels the editor.
					Timer answers = Answer(delegate(Form step)
					{
						// The help dialog is closed once the site has been asked for the step's topic.
						Timer closer = new Timer();
						closer.Tick += delegate
						{
							frmHelp shown = Application.OpenForms.OfType<frmHelp>().FirstOrDefault(open => open.Visible);
							if (shown != null && wasAsked("STEP"))
								shown.Close();
						};
						closer.Start();
						((Button)step.Controls.Find("btnMFHelp", true)[0]).PerformClick();
						closer.Dispose();
						Click(step, "Cancel");
					});
					Click(window, "&Edit step");
					answers.Dispose();
					Assert.True(wasAsked("STEP"));
					window.Close();
					main.Close();
				}
			}
			finally
			{
				// Any help window still open is disposed, so later tests do not find one in
				// Application.OpenForms.
				foreach (frmHelp open in Application.OpenForms.OfType<frmHelp>().ToList())
					open.Dispose();
				listener.Stop();
				Utility.AppSettings.RemoveSetting("HelpSiteURL");
			}
		}
	}
}
