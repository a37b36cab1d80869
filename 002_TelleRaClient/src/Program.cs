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
	public static class Program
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
			using (connection)
				Application.Run(CreateMainWindow(connection));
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
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("&File");
			file.DropDownItems.Add("E&xit", null, delegate { main.Close(); });
			menu.Items.Add(file);
			ToolStripMenuItem view = new ToolStripMenuItem("&View");
			view.DropDownItems.Add("Saved &Result Sets...", null, delegate
			{
				frmSavedResultsets resultsets = new frmSavedResultsets(Connection);
				resultsets.MdiParent = main;
				resultsets.Show();
			});
			menu.Items.Add(view);
			main.MainMenuStrip = menu;
			main.Controls.Add(menu);
			return main;
		}
	}
}
