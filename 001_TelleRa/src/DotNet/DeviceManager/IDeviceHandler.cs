using TelleRa.DeviceManager;
using TelleRa.Database;
using System.Runtime.InteropServices;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.DeviceMonitor;
using TelleRa.Drawing;

namespace TelleRa.DotNet.DeviceManager
{
    /// <summary>
    /// Size 16 with one 8-byte field.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct DeviceHandler
    {
        /// <summary>
        /// 8 of 16 bytes are declared.
        /// </summary>
        private long _device;
    }
    /// <summary>
    /// Interface for all IMF device classes
    /// </summary>
    public interface MFIDevice
    {
        /// <summary>
        /// Get unique id of device 
        /// </summary>
        string UniqueID { get; }
        /// <summary>
        /// Get user friendly name of device
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Get version number + author 
        /// </summary>
        string VersionAndAuthor { get; }
        /// <summary>
        /// Get type of device
        /// </summary>
        IODeviceType DeviceType { get; }
        /// <summary>
        /// Get status of device okay level
        /// </summary>
        bool IsAvailableAndReady { [return: MarshalAs(UnmanagedType.U1)]get; }
        /// <summary>
        /// Triggers an output device or input action in the device - used to create an output action or an input action
        /// </summary>
        /// <param name="Value">value parameter - for input devices like rfid chipwriter this is data to set</param>
        /// <param name="ExpectedDataType">expected resulttype expected for this object if it is an input object</param>
        [return: MarshalAs(UnmanagedType.U1)]
        bool InputGetData(ref TelleRa.DotNet.AppRuntime.ResultValue Value, TelleRa.AppRuntime.ResultType ExpectedDataType);
        /// <summary>
        /// For output devices only. Send a generic object along and trigger it with no extra parameters
        /// </summary>
        /// <param name="OutputParameters">Output parameters if any</param>
        object OutputSendData(object OutputParameters);
    }
}
