/*
 * Routes help requests either to an in-process help window or to a second copy of the running
 * executable started in help-only mode. InitializeHelp stores the connection, creates the shared
 * help form and captures the license key and user login that external launches need, so it must
 * run before ShowHelp or ShowURL. In external mode the first request starts the process with
 * topic, caller window handle and saved placement on its command line; later requests reach the
 * running process as WM_COPY_DATA messages. The external window's placement is kept in per-user
 * application settings.
 */
using TelleRa.DotNet;
using TelleRa.DotNet.BackwardCompatibility;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Serialization;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Process = System.Diagnostics.Process;

namespace TelleRa.Help
{
    public class MFHelp
    {
        /// <summary>
        /// Shared help form; besides showing topics in-process, its window handle is passed to the
        /// external process as the callback target.
        /// </summary>
        private static frmHelp help;
        private static DBConnection connection;
        /// <summary>
        /// Running external help process; reused while it has not exited, otherwise replaced by a
        /// fresh launch.
        /// </summary>
        private static Process externalHelpProcess = null;
        private static string customerKey = null;
        private static string userLogin = null;
        private static bool externalHelp = true;

        /// <summary>
        /// Last topic sent externally, kept so the topic can be reopened after switching modes.
        /// </summary>
        private static string lastExternalHelpID;

        /// <summary>
        /// A null connection leaves the license key unset, so any later external launch throws.
        /// </summary>
        public static void InitializeHelp(DBConnection Connection)
        {
            connection = Connection;
            help = new frmHelp(Connection);
            if (Connection != null)
            {
                customerKey = Connection.LicenseInfo.LicenseKey;
                userLogin = Connection.UserLogin;
            }
        }
        public static void ShowHelp(string HelpID, Form ParentForm)
        {
            if (help == null)
                throw new Exception("Help has not been initialized yet.");
            // External mode bypasses the form entirely, including the modal handling below.
            if (externalHelp)
            {
                ShowHelpExternally(HelpID);
                return;
            }
            if (ParentForm != null && ParentForm.Modal && !help.Enabled)
            {
                // On Mono a modal screen disables the help window shown before it, which then can
                // be neither shown modally nor closed; the modal screen gets a new one.
                help.Dispose();
                help = new frmHelp(connection);
            }
            help.ShowHelp(HelpID);
            // A form that is already visible cannot be shown as a modal dialog, so it is hidden
            // before ShowDialog.
            if (ParentForm != null && ParentForm.Modal)
            {
                if (help.Visible)
                    help.Visible = false;
                help.ShowDialog(ParentForm);
            }
            else
            {
                help.Visible = true;
                // Non-modal callers only restore the window when it was minimized; otherwise it
                // keeps its state.
                if (help.WindowState != FormWindowState.Minimized)
                    return;
                help.WindowState = FormWindowState.Normal;
            }
        }

        public static bool ExternalHelp
        {
            get
            {
                return externalHelp;
            }
            set
            {
                // Setting the current value again does nothing, so the shown help is not
                // disturbed.
                if (externalHelp == value)
                    return;
                // Whichever kind of help is showing is hidden before the mode flips.
                HideHelp();
                externalHelp = value;
                if (externalHelp)
                    return;
                if (!help.Visible)
                    return;
                ShowHelp(lastExternalHelpID, null);
            }
        }

        /// <summary>
        /// The "{URL:}" prefix tells the form to load the address instead of a topic; unlike
        /// ShowHelp this always uses the in-process form, whatever the external setting.
        /// </summary>
        public static void ShowURL(string URL, Form ParentForm)
        {
            if (help == null)
                throw new Exception("Help has not been initialized yet.");
            help.ShowHelp("{URL:}" + URL);
            if (ParentForm != null && ParentForm.Modal)
            {
                if (help.Visible)
                    help.Visible = false;
                help.ShowDialog(ParentForm);
            }
            else
            {
                help.Visible = true;
                if (help.WindowState != FormWindowState.Minimized)
                    return;
                help.WindowState = FormWindowState.Normal;
            }
        }
        public static void HideHelp()
        {
            if (help != null)
                help.Visible = false;
            // The external window is only closed when external mode is on and its process is still
            // alive.
            if (!externalHelp || externalHelpProcess == null || externalHelpProcess.HasExited)
                return;
            externalHelpProcess.CloseMainWindow();
            // Dropping the reference makes the next external request start a new process.
            externalHelpProcess = null;
        }
        /// <summary>
        /// Address of the help web site, from the HelpSiteURL application setting; by default
        /// this machine.
        /// </summary>
        public static string HelpSiteURL
        {
            get
            {
                return Utility.AppSettings.GetSetting<string>("HelpSiteURL", "http://127.0.0.1");
            }
        }

        public static string CurrentHelpVersion
        {
            get
            {
                // For example major 5 and minor 2 give "5.2".
                return Utility.SoftwareVersionMajor.ToString() + "." + Utility.SoftwareVersionMinor.ToString();
            }
        }

