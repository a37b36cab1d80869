/*
 * A touch-style number pad laid out as a 4×4 grid of cells that types into a bound TextBox. Mouse
 * down records the cell under the pointer and repaints it as pressed. Mouse up fires the key only
 * if the release lies inside that same key's rectangle. Keys that span cells, the wide 0 and the
 * tall Enter, act and draw as one key. PreviewKey sees every key first and may cancel it. Enter,
 * and any key when no box is bound, does nothing more here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    /// <summary>
    /// The drop-down number pad of numeric steps: digits, sign, decimal point and backspace typed
    /// into the bound text box, drawn like the AlphaKeypad.
    /// </summary>
    public class NumericKeypad : Control
    {
        /// <summary>
        /// Rows from top to bottom. Equal neighbouring characters merge into one key, so '0' covers
        /// two cells of the bottom row and ENTER covers two cells of the right column.
        /// </summary>
        static readonly char[][] map = new char[][] {
            new char[] { '7', '8', '9', AlphaKeypad.BACK },
            new char[] { '4', '5', '6', '-' },
            new char[] { '1', '2', '3', AlphaKeypad.ENTER },
            new char[] { '0', '0', '.', AlphaKeypad.ENTER } };

        public event AlphaKeypad.PreviewKeyHandler PreviewKey;

        TextBox textBox;
        int keySize;
        /// <summary>
        /// Column (X) and row (Y) of the pressed cell, or (-1, -1) when none is pressed.
        /// </summary>
        Point keyDown = new Point(-1, -1);
        Font font = new Font("Segoe UI", 13, FontStyle.Bold);

        public NumericKeypad()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            // A key is three eighths of an inch, the AlphaKeypad's minimum.
            keySize = Convert.ToInt32(18 * UI.CurrentDPI.Height / 48);
            // A few pixels larger than the grid, so the outer border drawn at 4 * keySize lies
            // inside the control.
            Size = new Size(4 * keySize + 3, 4 * keySize + 3);
        }

        public void Bind(TextBox TargetTextBox)
        {
            textBox = TargetTextBox;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                font.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// A run of the same key in a row or column is one key (the wide 0 and the tall Enter).
        /// </summary>
        Rectangle KeyRect(int Row, int Col)
        {
            // For example, KeyRect(3, 0) widens to column 1 and gives (0, 3k, 2k, k). KeyRect(2,
            // 3) extends down to row 3 and gives (3k, 2k, k, 2k).
            char c = map[Row][Col];
            int left = Col, right = Col, top = Row, bottom = Row;
            while (left > 0 && map[Row][left - 1] == c) left--;
            while (right < 3 && map[Row][right + 1] == c) right++;
            while (top > 0 && map[top - 1][Col] == c) top--;
            while (bottom < 3 && map[bottom + 1][Col] == c) bottom++;
            return new Rectangle(left * keySize, top * keySize, (right - left + 1) * keySize, (bottom - top + 1) * keySize);
        }

        Point FindKey(int X, int Y)
        {
            // Points outside the grid give (-1, -1). Otherwise the result is (column, row), which
            // is why callers index map[Y][X].
            if (X < 0 || Y < 0 || X >= 4 * keySize || Y >= 4 * keySize)
                return new Point(-1, -1);
            return new Point(X / keySize, Y / keySize);
        }

        /// <summary>
        /// Left empty because OnPaint clears the whole area with BackColor itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            UI.DrawVerticalGradient(e.Graphics, new Rectangle(0, 0, 4 * keySize, 4 * keySize), AlphaKeypad.buttonStartColor, AlphaKeypad.buttonEndColor);
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    Rectangle r = KeyRect(row, col);
                    // Each key of a run is drawn once, from its top left cell.
                    if (r.Left != col * keySize || r.Top != row * keySize)
                        continue;
                    // Whole rectangles are compared, so a merged key shows as pressed whichever of
                    // its cells was hit.
                    if (keyDown.X >= 0 && KeyRect(keyDown.Y, keyDown.X) == r)
                        e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.DarkGray), r);
                    e.Graphics.DrawRectangle(GraphicCache.GetPen(Color.DimGray), r);
                    char c = map[row][col];
                    // BACK and ENTER are drawn as arrow glyphs instead of their characters.
                    string text = (c == AlphaKeypad.BACK ? "\u2190" : (c == AlphaKeypad.ENTER ? "\u21b5" : c.ToString()));
                    e.Graphics.DrawString(text, font, GraphicCache.GetBrush(SystemColors.ControlText), r, GraphicCache.CenterCenterFormat);
                }
            }
            e.Graphics.DrawRectangle(GraphicCache.GetPen(Color.Navy), 0, 0, 4 * keySize, 4 * keySize);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            keyDown = FindKey(e.X, e.Y);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Cleared before the key fires, so the repaint shows the key released.
            Point key = keyDown;
            keyDown = new Point(-1, -1);
            Invalidate();
            // Dragging off the pressed key before release cancels it, and so does a press that
            // started outside the grid.
            if (key.X >= 0 && KeyRect(key.Y, key.X).Contains(e.X, e.Y))
                ProcessKey(map[key.Y][key.X]);
        }

        private void ProcessKey(char KeyChar)
        {
            if (PreviewKey != null)
            {
                bool cancel = false;
                PreviewKey(KeyChar, ref cancel);
                if (cancel)
                    return;
            }
            if (textBox == null || KeyChar == AlphaKeypad.ENTER)
                return;

            if (KeyChar == AlphaKeypad.BACK)
            {
                // With no selection, the character before the caret is selected and then deleted.
                // With a selection, only the selection is removed. At position 0 with nothing
                // selected, nothing changes.
                if (textBox.SelectionStart > 0 && textBox.SelectionLength == 0)
                {
                    textBox.SelectionStart--;
                    textBox.SelectionLength = 1;
                }
                textBox.SelectedText = "";
                return;
            }
            // The typed character replaces any selection, and the caret moves to just after it.
            int selStart = textBox.SelectionStart;
            textBox.SelectedText = KeyChar.ToString();
            textBox.SelectionStart = selStart + 1;
        }
    }
}
