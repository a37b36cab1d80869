/*
 * Centres a five-dot grip on the splitter, in a row across for Top or Bottom docking and in a
 * column otherwise, painted over the base drawing in OnPaint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// A splitter that may be transparent and shows a row of grip dots in its middle.
    /// </summary>
    public class MFSplitter : Splitter
    {
        public MFSplitter()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            bool horizontal = (Dock == DockStyle.Top || Dock == DockStyle.Bottom);
            int x = Width / 2, y = Height / 2;
            for (int i = -2; i <= 2; i++)
            {
                // Each dot is 2 by 2 pixels and 4 apart; a horizontal splitter 100 wide gives x =
                // 50 and dots starting at x 41, 45, 49, 53 and 57.
                Rectangle dot = horizontal ? new Rectangle(x + i * 4 - 1, y - 1, 2, 2) : new Rectangle(x - 1, y + i * 4 - 1, 2, 2);
                e.Graphics.FillRectangle(SystemBrushes.ControlDark, dot);
            }
        }
    }
}
