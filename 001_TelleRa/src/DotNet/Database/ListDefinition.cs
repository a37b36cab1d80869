/*
 * Owns one native list definition through listDef, which is internal, so code elsewhere in the
 * assembly can reach the native object; disposal in either branch frees it via DeleteObject.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Database
{
	public partial class ListDefinition : Serialization.MFISerialize, IDisposable
	{
		//Private Functions
		unsafe private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			if (listDef != (TelleRa.Database.ListDefinition*)0)
			{
				TelleRa.Database.ListDefinition* tmp;
				tmp = listDef;
				NativeMethods.ListDefinition_delete(tmp);
				NativeMethods.Delete(tmp);
				// Nulling the field means a second DeleteObject call finds nothing and cannot free
				// the block twice.
				listDef = (TelleRa.Database.ListDefinition*)0;
			}
		}

		//members
		internal unsafe TelleRa.Database.ListDefinition* listDef;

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
