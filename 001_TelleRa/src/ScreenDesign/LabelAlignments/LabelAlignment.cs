/*
 * Byte-backed label text alignment numbered 0 to 2, each member with display text.
 */
using System.ComponentModel;

namespace TelleRa.ScreenDesign.LabelAlignments
{
    public enum LabelAlignment : byte
    {
        [Description("Left")]
        Left = 0,

        [Description("Center")]
        Center = 1,

        [Description("Right")]
        Right = 2
    }
}
