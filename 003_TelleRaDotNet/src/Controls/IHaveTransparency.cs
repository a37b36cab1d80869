/*
 * Two small control contracts: a transparency flag and a paint method that takes a drawing offset.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
    public interface IHaveTransparency
    {
        bool HasTransparency { get; }
    }

    public interface MFPaint
    {
        void Paint(PaintEventArgs pe, Point Offset, Control Control);
    }
}
