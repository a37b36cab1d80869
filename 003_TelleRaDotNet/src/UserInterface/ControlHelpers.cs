#define DESKTOP
using System.Windows.Forms;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;

namespace TelleRa.DotNet.UserInterface
{
    /// <summary>
    /// A generic handler delegate (method signature) for our various event handlers.
    /// </summary>
    public delegate void GenericHandler();

    /// <summary>
    /// A generic handler delegate (method signature) for our various event handlers that accept 1 parameter.
    /// </summary>
    /// <param name="Parms">The parameter that is being passed by the caller</param>
    public delegate void GenericHandler<T>(T Parms);

    /// <summary>
    /// A generic handler delegate (method signature) for our various event handlers that accept 2 parameters.
    /// </summary>
    /// <param name="Parms1">The first parameter that is being passed by the caller</param>
    /// <param name="Parms2">The second parameter that is being passed by the caller</param>
    public delegate void GenericHandler<T, T2>(T Parms1, T2 Parms2);

    /// <summary>
    /// A generic handler delegate (method signature) for our various event handlers that accept no parameters and return a value.
    /// </summary>
    /// <returns>The value that is returned to the caller</returns>
    public delegate T GenericReturnHandler<T>();

    /// <summary>
    /// Custom follows SystemColors and so is 1; named themes use explicit values from 10 to 90 with
    /// gaps, so a new theme needs an unused number such as 35. Description holds the text shown for
    /// each style.
    /// </summary>
    public enum WindowsStyles
    {
        [Description("Use System Colors")]
        SystemColors = 0,

        [Description("Use Custom Colors")]
        Custom,

        [Description("Silver Metal")]
        SilverMetal = 10,

        [Description("Silver Metal (High Contrast)")]
        HiContrastSilverMetal = 15,

        [Description("Sky and Earth")]
        SkyAndEarth = 20,

        [Description("Sand Dune")]
        SandDune = 25,

        [Description("Blue Breeze")]
        BlueBreeze = 30,

        [Description("TelleRa Colors (Pear & Gold)")]
        TelleRa = 40,

        [Description("Valentine's Day")]
        ValentinesDay = 50,

        [Description("Bed of Roses")]
        Rose = 60,

        [Description("Summertime")]
        Summer = 70,

        [Description("Fall")]
        Fall = 80,

        [Description("Money, Money, Money")]
        Money = 90
    }
}
