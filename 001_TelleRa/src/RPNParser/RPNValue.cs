/*
 * A sequentially laid out 104-byte value for native code; copying and releasing go through
 * RPNValueFunctions' copy constructor and destructor.
 */
using System.Runtime.InteropServices;

namespace TelleRa.RPNParser
{
    [StructLayout(LayoutKind.Sequential, Size = 104)]
    internal unsafe struct RPNValue
    {
        public unsafe static void Assign(RPNValue* Target, RPNValue* Source)
        {
            MF_RPNParser.Values.RPNValueFunctions.CopyConstructor(Target, Source);
        }

        public unsafe static void Release(RPNValue* Target)
        {
            MF_RPNParser.Values.RPNValueFunctions.Destruct(Target);
        }

        /// <summary>
        /// The only declared field; the Size attribute pads the struct out to 104 bytes.
        /// </summary>
        private long data;
    }
}
