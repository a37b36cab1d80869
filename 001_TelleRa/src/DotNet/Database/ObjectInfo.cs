using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database
{
	public class ObjectInfo : IDisposable
	{
		private unsafe TelleRa.Database.ObjectInfo* objectInfo;
		private System.Drawing.Bitmap largeImage;
		private System.Drawing.Bitmap smallImage;
		/// <summary>
		/// This holds the byte count reported to the GC, so the same amount can be removed later.
		/// </summary>
		private Int64 nativeMemoryUsed;

		//Private Functions
		private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (objectInfo != (TelleRa.Database.ObjectInfo*)0)
			{
				TelleRa.Database.ObjectInfo* tmp;
				tmp = objectInfo;
				NativeMethods.ObjectInfo_delete(tmp);
				NativeMethods.Delete(tmp);
				objectInfo = (TelleRa.Database.ObjectInfo*)0;
				// Exactly the pressure reported earlier is removed, then zeroed, so a repeated
				// call cannot remove it twice.
				if (nativeMemoryUsed > 0)
				{
					GC.RemoveMemoryPressure(nativeMemoryUsed);
					nativeMemoryUsed = 0;
				}
				// The bitmap references are dropped only when a native object was present. If the
				// pointer is already zero they stay as they are.
				if (largeImage != null)
				{
					largeImage = null;
				}
				if (smallImage != null)
				{
					smallImage = null;
				}
			}
		}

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
