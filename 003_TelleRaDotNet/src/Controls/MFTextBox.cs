using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// A text box whose border can be drawn flat in BorderColor instead of the system's 3D edge.
	/// </summary>
	public class MFTextBox : TextBox
	{
		#region Native methods

		const int WM_NCPAINT = 0x0085;
		const uint SWP_NOSIZE = 0x0001;
		const uint SWP_NOMOVE = 0x0002;
		const uint SWP_NOZORDER = 0x0004;
		const uint SWP_NOACTIVATE = 0x0010;
		const uint SWP_FRAMECHANGED = 0x0020;

		[DllImport("user32.dll")]
		static extern IntPtr GetWindowDC(IntPtr hWnd);
		[DllImport("user32.dll")]
		static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
		[DllImport("user32.dll", ExactSpelling = true)]
		static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

		#endregion

		/// <summary>
		/// False where the runtime cannot paint the window frame; the plain single border stays then.
		/// </summary>
		static bool framePaintAvailable = true;

		private bool systemBorder = true;
		private Color borderColor = SystemColors.ControlDark;

		/// <summary>
		/// If true the system border is used; if false a one pixel border in BorderColor.
		/// </summary>
		[Browsable(true), DefaultValue(true)]
		public bool SystemBorder
		{
			get { return systemBorder; }
			set
			{
				if (systemBorder != value)
				{
					systemBorder = value;
					BorderStyle = (systemBorder ? BorderStyle.Fixed3D : BorderStyle.FixedSingle);
					InvalidateFrame(this);
				}
			}
		}

		[Browsable(true), DefaultValue(typeof(Color), "ControlDark")]
		public Color BorderColor
		{
			get { return borderColor; }
			set
			{
				if (borderColor != value)
				{
					borderColor = value;
					InvalidateFrame(this);
				}
			}
		}

		/// <summary>
		/// Makes the window redraw its frame (the non-client border).
		/// </summary>
		public static void InvalidateFrame(Control Control)
		{
			if (Control == null || !Control.IsHandleCreated)
				return;
			SetWindowPos(Control.Handle, IntPtr.Zero, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER | SWP_NOACTIVATE | SWP_FRAMECHANGED);
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);

			if (m.Msg == WM_NCPAINT && !systemBorder && framePaintAvailable)
			{
				IntPtr hdc;
				try
				{
					hdc = GetWindowDC(Handle);
				}
				catch (EntryPointNotFoundException)
				{
					framePaintAvailable = false;
					return;
				}
				if (hdc == IntPtr.Zero)
					return;
				try
				{
					using (Graphics g = Graphics.FromHdc(hdc))
					{
						g.DrawRectangle(GraphicCache.GetPen(borderColor), 0, 0, Width - 1, Height - 1);
					}
				}
				finally
				{
					ReleaseDC(Handle, hdc);
				}
			}
		}
	}
}
