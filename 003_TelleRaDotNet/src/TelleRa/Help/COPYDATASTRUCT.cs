using System;

namespace TelleRa.Help
{
    /// <summary>
    /// Data passed along with a WM_COPYDATA message
    /// </summary>
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// All fields are pointer-sized: 12 bytes in a 32-bit process, 24 in a 64-bit one.
        /// </summary>
        public IntPtr dwData;
        public IntPtr cbData;
        public IntPtr lpData;
    }
}
