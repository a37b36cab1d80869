/*
 * Holds one piece of summary text with the rectangle it occupies and whether it is a step name or
 * a color; for color pieces the text is parsed as an HTML color string.
 */
namespace TelleRa.DotNet.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

	public class WorkflowSummaryInfoPiece
	{
		#region Member Variables

		public string Text;
        public bool IsStep;
        public Rectangle DisplayRectangle;
        public bool IsColor;

		#endregion

		public WorkflowSummaryInfoPiece(string Text, Rectangle DisplayRectangle, bool IsStep, bool IsColor)
		{
			this.Text = Text;
			this.IsStep = IsStep;
            this.DisplayRectangle = DisplayRectangle;
            this.IsColor = IsColor;
		}

        #region Properties

        public Color Color
        {
            // Parsed on every access, so for example text "#FF0000" gives red.
            get { return System.Drawing.ColorTranslator.FromHtml(this.Text); }
        }

        #endregion
    }
}
