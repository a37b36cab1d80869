/*
 * Tears down the client's native side: disposes the device manager, deletes the native client and
 * each host handler from the native heap, then nulls those fields.
 */
namespace TelleRa.DotNet.AppRuntime
{
	public partial class Client
	{
		/// <summary>
		/// Releases the native client, its host handlers and its devices.
		/// </summary>
		private unsafe void ReleaseCOMObjects()
		{
			if (deviceManager != null)
				deviceManager.Dispose();
			// The field is cleared even when it was already null, so a repeated call never
			// disposes the same manager twice.
			deviceManager = null;
			NativeHeap.Delete(client);
			NativeHeap.Delete(notificationHandler);
			NativeHeap.Delete(workflowEngineHostHandler);
			NativeHeap.Delete(workflowEngineDebugHostHandler);
			NativeHeap.Delete(deviceEngineHostHandler);
			NativeHeap.Delete(serverDBChangeNotificationHostHandler);
			NativeHeap.Delete(webRequestHostHandler);
			// Nulling the fields after deleting them stops later code from reaching freed native
			// objects through these fields.
			client = null;
			notificationHandler = null;
			workflowEngineHostHandler = null;
			workflowEngineDebugHostHandler = null;
			deviceEngineHostHandler = null;
			serverDBChangeNotificationHostHandler = null;
			webRequestHostHandler = null;
		}
	}
}