        private static void ShowHelpExternally(string HelpID)
        {
            if (customerKey == null || customerKey.Length == 0)
                throw new Exception("Cannot launch help externally- help is not initialized.");
            // An empty or null topic opens the table of contents.
            if (HelpID == null || HelpID.Length == 0)
                HelpID = "DESKTOP_TOC";
            lastExternalHelpID = HelpID;
            // The external help runs the same executable as the caller.
            string FileName = Process.GetCurrentProcess().MainModule.FileName;
            string externalHelpFormSettings = GetExternalHelpFormSettings();
            // The login falls back to UNKNOWN, and LASTPOSITIONINFO is added only when a complete
            // saved placement exists.
            string Arguments = "HELPONLY HELPID=" + HelpID + " CUSTOMERKEY=" + OldMFEncryption.Encrypt(customerKey) + " HELPUSERLOGIN=" + (userLogin == null || userLogin.Length == 0 ? "UNKNOWN" : userLogin) + " HELPCALLBACKHWND=" + help.Handle.ToString() + (externalHelpFormSettings != null && externalHelpFormSettings.Length > 0 ? " LASTPOSITIONINFO=" + externalHelpFormSettings : "");
            if (externalHelpProcess == null || externalHelpProcess.HasExited)
            {
                // Removing the last 10 characters strips "vshost.exe", e.g. "App.vshost.exe"
                // becomes "App." plus "exe", giving "App.exe".
                if (FileName.EndsWith(".vshost.exe"))
                    FileName = FileName.Substring(0, FileName.Length - 10) + "exe";
                try
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(FileName, Arguments);
                    MFHelp.externalHelpProcess = Process.Start(startInfo);
                }
                catch (Exception ex)
                {
                    MFHelp.externalHelpProcess = null;
                    // The launch failure is rethrown with the path and a hint to turn off
                    // separate-process help.
                    throw new Exception("Unable to launch help externally via \"" + FileName + "\" due to error: " + ex.Message + "\r\n\r\nIf the problem persists, turn off the \"Launch help as a separate process\" option in My Preferences.");
                }
            }
            else
                SendHelpMessage(HelpID, MFHelp.externalHelpProcess.MainWindowHandle);
        }
        /// <summary>
        /// Copies the message as an ANSI string into unmanaged memory and sends it with a pointer
        /// to a COPYDATASTRUCT; both buffers are freed as soon as the send call returns.
        /// </summary>
        public static void SendHelpMessage(string Message, IntPtr Target)
        {
            COPYDATASTRUCT cdata = new COPYDATASTRUCT();
            // The struct's own size is placed in dwData, and cbData holds the message length in
            // characters.
            cdata.dwData = (IntPtr)Marshal.SizeOf(cdata);
            cdata.cbData = (IntPtr)Message.Length;
            cdata.lpData = Marshal.StringToHGlobalAnsi(Message);
            IntPtr cpyDataPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(cdata));
            Marshal.StructureToPtr(cdata, cpyDataPtr, true);
            RawWindows.SendMessage(Target, frmHelp.WM_COPY_DATA, IntPtr.Zero, cpyDataPtr);
            Marshal.FreeHGlobal(cdata.lpData);
            Marshal.FreeCoTaskMem(cpyDataPtr);

        }

        /// <summary>
        /// Parses a colon-separated message whose fields 2 to 6 are left, top, width, height and
        /// window state, e.g. "a:b:10:20:800:600:0" stores left 10, top 20, width 800, height 600,
        /// state 0.
        /// </summary>
        public static void SaveExternalHelpFormSettings(string HelpID)
        {
            try
            {
                string[] strArray = HelpID.Split(":".ToCharArray());
                // Nothing is saved unless an external process is running; any parse or settings
                // error is swallowed.
                if (MFHelp.externalHelpProcess == null || MFHelp.externalHelpProcess.HasExited)
                    return;
                // Settings are per user, stored under "Settings_" plus the login.
                SettingsCollection settingsCollection = Utility.AppSettings.GetSetting<SettingsCollection>("Settings_" + MFHelp.userLogin, new SettingsCollection());
                string key = "frmHelpEXTERNALPROCESS";
                settingsCollection.SetSetting(key + "_Left", Convert.ToInt32(strArray[2]));
                settingsCollection.SetSetting(key + "_Top", Convert.ToInt32(strArray[3]));
                settingsCollection.SetSetting(key + "_Width", Convert.ToInt32(strArray[4]));
                settingsCollection.SetSetting(key + "_Height", Convert.ToInt32(strArray[5]));
                settingsCollection.SetSetting(key + "_State", Convert.ToInt32(strArray[6]));
                Utility.AppSettings.SetSetting("Settings_" + MFHelp.userLogin, settingsCollection);
                Utility.SaveAppSettings(false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds the LASTPOSITIONINFO value from the saved placement; missing keys stay at -1.
        /// </summary>
        public static string GetExternalHelpFormSettings()
        {
            try
            {
                SettingsCollection settingsCollection = Utility.AppSettings.GetSetting<SettingsCollection>("Settings_" + MFHelp.userLogin, new SettingsCollection());
                string key = "frmHelpEXTERNALPROCESS";
                int left = -1;
                int top = -1;
                int width = -1;
                int height = -1;
                FormWindowState formWindowState = FormWindowState.Normal;
                if (settingsCollection.HasSetting(key + "_Left"))
                    left = settingsCollection.GetSetting<int>(key + "_Left", left);
                if (settingsCollection.HasSetting(key + "_Top"))
                    top = settingsCollection.GetSetting<int>(key + "_Top", top);
                if (settingsCollection.HasSetting(key + "_Width"))
                    width = settingsCollection.GetSetting<int>(key + "_Width", width);
                if (settingsCollection.HasSetting(key + "_Height"))
                    height = settingsCollection.GetSetting<int>(key + "_Height", height);
                if (settingsCollection.HasSetting(key + "_State"))
                    formWindowState = (FormWindowState)settingsCollection.GetSetting<int>(key + "_State", (int)formWindowState);
                // Any missing or negative coordinate yields an empty string, so no position is
                // passed on launch.
                if (left < 0 || top < 0 || (width < 0 || height < 0))
                    return "";
                // For example left 10, top 20, width 800, height 600 and Maximized give
                // "10:20:800:600:2".
                return left.ToString() + ":" + top.ToString() + ":" + width.ToString() + ":" + height.ToString() + ":" + Convert.ToInt32(formWindowState).ToString();
            }
            catch
            {
            }
            return "";
        }
    }
}
