using System;
using System.Collections.Generic;
using TelleRa.DeviceManager;
using TelleRa.DotNet.AppRuntime;
using System.Runtime.InteropServices;
using TelleRa.DesignTime;
using TelleRa.DotNet.DesignTime;

namespace TelleRa.DotNet.DeviceManager
{
    /// <summary>
    /// Size 32 with one 8-byte field, so 24 bytes are reserved.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct DeviceEngineHostHandler
    {
        /// <summary>
        /// Native device engine host value. The other 24 bytes are not declared.
        /// </summary>
        private long _deviceEngineHost;
    }
    /// <summary>
    /// IDeviceEngineHost interface
    /// </summary>
    public interface IDeviceEngineHost
    {
        /// <summary>
        /// Get a list of all unique ids of devices that are available to be created
        /// </summary>
        /// <returns>List of device ids</returns>
        List<String> GetDeviceList();
        /// <summary>
        /// Create a new device and return its IManagedObject interface
        /// </summary>
        /// <param name="UniqueDeviceID">Unique ID of device (string)</param>
        /// <param name="DeviceManager">Reference to owning DeviceManager</param>
        /// <returns>IManagedObject pointer of new device or NULL if failed</returns>
        MFIDevice CreateDevice(String UniqueDeviceID, MFDeviceManager DeviceManager);
        /// <summary>
        /// Destroy the device that was just created
        /// </summary>
        /// <param name="DeviceInterface">Interface to device</param>
        void DestroyDevice(MFIDevice DeviceInterface);
    }
}
