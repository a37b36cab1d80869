/*
 * Builds the screens opened from the main window's menu. Most are frmList windows whose list
 * delegate queries the repository and whose buttons act on the chosen row's ID. ShowChild makes
 * those windows MDI children of the main window. Every LibraryTask, project and package call gets
 * the one shared passwords object, so protected apps can ask for their password. An error from an
 * action is shown in a message box rather than ending the program, either by Try around a menu
 * action or by frmList around a button.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.ServerMonitoring;
using TelleRa.Help;

namespace TelleRa.Client
{
	/// <summary>
	/// The screens the main window's menu opens, each on the logged-in connection.
	/// </summary>
	public static partial class Program
	{
		/// <summary>
		/// Every call here shares this PasswordRequest, which asks through frmInput and always sets
		/// RetryOnFailure to true.
		/// </summary>
		private static IRequestPassword passwords = new PasswordRequest();

		private static void Try(Form Main, MethodInvoker Job)
		{
			// The exception's message is shown with Main as owner and the exception is not thrown
			// again, so a failing screen leaves the main window running.
			try
			{
				Job();
			}
			catch (Exception ex)
			{
				MessageBox.Show(Main, ex.Message, "TelleRa", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private static void ShowChild(Form Main, Form Child)
		{
			// Setting MdiParent before Show opens the child inside Main rather than as a separate
			// window.
			Child.MdiParent = Main;
			Child.Show();
		}

		/// <summary>
		/// The rows of a query as list entries: ID and NAME, the NAME shown through Display when
		/// given.
		/// </summary>
		public static List<ListEntry<long>> Entries(DBConnection Connection, string Sql, Func<MFRecord, string> Display)
		{
			// The query runs without parameters. It must return an ID column and, when Display is
			// null, a NAME column.
			MFRecords records = Connection.ExecuteReader(Sql, null).GetAsRecords();
			List<ListEntry<long>> entries = new List<ListEntry<long>>();
			for (int i = 0; i < records.RecordCount; i++)
				entries.Add(new ListEntry<long>(Display == null ? records[i].GetString("NAME") : Display(records[i]), records[i].GetInt64("ID")));
			return entries;
		}

		public static void ShowMessage(IWin32Window Owner, ClientInstantMessage Message)
		{
			MessageBox.Show(Owner, Message.Message, "Message from " + Message.Sender + " (" + Message.SentDate.ToString("g") + ")", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static PromptResponseType PromptUser(Control Owner, string Message, string TitleBar, PromptButtonType Buttons, PromptIconType PromptIconType)
		{
			// When called from a thread other than Owner's, the method calls itself again on
			// Owner's thread through Invoke. Invoke blocks until the user answers and returns that
			// answer here.
			if (Owner.InvokeRequired)
				return (PromptResponseType)Owner.Invoke(new Func<Control, string, string, PromptButtonType, PromptIconType, PromptResponseType>(PromptUser), Owner, Message, TitleBar, Buttons, PromptIconType);
			// The icon is picked by PromptIconType's numeric value, 0 to 4 in this array's order.
			// Buttons and the response are converted between the runtime's enums and
			// MessageBoxButtons and DialogResult by numeric value alone.
			MessageBoxIcon[] icons = { MessageBoxIcon.None, MessageBoxIcon.Information, MessageBoxIcon.Warning, MessageBoxIcon.Error, MessageBoxIcon.Question };
			return (PromptResponseType)MessageBox.Show(Owner, Message, TitleBar, (MessageBoxButtons)Buttons, icons[(int)PromptIconType]);
		}

		public static void RunApp(Form Main, DBConnection Connection, TelleRa.DotNet.AppRuntime.Client Messages)
		{
			List<ListEntry<long>> apps = new List<ListEntry<long>>();
			foreach (KeyValuePair<long, string> app in Messages.GetDeployedApps())
				apps.Add(new ListEntry<long>(app.Value, app.Key));
			// Choose returns -1 when cancelled. Otherwise the chosen ID is looked up again in the
			// same list to name the run window.
			long id = frmList.Choose(Main, "Run an app", apps);
			if (id >= 0)
				ShowChild(Main, new frmRunApp(Connection, id, apps.Find(delegate(ListEntry<long> app) { return app.Value == id; }).DisplayName));
		}

		public static void SendMessage(Form Main, TelleRa.DotNet.AppRuntime.Client Messages)
		{
			using (frmChooseUsers choose = new frmChooseUsers(Messages.GetMessageUsers()))
			{
				// Users are chosen before the text is asked for; cancelling either step sends
				// nothing.
				if (choose.ShowDialog(Main) != DialogResult.OK)
					return;
				string text = frmInput.Ask(Main, "Send a message", "Message:", false);
				if (text == null)
					return;
				List<string> logins = new List<string>();
				// The chosen entries' values are collected as the login list handed to
				// SendMessage.
				foreach (ListEntry<string> user in choose.GetSelectedUsers())
					logins.Add(user.Value);
				Messages.SendMessage(logins, text);
			}
		}

		public static frmList CreateLibraryWindow(Form Main, DBConnection Connection)
		{
			// Lists only the MF_LIBRARY_TASK rows whose DELETED_BY is below zero, ordered by name.
			// The same query feeds the Add app choice in the Projects window.
			frmList library = new frmList("App library", delegate { return Entries(Connection, "SELECT ID,NAME FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 ORDER BY NAME", null); });
			// Lists an app's history rows in ID order and returns the ID of the chosen history
			// row, not its version number, or -1 when cancelled. The app ID is the query's one ?
			// parameter.
			Func<long, string, long> chooseVersion = delegate(long ID, string Title)
			{
				MFDBValues values = new MFDBValues();
				values.AddInt64(ID);
				MFRecords records = Connection.ExecuteReader("SELECT ID,TASKVERSIONNUMBER,USERCOMMENT FROM MF_LIBRARY_TASK_HISTORY WHERE TASKID=? ORDER BY ID", values).GetAsRecords();
				List<ListEntry<long>> versions = new List<ListEntry<long>>();
				for (int i = 0; i < records.RecordCount; i++)
					versions.Add(new ListEntry<long>("Version " + records[i].GetInt64("TASKVERSIONNUMBER") + ": " + records[i].GetString("USERCOMMENT"), records[i].GetInt64("ID")));
				return frmList.Choose(library, Title, versions);
			};
			library.AddButton("&New", delegate
			{
				string name = frmInput.Ask(library, "New app", "Name of the app:", false);
				if (name == null)
					return;
				// The new app is saved before its designer opens, so it has a library row and
				// appears when frmList refreshes after this button.
				LibraryTask task = new LibraryTask(Connection, passwords);
				task.Name = name;
				task.Save();
				ShowChild(Main, new AppDesigner(task).CreateWindow());
			});
			library.AddItemButton("&Open", delegate(long ID)
			{
				LibraryTask task = new LibraryTask(Connection, ID, passwords);
				bool canceled = false;
				// CheckPassword sets canceled when the password prompt is cancelled, and then
				// nothing opens and nothing is shown. A wrong password throws, and frmList shows
				// the message.
				if (task.CheckPassword(ref canceled))
					ShowChild(Main, new AppDesigner(task).CreateWindow());
				else if (!canceled)
					throw new Exception("The password is not correct.");
			});
			library.AddItemButton("&Delete", delegate(long ID)
			{
				if (MessageBox.Show(library, "Delete the app?", library.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					new LibraryTask(Connection, ID, passwords).Delete();
			});
			library.AddButton("&Load from file...", delegate
			{
				using (OpenFileDialog open = new OpenFileDialog())
				{
					open.Filter = "TelleRa app (*.mfapp)|*.mfapp|All files|*.*";
					// The app read from the file is saved to the repository straight away, without
					// opening a designer.
					if (open.ShowDialog(library) == DialogResult.OK)
						LibraryTask.LoadFromDisk(open.FileName, Connection, passwords).Save();
				}
			});
			library.AddItemButton("Open &version...", delegate(long ID)
			{
				long version = chooseVersion(ID, "Open an earlier version as a new app");
				// version is a history row ID from chooseVersion; -1 means the choice was
				// cancelled.
				if (version >= 0)
					ShowChild(Main, new AppDesigner(LibraryTask.RetrieveFromHistory(Connection, version, passwords)).CreateWindow());
			});
			library.AddItemButton("&Roll back...", delegate(long ID)
			{
				long version = chooseVersion(ID, "Roll the app back to a version");
				if (version >= 0)
					LibraryTask.RollbackFromHistory(Connection, version, passwords, "Rolled back");
			});
			return library;
		}

		public static frmList CreateProjectsWindow(DBConnection Connection)
		{
			frmList projects = new frmList("Projects", delegate
			{
				return Entries(Connection, "SELECT ID,NAME,STATUS FROM MF_SCHEDULED_PROJECT WHERE DELETED_BY<0 ORDER BY NAME", delegate(MFRecord Record)
				{
					return Record.GetString("NAME") + (Record.GetBoolean("STATUS") ? " (active)" : "");
				});
			});
			projects.AddButton("&New", delegate
			{
				string name = frmInput.Ask(projects, "New project", "Name of the project:", false);
				if (name == null)
					return;
				ScheduledProject project = new ScheduledProject(Connection, TelleRa.Database.ScheduledProjectType.Deployment);
				project.Name = name;
				// The creating user is assigned to the project before its first save.
				project.AssignedUsers.Add(Connection.UserID, -1);
				project.Save(false, true);
			});
			projects.AddItemButton("Add &app", delegate(long ID)
			{
				// The app to add is chosen from the library; cancelling returns -1 and leaves the
				// project unchanged.
				long app = frmList.Choose(projects, "Add an app", Entries(Connection, "SELECT ID,NAME FROM MF_LIBRARY_TASK WHERE DELETED_BY<0 ORDER BY NAME", null));
				if (app < 0)
					return;
				ScheduledProject project = new ScheduledProject(Connection, ID);
				project.ScheduledTasks.Add(new LibraryTask(Connection, app, passwords), true);
				project.Save(false, true);
			});
			projects.AddItemButton("&Freshen...", delegate(long ID)
			{
				ScheduledProject project = new ScheduledProject(Connection, ID);
				List<ListEntry<long>> apps = new List<ListEntry<long>>();
				// Only the tasks FindTasksToFreshen returns are offered, and one chosen task is
				// freshened per click.
				foreach (ScheduledTask task in project.FindTasksToFreshen())
					apps.Add(new ListEntry<long>(task.Name, task.ID));
				long app = frmList.Choose(projects, "Apps with a newer version", apps);
				if (app >= 0)
					project.FreshenTasks(new List<long> { app }, null);
			});
			// Activate and Deactivate send the chosen project's ID as a one-element list.
			projects.AddItemButton("A&ctivate", delegate(long ID) { ScheduledProject.UpdateStatus(Connection, new List<long> { ID }, true); });
			projects.AddItemButton("D&eactivate", delegate(long ID) { ScheduledProject.UpdateStatus(Connection, new List<long> { ID }, false); });
			projects.AddItemButton("&Delete", delegate(long ID)
			{
				if (MessageBox.Show(projects, "Delete the project?", projects.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					new ScheduledProject(Connection, ID).Delete();
			});
			projects.AddItemButton("&Publish...", delegate(long ID)
			{
				using (SaveFileDialog save = new SaveFileDialog())
				{
					save.Filter = "TelleRa package (*.mfpackage)|*.mfpackage|All files|*.*";
					// The package is built from the chosen project alone and written to the file
					// picked.
					if (save.ShowDialog(projects) == DialogResult.OK)
						new PublishPackage(Connection, new List<long> { ID }, false, null, passwords).SaveToFile(Connection, save.FileName, null, passwords);
				}
			});
			return projects;
		}

		private static string AskPackage(Form Main)
		{
			using (OpenFileDialog open = new OpenFileDialog())
			{
				open.Filter = "TelleRa package (*.mfpackage)|*.mfpackage|All files|*.*";
				// Returns the file name, or null when the dialog is cancelled, which makes the
				// preview and the import return early.
				return open.ShowDialog(Main) == DialogResult.OK ? open.FileName : null;
			}
		}

		public static void PreviewPackage(Form Main, DBConnection Connection)
		{
			string file = AskPackage(Main);
			if (file == null)
				return;
			List<ObjectDefinition> definitions = null;
			PublishPackage package = PublishPackage.LoadFromFile(Connection, file, null, passwords, ref definitions);
			string text = "Projects:";
			// The text lists the package's project names and then its object names, one per line
			// under each heading.
			for (int i = 0; i < package.ProjectCount; i++)
				text += "\r\n  " + package.GetProject(i).Name;
			text += "\r\nObjects:";
			for (int i = 0; i < package.ObjectCount; i++)
				text += "\r\n  " + package.GetObjectName(i);
			MessageBox.Show(Main, text, "Package " + System.IO.Path.GetFileName(file), MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static void ImportPackage(Form Main, DBConnection Connection)
		{
			string file = AskPackage(Main);
			if (file == null)
				return;
			List<ObjectDefinition> altered = null;
			string text = "Imported projects:";
			foreach (ScheduledProject project in PublishPackage.ImportFromFile(Connection, file, null, passwords, ref altered))
				text += "\r\n  " + project.Name;
			MessageBox.Show(Main, text, "Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		public static frmList CreateServersWindow(Form Main, DBConnection Connection)
		{
			// One ServerManager serves this window. The list delegate refreshes it from the
			// connection on every fill, the buttons look servers up in it by ServerID, and closing
			// the window disposes it.
			ServerManager manager = new ServerManager(Connection);
			frmList servers = new frmList("Servers", delegate
			{
				manager.Refresh(Connection);
				List<ListEntry<long>> entries = new List<ListEntry<long>>();
				foreach (Server server in manager)
					entries.Add(new ListEntry<long>(server.ToString(), server.ServerID));
				return entries;
			});
			servers.AddButton("&Register...", delegate
			{
				string address = frmInput.Ask(servers, "Register a server", "Address of the server (host:port):", false);
				// The password is asked only when an address was given. So password is null if
				// either prompt was cancelled, and the test below covers both.
				string password = address == null ? null : frmInput.Ask(servers, "Register a server", "Password of " + Connection.UserLogin + " for the server's database:", true);
				if (password == null)
					return;
				manager.RegisterServer(new Server(false, address, address, "TelleRa", false, Connection.DatabaseType, Connection.ServerName, Connection.DatabaseName, "", "",
					Connection.UserLogin, password, false, null, false, address, "TelleRa"), null, null, null);
			});
			servers.AddItemButton("&Unregister", delegate(long ID) { manager.UnregisterServer(manager.GetByServerID(ID)); });
			servers.AddItemButton("&Monitor", delegate(long ID) { ShowChild(Main, CreateMonitorWindow(manager.GetByServerID(ID))); });
			servers.FormClosed += delegate { manager.Dispose(); };
			return servers;
		}

		public static Form CreateMonitorWindow(Server Server)
		{
			// The monitor fills the window. It is bound to the server after being added and
			// unbound when the window closes.
			ServerMonitor monitor = new ServerMonitor();
			monitor.Dock = DockStyle.Fill;
			Form window = new Form();
			window.Text = "Server monitor - " + Server;
			window.Controls.Add(monitor);
			window.FormClosed += delegate { monitor.Unbind(); };
			monitor.Bind(Server);
			return window;
		}

		public static void ShowHelp(Form Main)
		{
			// The help's home topic, as the help window's own Help command asks for it.
			MFHelp.ShowHelp("MF_ONLINEHELP", Main);
		}
	}
}
