/*
 * Draws a clickable button whose look comes from a bitmap, with optional text beside the image, a
 * hover image, a pressed inset, a grayscale disabled state and a focus rectangle. The mouse
 * handlers keep two flags, over and mouseDown; each change calls Invalidate, and OnPaint reads
 * those flags together with the property values to pick the image, the layout and the highlight. A
 * click is raised by hand on mouse-up, not by the base control. One tooltip is shared by every
 * instance.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System;
using TelleRa.DotNet.Controls;
using System.Drawing;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    public class MFButton : System.Windows.Forms.Control
    {
        /// <summary>
        /// Standard click handling is off, so Click is raised only from OnMouseUp or PerformClick.
        /// UserPaint with AllPaintingInWmPaint and double buffering lets OnPaint do all drawing
        /// off-screen without a separate background erase.
        /// </summary>
        public MFButton()
            : base()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.UserMouse, true);
            SetStyle(ControlStyles.StandardClick, false);
            SetStyle(ControlStyles.StandardDoubleClick, false);

            // Enable double buffering
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            // With no Image set, nothing but the focus rectangle below is drawn, even if ImageOver
            // or Text are set.
            if (image != null)
            {
                Rectangle rect = this.ClientRectangle;
                // Leaves a 3-pixel margin inside the client area on every side for the image and
                // text.
                rect.Inflate(-3, -3);

                // The gap between image and text grows with UI.CurrentDPI.Width: at 96 it is
                // 0.0325 × 96 = 3.12, which rounds to 3 pixels, and at 144 it is 4.68, which
                // rounds to 5.
                int spacing = Convert.ToInt32(0.0325 * UI.CurrentDPI.Width);

                Bitmap img = DesktopUI.Current.GetDisplayImage(this, image);

                // While the pointer is over the button, ImageOver replaces the image returned by
                // GetDisplayImage rather than being passed through it.
                if (imageOver != null && over)
                {
                    img = imageOver;
                }

                Rectangle imgRect = Rectangle.Empty;
                Rectangle textRect = Rectangle.Empty;
                StringFormat format;

                // User wants the icon on the left and the text just to the right of the icon
                if (!iconRight)
                {
                    // When text is shown, the image is placed at the near edge so the text can
                    // follow it. Without text it is centered.
                    imgRect = UI.CalculateZoomedRect(rect, img.Width, img.Height, showText ? StringAlignment.Near : StringAlignment.Center, StringAlignment.Center, 1);

                    // User wants text next to icon
                    if (showText && Text.Length > 0)
                    {
                        // We have an icon and text to the right:
                        textRect = new Rectangle(imgRect.Right + spacing, rect.Top, rect.Width - imgRect.Width - spacing, rect.Height);
                    }

                    format = this.centerText ? GraphicCache.CenterCenterFormat : GraphicCache.LeftCenterFormat;
                }
                // User wants the icon on the right and the text to the left of the icon
                else
                {
                    imgRect = UI.CalculateZoomedRect(rect, img.Width, img.Height, showText ? StringAlignment.Far : StringAlignment.Center, StringAlignment.Center, 1);

                    // User wants text to left of icon
                    if (showText && Text.Length > 0)
                    {
                        // Text starts at the left edge and stops one gap short of the image, which
                        // sits at the far edge.
                        textRect = new Rectangle(rect.Left, rect.Top, rect.Width - imgRect.Width - spacing, rect.Height);
                    }

                    format = this.centerText ? GraphicCache.CenterCenterFormat : GraphicCache.RightCenterFormat;
                }

                // Give the pressed down effect
                if (over && mouseDown)
                {
                    // Shrinking the image by 2 pixels per side while it is pressed and under the
                    // pointer gives the pushed-in look. Pressing and then dragging off restores
                    // the full size.
                    imgRect.Inflate(-2, -2);
                }

                if (over)
                {
                    pevent.Graphics.FillRectangle(UI.TransparentHighlight, this.ClientRectangle);
                }

                // When the button is both hovered and pressed, the fill is drawn twice, so the
                // pressed state is layered over the hover state.
                if (mouseDown)
                {
                    pevent.Graphics.FillRectangle(UI.TransparentHighlight, this.ClientRectangle);
                }

                pevent.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                if (this.Enabled)
                {
                    pevent.Graphics.DrawImage(img, imgRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
                }
                else
                {
                    // A disabled button draws its image through the grayscale attributes, and its
                    // text below uses ForeColor at alpha 64.
                    pevent.Graphics.DrawImage(img, imgRect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, GraphicCache.AttributesGrayscale);
                }

                // textRect stays empty when text is hidden or blank, so this check skips drawing
                // in those layouts.
                if (!textRect.IsEmpty && showText && Text.Length > 0)
                {
                    Color textColor = this.Enabled ? ForeColor : Color.FromArgb(64, ForeColor);
                    pevent.Graphics.DrawString(Text, Font, GraphicCache.GetBrush(textColor), textRect, format);
                }
            }

            // Drawn outside the image block, so a focused button shows its focus rectangle even
            // with no image.
            if (showFocus && Focused && this.Enabled)
            {
                TelleRa.DotNet.UserInterface.UI.DrawFocusRectangle(pevent.Graphics, this.ClientRectangle);
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // buttonTip is static, so every MFButton shares it. Setting and showing it here points
            // it at the button now under the pointer.
            if (tooltipText != null && tooltipText.Length > 0)
            {
                buttonTip.SetToolTip(this, tooltipText);

                // We cannot draw outside of our bounds, so we're just going to display this to the right.
                buttonTip.Show(tooltipText, this, this.Width + 1, 0);
            }

            over = true;
            this.Invalidate();
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            buttonTip.Hide(this);
            over = false;
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // A press implies the pointer is inside, so over is set here as well.
            over = true;
            mouseDown = true;
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            bool click = false;

            // A click counts only if the press started on this button and the pointer is still
            // inside when it is released. Releasing after dragging off cancels it.
            if (mouseDown && over) click = true;

            buttonTip.Hide(this);
            mouseDown = false;
            this.Invalidate();

            // State is reset and a repaint queued before the click handler runs, so the button
            // does not stay drawn as pressed if the handler opens a modal dialog or throws; an
            // exception from a Click handler goes on to the message loop.
            if (click)
            {
                OnClick(new EventArgs());
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Whenever the pointer crosses the edge, over is updated and a repaint is requested,
            // so the hover and pressed visuals follow the pointer while the button is held. Moves
            // that stay on one side cause no repaint.
            bool isOver = this.ClientRectangle.Contains(e.Location);

            if (isOver != over)
            {
                over = isOver;
                this.Invalidate();
            }
        }

        public void PerformClick()
        {
            // This raises Click directly, without checking Enabled or the mouse state, and without
            // changing any visuals.
            OnClick(new EventArgs());
        }

        [Browsable(true), Description("The image to display when the user isn't hovering or pressing the button.")]
        public System.Drawing.Bitmap Image
        {
            get
            {
                return this.image;
            }

            set
            {
                // Assigning the same bitmap reference again does not repaint. The same holds for
                // each setter below that compares before assigning.
                if (image != value)
                {
                    image = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(true), Description("If set, the image to display when the user hovers over the button or when the button is pressed.  If not set, the image is adjusted to reflect state.")]
        public System.Drawing.Bitmap ImageOver
        {
            get
            {
                return this.imageOver;
            }

            set
            {
                if (imageOver != value)
                {
                    imageOver = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(true), DefaultValue(true), Description("If true, a focus rectangle will be displayed around the edge of the button area when it has focus.")]
        public bool ShowFocus
        {
            get
            {
                return showFocus;
            }

            set
            {
                if (showFocus != value)
                {
                    showFocus = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(true), DefaultValue(false), Description("If true, the image and text are left aligned and the text is displayed next to the image.  If false, the image is centered.")]
        public bool ShowText
        {
            get
            {
                return showText;
            }

            set
            {
                if (showText != value)
                {
                    showText = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(true), DefaultValue(false), Description("If true, and the show text property is set, the icon is displayed to the right of the text instead of to the left of it.")]
        public bool IconOnRight
        {
            get
            {
                return iconRight;
            }

            set
            {
                if (iconRight != value)
                {
                    iconRight = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(true), DefaultValue(false), Description("If true, and the text will be centered in the space remaining outside the icon area.  Otherwise, the text is left or right justified based on the icon position")]
        public bool CenterText
        {
            get
            {
                return centerText;
            }

            set
            {
                if (centerText != value)
                {
                    centerText = value;
                    this.Invalidate();
                }
            }
        }

        [Browsable(true), DefaultValue(""), Description("If specified, this tooltip will be displayed to the user when they hover over the button.")]
        public string TooltipText
        {
            get
            {
                return tooltipText;
            }

            set
            {
                // No repaint is needed here, because the text is only read when the pointer next
                // enters the button.
                tooltipText = value;
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Only the focus rectangle depends on focus, so a focus change repaints only when it
            // is enabled.
            if (showFocus == true) this.Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (showFocus == true) this.Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Enabled switches the image between full colour and grayscale and changes the text
            // alpha, so a repaint is needed.
            this.Invalidate();
        }

        private bool GetVisible()
        {
            return this.Visible;
        }

        private void SetVisible(bool Visible)
        {
            this.Visible = Visible;
        }

        /// <summary>
        /// This lets other threads read or set Visible through the control's thread. The getter
        /// waits for the answer through Invoke. The setter queues its change through BeginInvoke
        /// and returns at once, so a read right after a cross-thread set may still return the old
        /// value.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool VisibleThreadSafe
        {
            get
            {
                if (this.InvokeRequired)
                {
                    return (bool)this.Invoke(new GenericReturnHandler<bool>(GetVisible), null);
                }

                return this.Visible;
            }

            set
            {
                if (InvokeRequired)
                {
                    BeginInvoke(new GenericHandler<bool>(SetVisible), value);
                }
                else
                {
                    Visible = value;
                }
            }
        }

        #region Private Members
        Bitmap image;
        Bitmap imageOver;
        /// <summary>
        /// over and mouseDown are written only by the mouse handlers and read by OnPaint. The
        /// initial values of the options below match their DefaultValue attributes.
        /// </summary>
        bool over = false;
        bool mouseDown = false;
        bool showFocus = true;
        bool showText = false;
        bool iconRight = false;
        bool centerText = false;
        string tooltipText = "";

        private static ToolTip buttonTip = new ToolTip();
        #endregion
    }
}
