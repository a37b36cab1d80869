/*
 * Declares opaque, fixed-size native drawing values for a command, a point, a rectangle and a
 * size. Each struct declares one private field and takes its full length from StructLayout Size.
 */
namespace TelleRa.Drawing
{
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 280)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.CompilerServices.UnsafeValueType]
    internal struct MFDrawingCommand
    {
        /// <summary>
        /// 280 bytes are reserved, of which 8 are declared.
        /// </summary>
        private long __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFPoint
    {
        /// <summary>
        /// A double is 8 bytes, so Size = 16 leaves room for exactly one more 8-byte value after
        /// this field.
        /// </summary>
        private double __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 32)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFRect
    {
        /// <summary>
        /// 32 bytes is four doubles' worth, and only the first is declared.
        /// </summary>
        private double __fields;
    }
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 16)]
    [global::System.Runtime.CompilerServices.NativeCppClass]
    internal struct MFSize
    {
        private double __fields;
    }
}
