using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using TelleRa;
using TelleRa.DotNet;
using System.ComponentModel;
using System.Drawing.Design;
using TelleRa.ScreenDesign;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// Draws the header text at the left and a two-tone separator line filling the rest of the
    /// width at mid-height; the text becomes an underlined link while hovered when AllowClicking is
    /// true.
    /// </summary>
    public class SectionHeader : Control
    {
        private string txt = "Section Header";
        private bool allowClicking = false;
        private bool overSection = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="SectionHeader"/> class with no values set.
        /// </summary>
        public SectionHeader()
            : base()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.Selectable, false);
            // UserMouse with StandardClick off means Click is raised only from OnMouseUp below,
            // and only when AllowClicking is true.
            this.SetStyle(ControlStyles.UserMouse, true);
            this.SetStyle(ControlStyles.StandardClick, false);
            this.SetStyle(ControlStyles.StandardDoubleClick, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            base.Font = new Font("Segoe UI Semibold", 9);

        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int x;

            //first we need to find the size of the text
            using (StringFormat sf = new StringFormat())
            {
                sf.FormatFlags = StringFormatFlags.NoWrap;
                // The measured width plus two pixels is where the separator begins; measuring is
                // capped at the control width, so a long title leaves no room for the line.
                x = e.Graphics.MeasureString(this.txt, this.Font, this.Width, sf).ToSize().Width + 2;
            }

            if (overSection)
            {
                using (Font f = new Font(this.Font, FontStyle.Underline))
                    e.Graphics.DrawString(txt, f, GraphicCache.GetBrush(GraphicCache.LinkTextColor),
                    new Rectangle(0, 0, x, ClientRectangle.Height), GraphicCache.LeftCenterFormat);
            }
            else
            {
                e.Graphics.DrawString(txt, this.Font, GraphicCache.GetBrush(this.ForeColor),
                    new Rectangle(0, 0, x, ClientRectangle.Height), GraphicCache.LeftCenterFormat);
            }


            //now lets figure out what we should use for our background;  first start with our settings
            Color bgColor = this.BackColor;
            // Only a transparent BackColor triggers the parent walk; any explicit color is used as
            // is for picking the separator colors.
            if (bgColor == Color.Transparent && this.Parent != null)
            {
                //find our parent's back color by looping through our parent heirarchy until 
                //we find a color that is NOT transparent or until we run out of controls to check
                Control checker = this.Parent;
                bgColor = checker.BackColor;
                while (bgColor == Color.Transparent && checker.Parent != null)
                {
                    checker = checker.Parent;
                    bgColor = checker.BackColor;
                }

                // A colorized dialog paints its own background, so its start color replaces
                // whatever BackColor the form reports.
                if (checker is Form && DesktopUIColorizer.HasColorizer((Form)checker))
                    bgColor = DesktopUI.Current.DialogBackStartColor;


                //finally, if we found transparent even in our parent heirarchy, then use the a hardcoded value
                if (bgColor == Color.Transparent)
                    bgColor = Color.FromArgb(128, 128, 128, 128);
            }

            //now that we have a bgcolor lets draw
            Color[] colors = UI.GetSeparatorColors(bgColor);
            Color mainColor = colors[0];
            Color shadowColor = colors[1];

            // The line is one pixel high at mid-height and stops one pixel short of the right edge
            // so the shadow copy, offset by (1,1), still fits inside the control.
            Rectangle rc = new Rectangle(x, this.Height / 2, this.Width - x - 1 , 1);
            e.Graphics.FillRectangle(GraphicCache.GetBrush(mainColor), rc);
            rc.Offset(1, 1);
            e.Graphics.FillRectangle(GraphicCache.GetBrush(shadowColor), rc);

        }

        /// <summary>
        /// Gets or sets the text of this header.
        /// </summary>
        [DefaultValue("Section Header")]
        public override string Text
        {
            get { return this.txt; }
            set
            {
                this.txt = value;
                this.Invalidate();
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// When this property is true, the text is highlighted while the mouse is over the control and the
        /// <seealso cref="Control.Click"/> event is fired when the mouse button is released.  If AllowClicking is false, then Click is
        /// never fired and the text is only used for display purposes.
        /// </summary>
        [Browsable(true)]
        [Description("If true, the text will highlight if the user rolls over it indicating a click capability.  When the user clicks the Clicked event is raised.")]
        public bool AllowClicking
        {
            get { return this.allowClicking; }
            set 
            { 
                this.allowClicking = value; 
                this.Invalidate();
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Hover highlighting is off when clicking is disabled; OnMouseLeave still clears the
            // flag if AllowClicking was turned off while hovered.
            if (this.allowClicking)
            {
                this.overSection = true;
                this.Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            if (this.overSection)
            {
                this.overSection = false;
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (allowClicking)
                try { this.OnClick(null); }
                catch { }
        }

        protected override void OnResize(EventArgs e)
        {
            // The separator length depends on Width, so the whole control must repaint on every
            // resize.
            this.Invalidate();
            base.OnResize(e);
        }



    }
}
