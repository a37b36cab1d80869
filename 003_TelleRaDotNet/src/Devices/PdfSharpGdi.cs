using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Drawing.Layout;

namespace TelleRa.DotNet.Devices
{
    /// <summary>
    /// The GDI+ conversions that WinDeviceOutputPdf uses on PDFsharp types. PDFsharp 6 (its core
    /// build, which runs on every platform) no longer offers them itself.
    /// </summary>
    internal static class PdfSharpGdi
    {
        public static XImage FromGdiPlusImage(Image Image)
        {
            MemoryStream stream = new MemoryStream();
            Image.Save(stream, ImageFormat.Png);
            stream.Position = 0;
            return XImage.FromStream(stream);
        }

        public static XColor ToXColor(this Color Color)
        {
            return XColor.FromArgb(Color.ToArgb());
        }

        public static XRect ToXRect(this RectangleF Rect)
        {
            return new XRect(Rect.X, Rect.Y, Rect.Width, Rect.Height);
        }

        public static RectangleF ToRectangleF(this XRect Rect)
        {
            return new RectangleF((float)Rect.X, (float)Rect.Y, (float)Rect.Width, (float)Rect.Height);
        }

        public static SizeF ToSizeF(this XSize Size)
        {
            return new SizeF((float)Size.Width, (float)Size.Height);
        }

        /// <summary>
        /// The size Text takes when the formatter wraps it at MaxWidth: it breaks lines between
        /// words, each line one font height.
        /// </summary>
        public static XSize MeasureString(this XTextFormatter Formatter, string Text, XFont Font, double MaxWidth)
        {
            XGraphics measure = XGraphics.CreateMeasureContext(new XSize(MaxWidth, MaxWidth), XGraphicsUnit.Point, XPageDirection.Downwards);
            double space = measure.MeasureString(" ", Font).Width;
            double lineWidth = 0, width = 0;
            int lines = 1;

            foreach (string word in Text.Split(' '))
            {
                double wordWidth = measure.MeasureString(word, Font).Width;
                if (lineWidth > 0 && lineWidth + space + wordWidth > MaxWidth)
                {
                    lines++;
                    lineWidth = wordWidth;
                }
                else
                {
                    lineWidth += (lineWidth > 0 ? space : 0) + wordWidth;
                }
                width = Math.Max(width, Math.Min(lineWidth, MaxWidth));
            }

            return new XSize(width, lines * Font.GetHeight());
        }
    }
}
