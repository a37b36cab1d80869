/*
 * Declares opaque native licensing values for license info, a license request and a subscription
 * validation request. Each struct declares one private long and takes its full length from
 * StructLayout Size (184, 120 and 8 bytes), so managed code can copy them whole but read none of
 * their fields.
 */
namespace TelleRa.Licensing
{
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 184)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    internal struct LicenseInfo
    {
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 120)]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct LicenseRequest
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native value the subscription validation request points at.
    /// </summary>
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct SubscriptionValidationRequest
    {
        /// <summary>
        /// Size 8 equals the declared long, so this value has no padding.
        /// </summary>
        private long __fields;
    }
}
