using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
using TelleRa.Help;
using Xunit;

namespace TelleRa.Tests
{
	public class ClientProgramTests : IDisposable
	{
		private string file = Path.Combine(Path.GetTempPath(), "TelleRaClientProgram-" + Guid.NewGuid().ToString("N") + ".db");
		private DBConnection connection;

		public ClientProgramTests()
		{
			connection = new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", "secret");
		}

		public void Dispose()
		{
			connection.Dispose();
			File.Delete(file);
		}

		/// <summary>
		/// Answers the dialogs the code under test opens: each new form is handed to the next
		/// answer, on a timer, while the code waits in its modal loop.
		/// </summary>
		private static Timer Answer(params Action<Form>[] Answers)
		{
			Queue<Action<Form>> answers = new Queue<Action<Form>>(Answers);
			List<Form> seen = Application.OpenForms.Cast<Form>().ToList();
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
				{
					if (seen.Contains(open) || !open.Visible || answers.Count == 0)
						continue;
					seen.Add(open);
					answers.Dequeue()(open);
				}
			};
			timer.Start();
			return timer;
		}

		private static void Click(Control Parent, string Text)
		{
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
			foreach (Control child in Parent.Controls)
			{
				yield return child;
				foreach (Control inner in AllControls(child))
					yield return inner;
			}
		}

		private static ListBox List(Form Window)
		{
			return AllControls(Window).OfType<ListBox>().Single();
		}

		private long CreateDeployedApp()
		{
			LibraryTask app = new LibraryTask(connection);
			app.Name = "Order";
			LibraryStep step = app.LibrarySteps.Add();
			step.StepName = "Customer";
			step.InputType = ResultType.String;
			step.InputMechanism = ResultInputMechanism.TextBox;
			app.Save();
			ScheduledProject project = new ScheduledProject(connection, TelleRa.Database.ScheduledProjectType.Deployment);
			project.Name = "Sales";
			project.Save(false, true);
			return app.SaveToProject(project.ID, false);
		}

		[Fact]
		public void RunAppWindowShowsTheFirstPageAndSavesTheResult()
		{
			long taskID = CreateDeployedApp();
			using (frmRunApp form = new frmRunApp(connection, taskID, "Order"))
			{
				form.Show();
				Application.DoEvents();
				ClientStep customer = (ClientStep)form.Controls.Find("Customer", true).Single();
				((RunningAppHost)form.Controls.Find("runningAppHost", true)[0]).SetStepValue(customer.SessionID, "Customer", "Ann");
				((Button)form.Controls.Find("btnSave", true)[0]).PerformClick();
			}
			MFRecords rows = connection.ExecuteReader("SELECT DATA FROM MF_RESULTSET", null).GetAsRecords();
			Assert.Equal(1, rows.RecordCount);
			Assert.Equal("Ann", MFSerializer.Deserialize<Resultset>(rows[0].GetByteArray("DATA")).GetResultValue("Customer").GetValueAsObject());
		}

		[Fact]
		public void MessageGoesToTheTickedUsers()
		{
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
				Timer closer = Answer(delegate(Form refusal) { refusal.Close(); });
				ok.PerformClick();
				closer.Dispose();
				Assert.NotEqual(DialogResult.OK, form.DialogResult);

				((GeneralDesktopList)form.Controls.Find("gridUsers", true)[0]).ChangeCellValue(2, 1, true);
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
				frmList library = Program.CreateLibraryWindow(main, connection);
				library.MdiParent = main;
				library.Show();
				List(library).SelectedIndex = 0;
				Click(library, "&Open");
				Form designer = main.MdiChildren.Single(child => child.Text == "App - Order");
				Assert.Equal("Customer", List(designer).Items[0].ToString());

				Timer confirm = Answer(delegate(Form question) { Click(question, "Yes"); });
				Click(library, "&Delete");
				confirm.Dispose();
				Assert.Empty(List(library).Items);
				main.Close();
			}
		}

		[Fact]
		public void ProjectWithAnAppIsNotActivatedUnlicensed()
		{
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
		public void HelpMenuAndTheStepEditorsHelpButtonAskTheHelpSite()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string site = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			List<string> asked = new List<string>();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(site + "/");
			listener.Start();
			AsyncCallback answer = null;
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
			Func<string, bool> wasAsked = delegate(string Topic)
			{
				lock (asked)
					return asked.Any(url => url.StartsWith("/gethelp.aspx?ID=" + Topic + "&"));
			};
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
					help.DropDownItems[0].PerformClick();
					for (int i = 0; i < 100 && !wasAsked("MF_ONLINEHELP"); i++, System.Threading.Thread.Sleep(50))
						Application.DoEvents();
					Assert.True(wasAsked("MF_ONLINEHELP"));
					Application.OpenForms.OfType<frmHelp>().Single().Close();

					// The step editor is modal; its Help opens the help as a dialog over it.
					frmList window = new AppDesigner(app).CreateWindow();
					window.Show();
					List(window).SelectedIndex = 0;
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
				foreach (frmHelp open in Application.OpenForms.OfType<frmHelp>().ToList())
					open.Dispose();
				listener.Stop();
				Utility.AppSettings.RemoveSetting("HelpSiteURL");
			}
		}
	}
}
