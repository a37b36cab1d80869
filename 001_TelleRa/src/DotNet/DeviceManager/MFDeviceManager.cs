using System;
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
		private IDeviceEngineHost deviceHost;

		/// <summary>
		/// Creates every device the host lists; the host destroys them again on disposal.
		/// </summary>
		public MFDeviceManager(IDeviceEngineHost DeviceHost)
		{
			deviceHost = DeviceHost;
			foreach (string id in DeviceHost.GetDeviceList())
				devices.Add(DeviceHost.CreateDevice(id, this));
		}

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

		/// <summary>
		/// Sends the parameters to the first ready device of the type (and of that ID, unless it is
		/// null) and returns its answer.
		/// </summary>
		public object RequestOutputSend(object OutputParameters, IODeviceType DeviceType, string UniqueDeviceID)
		{
			foreach (MFIDevice device in devices)
				if (device.DeviceType == DeviceType && (UniqueDeviceID == null || device.UniqueID == UniqueDeviceID) && device.IsAvailableAndReady)
					return device.OutputSendData(OutputParameters);
			throw new Exception("There is no " + (UniqueDeviceID ?? DeviceType.ToString()) + " device on this machine.");
		}

		private void DestroyDevices()
		{
			if (deviceHost != null)
				foreach (MFIDevice device in devices)
					deviceHost.DestroyDevice(device);
			devices.Clear();
		}
	}
}
