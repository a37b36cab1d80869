namespace TelleRa.DotNet
{
    using System;
    using System.IO;

    /// <summary>
    /// The version numbers of this software and the plugin check that Utility reports.
    /// </summary>
    internal static unsafe partial class Module1
    {
        public static int axms()
        {
            return 6;
        }

        public static int axmt()
        {
            return 2;
        }

        public static int axmu()
        {
            return 0;
        }

        public static int axmv()
        {
            return 239;
        }

        public static bool axmx()
        {
            return Environment.Is64BitProcess;
        }

        /// <summary>
        /// True when a custom authentication plugin, a file named MF*Authentication.dll, is in the
        /// Plugins folder.
        /// </summary>
        public static bool aiop()
        {
            string folder = Utility.DocumentsPath + "Plugins";
            return Directory.Exists(folder) && Directory.GetFiles(folder, "MF*Authentication.dll").Length > 0;
        }
    }
}
