/*
 * Connects through Program.Connect with a new database path, user and password, then creates the
 * main window on that connection, shows it, and closes it. After closing, the window's MDIClient
 * is expected to be null, and the database file is deleted even if a check fails.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using Xunit;

namespace TelleRa.Tests
{
	public class StartTests
	{
		[Fact]
		public void MainWindowOpensOnTheLoggedInConnectionAndCloses()
		{
			string file = Path.Combine(Path.GetTempPath(), "TelleRaStart-" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				using (DBConnection connection = TelleRa.Client.Program.Connect(new string[] { file, "admin", "secret" }))
				using (MFMDIFormBase main = TelleRa.Client.Program.CreateMainWindow(connection))
				{
					main.Show();
					Application.DoEvents();
					Assert.True(main.Visible);
					Assert.NotNull(main.MDIClient);
					Assert.NotNull(main.MainMenuStrip);
					main.Close();
					Assert.Null(main.MDIClient);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
