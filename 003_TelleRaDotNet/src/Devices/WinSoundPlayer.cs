using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using TelleRa.DotNet.AppRuntime;
using TelleRa.AppRuntime;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet;
using TelleRa.DeviceManager;
using System.Threading;

namespace TelleRa.DotNet.Devices
{    
    /// <summary>
    /// Hidden form whose window handle receives MCI notifications. Only one sound is played at a
    /// time, under the MFmedia alias.
    /// </summary>
    internal class WinSoundPlayer : Form
    {
        // The 'Callback' message from windows - also, other messages are possible that
        // we could make use of

        const int MM_MCINOTIFY = 0x03B9;
        string currentFileName;


        // winmm through its stand-in (stubs/Winmm.cs), which calls winmm itself on Windows.
        static long mciSendString(string strCommand, StringBuilder strReturn,

        Int32 iReturnLength, IntPtr oCallback) { return TelleRa.Stubs.Winmm.mciSendString(strCommand, strReturn, iReturnLength, oCallback); }

        internal void PlaySound(ResultBlobValue SoundData, bool Interactive)
        {
            // Every request, even one that is rejected below, first stops and removes the previous
            // sound.
            Stop();
            // Null or empty data, or an extension other than WAV or MP3 in any case, is ignored.
            if ((SoundData == null) || (SoundData.Length == 0) || ((SoundData.Extension.ToUpper() != "WAV") && (SoundData.Extension.ToUpper() != "MP3")))
                return;
            // A fixed name means each sound normally replaces the last one. For example, extension "Mp3"
            // gives tmpAudio.mp3. If that file is still locked, a unique name is used instead.
            string FileName = Utility.DocumentsPath + "tmpAudio." + SoundData.Extension.ToLower();

            // Write the sound to a temp file

            if (File.Exists(FileName))
            {
                try
                {
                    File.Delete(FileName);
                }
                catch (IOException)
                {
                    FileName = Utility.DocumentsPath + "tmpAudio" + Guid.NewGuid().ToString("N") + "." + SoundData.Extension.ToLower();
                }
            }

            FileStream fs = null;
            try
            {
                fs = new FileStream(FileName, FileMode.Create, FileAccess.Write);
                byte[] Bytes = SoundData.GetData();
                fs.Write(Bytes, 0, Bytes.Length);
            }
            finally
            {
                if (fs != null) fs.Close();
            }

            if (Interactive)
            {
                // Shell execute, but there is no way to monitor when the program
                // is finished.  Do not delete the file in this case either - just
                // allow it to be overwritten the next time it is needed
                Utility.OpenDocument(FileName, null);
            }
            else
            {
                // Play the file in the background using MCI - and monitor for play complete
                // in Wndproc below
                mciSendString("open \"" + FileName + "\" alias MFmedia", null, 0, IntPtr.Zero);
                // This is set before play because WndProc ignores notifications while it is null.
                currentFileName = FileName;
                // With notify and this handle, MCI posts MM_MCINOTIFY to this form when playback
                // ends or is interrupted.
                mciSendString("play MFmedia notify", null, 0, this.Handle);
            }
        }

        internal void Stop()
        {
            if (currentFileName != null)
            {
                mciSendString("stop MFMedia", null, 0, IntPtr.Zero);
                mciSendString("close MFMedia", null, 0, IntPtr.Zero);

                if (File.Exists(currentFileName))
                    File.Delete(currentFileName);

                // Pumps messages for at most 2 seconds (20 x 100 ms), and stops early once WndProc
                // clears the name.
                int i = 0;
                while ((currentFileName != null) && (i < 20))
                {
                    Application.DoEvents();
                    i++;
                    Thread.Sleep(100);
                    
                }

                currentFileName = null;
                
            }
        }

        protected override void WndProc(ref Message m)
        {
            if ((m.Msg == MM_MCINOTIFY) && (currentFileName != null))
            {

                // Cleanup errors are swallowed so the message still reaches base.WndProc.
                try
                {
                    mciSendString("close MFMedia", null, 0, IntPtr.Zero);   
                    if (File.Exists(currentFileName))
                        File.Delete(currentFileName);
                }
                catch { }
                currentFileName = null;

                if (this.Visible)
                    Close();
            }
            

            base.WndProc(ref m);
        }
    }
}
