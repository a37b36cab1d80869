/*
 * Declares three 16-byte opaque native handler values for client notifications, server database
 * change notifications and web requests. Each declares one private long as its first 8 bytes,
 * leaves the remaining bytes to the Size value, and shares no state with the others.
 */
namespace TelleRa.DotNet.AppRuntime
{
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    internal struct ClientNotificationHostHandler
    {
        /// <summary>
        /// The declared field fills 8 of the 16 bytes; the rest are reserved by Size only.
        /// </summary>
        private long _notificationHost;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct ServerDatabaseChangeNotificationHostHandler
    {
        private long _notificationHost;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct WebRequestHostHandler
    {
        private long _webRequestHost;
    }
}
