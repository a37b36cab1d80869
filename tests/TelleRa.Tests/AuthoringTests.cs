/*
 * Runs the app-authoring layer against throwaway SQLite databases. Each test gets a fresh file
 * from NewDatabaseFile, opens it with Open and usually builds the same two-step app with NewApp.
 * It then checks what validation, step renaming, project activation, publishing, schedules, the
 * help form and the step editor do with that app. Every path handed out is recorded in files, so
 * Dispose can remove it after the test, because xUnit builds and disposes a new instance for each
 * test. Tests that need a TaskDesigner first build a WorkflowDesignTimeEngine from the
 * connection's licence and pass it a message list by reference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;
using TelleRa.Help;
using Xunit;

namespace TelleRa.Tests
{
	public class AuthoringTests : IDisposable
	{
		/// <summary>
		/// Holds every path from NewDatabaseFile plus any extra file a test registers. Dispose
		/// deletes only the ones that exist on disk, so a registered name that was never created
		/// does no harm.
		/// </summary>
		private List<string> files = new List<string>();

		public void Dispose()
		{
			foreach (string file in files)
				if (File.Exists(file))
					File.Delete(file);
		}

		private string NewDatabaseFile()
		{
			// A new GUID in each name keeps tests that run side by side from sharing one database
			// file.
			string file = Path.Combine(Path.GetTempPath(), "TelleRaAuthoringTests-" + Guid.NewGuid().ToString("N") + ".db");
			files.Add(file);
			return file;
		}

		private DBConnection Open(string File)
		{
			// Opens a SQLite connection to the given file as admin with a fixed password. The
			// three empty strings fill the arguments between the file and the user name.
			return new DBConnection(TelleRa.Database.DBType.SQLite, File, "", "", "", "admin", "secret");
		}

		private LibraryTask NewApp(DBConnection Connection, string Name)
		{
			// Saves an app under the given name with two steps in this order: Name at index 0,
			// then Age at index 1, which takes integers. Later tests rely on that order, on the
			// Integer type, and on Save giving the app an ID they can reload it by.
			LibraryTask app = new LibraryTask(Connection);
			app.Name = Name;
			// Add returns the new step, so its name is set in the same statement. Afterwards the
			// step can be reached by index or by name, as the next lines show.
			app.LibrarySteps.Add().StepName = "Name";
			app.LibrarySteps.Add().StepName = "Age";
			app.LibrarySteps["Age"].InputType = ResultType.Integer;
			app.Save();
			return app;
		}

		[Fact]
		public void AppReopenedAndValidatedReportsADuplicateStepName()
		{
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				List<string> messages = new List<string>();
				WorkflowDesignTimeEngine engine = new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages);
				LibraryTask app = NewApp(connection, "Visit");
				// Reloading by ID must give back both steps in their saved order, and the reloaded
				// app must validate with no problems.
				LibraryTask reopened = new LibraryTask(connection, app.ID);
				Assert.Equal(new[] { "Name", "Age" }, new[] { reopened.LibrarySteps[0].StepName, reopened.LibrarySteps[1].StepName });
				Assert.Empty(new TaskDesigner(reopened, engine).ValidateTask());

				// Writes "Name" straight into the Age row's REPORTCOLUMNNAME column, bypassing the
				// object model. This sets up the duplicate that the validator must catch.
				MFDBValues values = new MFDBValues();
				values.AddString("Name", "REPORTCOLUMNNAME", false);
				connection.Update("MF_LIBRARY_STEP", values, reopened.LibrarySteps[1].ID);
				// A new LibraryTask is loaded from the database here because reopened still holds
				// the values read before the update.
				AutoCorrectException refused = Assert.Throws<AutoCorrectException>(() => new TaskDesigner(new LibraryTask(connection, app.ID), engine).ValidateTask());
				Assert.Contains("used more than once", refused.Message);
			}
		}

		[Fact]
		public void RenamedStepIsCorrectedInItsWorkflowLine()
		{
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				List<string> messages = new List<string>();
				LibraryTask app = NewApp(connection, "Visit");
				// The designer follows the app's step changes and corrects its workflow lines.
				TaskDesigner designer = new TaskDesigner(app, new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages));
				LibraryWorkflow line = app.Workflow.Add();
				// Makes a jump line. Its Parameters are a serialized JumpToStepConfig, and
				// GetConfig(null) supplies a blank config to fill in.
				line.FunctionID = "*JMP";
				JumpToStepConfig jump = JumpToStepConfig.GetConfig(null);
				jump.Target = "Age";
				line.Parameters = jump.SaveToBytes();

				// Only the step object is renamed and nothing else is called. That alone must
				// rewrite the stored jump target from Age to YearsOld.
				app.LibrarySteps["Age"].StepName = "YearsOld";

				Assert.Equal("YearsOld", JumpToStepConfig.GetConfig(app.Workflow[0].Parameters).Target);
			}
		}

		[Fact]
		public void ActiveProjectRefusedPastTheUnlicensedDeployedAppLimit()
		{
			// A fresh database has no licence key. With it, a project can be saved together with
			// its app, but making the project active must be refused twice: through UpdateStatus
			// and by saving with Active set.
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				LibraryTask app = NewApp(connection, "Visit");
				ScheduledProject project = new ScheduledProject(connection, TelleRa.Database.ScheduledProjectType.Deployment);
				project.Name = "Rounds";
				project.Save();
				project.ScheduledTasks.Add(app, true);
				project.Save(true, true);
				Assert.Equal(1, project.ScheduledTasks.Count);

				Assert.Throws<Exception>(() => ScheduledProject.UpdateStatus(connection, new List<long> { project.ID }, true));
				project.Active = true;
				Assert.Throws<Exception>(() => project.Save(true, true));
				MFDBValues values = new MFDBValues();
				// Supplies the value for the single ? placeholder.
				values.AddInt64(project.ID, "ID");
				// The expected 0 differs from the -1 passed as the third argument. Reading STATUS
				// straight from the table shows that neither refused call changed the stored row.
				Assert.Equal(0L, connection.SelectSingleInt64("SELECT STATUS FROM MF_SCHEDULED_PROJECT WHERE ID=?", values, -1));
			}
		}

		[Fact]
		public void DeactivateDateClearsWhileAnActivateDateIsSet()
		{
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				ScheduledProject project = new ScheduledProject(connection, TelleRa.Database.ScheduledProjectType.Deployment);
				project.ActivateDate = DateTime.Now.AddDays(1);
				project.DeactivateDate = DateTime.Now.AddDays(2);

				// Setting Utility.NullDate must clear DeactivateDate even though a future
				// ActivateDate is still set. IsNullDate is how an empty date is recognised here,
				// in place of a nullable DateTime.
				project.DeactivateDate = Utility.NullDate;

				Assert.True(Utility.IsNullDate(project.DeactivateDate));
			}
		}

		[Fact]
		public void TableUsedByAStepCountsForTheWholeApp()
		{
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				LibraryTask app = NewApp(connection, "Visit");
				TaskReferences stepReferences = new TaskReferences(app);
				stepReferences.AddObject("MF_USER");
				TaskReferences appReferences = new TaskReferences(app);

				// Merges the references gathered for the Age step (here the table MF_USER) into a
				// separate app-level TaskReferences. The merged table must then appear in the
				// app-wide list.
				appReferences.AddStepReferences(app.LibrarySteps["Age"], stepReferences);

				Assert.Contains("MF_USER", appReferences.GetObjectsReferenced());
			}
		}

		[Fact]
		public void StepNameLeftStartingWithADigitIsPrefixed()
		{
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				LibraryTask app = NewApp(connection, "Visit");
				// Given "#1 Dose", the stored name drops the # and the space, and the rest starts
				// with a digit, so MF is put in front. The trace is "#1 Dose" to "1Dose" to
				// "MF1Dose". It sits at index 2 because NewApp already made two steps.
				app.LibrarySteps.Add().StepName = "#1 Dose";

				Assert.Equal("MF1Dose", app.LibrarySteps[2].StepName);
			}
		}

		[Fact]
		public void PeekAtAWorkflowLineWhoseFunctionIsMissing()
		{
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				List<string> messages = new List<string>();
				LibraryTask app = NewApp(connection, "Visit");
				using (TaskDesigner designer = new TaskDesigner(app, new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages)))
				{
					LibraryWorkflow line = app.Workflow.Add();
					// The function ID *ZZZ is one the viewer must cope with while still opening.
					line.FunctionID = "*ZZZ";

					AuthoringUtility.ShowWorkflowConfigImage(line, designer, new System.Drawing.Point(100, 100));
					try
					{
						// The viewer is found by form name among the open forms. Its title must
						// end with the function ID and the one-based line number, which is 1 for
						// the first workflow line.
						Assert.EndsWith("*ZZZ - Line 1", System.Windows.Forms.Application.OpenForms["frmWorkflowConfigViewer"].Text);
					}
					finally
					{
						// Hiding happens in finally so that a failed assertion does not leave the
						// viewer open for later tests.
						AuthoringUtility.HideWorkflowConfigImage();
					}
				}
			}
		}

		[Fact]
		public void WeeklyScheduleRunsNextAtTheFollowingSlot()
		{
			// Sets two weekly slots, Monday 09:30 and Friday 17:00. NextRunTime must survive a
			// round trip through bytes.
			Schedule schedule = new Schedule(new List<ScheduleEntry> {
				new ScheduleEntry(DayOfWeek.Monday, new TimeSpan(9, 30, 0)),
				new ScheduleEntry(DayOfWeek.Friday, new TimeSpan(17, 0, 0)) });
			// Stored with the project and read back, as a background project keeps it.
			schedule = Schedule.LoadFromBytes(schedule.GetAsBytes());

			// Wednesday 3 January 2024: Friday of the same week comes first.
			Assert.Equal(new DateTime(2024, 1, 5, 17, 0, 0), schedule.NextRunTime(new DateTime(2024, 1, 3, 12, 0, 0)));
			// Saturday: both slots of that week have passed, Monday of the next week follows.
			Assert.Equal(new DateTime(2024, 1, 8, 9, 30, 0), schedule.NextRunTime(new DateTime(2024, 1, 6, 8, 0, 0)));
		}

		[Fact]
		public void FrequencyScheduleIsDueOnceTheIntervalHasPassed()
		{
			// A 30-minute frequency. It is due with no previous run, not due 10 minutes after one,
			// and due again 31 minutes after one.
			Schedule schedule = new Schedule(30);

			Assert.True(schedule.IsItTimeToRun(null, null));
			Assert.False(schedule.IsItTimeToRun(DateTime.Now.AddMinutes(-10), DateTime.Now));
			Assert.True(schedule.IsItTimeToRun(DateTime.Now.AddMinutes(-31), DateTime.Now));
		}

		[Fact]
		public void HelpTopicIsAskedOfTheHelpSiteTheSettingNames()
		{
			// Finds a free loopback port by binding port 0 and reading the port the system picked.
			// The probe is then stopped so that HttpListener can take that port for the local help
			// site.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(site + "/");
			listener.Start();
			string asked = null;
			// Answers a single request: it records the raw path and query that were asked for,
			// then replies with a topic URL on the same site. asked is read on the test thread
			// only after GetHelp has returned.
			listener.BeginGetContext(delegate(IAsyncResult Request)
			{
				HttpListenerContext context = listener.EndGetContext(Request);
				asked = context.Request.RawUrl;
				byte[] answer = Encoding.UTF8.GetBytes(site + "/topic.html");
				context.Response.OutputStream.Write(answer, 0, answer.Length);
				context.Response.Close();
			}, null);
			// Points frmHelp at the local site through the HelpSiteURL application setting. The
			// setting is removed again in finally.
			Utility.AppSettings.SetSetting("HelpSiteURL", site);
			try
			{
				using (frmHelp help = new frmHelp("", "", "MF_TOPIC", IntPtr.Zero, null))
				{
					help.GetHelp();
				}
				// Only the start is checked. The topic ID given as the form's third argument must
				// come first in the gethelp query, followed by further parameters.
				Assert.StartsWith("/gethelp.aspx?ID=MF_TOPIC&", asked);
			}
			finally
			{
				listener.Stop();
				Utility.AppSettings.RemoveSetting("HelpSiteURL");
			}
		}

		[Fact]
		public void PublishedPackageImportsIntoASecondDatabase()
		{
			// The package path is a registered .db name plus .pkg, so it is added to files
			// separately. The bare .db name is never created, and Dispose skips it.
			string package = NewDatabaseFile() + ".pkg";
			files.Add(package);
			using (DBConnection source = Open(NewDatabaseFile()))
			using (DBConnection target = Open(NewDatabaseFile()))
			{
				LibraryTask app = NewApp(source, "Visit");
				ScheduledProject project = new ScheduledProject(source, TelleRa.Database.ScheduledProjectType.Deployment);
				project.Name = "Rounds";
				project.Save();
				project.ScheduledTasks.Add(app, true);
				project.Save(true, true);
				// Publishes the project, with its app, from source into a package file. It is then
				// imported into a second, empty database.
				new PublishPackage(source, new List<long> { project.ID }, true, null, null).SaveToFile(source, package, null, null);

				List<ObjectDefinition> altered = new List<ObjectDefinition>();
				List<ScheduledProject> imported = PublishPackage.ImportFromFile(target, package, null, null, ref altered);

				Assert.Equal("Rounds", imported[0].Name);
				Assert.False(imported[0].Active);
				long libraryID = -1;
				// In the target the app is found by name, and FindDuplicateTask fills libraryID.
				// Loading it by that ID must show both steps that NewApp made.
				Assert.True(LibraryTask.FindDuplicateTask(target, -1, "Visit", ref libraryID));
				Assert.Equal(2, new LibraryTask(target, libraryID).LibrarySteps.Count);
			}
		}

		[Fact]
		public void StepEditorOpensOnAStepWithItsInputType()
		{
			using (DBConnection connection = Open(NewDatabaseFile()))
			{
				List<string> messages = new List<string>();
				LibraryTask app = NewApp(connection, "Visit");
				using (TaskDesigner designer = new TaskDesigner(app, new WorkflowDesignTimeEngine(connection.LicenseInfo, ref messages)))
				using (EditStepForm form = new EditStepForm(designer, app.LibrarySteps["Age"], false, false, false, TelleRa.DotNet.Controls.WorkflowControlFilterType.Step, null))
				{
					// The form is shown before its controls are read, so anything its Load handler
					// sets has already run.
					form.Show();
					// The input-type combo box is found by control name. Its items wrap ResultType
					// in EnumDescription, and it must select Integer, which NewApp gave the Age
					// step.
					System.Windows.Forms.ComboBox inputType = (System.Windows.Forms.ComboBox)form.Controls.Find("cbInputType", true)[0];
					Assert.Equal(ResultType.Integer, ((EnumDescription<ResultType>)inputType.SelectedItem).Value);
					form.Close();
				}
			}
		}
	}
}
