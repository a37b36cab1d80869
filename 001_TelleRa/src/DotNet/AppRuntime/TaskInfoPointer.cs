/*
 * Owns one native task info object and frees it on disposal. Both the public Dispose and the
 * finalizer branch reach DeleteObject, which tears the object down, frees its block and nulls the
 * pointer, so repeated disposal does nothing.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.AppRuntime
{
	public class TaskInfoPointer : IDisposable
	{
		//Private Functions
		unsafe private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (taskInfoPointer != (TelleRa.AppRuntime.TaskInfoPointer*)0)
			{
				TelleRa.AppRuntime.TaskInfoPointer* tmp;
				tmp = taskInfoPointer;
				// The type's own delete runs while the block is still allocated, before the
				// generic Delete frees it; reversing them would hand a freed block to the first
				// call.
				NativeMethods.TaskInfoPointer_delete(tmp);
				NativeMethods.Delete(tmp);
				taskInfoPointer = (TelleRa.AppRuntime.TaskInfoPointer*)0;
			}
		}

		//members
		internal unsafe TelleRa.AppRuntime.TaskInfoPointer* taskInfoPointer;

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
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
