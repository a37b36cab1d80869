using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;


namespace TelleRa.DeviceMonitor
{
    /// <summary>
    /// Size 8 equals its single field.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct DeviceMonitorNotificationHost
    {
        /// <summary>
        /// The only state is the native notification host value.
        /// </summary>
        private long _NotificationHost;
    }
    /// <summary>
    /// Opaque 616-byte native value.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 616)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    internal struct DeviceStatistics
    {
        /// <summary>
        /// 8 of 616 bytes are declared.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque 864-byte native value, the largest in this file.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 864)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    internal struct MFDeviceMonitor
    {
        /// <summary>
        /// 8 of 864 bytes are declared.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque 144-byte native value. It has the same size as MFUniversalGPSPosition.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 144)]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFGPS
    {
        /// <summary>
        /// 8 of 144 bytes are declared.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Wraps a remote action requested by a user, including status of the action
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 544)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    internal struct MFRemoteAction
    {
        /// <summary>
        /// 8 of the 544 bytes are declared. The action and its status live in the reserved native
        /// bytes.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Opaque 144-byte native value.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 144)]
    internal struct MFUniversalGPSPosition
    {
        /// <summary>
        /// 8 of 144 bytes are declared.
        /// </summary>
        private long __fields;
    }
}
namespace TelleRa.DotNet.DeviceMonitor
{
    /// <summary>
    /// Basic actions use 0 to 4 and remote control actions start at 100, leaving room to add basic
    /// actions without colliding. The byte base type caps values at 255.
    /// </summary>
    public enum ActionType : byte
    {
        #region Basic Actions
        /// <summary>
        /// Instant Message: TelleRa Messenger
        /// </summary>
        [global::System.ComponentModel.Description("Instant Message")]
        InstantMessage = 0,
        /// <summary>
        /// Get Changes: Sync
        /// </summary>
        [global::System.ComponentModel.Description("Get Changes (Sync)")]
        GetChanges = 1,
        /// <summary>
        /// Logoff User Account
        /// </summary>
        [global::System.ComponentModel.Description("Logoff")]
        Logoff = 2,
        /// <summary>
        /// Exit Thin Client/Terminal Services Client Software
        /// </summary>
        [global::System.ComponentModel.Description("Exit")]
        Exit = 3,
        /// <summary>
        /// Reset Database
        /// </summary>
        [global::System.ComponentModel.Description("Reset Database")]
        ResetDatabase = 4,
        #endregion

        #region Remote Control Actions
        /// <summary>
        /// Get Client Info: GPS, Stats, User etc.
        /// </summary>
        [global::System.ComponentModel.Description("Remote Control - Get Client Info")]
        GetClientInfo = 100,
        /// <summary>
        /// Remote Database Query: Run an ad-hoc SQL query against local DB
        /// </summary>
        [global::System.ComponentModel.Description("Remote Control - Remote DB Query")]
        RemoteDBQuery = 101,
        /// <summary>
        /// Full Remote Control: Remote Control Client Device Remotely
        /// </summary>
        [global::System.ComponentModel.Description("Remote Control - Remote Control")]
        RemoteControl = 102,
        /// <summary>
        /// Cancel App: CancelApp()
        /// </summary>
        [global::System.ComponentModel.Description("Remote Control - Cancel App")]
        CancelRunningApp = 103,


        #endregion
    }
    /// <summary>
    /// Opaque 120-byte native value.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 120)]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct DesktopMonitorHandler
    {
        /// <summary>
        /// 8 of 120 bytes are declared.
        /// </summary>
        private long __fields;
    }
    /// <summary>
    /// Status of stats request
    /// </summary>
    public enum DeviceStatsState : byte
    {
        /// <summary>
        /// Values start at 1, so default(DeviceStatsState), which is 0, matches no named member.
        /// </summary>
        DeviceStats_AllowedToCapture = 1,
        /// <summary>
        /// Value 2. Its numbering parallels GPSState.NotRequested.
        /// </summary>
        DeviceStats_NotRequested = 2,
        /// <summary>
        /// Value 3. Its numbering parallels GPSState.NoPermission.
        /// </summary>
        DeviceStats_NoPermission = 3
    }
    /// <summary>
    /// Device client's overall sync status, others arent sent
    /// </summary>
    public enum DeviceStatus : byte
    {
        /// <summary>
        /// Offline: Not running and not connected
        /// </summary>
        [global::System.ComponentModel.Description("Offline")]
        NotRunning = 0,
        /// <summary>
        /// Online: Running or connected, but not logged in 
        /// </summary>
        [global::System.ComponentModel.Description("Online")]
        RunningNotLoggedIn,
        /// <summary>
        /// Logged In: Online and logged in
        /// </summary>
        [global::System.ComponentModel.Description("Logged In")]
        LoggedIn,
        /// <summary>
        /// Soft Reset: the device was reset and reports nothing current
        /// </summary>
        [global::System.ComponentModel.Description("Soft Reset")]
        SoftReset,
    }
    /// <summary>
    /// GPS Result Type 
    /// </summary>
    public enum GPSState : byte
    {
        /// <summary>
        /// GPS info is available
        /// </summary>
        Available = 1,
        /// <summary>
        /// GPS info was not requested
        /// </summary>
        NotRequested = 2,
        /// <summary>
        /// No permission to request GPS
        /// </summary>
        NoPermission = 3,
        /// <summary>
        /// GPS is unavailable on device
        /// </summary>
        Unavailable,
        /// <summary>
        /// GPS error on device
        /// </summary>
        Error,
    }
    /// <summary>
    /// Host that receives remote actions and log messages from the desktop monitor
    /// </summary>
    public interface MFIDesktopMonitorHost
    {
        /// <summary>
        /// Remote actions have been received
        /// </summary>
        /// <param name="Actions">received actions</param>
        /// <returns>true if the actions were handled</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool RemoteActionsReceived(List<MFRemoteAction> Actions);
        /// <summary>
        /// Log a message from the monitor
        /// </summary>
        /// <param name="Message">message to log</param>
        /// <param name="IsFailure">true if the message reports a failure</param>
        void LogMonitorMessage(string Message, [MarshalAs(UnmanagedType.U1)] bool IsFailure);
    }
    /// <summary>
    /// Supported Mobile Platform Types
    /// </summary>
    public enum Platform : byte
    {
        /// <summary>
        /// Starts at 1, so a zero value means no platform was set.
        /// </summary>
        [global::System.ComponentModel.Description("Windows")]
        Windows = 1,
        /// <summary>
        /// Implicit value 2.
        /// </summary>
        [global::System.ComponentModel.Description("iOS")]
        iOS,
        /// <summary>
        /// Implicit value 3.
        /// </summary>
        [global::System.ComponentModel.Description("Android")]
        Android,
    }
    /// <summary>
    /// Type of remote request: Blocked, Receipt, Finished
    /// </summary>
    public enum RemoteRequestType : byte
    {
        /// <summary>
        /// Request pending: Not yet received by client
        /// </summary>
        [global::System.ComponentModel.Description("Pending")]
        Pending = 0,
        /// <summary>
        /// meaning "Delivery", Action was received okay, but not completed yet
        /// </summary>
        [global::System.ComponentModel.Description("Receipt")]
        Receipt,
        /// <summary>
        /// results of the remote request
        /// </summary>
        [global::System.ComponentModel.Description("Reply")]
        Return,
    }
    /// <summary>
    /// Messages sent to the device monitor
    /// </summary>
    public enum DeviceMonitorCommMessages : byte
    {
        /// <summary>
        /// Statistics of every device, or of those changed after a date
        /// </summary>
        [global::System.ComponentModel.Description("Request Statistics")]
        REQUEST_STATISTICS = 0,
    }
    /// <summary>
    /// Device sub platform form factor:  Desktop, Tablet/Pad, or Handheld/Phone
    /// </summary>
    public enum SubPlatform : byte
    {
        /// <summary>
        /// Laptop or Desktop computer
        /// </summary>
        [global::System.ComponentModel.Description("Desktop")]
        Desktop = 1,
        /// <summary>
        /// Tablet computer, 7"-12"
        /// </summary>
        [global::System.ComponentModel.Description("Tablet")]
        Tablet,
        /// <summary>
        /// Phone or pocket device, e.g. 2"-6"
        /// </summary>
        [global::System.ComponentModel.Description("Handheld")]
        Handheld,
    }
}
namespace TelleRa.DotNet.DeviceMonitor.q.__l2
{
    /// <summary>
    /// Size 8 is twice the 4-byte int field, so 4 bytes are reserved after it.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct conversationInfo
    {
        /// <summary>
        /// A 4-byte int, unlike the 8-byte long fields elsewhere.
        /// </summary>
        private int conversationHandle;
    }
}
