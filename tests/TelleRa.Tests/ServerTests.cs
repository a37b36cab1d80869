/*
 * Runs the server executable under mono as a separate process on a free loopback port. Tests check
 * registration, status, update checks and monitoring against it, plus a few serialization and
 * cache helpers. StartStandIn must come first in each test that uses the server, and it returns
 * only after the process prints its first line. Tests that need only the database create the
 * folder themselves. Dispose, called once per test instance, kills the process and deletes the
 * folder with the repository file and the server's own folder.
 */
using System;
using System.Diagnostics;
using Process = System.Diagnostics.Process;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using TelleRa.Client;
using TelleRa.Communication;
using TelleRa.DotNet;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using Xunit;

namespace TelleRa.Tests
{
	public class ServerTests : IDisposable
	{
		/// <summary>
		/// Holds the SQLite repository and the server's folder; the GUID makes it unique to each
		/// test instance.
		/// </summary>
		private string folder = Path.Combine(Path.GetTempPath(), "TelleRaServerTests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Set by StartStandIn; it stays null when a test starts no server, which is why Dispose
		/// checks it.
		/// </summary>
		private Process standIn;

		private string DatabaseFile
		{
			get { return Path.Combine(folder, "repository.db"); }
		}

		private DBConnection Open()
		{
			return new DBConnection(TelleRa.Database.DBType.SQLite, DatabaseFile, "", "", "", "admin", "secret");
		}

		/// <summary>
		/// Starts the server stand-in as its own process on a free port of 127.0.0.1 and returns a
		/// server entry pointing at it.
		/// </summary>
		private Server StartStandIn()
		{
			// Port 0 asks the system for a free port, and the listener is stopped at once so the
			// server process can bind that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();

			// Passes the port, the name TelleRa and the server folder; the paths are quoted so
			// spaces in them survive.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelleRaServer.exe") + "\" " + port + " TelleRa \"" + Path.Combine(folder, "server") + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			standIn = Process.Start(start);
			// Blocks until the process writes its first line, which must say it is answering, so
			// later requests find it listening.
			Assert.Contains("answering at", standIn.StandardOutput.ReadLine());

			string address = "127.0.0.1:" + port;
			// The same address serves as both the public and the internal request address, and the
			// entry names the same repository file that Open uses.
			return new Server(false, "Local", address, "TelleRa", false, TelleRa.Database.DBType.SQLite, DatabaseFile, "", "", "",
				"admin", "secret", false, null, false, address, "TelleRa");
		}

		public void Dispose()
		{
			if (standIn != null)
			{
				// WaitForExit after Kill lets the process release its files before the folder is
				// deleted.
				standIn.Kill();
				standIn.WaitForExit();
			}
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}

		[Fact]
		public void RegistrationRefusedWhenTheLicenceAllowsNoServer()
		{
			// The folder must exist before SQLite can create the repository file inside it.
			Directory.CreateDirectory(folder);
			using (DBConnection connection = Open())
			using (ServerManager manager = new ServerManager(connection))
			{
				Server server = new Server(false, "Local", "127.0.0.1:1", "TelleRa", false, TelleRa.Database.DBType.SQLite, DatabaseFile, "", "", "",
					"admin", "secret", false, null, false, "127.0.0.1:1", "TelleRa");
				Exception refused = Assert.Throws<Exception>(() => manager.RegisterServer(server, null, null, null));
				// The message gives the allowed count, 0, and the manager's Count stays 0
				// afterwards.
				Assert.StartsWith("A new server cannot be added.  This system is only licensed to contain 0 server(s).", refused.Message);
				Assert.Equal(0, manager.Count);
			}
		}

		[Fact]
		public void ServerRegisteredByTheServerIsStoredButNotListedBeyondTheLicence()
		{
			Server server = StartStandIn();
			// The server is asked to register itself: the Server is serialized, sent as
			// CommonRegisterServer, and the reply bytes are read back as a Server carrying its new
			// ID.
			Server registered = MFSerializer.Deserialize<Server>((byte[])server.SendServerRequest(RequestType.CommonRegisterServer, MFSerializer.Serialize(server)));
			Assert.True(registered.ServerID >= 0);

			using (DBConnection connection = Open())
			{
				Assert.True(connection.IsRecordInDatabase("MF_SERVER", registered.ServerID));
				using (ServerManager manager = new ServerManager(connection))
				{
					// The record exists, yet the manager lists none and finds none by that ID,
					// since the licence allows 0 servers.
					Assert.Equal(0, manager.Count);
					Assert.Null(manager.GetByServerID(registered.ServerID));
				}
			}
		}

		[Fact]
		public void StatusAnsweredByTheServerOverHttp()
		{
			Server server = StartStandIn();
			ServerStatus status = server.GetStatus(false, false, true);
			Assert.False(status.IsRunning);
			Assert.Equal(Utility.CurrentVersion, server.ServerVersion);
			// Connectivity passes with both flags false but fails with both true, and that failure
			// reports that the server is not running.
			Assert.True(server.VerifyConnectivity(false, false));
			Exception notRunning = Assert.Throws<Exception>(() => server.VerifyConnectivity(true, true));
			Assert.Contains("currently not running", notRunning.Message);
		}

		[Fact]
		public void AutoLoginTokenAuthorizedOnceOnly()
		{
			Directory.CreateDirectory(folder);
			using (DBConnection connection = Open())
			{
				string token = new ServerAutoLoginTokenRequest(connection).GenerateToken(connection);
				// The token comes back URL-escaped, so it is unescaped before it is checked; the
				// second use of the same token below is refused.
				Assert.True(ServerAutoLoginTokenRequest.AuthorizeToken(Uri.UnescapeDataString(token)));
				Exception refused = Assert.Throws<Exception>(() => ServerAutoLoginTokenRequest.AuthorizeToken(Uri.UnescapeDataString(token)));
				Assert.StartsWith("There is no valid authorization token.", refused.Message);
			}
		}

		[Fact]
		public void ServerGoesOnAfterAnUpdateCheckWhileNotRunning()
		{
			Server server = StartStandIn();
			server.NotifyCheckForUpdates();
			// The pause gives the first check's thread time to end before the second check starts.
			Thread.Sleep(500);
			// A second check is taken: the first one's thread ended and cleared its mark.
			server.NotifyCheckForUpdates();
			Assert.False(server.GetStatus(false, false, true).IsRunning);
		}

		[Fact]
		public void ClosingTheMonitorWindowStopsItAndTheProgramGoesOn()
		{
			Server server = StartStandIn();
			// The monitor thread's exceptions would end the program; the test host only reports them.
			Exception unhandled = null;
			// Records the monitor thread's exception so the final assert can fail the test instead
			// of the host only reporting it.
			UnhandledExceptionEventHandler catcher = delegate(object sender, UnhandledExceptionEventArgs e) { unhandled = (Exception)e.ExceptionObject; };
			AppDomain.CurrentDomain.UnhandledException += catcher;
			using (MFMDIFormBase main = new MFMDIFormBase())
			{
				main.Show();
				Form window = Program.CreateMonitorWindow(server);
				window.MdiParent = main;
				window.Show();
				// Thirty rounds of 50 ms, about 1.5 seconds, let the monitor window start and run
				// its work.
				for (int i = 0; i < 30; i++)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				window.Close();
				for (int i = 0; i < 30; i++)
				{
					Application.DoEvents();
					Thread.Sleep(50);
				}
				// After Close, the window must be disposed and gone from the main form's MDI
				// children.
				Assert.True(window.IsDisposed);
				Assert.Empty(main.MdiChildren);
			}
			// The handler is removed before the assert so that a failing test leaves no handler on
			// the AppDomain.
			AppDomain.CurrentDomain.UnhandledException -= catcher;
			Assert.Null(unhandled);
		}

		/// <summary>
		/// Lets the window run until the condition holds or five seconds pass.
		/// </summary>
		private static bool WaitFor(Func<bool> Condition)
		{
			// Up to 100 rounds of 50 ms, about five seconds; the condition is checked once more at
			// the end so the result reflects the latest state.
			for (int i = 0; i < 100 && !Condition(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			return Condition();
		}

		[Fact]
		public void MonitorBoundAgainShowsItsChannelsAndFreezes()
		{
			// Registered, as the servers listed in the program are.
			Server server = StartStandIn();
			// The registered copy, which carries its ID, replaces the local entry.
			server = MFSerializer.Deserialize<Server>((byte[])server.SendServerRequest(RequestType.CommonRegisterServer, MFSerializer.Serialize(server)));
			using (Form window = new Form())
			using (TelleRa.DotNet.ServerMonitoring.ServerMonitor monitor = new TelleRa.DotNet.ServerMonitoring.ServerMonitor())
			{
				monitor.Dock = DockStyle.Fill;
				window.Controls.Add(monitor);
				window.Show();
				// Finds the child controls by name, searching all nested levels.
				GeneralDesktopList channels = (GeneralDesktopList)monitor.Controls.Find("gridChannels", true)[0];
				ToggleButton freeze = (ToggleButton)monitor.Controls.Find("btnFreeze", true)[0];
				monitor.Bind(server);
				Assert.True(WaitFor(() => channels.TotalRows > 0));
				monitor.Unbind();
				// Unbind empties the channel grid at once, so the second Bind must fill it again.
				Assert.Equal(0, channels.TotalRows);
				monitor.Bind(server);
				Assert.True(WaitFor(() => channels.TotalRows > 0));

				monitor.FreezeMonitoring();
				Assert.True(freeze.Checked);
				monitor.UnfreezeMonitoring();
				Assert.False(freeze.Checked);
				monitor.Unbind();
			}
		}

		[Fact]
		public void MonitorStateSerializedAndMerged()
		{
			Server server = StartStandIn();
			ServerMonitorState state = ServerMonitorState.LoadFromBytes((byte[])ServerRequest.SendServerRequest(RequestType.CommonGetFullServerState,
				server.InternalRequestURL, Utility.NullDate, 10));
			// Of 25 channels, 1 is in use, which gives 4 percent: 1 × 100 / 25.
			Assert.Equal(25, state.TotalSyncChannels);
			// The monitor's own request is the busy channel.
			Assert.Equal(1, state.TotalSyncChannelsInUse);
			Assert.Equal(4, state.PercentSyncChannelsInUse);

			ServerMonitorState fewerChannels = new ServerMonitorState(0, 0, 0, 0, null, null);
			ServerMonitorState merged = ServerMonitorState.LoadFromBytes(state.SaveToBytes());
			// Merging in a state with 0 channels brings both the in-use count and the percent down
			// to 0.
			merged.MergeMonitorState(fewerChannels);
			Assert.Equal(0, merged.TotalSyncChannelsInUse);
			Assert.Equal(0, merged.PercentSyncChannelsInUse);
		}

		[Fact]
		public void MonitorRequestWithAnIntegerInstanceReadsBack()
		{
			DbMonitorRequest request = new DbMonitorRequest(MonitorOperation.EDItemUpdate, "MF_USER", 5);
			DbMonitorRequest read = MFSerializer.Deserialize<DbMonitorRequest>(MFSerializer.Serialize(request));
			Assert.Equal("MF_USER", read.ObjectName);
			// The 5 passed as an int reads back as the long 5L.
			Assert.Equal(5L, read.InstanceID);
			Assert.Equal(request.GUID, read.GUID);
		}

		[Fact]
		public void CacheKeyAddedAgainTakesTheNewValue()
		{
			// Capacity 2 holds both keys, so adding b again replaces 2 with 3 and leaves a in
			// place.
			LRUCache<string, int> cache = new LRUCache<string, int>(2);
			cache.AddItem("a", 1);
			cache.AddItem("b", 2);
			cache.AddItem("b", 3);
			// The second argument is what GetItem returns for a missing key; a real 1 and 3 show
			// that both keys are held.
			Assert.Equal(1, cache.GetItem("a", 0));
			Assert.Equal(3, cache.GetItem("b", 0));
		}
	}
}
