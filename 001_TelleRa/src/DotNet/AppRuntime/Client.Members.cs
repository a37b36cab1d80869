namespace TelleRa.DotNet.AppRuntime
{
	public partial class Client
	{
		/// <summary>
		/// Releases the native client and its host handlers.
		/// </summary>
		private unsafe void ReleaseCOMObjects()
		{
			NativeHeap.Delete(client);
			NativeHeap.Delete(notificationHandler);
			NativeHeap.Delete(workflowEngineHostHandler);
			NativeHeap.Delete(workflowEngineDebugHostHandler);
			NativeHeap.Delete(deviceEngineHostHandler);
			NativeHeap.Delete(serverDBChangeNotificationHostHandler);
			NativeHeap.Delete(webRequestHostHandler);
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
