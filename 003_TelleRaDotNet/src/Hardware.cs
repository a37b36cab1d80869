/*
 * Collects machine facts for the application and changes a few system settings. Disk, memory and
 * battery figures come from kernel32 calls, OEM details come from a WMI query, and kiosk mode and
 * the clock are set directly. Every member is static and keeps no state, so calls can be made in
 * any order. Only GetProgramMemory falls back to /proc/meminfo when kernel32 cannot be loaded.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Management;

namespace TelleRa.DotNet
{
    public class Hardware
    {
        [DllImport("kernel32")]
        static extern bool GetSystemPowerStatus(out SystemPowerStatus sps);

        [DllImport("kernel32")]
        static extern int GetDiskFreeSpaceEx(string lpDirectoryName,
                               out ulong lpFreeBytesAvailable,
                               out ulong lpTotalNumberOfBytes,
                               out ulong lpTotalNumberOfFreeBytes);

        [DllImport("kernel32")]
        static extern void GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        [DllImport("kernel32", SetLastError = true)]
        private static extern void SetSystemTime(ref SYSTEMTIME lpSystemTime);

        /// <summary>
        /// Field order and widths follow the Win32 MEMORYSTATUSEX layout, because
        /// GlobalMemoryStatusEx writes into it by position.
        /// </summary>
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public long ullTotalPhys;
            public long ullAvailPhys;
            public long ullTotalPageFile;
            public long ullAvailPageFile;
            public long ullTotalVirtual;
            public long ullAvailVirtual;
            public long ullAvailExtendedVirtual;
        }


        //also see: http://stackoverflow.com/questions/4153410/how-can-i-change-windows-date-and-time-in-c
        private struct SYSTEMTIME
        {
            /// <summary>
            /// Fields are in the Win32 SYSTEMTIME order; the kernel32 SetSystemTime call reads them
            /// as UTC.
            /// </summary>
            public ushort Year;
            public ushort Month;
            public ushort DayOfWeek;
            public ushort Day;
            public ushort Hour;
            public ushort Minute;
            public ushort Second;
            public ushort MilliSecond;
        };

        public static void GetDiskSpaceInfo(string CurrentDirectory, out long TotalDiskSpace, out long FreeDiskSpace)
        {
            ulong a, b, freeBytes;
            // The first out value, the free bytes available to the calling user, is discarded. The
            // free figure reported is the volume's total free bytes, and both ulong results are
            // cast to long.
            GetDiskFreeSpaceEx(CurrentDirectory, out a, out b, out freeBytes);

            TotalDiskSpace = (long)b;
            FreeDiskSpace = (long)freeBytes;
        }


        internal struct SystemPowerStatus
        {
            public _ACLineStatus ACLineStatus;
            public _BatteryFlag BatteryFlag;
            public byte BatteryLifePercent;
            public byte Reserved1;
            public uint BatteryLifeTime;
            public uint BatteryFullLifeTime;
        };

        public enum _ACLineStatus : byte
        {
            Offline = 0, Online = 1, Unknown = 255
        }

        public enum _BatteryFlag : byte
        {
            High = 1, Low = 2, Critical = 4, Charging = 8, NoSystemBattery = 128, Unknown = 255
        }

        public static int CurrentBatteryPowerPercent
        {
            get
            {
                SystemPowerStatus ps = new SystemPowerStatus();
                GetSystemPowerStatus(out ps);
                // BatteryFlag is a bit set, but this compares the whole byte to 128, so it reports
                // 100 percent only when no other bit is set. Otherwise the raw BatteryLifePercent
                // byte is returned.
                if (ps.BatteryFlag == _BatteryFlag.NoSystemBattery) return 100;
                return (int)ps.BatteryLifePercent;
            }
        }


        public static string Get64BitIdentity()
        {
            bool is64BitProcess = Environment.Is64BitProcess;
            bool is64bitOS = Environment.Is64BitOperatingSystem;

            // There are three outcomes: a 64-bit process on a 64-bit OS, a 32-bit process on a
            // 64-bit OS, and any process on a 32-bit OS.
            if (is64bitOS && (is64BitProcess)) return "64-bit";
            else if (is64bitOS && (!is64BitProcess)) return("32-bit (emulated on 64-bit)");
            else return ("32-bit");

        }


        public static void GetProgramMemory(ref long FreeMemory, ref long TotalMemory)
        {
            MEMORYSTATUSEX v = new MEMORYSTATUSEX();
            // GlobalMemoryStatusEx needs dwLength set to the unmanaged struct size before the
            // call, and Marshal.SizeOf gives that size.
            v.dwLength = (uint)Marshal.SizeOf(v);
            try
            {
                GlobalMemoryStatusEx(ref v);
            }
            catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
            {
                // No kernel32 (Mono on Linux): the figures come from /proc/meminfo.
                v.ullTotalPhys = ReadMemInfo("MemTotal:");
                v.ullAvailPhys = ReadMemInfo("MemAvailable:");
            }

            // Both values are in bytes. On the fallback path, a missing meminfo line leaves its
            // figure at 0.
            FreeMemory = v.ullAvailPhys;
            TotalMemory = v.ullTotalPhys;

        }

        private static long ReadMemInfo(string Name)
        {
            // A line such as "MemTotal:   2048 kB" trims to "2048 kB" after the name. Its first
            // token, 2048, is parsed and multiplied by 1024, which gives 2097152 bytes. If no line
            // starts with Name, the result is 0.
            foreach (string line in System.IO.File.ReadAllLines("/proc/meminfo"))
                if (line.StartsWith(Name))
                    return long.Parse(line.Substring(Name.Length).Trim().Split(' ')[0]) * 1024;
            return 0;
        }

        public static void GetVirtualMemory(ref long FreeVirtualMemory, ref long TotalVirtualMemory)
        {
            MEMORYSTATUSEX v = new MEMORYSTATUSEX();
            v.dwLength = (uint)Marshal.SizeOf(v);
            // Reports the process's virtual address space, not physical memory. There is no /proc
            // fallback here, so a failed kernel32 load reaches the caller.
            GlobalMemoryStatusEx(ref v);

            FreeVirtualMemory = v.ullAvailVirtual;
            TotalVirtualMemory = v.ullTotalVirtual;
        }


        public static void SetKioskMode(bool KioskMode, Form MainForm)
        {
            if (KioskMode)
            {
                MainForm.TopMost = true;
                MainForm.FormBorderStyle = FormBorderStyle.None;
                MainForm.WindowState = FormWindowState.Maximized;
            }
            else
            {
                // Leaving kiosk mode returns early when the form is already not topmost and
                // sizable, so its current window state is not reset to Normal on every call.
                if ((MainForm.TopMost == false) && (MainForm.FormBorderStyle == FormBorderStyle.Sizable)) return;

                MainForm.TopMost = false;
                MainForm.FormBorderStyle = FormBorderStyle.Sizable;
                MainForm.WindowState = FormWindowState.Normal;
            }
        }

        public static string DeviceName
        {
            get
            {
                return(SystemInformation.ComputerName);
            }
            
        }


        public static string GetDeviceOemInfo()
        {
            try
            {
                // The loop returns on the first row, so only one Win32_ComputerSystem instance is
                // used, formatted as "manufacturer, model". No rows, or any exception including a
                // null property, gives "Unknown".
                ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT manufacturer, model " + " FROM Win32_ComputerSystem");

                ManagementObjectCollection moc = mos.Get();

                foreach (ManagementObject mo in moc)
                {
                    string mfg = mo["manufacturer"].ToString().Trim();
                    mfg += ", " + mo["model"].ToString().Trim();
                    return mfg;
                }
            }
            catch
            {

            }

            return("Unknown");

        }


        public static void SetSystemTime(DateTime setTime)
        {
            // The kernel32 call takes UTC, so the value is converted first; a value already of
            // kind Utc passes through unchanged.
            DateTime newTime = setTime.ToUniversalTime();

            SYSTEMTIME st = new SYSTEMTIME();

            st.Year = (ushort)newTime.Year;
            st.Month = (ushort)newTime.Month;
            st.DayOfWeek = (ushort)newTime.DayOfWeek;
            st.Day = (ushort)newTime.Day;
            st.Hour = (ushort)newTime.Hour;
            st.Minute = (ushort)newTime.Minute;
            st.Second = (ushort)newTime.Second;
            st.MilliSecond = (ushort)newTime.Millisecond;
            SetSystemTime(ref st);
        }




    }
}
