/*
 * Frees the native payload through NativeHeap once and nulls it, so repeated calls do nothing.
 */
namespace TelleRa.DotNet.Sync
{
	public partial class Payload
	{
		unsafe void DisposeMFNativeObjects()
		{
			if (payload != null)
			{
				NativeHeap.Delete(payload);
				payload = null;
			}
		}
	}
}
