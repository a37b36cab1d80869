/*
 * Runs one app session inside a window. The constructor builds a runtime client with a workflow
 * engine and a device host, sets how server and device-monitor requests are sent, starts the
 * scheduled task and binds the host control to the client. The runtime reports back through the
 * notification-host methods, and any of these that touch controls go through OnWindowThread. The
 * session field is the state they all share: Save and Cancel pass it to the client,
 * RunningAppsChanged moves it to the client's current session or closes the window, and OnClosed
 * clears it before closing the app.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Communication;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Workflow;

namespace TelleRa.Client
{
	/// <summary>
	/// A deployed app running in a window of its own: its pages in a RunningAppHost, Save keeps
	/// the results, Cancel drops them. The runtime's notifications come here and are passed on to
	/// the host on the window's thread.
	/// </summary>
	public class frmRunApp : Form, IClientNotificationHost
	{
		private RunningAppHost runningAppHost = new RunningAppHost();
		private FlowLayoutPanel pnlButtons = new FlowLayoutPanel();
		private Button btnSave = new Button();
		private Button btnCancel = new Button();
		private TelleRa.DotNet.AppRuntime.Client client;
		/// <summary>
		/// The runtime's ID for the shown session; null once the window has let go of it, which
		/// makes later notifications do nothing.
		/// </summary>
		private string session;

		public frmRunApp(DBConnection Connection, long ScheduledTaskID, string Name)
		{
			this.Text = Name;
			this.Size = new Size(640, 520);
			this.runningAppHost.Name = "runningAppHost";
			this.runningAppHost.Dock = DockStyle.Fill;
			this.btnSave.Name = "btnSave";
			this.btnSave.Text = "&Save";
			this.btnSave.Click += delegate { this.client.SaveAndCloseApp(this.session); };
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += delegate { this.client.CloseApp(this.session); };
			this.pnlButtons.Dock = DockStyle.Bottom;
			this.pnlButtons.AutoSize = true;
			this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
			// With RightToLeft flow the first control added sits at the right edge, so Cancel is
			// rightmost and Save is to its left.
			this.pnlButtons.Controls.AddRange(new Control[] { this.btnCancel, this.btnSave });
			this.Controls.Add(this.runningAppHost);
			this.Controls.Add(this.pnlButtons);

			List<string> loadErrors = new List<string>();
			this.client = new TelleRa.DotNet.AppRuntime.Client(Connection, this, new WindowsClientWorkflowEngine(ref loadErrors),
				new TelleRa.DotNet.Devices.WindowsDeviceHost(Connection.LicenseInfo, TelleRa.AppRuntime.SessionType.ThickClient, this));
			// Each request opens a new ServerManager and disposes it after sending. Only the first
			// registered server is used, and the call throws when none is registered.
			this.client.ServerRequestSender = delegate(TelleRa.Communication.RequestType Request, object Parameters, int Timeout)
			{
				using (ServerManager servers = new ServerManager(Connection))
				{
					if (servers.Count == 0)
						throw new Exception("No server is registered in this repository to send the request to.");
					return servers[0].SendServerRequest(Request, Parameters, Timeout);
				}
			};
			this.client.ClientMonitorRequestSender = delegate(Enum Message, byte[] Parameters, int Timeout)
			{
				using (ServerManager servers = new ServerManager(Connection))
				{
					// A null monitor URL means no monitor server is registered, so the request
					// fails before anything is sent.
					if (servers.ClientMonitorInternalURL == null)
						throw new Exception("No device monitor server is registered in this repository to send the request to.");
					return ServerRequest.SendServerRequest(TelleRa.Communication.RequestType.DesktopGetStatistics, servers.ClientMonitorInternalURL, Parameters, Timeout);
				}
			};
			// Save, Cancel and OnClosed all hand this returned session ID back to the client.
			this.session = this.client.StartApp(new TaskInfo(Connection, ScheduledTaskID, false));
			this.runningAppHost.Bind(this.client);
		}

		protected override void OnClosed(EventArgs e)
		{
			// The session is cleared before CloseApp, so a RunningAppsChanged raised during the
			// close returns early and does not call Close on a window that is already closing.
			string open = this.session;
			this.session = null;
			if (open != null)
				this.client.CloseApp(open);
			this.runningAppHost.Unbind();
			this.client.Dispose();
			base.OnClosed(e);
		}

		/// <summary>
		/// Invoke blocks the runtime's thread until the call has run on the window's thread. A call
		/// made on that thread already runs at once.
		/// </summary>
		private void OnWindowThread(MethodInvoker Call)
		{
			if (this.InvokeRequired)
				this.Invoke(Call);
			else
				Call();
		}

		public void CurrentAppScreenChanged()
		{
			// The host is bound again so that it shows the client's new current screen.
			this.OnWindowThread(delegate { this.runningAppHost.Bind(this.client); });
		}

		public void CurrentStepChanged(string StepName)
		{
			this.OnWindowThread(delegate { this.runningAppHost.NotifyCurrentStepChanged(StepName); });
		}

		public void CurrentAppStepValueChanged(string StepName, TaskChangeType ChangeType, GridChangeInfo GridChangeDetails)
		{
			this.OnWindowThread(delegate { this.runningAppHost.NotifyStepValueChanged(StepName, ChangeType, GridChangeDetails); });
		}

		public void CurrentAppStepPropertyChanged(string StepName, string PropertyName)
		{
			this.OnWindowThread(delegate { this.runningAppHost.NotifyStepPropertyChanged(StepName, PropertyName); });
		}

		public PromptResponseType PromptUser(string Message, string TitleBar, PromptButtonType Buttons, PromptIconType PromptIconType)
		{
			return Program.PromptUser(this, Message, TitleBar, Buttons, PromptIconType);
		}

		/// <summary>
		/// A message is shown; with none (System Operation Show Messaging) the messenger opens.
		/// </summary>
		public void MessageReceived(string SwitchToConversation, ClientInstantMessage NewMessage)
		{
			if (NewMessage == null)
				this.OnWindowThread(delegate { Program.SendMessage(this, this.client); });
			else
				this.OnWindowThread(delegate { Program.ShowMessage(this, NewMessage); });
		}

		/// <summary>
		/// These notifications change nothing in this window.
		/// </summary>
		public void StatusUpdate(string Message, int PercentComplete) { }
		public void UserOperationStarting() { }
		public void UserOperationEnded() { }
		public void CurrentClientScreenChanged() { }
		public void ProjectsChanged() { }
		public void ClientLogsChanged() { }
		public void SyncStateChange(SyncButtonState CurrentState, string SyncMessage, double SyncProgress) { }
		public void ClientPreferencesChanged() { }
		public void ServerChangeCompleted(string NewServerID) { }

		/// <summary>
		/// When the runtime ends the window's session (Save, Cancel, an App or System Operation),
		/// the window shows the app still running or, with none, closes. The title is the shown
		/// app's instance name.
		/// </summary>
		public void RunningAppsChanged()
		{
			this.OnWindowThread(delegate
			{
				if (this.session == null)
					return;
				// The client's current session replaces this one. For example, after Save with two
				// apps running, the window takes the other app and its name.
				this.session = this.client.CurrentSessionID;
				if (this.session == null)
					this.Close();
				else
					this.Text = this.client.GetAppName(this.session);
			});
		}

		/// <summary>
		/// Logoff and Exit: the user's only session is the program's, so its main window closes.
		/// </summary>
		public void ClientExited()
		{
			// A window inside an MDI parent closes the parent. A window without one closes only
			// itself.
			this.OnWindowThread(delegate { (this.MdiParent ?? this).Close(); });
		}
	}
}
