/*
 * Wraps a native running-list entry held in entry; the public Dispose and the finalizer branch
 * both release it through DeleteObject.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.AppRuntime
{
	public partial class RunningListEntry : IDisposable
	{
		//Private Functions
		private void CleanUp()
		{
			DeleteObject();
		}

		//members
		internal unsafe TelleRa.AppRuntime.RunningListEntry* entry;

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			if (disposing)
			{
				//Dispose of Managed resources
				CleanUp();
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
			// Finalization is suppressed only after the release has run.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
