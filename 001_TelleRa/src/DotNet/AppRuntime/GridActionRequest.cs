/*
 * Wraps a native grid action request; the explicit Dispose path goes through CleanUp, the
 * finalizer path calls DeleteObject directly, and both end in DeleteObject.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.AppRuntime
{
	public partial class GridActionRequest : IDisposable
	{
		//Private Functions
		private void CleanUp()
		{
			DeleteObject();
		}

		//members
		internal unsafe TelleRa.AppRuntime.GridActionRequest* gridActionRequest;

		//Protected Members
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
		{
			// disposing is true when called from the public Dispose and false on the finalizer
			// path; both branches release the same native request.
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
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
