/*
 * Bridges the runtime client's notifications to the main window: received messages and prompts are
 * shown on the window's thread through Program's helpers, and every other notification is ignored.
 */
using System;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;

namespace TelleRa.Client
{
	/// <summary>
	/// The notification host of the main window's client, which only sends and receives
	/// messages: a message received is shown on the main window's thread.
	/// </summary>
	public class MessageHost : IClientNotificationHost
	{
		private Form mainWindow;

		public MessageHost(Form MainWindow)
		{
			this.mainWindow = MainWindow;
		}

		public void MessageReceived(string SwitchToConversation, ClientInstantMessage NewMessage)
		{
			// The client may call in from another thread. BeginInvoke queues the message box on
			// the window's thread and returns without waiting for it to close.
			if (this.mainWindow.InvokeRequired)
				this.mainWindow.BeginInvoke((MethodInvoker)delegate { Program.ShowMessage(this.mainWindow, NewMessage); });
			else
				Program.ShowMessage(this.mainWindow, NewMessage);
		}

		public PromptResponseType PromptUser(string Message, string TitleBar, PromptButtonType Buttons, PromptIconType PromptIconType)
		{
			// Program.PromptUser moves itself to the window's thread with Invoke, so this call
			// waits for the user's answer.
			return Program.PromptUser(this.mainWindow, Message, TitleBar, Buttons, PromptIconType);
		}

		/// <summary>
		/// The remaining notifications have empty bodies; this host reacts to none of them.
		/// </summary>
		public void StatusUpdate(string Message, int PercentComplete) { }
		public void UserOperationStarting() { }
		public void UserOperationEnded() { }
		public void CurrentClientScreenChanged() { }
		public void CurrentAppStepValueChanged(string StepName, TaskChangeType ChangeType, GridChangeInfo GridChangeDetails) { }
		public void CurrentStepChanged(string StepName) { }
		public void CurrentAppStepPropertyChanged(string StepName, string PropertyName) { }
		public void CurrentAppScreenChanged() { }
		public void ProjectsChanged() { }
		public void RunningAppsChanged() { }
		public void ClientLogsChanged() { }
		public void SyncStateChange(SyncButtonState CurrentState, string SyncMessage, double SyncProgress) { }
		public void ClientPreferencesChanged() { }
		public void ClientExited() { }
		public void ServerChangeCompleted(string NewServerID) { }
	}
}
