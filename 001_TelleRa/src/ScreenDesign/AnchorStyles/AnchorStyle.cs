/*
 * Screen-design anchor edges. Each nonzero value is a separate bit, so Top|Left gives 5 without
 * clashing.
 */
using System.ComponentModel;

namespace TelleRa.ScreenDesign.AnchorStyles
{
    public enum AnchorStyle
    {
        [Description("None")]
        None = 0,

        [Description("Top")]
        Top = 1,

        [Description("Bottom")]
        Bottom = 2,

        [Description("Left")]
        Left = 4,

        [Description("Right")]
        Right = 8
    }
}
