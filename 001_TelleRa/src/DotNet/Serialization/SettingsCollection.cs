using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.Serialization
{
	public class SettingsCollection : MFISerialize, IDisposable
	{
		unsafe private TelleRa.Serialization.SettingsCollection* settings;
		internal unsafe SettingsCollection(TelleRa.Serialization.SettingsCollection* Settings)
		{
			// A collection wrapped around an existing native pointer does not own it. DeleteObject
			// therefore leaves that memory alone.
			isOwner = false;
			settings = Settings;
		}

		//private members
		private bool isOwner;

		//Private Functions
		unsafe private void CleanUp()
		{
			DeleteObject();
		}

		unsafe private void DeleteObject()
		{
			// Only an owning wrapper frees the native collection. Otherwise the pointer stays as
			// it is, even after Dispose.
			if (isOwner)
			{
				if (settings != (TelleRa.Serialization.SettingsCollection*)0)
				{
					TelleRa.Serialization.SettingsCollection* tmp;
					tmp = settings;
					NativeMethods.SettingsCollection_delete(tmp);
					NativeMethods.Delete(tmp);
					settings = (TelleRa.Serialization.SettingsCollection*)0;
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
