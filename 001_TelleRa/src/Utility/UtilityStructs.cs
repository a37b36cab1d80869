using System;
using System.Collections.Generic;
using System.Linq;


namespace TelleRa
{
    /// <summary>
    /// Opaque native operand compare. The managed MFOperandCompare keeps its own state, so this is
    /// only pointed at.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct MFOperandCompare
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native CSV writer, only pointed at by the managed MFCSVUtility.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct MFCSVUtility
    {
        private long __fields;
    }
    /// <summary>
    /// Opaque native HSL colour, only pointed at by the managed MFHSLColor.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct MFHSLColor
    {
        private long __fields;
    }
}

namespace TelleRa.RPNParser
{
    /// <summary>
    /// Opaque native parser, only pointed at by the managed RPNParser.
    /// </summary>
    [global::System.Runtime.CompilerServices.NativeCppClass]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
    internal struct RPNParser
    {
        private long __fields;
    }
}

namespace MF_RPNParser.Values
{
    /// <summary>
    /// Copy and release of the fixed-size RPN value blocks.
    /// </summary>
    internal static unsafe class RPNValueFunctions
    {
        public static void CopyConstructor(TelleRa.RPNParser.RPNValue* Target, TelleRa.RPNParser.RPNValue* Source)
        {
            *Target = *Source;
        }

        public static void Destruct(TelleRa.RPNParser.RPNValue* Target)
        {
            *Target = default(TelleRa.RPNParser.RPNValue);
        }
    }
}
