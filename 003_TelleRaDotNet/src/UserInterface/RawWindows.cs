using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TelleRa.DotNet
{
    /// <summary>
    /// The few user32 calls and GDI text helpers the controls use. Where the runtime has no such
    /// user32 entry point (Mono outside Windows) the managed equivalent answers.
    /// </summary>
    public static class RawWindows
    {
        public const int WM_SETREDRAW = 0x000B;
        public const int EM_SETCUEBANNER = 0x1501;
        public const int CB_SHOWDROPDOWN = 0x014F;

        /// <summary>
        /// Sequential layout keeps the four ints in the order user32 expects for RECT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int Left, int Top, int Right, int Bottom)
            {
                left = Left;
                top = Top;
                right = Right;
                bottom = Bottom;
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The string is marshalled as text for messages such as EM_SETCUEBANNER.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, int wParam, string lParam);

        [DllImport("user32.dll", EntryPoint = "GetKeyState")]
        private static extern short NativeGetKeyState(int nVirtKey);

        [DllImport("user32.dll", EntryPoint = "DrawFocusRect")]
        private static extern bool NativeDrawFocusRect(IntPtr hDC, ref RECT lprc);

        /// <summary>
        /// Below zero while the key is down.
        /// </summary>
        public static short GetKeyState(int VirtualKey)
        {
            try
            {
                return NativeGetKeyState(VirtualKey);
            }
            catch (EntryPointNotFoundException)
            {
                Keys modifiers = Control.ModifierKeys;
                MouseButtons buttons = Control.MouseButtons;
                bool down = false;
                switch (VirtualKey)
                {
                    // Codes 16, 17 and 18 are Shift, Ctrl and Alt, and 1, 2 and 4 are the left,
                    // right and middle mouse buttons, as the cases show; any other key reports up.
                    case 16: down = (modifiers & Keys.Shift) == Keys.Shift; break;
                    case 17: down = (modifiers & Keys.Control) == Keys.Control; break;
                    case 18: down = (modifiers & Keys.Alt) == Keys.Alt; break;
                    case 1: down = (buttons & MouseButtons.Left) == MouseButtons.Left; break;
                    case 2: down = (buttons & MouseButtons.Right) == MouseButtons.Right; break;
                    case 4: down = (buttons & MouseButtons.Middle) == MouseButtons.Middle; break;
                }
                // -128 sets the sign bit, so callers testing below zero see the key as down; the
                // toggle bit is never set.
                return (short)(down ? -128 : 0);
            }
        }

        public static void DrawFocusRect(IntPtr hDC, ref RECT Rect)
        {
            try
            {
                NativeDrawFocusRect(hDC, ref Rect);
            }
            catch (EntryPointNotFoundException)
            {
                // Draws through a Graphics created on the same device context.
                using (Graphics g = Graphics.FromHdc(hDC))
                {
                    ControlPaint.DrawFocusRectangle(g, Rectangle.FromLTRB(Rect.left, Rect.top, Rect.right, Rect.bottom));
                }
            }
        }

        /// <summary>
        /// Draws one line of text the way an edit box does. Length -1 draws the whole string.
        /// </summary>
        public static void DrawText(Graphics Graphics, string Text, Font Font, Color ForeColor, Color BackColor, Rectangle Bounds, int Length)
        {
            // Length -1, or any length beyond the text, draws the whole string.
            if (Length >= 0 && Length < Text.Length)
                Text = Text.Substring(0, Length);
            // NoPrefix shows "&" literally, and EndEllipsis cuts text that overflows Bounds with
            // "...".
            TextRenderer.DrawText(Graphics, Text, Font, Bounds, ForeColor, BackColor,
                TextFormatFlags.TextBoxControl | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
        }

        /// <summary>
        /// The size of Text wrapped to the width of Bounds.
        /// </summary>
        public static Size MeasureTextHeight(Graphics Graphics, Font Font, string Text, Rectangle Bounds)
        {
            // Width is fixed to Bounds and height is unlimited, so the returned height grows with
            // the number of wrapped lines.
            return TextRenderer.MeasureText(Graphics, Text, Font, new Size(Bounds.Width, int.MaxValue), TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix);
        }
    }
}
