/*
 * Holds what is shown for one workflow line (ordinal, indentation, name, icon, group flag) and
 * computes the fixed 14×14 box at the left of a group line, shifted right by its indentation.
 */
namespace TelleRa.DotNet.Controls
{
	using System.Drawing;

    internal class WorkflowLineInfo
	{
        public int Ordinal;
        public int IndentLevel;
        public string DisplayName;
        public Bitmap Icon;
        public bool IsGroup;

        public WorkflowLineInfo(int Ordinal, int IndentLevel, string DisplayName, Bitmap Icon)
		{
            this.Ordinal = Ordinal;
            // Negative indent levels are clamped to zero, so GetGroupRect never places the box
            // left of the display rectangle.
            this.IndentLevel = (IndentLevel < 0 ? 0 : IndentLevel);
            this.DisplayName = DisplayName;
            this.Icon = Icon;
		}

        public Rectangle GetGroupRect(Rectangle DisplayRectangle)
        {
            int totalIndentation = WorkflowGrid.indentSize * this.IndentLevel;
            Rectangle workspace = new Rectangle(DisplayRectangle.Left + totalIndentation, DisplayRectangle.Top + 2, DisplayRectangle.Width - totalIndentation, DisplayRectangle.Height);
            return new Rectangle(workspace.Left, workspace.Top, 14, 14);
        }
    }
}
