using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.InteropServices;


namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Functionality is added over the normal RichTextBox.
    /// </summary>
    public class RichTextBox5 : RichTextBox
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Use the RichEdit 5.0 window class when msftedit.dll can be loaded; runtimes
                // without kernel32's LoadLibrary (Mono) keep the standard class.
                try
                {
                if (LoadLibrary("msftedit.dll") != IntPtr.Zero)
                {
                    cp.ClassName = "RICHEDIT50W";
                }
                }
                catch (EntryPointNotFoundException)
                {
                }
                catch (DllNotFoundException)
                {
                }
                return cp;
            }
        }
    }
}
