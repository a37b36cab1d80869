using System;
using System.IO;
using System.Windows.Forms;
using TelleRa.Database;
using TelleRa.DotNet;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;

namespace TelleRa.Client
{
	/// <summary>
	/// The client program's start: opens the repository database named on the command line
	/// (created from the shipped schema when new), logs the user in and shows the main window,
	/// an MFMDIFormBase whose menu opens the top-level screens on that connection.
	/// Command line: [database file] [user login] [password].
	/// </summary>
	public static partial class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			DBConnection connection;
			try
			{
				connection = Connect(args);
			}
			catch (MFInvalidDBCredentialsException ex)
			{
				MessageBox.Show(ex.Message, "TelleRa", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			// An error raised in a screen is shown; it does not end the program.
			Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e) { MessageBox.Show(e.Exception.Message, "TelleRa", MessageBoxButtons.OK, MessageBoxIcon.Exclamation); };
			using (connection)
				Application.Run(CreateMainWindow(connection));
			// The windows left (the help window) are disposed while the display is still open;
			// on Mono their finalizers failed once it was gone.
			foreach (Form open in new System.Collections.ArrayList(Application.OpenForms))
				open.Dispose();
		}

		public static DBConnection Connect(string[] args)
		{
			string path = args.Length > 0 ? args[0] : Path.Combine(Utility.DocumentsPath, "TelleRa.db");
			string login = args.Length > 1 ? args[1] : Environment.UserName;
			string password = args.Length > 2 ? args[2] : "";
			return new DBConnection(DBType.SQLite, path, "", "", "", login, password);
		}

		public static MFMDIFormBase CreateMainWindow(DBConnection Connection)
		{
			MFMDIFormBase main = new MFMDIFormBase();
			main.Text = "TelleRa - " + Connection.UserLogin;
			TelleRa.Help.MFHelp.InitializeHelp(Connection);
			TelleRa.Help.MFHelp.ExternalHelp = false;
			TelleRa.DotNet.AppRuntime.Client messages = new TelleRa.DotNet.AppRuntime.Client(Connection, new MessageHost(main), null);
			Timer messageCheck = new Timer();
			messageCheck.Interval = 60000;
			messageCheck.Tick += delegate { messages.CheckMessages(); };
			main.Load += delegate { messages.CheckMessages(); messageCheck.Start(); };
			main.FormClosed += delegate { messageCheck.Dispose(); messages.Dispose(); };

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("E&xit", null, delegate { main.Close(); });
			ToolStripMenuItem apps = new ToolStripMenuItem("&Apps");
			apps.DropDownItems.Add("&Run an app...", null, delegate { Try(main, delegate { RunApp(main, Connection, messages); }); });
			apps.DropDownItems.Add("App &library", null, delegate { Try(main, delegate { ShowChild(main, CreateLibraryWindow(main, Connection)); }); });
			ToolStripMenuItem projects = new ToolStripMenuItem("&Projects");
			projects.DropDownItems.Add("&Projects", null, delegate { Try(main, delegate { ShowChild(main, CreateProjectsWindow(Connection)); }); });
			projects.DropDownItems.Add("Pre&view a package...", null, delegate { Try(main, delegate { PreviewPackage(main, Connection); }); });
			projects.DropDownItems.Add("&Import a package...", null, delegate { Try(main, delegate { ImportPackage(main, Connection); }); });
			ToolStripMenuItem servers = new ToolStripMenuItem("&Servers");
			servers.DropDownItems.Add("&Servers", null, delegate { Try(main, delegate { ShowChild(main, CreateServersWindow(main, Connection)); }); });
			ToolStripMenuItem messaging = new ToolStripMenuItem("&Messages");
			messaging.DropDownItems.Add("&Send a message...", null, delegate { Try(main, delegate { SendMessage(main, messages); }); });
			ToolStripMenuItem help = new ToolStripMenuItem("&Help");
			help.DropDownItems.Add("&Help", null, delegate { Try(main, delegate { ShowHelp(main); }); });
			menu.Items.AddRange(new ToolStripItem[] { file, apps, projects, servers, messaging });
			ToolStripMenuItem view = new ToolStripMenuItem("&View");
			view.DropDownItems.Add("Saved &Result Sets...", null, delegate
			{
				frmSavedResultsets resultsets = new frmSavedResultsets(Connection);
				resultsets.MdiParent = main;
				resultsets.Show();
			});
			menu.Items.Add(view);
			menu.Items.Add(help);
			main.MainMenuStrip = menu;
			main.Controls.Add(menu);
			return main;
		}
	}
}
