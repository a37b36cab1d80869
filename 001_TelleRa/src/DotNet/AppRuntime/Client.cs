/*
 * Wraps a native client together with the native host-handler objects it holds, and gives them the
 * standard disposal pattern. Both the explicit Dispose and the finalizer branch end in
 * ReleaseCOMObjects, so the release runs whether or not a caller disposes.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.AppRuntime
{
	public partial class Client : IDisposable
	{
		/// <summary>
		/// Raw native pointers that the garbage collector does not track, so what they point to
		/// stays allocated until it is released explicitly.
		/// </summary>
		unsafe private TelleRa.AppRuntime.Client* client;
		unsafe private ClientNotificationHostHandler* notificationHandler;
		unsafe private Workflow.WorkflowEngineHostHandler* workflowEngineHostHandler;
		unsafe private Workflow.WorkflowEngineDebugHostHandler* workflowEngineDebugHostHandler;
		unsafe private DeviceManager.DeviceEngineHostHandler* deviceEngineHostHandler;
		unsafe private ServerDatabaseChangeNotificationHostHandler* serverDBChangeNotificationHostHandler;
		unsafe private WebRequestHostHandler* webRequestHostHandler;

		//Private Functions
		private void CleanUp()
		{
			ReleaseCOMObjects();
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				ReleaseCOMObjects();
			}
			else
			{
				//Finalize Here
				ReleaseCOMObjects();
			}
		}

		//Public Functions
		public void Dispose()
		{
			Dispose(true);
			// Finalization is suppressed only after the release has run.
			GC.SuppressFinalize(this);
		}
	}
}
