using System.Collections.Generic;
using TelleRa.DeviceManager;
using TelleRa.DotNet.AppRuntime;
using ResultType = TelleRa.AppRuntime.ResultType;

namespace TelleRa.DotNet.DeviceManager
{
	/// <summary>
	/// Hands the device requests of a running app to the devices it has.
	/// </summary>
	public unsafe partial class MFDeviceManager
	{
		internal List<MFIDevice> devices = new List<MFIDevice>();

		/// <summary>
		/// Reads a value from the first ready device of the type; false when there is none or
		/// the device gives no value.
		/// </summary>
		public bool RequestInputRead(ref ResultValue Value, ResultType ExpectedDataType, IODeviceType DeviceType)
		{
			foreach (MFIDevice device in devices)
				if (device.DeviceType == DeviceType && device.IsAvailableAndReady)
					return device.InputGetData(ref Value, ExpectedDataType);
			return false;
		}
	}
}
