/*
 * Opaque 16-byte native progress handler value; only its first 8 bytes are declared, as one long.
 */
namespace TelleRa.DotNet.Client
{
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct DotNetProgressHandler
    {
        private long _progressHandler;
    }
}
