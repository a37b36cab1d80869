/*
 * Cell editor that paints a push button, or a text link, into a Graphics supplied by the caller
 * and reports the rectangle it used. Link mode draws the text centred over the whole cell. Button
 * mode shrinks the cell by a DPI-based margin, fits the height to the measured text and fills a
 * rounded rectangle. Colours come from the properties unless desktop styling is on, in which case
 * non-empty DesktopUI.Current colours replace them. A pressed state darkens the colours, and
 * single-click editing is turned on.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    [ToolboxItem(false)]
    public class GridColumnPushButton : GridColumnEditor
    {
        private string buttonText;
        private Color buttonColor = Color.WhiteSmoke;
        private Color buttonColorBlend = Color.Gainsboro;
        private Color textColor = Color.Black;
        private bool displayAsLink;
        /// <summary>
        /// Used both for measuring and for drawing, so replacing it through Font also changes the
        /// button height, which follows the measured text.
        /// </summary>
        private Font font = new Font("Segoe UI", 9);
        private bool useDesktopUI = true;
        public GridColumnPushButton(string ButtonText, bool DisplayAsLink, bool UseDesktopUIStyling)
        {
            buttonText = ButtonText;
            displayAsLink = DisplayAsLink;
            // Link mode starts with its own text colour; the TextColor setter can still replace it
            // afterwards.
            if (displayAsLink) textColor = Color.CadetBlue;
            useDesktopUI = UseDesktopUIStyling;
        }
        public Color ButtonColor { get { return buttonColor; } set { buttonColor = value; } }
        public Color ButtonColorBlend { get { return buttonColorBlend; } set { buttonColorBlend = value; } }
        public Color TextColor { get { return textColor; } set { textColor = value; } }
        public Font Font { get { return font; } set { font = value; } }
        /// <summary>
        /// With Graphics null nothing is painted, but the same rectangle is computed and returned.
        /// Callers can therefore learn the button area without drawing.
        /// </summary>
        public virtual Rectangle DrawButton(Graphics Graphics, Rectangle DisplayRectangle, bool Pressed)
        {
            if (displayAsLink)
            {
                if (Graphics != null)
                {
                    Color txtColor = textColor;
                    if (Pressed)
                    {
                        MFHSLColor hsl = new MFHSLColor(txtColor);
                        // Pressed scales the HSL luminosity by 0.8, for example 0.5 becomes 0.4,
                        // darkening the text without changing its hue.
                        hsl.Luminosity = hsl.Luminosity * 0.8;
                        txtColor = hsl.ToRGB();
                    }
                    using (SolidBrush b = new SolidBrush(txtColor))
                        Graphics.DrawString(buttonText, font, b, DisplayRectangle, GraphicCache.CenterCenterFormat);
                }
                return DisplayRectangle;
            }
            else
            {
                Rectangle itemBounds = DisplayRectangle;
                // The margin is one sixteenth of the DPI. At 96 DPI, Convert.ToInt32(6.0) gives 6,
                // so a 100 by 30 cell shrinks to 88 by 18.
                itemBounds.Inflate(-1 * Convert.ToInt32(UI.CurrentDPI.Width * 0.0625), -1 * Convert.ToInt32(UI.CurrentDPI.Height * 0.0625));
                int height = 0;
                // Measuring uses this control's own Graphics from CreateGraphics, not the one
                // passed in, and wraps the text at the shrunk width.
                using (Graphics b = CreateGraphics())
                    height = b.MeasureString(buttonText, font, itemBounds.Width, GraphicCache.LeftCenterFormat).ToSize().Height;
                // Adds the same margin above and below the text. For example, 15 pixels of text at
                // 96 DPI becomes 27, and the clamp below then cuts it to the 18-pixel area from
                // the example above.
                height += Convert.ToInt32(UI.CurrentDPI.Height * 0.0625) * 2;
                if (height > itemBounds.Height) height = itemBounds.Height;
                Rectangle drawRect = UI.CalculateZoomedRect(itemBounds, itemBounds.Width, height, StringAlignment.Center, StringAlignment.Center, 1);
                if (Graphics != null)
                {
                    Color c1 = buttonColor;
                    Color c2 = buttonColorBlend;
                    Color frame = Color.DimGray;
                    // d starts as the DPI margin and is passed to DrawRoundedRectangle; flat
                    // desktop styling sets it to 0.
                    int d = Convert.ToInt32(UI.CurrentDPI.Width * 0.0625);
                    Color txtColor = textColor;

                    if (useDesktopUI)
                    {
                        c1 = DesktopUI.Current.ButtonBackStartColor.IsEmpty ? c1 : DesktopUI.Current.ButtonBackStartColor;
                        // When no end colour is set, the end colour falls back to the start colour
                        // already chosen. This gives a single-colour fill rather than the
                        // ButtonColorBlend property.
                        c2 = DesktopUI.Current.ButtonBackEndColor.IsEmpty ? c1 : DesktopUI.Current.ButtonBackEndColor;
                        if (DesktopUI.Current.ButtonFlatStyle)
                        {
                            d = 0;
                            frame = DesktopUI.Current.ButtonFlatBorderColor.IsEmpty ? frame : DesktopUI.Current.ButtonFlatBorderColor;
                        }
                        txtColor = DesktopUI.Current.ButtonTextColor.IsEmpty ? txtColor : DesktopUI.Current.ButtonTextColor;
                    }

                    // Both gradient ends are darkened the same way as the link text.
                    if (Pressed)
                    {
                        MFHSLColor hsl = new MFHSLColor(c1);
                        hsl.Luminosity = hsl.Luminosity * 0.8;
                        c1 = hsl.ToRGB();
                        hsl = new MFHSLColor(c2);
                        hsl.Luminosity = hsl.Luminosity * 0.8;
                        c2 = hsl.ToRGB();
                    }
                    // Clipping keeps the fill and the text inside drawRect; ResetClip afterwards
                    // leaves the Graphics unclipped.
                    Graphics.SetClip(drawRect);
                    UI.DrawRoundedRectangle(Graphics, drawRect, 1, d, frame, c1, c2);
                    using (SolidBrush b = new SolidBrush(txtColor))
                        Graphics.DrawString(buttonText, font, b, drawRect, GraphicCache.CenterCenterFormat);
                    Graphics.ResetClip();
                }
                return drawRect;
            }
        }
        public override bool SingleClickEdit { get { return true; } }
    }
}
