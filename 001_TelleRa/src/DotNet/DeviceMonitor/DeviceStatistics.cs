/*
 * Holds a private native copy of a device statistics object and reports its native size to the
 * garbage collector. The constructor allocates a fixed-size block, copy-constructs the source into
 * it and adds memory pressure for the copy; DeleteObject undoes both, and Clone produces another
 * instance from this one.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TelleRa.DotNet.DeviceMonitor
{
	public partial class DeviceStatistics : Serialization.MFISerialize, IDisposable
	{
		internal unsafe TelleRa.DeviceMonitor.DeviceStatistics* deviceStats;
		internal Int64 nativeMemoryUsed;

		//Constructors/Destructors/Factory Functions
		unsafe internal DeviceStatistics(TelleRa.DeviceMonitor.DeviceStatistics* Stats)
		{
			deviceStats = (TelleRa.DeviceMonitor.DeviceStatistics*)0;
			deviceStats = (TelleRa.DeviceMonitor.DeviceStatistics*)NativeMethods.New(616UL);
			try
			{
				if (deviceStats != (TelleRa.DeviceMonitor.DeviceStatistics*)0)
				{
					// The copy routine returns the pointer used from here on; if it throws, the
					// catch frees the raw block and rethrows, so the allocation does not outlive
					// the failed constructor.
					deviceStats = NativeMethods.DeviceStatistics_copy(deviceStats, Stats);
				}
				else
				{
					deviceStats = (TelleRa.DeviceMonitor.DeviceStatistics*)0;
				}
			}
			catch
			{
				if (deviceStats != (TelleRa.DeviceMonitor.DeviceStatistics*)0)
				{
					NativeMethods.Delete(deviceStats);
				}
				throw;
			}
			// The size reported here is the amount DeleteObject later removes, which keeps the
			// pressure balanced.
			nativeMemoryUsed = NativeMethods.DeviceStatistics_getNativeMemoryUsed(deviceStats);
			GC.AddMemoryPressure(nativeMemoryUsed);
		}

		unsafe private void DeleteObject()
		{
			if (deviceStats != (TelleRa.DeviceMonitor.DeviceStatistics*)0)
			{
				TelleRa.DeviceMonitor.DeviceStatistics* tmp;
				tmp = deviceStats;
				NativeMethods.DeviceStatistics_delete(tmp);
				NativeMethods.Delete(tmp);
				deviceStats = (TelleRa.DeviceMonitor.DeviceStatistics*)0;
				// Pressure is removed only when positive and is then zeroed, so a repeat call
				// cannot remove it twice.
				if (nativeMemoryUsed > 0)
				{
					GC.RemoveMemoryPressure(nativeMemoryUsed);
					nativeMemoryUsed = 0;
				}
			}
		}

		private void CleanUp()
		{
			DeleteObject();
		}

		//Public Functions
		public DeviceStatistics Clone()
		{
			return new TelleRa.DotNet.DeviceMonitor.DeviceStatistics(this);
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
