// Stand-in for winmm.dll's mciSendString (MCI audio playback), which only Windows has. On Windows
// the call goes to winmm itself. Elsewhere the stand-in keeps the devices opened under an alias
// and "plays" them silently: a WAV file for the length its header gives, any other file at once.
// When the play command asks for notify, MM_MCINOTIFY (MCI_NOTIFY_SUCCESSFUL) reaches the
// callback window at the end, as winmm does. Only the commands WinSoundPlayer sends are known:
// open "file" alias A, play A [notify], stop A, close A.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace TelleRa.Stubs
{
    public static class Winmm
    {
        const int MM_MCINOTIFY = 0x03B9;
        const int MCI_NOTIFY_SUCCESSFUL = 1;
        const int MCIERR_INVALID_DEVICE_NAME = 263;
        const int MCIERR_UNRECOGNIZED_COMMAND = 261;
        const int MCIERR_FILE_NOT_FOUND = 275;

        [DllImport("winmm.dll", EntryPoint = "mciSendString")]
        static extern int WinmmSendString(string strCommand, StringBuilder strReturn, Int32 iReturnLength, IntPtr oCallback);

        // Alias -> file opened under it; the timer of a device that is playing.
        static Dictionary<string, string> devices = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        static Dictionary<string, System.Threading.Timer> playing = new Dictionary<string, System.Threading.Timer>(StringComparer.OrdinalIgnoreCase);

        public static long mciSendString(string strCommand, StringBuilder strReturn, Int32 iReturnLength, IntPtr oCallback)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                return WinmmSendString(strCommand, strReturn, iReturnLength, oCallback);

            lock (devices)
            {
                string command = strCommand.Trim();
                if (command.StartsWith("open ", StringComparison.OrdinalIgnoreCase))
                {
                    int start = command.IndexOf('"'), end = command.IndexOf('"', start + 1);
                    int alias = command.IndexOf(" alias ", StringComparison.OrdinalIgnoreCase);
                    if (start < 0 || end < 0 || alias < 0) return MCIERR_UNRECOGNIZED_COMMAND;
                    string file = command.Substring(start + 1, end - start - 1);
                    if (!File.Exists(file)) return MCIERR_FILE_NOT_FOUND;
                    devices[command.Substring(alias + 7).Trim()] = file;
                    return 0;
                }

                string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2) return MCIERR_UNRECOGNIZED_COMMAND;
                string name = words[1];
                if (!devices.ContainsKey(name)) return MCIERR_INVALID_DEVICE_NAME;

                switch (words[0].ToLowerInvariant())
                {
                    case "play":
                        StopPlaying(name);
                        bool notify = words.Length > 2 && words[2].Equals("notify", StringComparison.OrdinalIgnoreCase);
                        IntPtr window = notify ? oCallback : IntPtr.Zero;
                        playing[name] = new System.Threading.Timer(delegate { Finished(name, window); }, null, WavLength(devices[name]), System.Threading.Timeout.Infinite);
                        return 0;
                    case "stop":
                        StopPlaying(name);
                        return 0;
                    case "close":
                        StopPlaying(name);
                        devices.Remove(name);
                        return 0;
                }
                return MCIERR_UNRECOGNIZED_COMMAND;
            }
        }

        static void StopPlaying(string Name)
        {
            System.Threading.Timer timer;
            if (playing.TryGetValue(Name, out timer))
            {
                timer.Dispose();
                playing.Remove(Name);
            }
        }

        // Playback has ended: the device stops, and the window that asked for notify is told on its own thread.
        static void Finished(string Name, IntPtr Window)
        {
            lock (devices)
            {
                if (!playing.ContainsKey(Name)) return;
                StopPlaying(Name);
            }

            Control target = Window == IntPtr.Zero ? null : Control.FromHandle(Window);
            if (target == null || target.IsDisposed) return;

            MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            target.BeginInvoke(new MethodInvoker(delegate
            {
                if (!target.IsDisposed)
                    wndProc.Invoke(target, new object[] { Message.Create(Window, MM_MCINOTIFY, (IntPtr)MCI_NOTIFY_SUCCESSFUL, IntPtr.Zero) });
            }));
        }

        // The play time in milliseconds of a PCM WAV file from its header; 0 for anything else.
        static int WavLength(string FileName)
        {
            try
            {
                using (BinaryReader r = new BinaryReader(File.OpenRead(FileName)))
                {
                    if (new string(r.ReadChars(4)) != "RIFF") return 0;
                    r.ReadInt32();
                    if (new string(r.ReadChars(4)) != "WAVE") return 0;

                    int byteRate = 0;
                    while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
                    {
                        string chunk = new string(r.ReadChars(4));
                        int size = r.ReadInt32();
                        if (chunk == "fmt ")
                        {
                            r.ReadBytes(8);
                            byteRate = r.ReadInt32();
                            r.ReadBytes(size - 12);
                        }
                        else if (chunk == "data")
                            return byteRate > 0 ? (int)(size * 1000L / byteRate) : 0;
                        else
                            r.ReadBytes(size);
                    }
                }
            }
            catch (IOException)
            {
            }
            return 0;
        }
    }
}
