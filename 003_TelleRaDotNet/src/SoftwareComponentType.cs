/*
 * Byte ids for each installable component, with display names supplied by Description. The 32-bit
 * kinds take 0 to 3 and the 64-bit kinds 4 to 7, but in a different order, so Desktop64 is 6, not
 * 4.
 */
using System.ComponentModel;

namespace TelleRa.DotNet
{
    public enum SoftwareComponentType : byte
    {
        [Description("TelleRa Desktop")]
        Desktop = 0,

        [Description("TelleRa Server")]
        Server = 1,

        [Description("TelleRa Windows Client")]
        WinClient = 2,

        [Description("TelleRa Thin Client Server")]
        ThinClientServer = 3,

        [Description("TelleRa 64-bit Server")]
        Server64 = 4,

        [Description("TelleRa 64-bit Thin Client Server")]
        ThinClientServer64 = 5,

        [Description("TelleRa 64-bit Desktop")]
        Desktop64 = 6,

        [Description("TelleRa 64-bit Windows Client")]
        WinClient64 = 7
    }
}
