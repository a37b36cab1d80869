using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.Controls
{
	/// <summary>
	/// This is an extended version of NumericUpDown that provides some improved control functionality such as 
	/// better border drawing control. 
	/// </summary>
	public class MFNumericUpDown : System.Windows.Forms.NumericUpDown
	{
		private Color borderColor = System.Drawing.SystemColors.ControlDark;
		private bool systemBorder = false;
		private bool showFocus = false;
		/// <summary>
		/// Taken as the width of the spin buttons when sizing the inner frame.
		/// </summary>
		private int buttonWidth = SystemInformation.HorizontalScrollBarArrowWidth;

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="MFNumericUpDown"></see> class. 
		/// </summary>
		public MFNumericUpDown()
		{
		}

		#endregion
		
		/// <summary>
		/// The border color of the combo box.  If ControlDark system color, the default system coloring is left in place.
		/// </summary>
		[Browsable(true), Description("The border color of the combo box.  If ControlDark system color, the default system coloring is left in place."), DefaultValue(typeof(Color), "ControlDark")]
		public Color BorderColor 
		{
			get
			{
				return borderColor;
			}
			set
			{
				if (borderColor != value)
				{
					borderColor = value;
					this.Invalidate();
				}
			}
		}

		#region ShowFocus
		/// <summary>
		/// If true, the standard focus border is drawn inside the combo when the control has focus or is disabled.  If false, the ugly focus border isn't drawn.
		/// </summary>
		[Browsable(true), Description("If true, the standard focus border is drawn inside the combo when the control has focus or is disabled.  If false, the ugly focus border isn't drawn."), DefaultValue(false)]
		public bool ShowFocus
		{
			get
			{
				return this.showFocus;
			}
			set
			{
				this.showFocus = value;
				if (showFocus)
				{
					this.Invalidate();
				}
			}
		}
		#endregion

		#region SystemBorder

		/// <summary>
		/// If true, the system borders aren't drawn over.  If false, the border areas are drawn over using the border color and show focus settings.
		/// </summary>
		[Browsable(true), Description("If true, the system borders aren't drawn over.  If false, the border areas are drawn over using the border color and show focus settings."), DefaultValue(false)]
		public bool UseSystemBorder 
		{
			get
			{
				return this.systemBorder;
			}
			set
			{
				if (systemBorder != value)
				{
					systemBorder = value;
					this.Invalidate();
				}
			}
		}
		#endregion


		#region Overrides

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			
			// WM_PAINT = 0x000F
			if (m.Msg == 0x0F && !this.systemBorder)
			{
				using (Graphics g = Graphics.FromHwnd(this.Handle))
				{
					// Get rid of the 3D border.
					if (!this.systemBorder)
					{
						using (Pen p = new Pen(borderColor, 1))
						{
							g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
						}

						// A disabled control gets the disabled back color so the inner frame
						// blends with the disabled fill.
						Color c = (Enabled ? BackColor : UI.GetDisabledControlBackColor(BackColor));
						if (this.showFocus && this.ContainsFocus)
						{
							c = borderColor;
						}
						using (Pen p = new Pen(c, 2))
						{
							// A 2-pixel frame inset by 2 covers the inner 3D edge of the text
							// area; the button width is left out so the spin buttons are not
							// painted over.
							g.DrawRectangle(p, 2, 2, Width - this.buttonWidth - 4, Height - 4);						
						}
					}																
				}
			}
		}
		#endregion

	}
}
