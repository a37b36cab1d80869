namespace TelleRa
{
    /// <summary>
    /// Opaque native value: the core's class of free helper functions, named by the wrappers'
    /// "mff" alias only.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFFunctions
    {
        private long __fields;
    }
}

namespace TelleRa.ServerUtility
{
    // The native server utility types live in this namespace; DBUtility names it in a using.
}

namespace TelleRa.Serialization
{
    // The native serialization types live in this namespace; DotNetMFDatabase names it in a using.
}
