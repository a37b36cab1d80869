using System;
using System.Drawing;

namespace TelleRa.DotNet
{
    /// <summary>
    /// Metrics of the display that layouts are scaled to.
    /// </summary>
    public static class DisplayMetrics
    {
        /// <summary>
        /// Horizontal dots per inch of the screen; 96 at 100% scaling.
        /// </summary>
        public static double GetSystemDpi()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                return graphics.DpiX;
        }
    }
}
