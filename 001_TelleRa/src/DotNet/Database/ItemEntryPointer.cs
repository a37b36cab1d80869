/*
 * Owns one native item entry pointer and releases it when disposed or finalized; DeleteObject
 * nulls the field after freeing, so later calls find nothing to release.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database
{
	public partial class ItemEntryPointer : Serialization.MFISerialize, IDisposable
	{
		//Private Functions
		unsafe private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (itemEntryPointer != (TelleRa.Database.ItemEntryPointer*)0)
			{
				TelleRa.Database.ItemEntryPointer* tmp;
				tmp = itemEntryPointer;
				// The type's own delete must run while the block is still allocated, so it comes
				// before the generic Delete; the field is cleared only after both.
				NativeMethods.ItemEntryPointer_delete(tmp);
				NativeMethods.Delete(tmp);
				itemEntryPointer = (TelleRa.Database.ItemEntryPointer*)0;
			}
		}

		//members
		unsafe private TelleRa.Database.ItemEntryPointer* itemEntryPointer;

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
