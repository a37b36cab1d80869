/*
 * An owner-drawn button that holds a checked state, flips it on each click, and draws one of four
 * bitmaps chosen from that state and whether the mouse is over it. Mouse enter and leave set the
 * hover flag, and each property setter invalidates, so OnPaint always redraws from the current
 * fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// An image button that stays in or out. A click flips Checked, and every change of Checked
    /// raises ToggleChanged.
    /// </summary>
    public class ToggleButton : Control
    {
        private bool isChecked = false;
        private bool autoHighlight = true;
        private int hoverSizeAdjust = 0;
        private bool hover = false;
        private Bitmap imageChecked, imageUnchecked, imageHoverChecked, imageHoverUnchecked;

        public event EventHandler ToggleChanged;

        public ToggleButton()
        {
            // Color.Transparent can only be assigned as BackColor once
            // SupportsTransparentBackColor is set, so that style must come first. User painting
            // with double buffering keeps the hover redraws from flickering.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Color.Transparent;
        }

        [DefaultValue(false)]
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                // Assigning the current value neither repaints nor raises ToggleChanged.
                if (isChecked != value)
                {
                    isChecked = value;
                    Invalidate();
                    if (ToggleChanged != null)
                        ToggleChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Lays a highlight over the button while the mouse is on it.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoHighlight
        {
            get { return autoHighlight; }
            set { autoHighlight = value; Invalidate(); }
        }

        /// <summary>
        /// Pixels the image grows by on each side while the mouse is on it.
        /// </summary>
        [DefaultValue(0)]
        public int HoverSizeAdjust
        {
            get { return hoverSizeAdjust; }
            set { hoverSizeAdjust = value; Invalidate(); }
        }

        public Bitmap ImageChecked
        {
            get { return imageChecked; }
            set { imageChecked = value; Invalidate(); }
        }

        public Bitmap ImageUnchecked
        {
            get { return imageUnchecked; }
            set { imageUnchecked = value; Invalidate(); }
        }

        /// <summary>
        /// Shown instead of ImageChecked while the mouse is on the button, when set.
        /// </summary>
        public Bitmap ImageHoverChecked
        {
            get { return imageHoverChecked; }
            set { imageHoverChecked = value; Invalidate(); }
        }

        public Bitmap ImageHoverUnchecked
        {
            get { return imageHoverUnchecked; }
            set { imageHoverUnchecked = value; Invalidate(); }
        }

        protected override void OnClick(EventArgs e)
        {
            // The state flips before base.OnClick, so Click handlers see the new value and
            // ToggleChanged has already fired.
            Checked = !Checked;
            base.OnClick(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hover = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hover = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Hover images are optional; without one, the normal image for the current state is
            // used.
            Bitmap image = isChecked ? imageChecked : imageUnchecked;
            if (hover)
            {
                Bitmap hoverImage = isChecked ? imageHoverChecked : imageHoverUnchecked;
                if (hoverImage != null)
                    image = hoverImage;
            }

            Rectangle r = ClientRectangle;
            // A checked button gets a highlight fill under its image.
            if (isChecked)
                e.Graphics.FillRectangle(UI.TransparentHighlight, r);
            if (image != null)
            {
                Rectangle area = r;
                // The area is shrunk by HoverSizeAdjust and, on hover, grown back by the same
                // amount. For example, a 32x32 button with an adjust of 2 draws its image in 28x28
                // normally and in 32x32 under the mouse.
                area.Inflate(-hoverSizeAdjust, -hoverSizeAdjust);
                if (hover)
                    area.Inflate(hoverSizeAdjust, hoverSizeAdjust);
                UI.DrawPictureZoomed(e.Graphics, image, area, StringAlignment.Center, StringAlignment.Center, 1.0, true);
            }
            // The hover highlight is painted after the image, so it lies over it. A checked,
            // hovered button gets the highlight both under and over the image.
            if (hover && autoHighlight)
                e.Graphics.FillRectangle(UI.TransparentHighlight, r);
        }
    }
}
