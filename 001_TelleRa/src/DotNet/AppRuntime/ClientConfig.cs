/*
 * Wraps a native client configuration and frees it through DeleteObject, which both the public
 * Dispose and the finalizer branch of Dispose(bool) reach.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.AppRuntime
{
	public partial class ClientConfig : Serialization.MFISerialize, IDisposable
	{
		internal unsafe TelleRa.AppRuntime.ClientConfig* clientConfig;

		//Private Functions
		private void CleanUp()
		{
			DeleteObject();
		}

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				DeleteObject();
			}
			else
			{
				//Finalize Here
				DeleteObject();
			}
		}

		//Public Functions
		public void Dispose()
		{
			// SuppressFinalize follows the release so the runtime skips finalizing an object whose
			// native part is already gone.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
