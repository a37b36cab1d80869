/*
 * Provides a touch keyboard control that draws a 10-by-5 grid of keys and types into a bound
 * TextBox. Three static key layouts (lower case, upper case and symbols) are built once from
 * string maps, in which a run of the same character becomes one wider key. The font, string format
 * and layouts are shared by every instance, and the first constructor call, or the first after
 * ForceHandheld changes, rebuilds them. Mouse down records the key under the pointer, mouse move
 * tracks whether the pointer is still on it, and mouse up sends the key to ProcessKey. ProcessKey
 * either toggles the shift, caps or symbol flags, which pick the layout, or edits the TextBox
 * given to Bind.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    [System.ComponentModel.ToolboxItem(false)]
    public class AlphaKeypad : Control
    {
        /// <summary>
        /// Key codes below 32, plus DEL at 127, mark special keys in the layout maps so they never
        /// collide with the printable characters there.
        /// </summary>
        public const char ENTER = (char)13;
        public const char BACK = (char)8;

        public const char SHIFT = (char)1;

        public const char CAPSLOCK = (char)2;
        /// <summary>
        /// A NOOP key is drawn as a dark blank cell, and FindKey refuses it, so it can never be
        /// pressed.
        /// </summary>
        public const char NOOP = (char)0;
        public const char DEL = (char)127;
        public const char ESC = (char)27;
        public const char ARROWLEFT = (char)3;
        public const char ARROWRIGHT = (char)4;
        public const char ARROWUP = (char)5;
        public const char ARROWDOWN = (char)6;
        public const char SYMBOL = (char)7;

        /// <summary>
        /// Holds one key's drawing and hit rectangle and its code. An image is loaded only for
        /// BACK, SHIFT, ENTER, ARROWLEFT and ARROWRIGHT.
        /// </summary>
        class KeyLocation
        {
            public Rectangle Rectangle;
            public char Key;
            Bitmap image;

            public KeyLocation(Rectangle Rect, char Key)
            {
                this.Rectangle = new Rectangle(Rect.Left, Rect.Top, Rect.Width, Rect.Height);
                this.Key = Key;

                switch (Key)
                {
                    case AlphaKeypad.BACK:
                        image = Utility.GetImageResource("ALPHAKEYPAD-BACK.PNG");
                        break;
                    case AlphaKeypad.SHIFT:
                        image = Utility.GetImageResource("ALPHAKEYPAD-SHIFT.PNG");
                        break;
                    case AlphaKeypad.ENTER:
                        image = Utility.GetImageResource("ALPHAKEYPAD-ENTER.PNG");
                        break;
                    case AlphaKeypad.ARROWLEFT:
                        image = Utility.GetImageResource("ALPHAKEYPAD-LEFT.PNG");
                        break;
                    case AlphaKeypad.ARROWRIGHT:
                        image = Utility.GetImageResource("ALPHAKEYPAD-RIGHT.PNG");
                        break;
                }
            }

            /// <summary>
            /// Returns the loaded bitmap if there is one, else a text label for special codes, else
            /// the character itself. For example 'q' gives "q", and a space key gives a blank
            /// label.
            /// </summary>
            public object Display
            {
                get
                {
                    if (image != null)
                        return image;

                    switch (Key)
                    {
                        case AlphaKeypad.BACK:
                            return "Bksp";
                        case AlphaKeypad.SHIFT:
                            return "Shift";
                        case AlphaKeypad.ENTER:
                            return "Enter";
                        case AlphaKeypad.CAPSLOCK:
                            return "CAP";
                        case AlphaKeypad.DEL:
                            return "Del";
                        case AlphaKeypad.ESC:
                            return "Esc";
                        case AlphaKeypad.SYMBOL:
                            return "12#";
                        case AlphaKeypad.NOOP:
                            return "NOOP";
                    }

                    return Key.ToString();
                }
            }

            /// <summary>
            /// While the symbol layout is active the symbol key counts as pressed and shows "abc",
            /// the way back to letters.
            /// </summary>
            public object DisplayPressed
            {
                get
                {
                    if (Key == AlphaKeypad.SYMBOL)
                        return "abc";
                    else
                        return Display;
                }
            }
        }

        /// <summary>
        /// A handler that sets Cancel to true swallows the key before any flag or text change,
        /// including the shift, caps and symbol toggles.
        /// </summary>
        public delegate void PreviewKeyHandler(char Key, ref bool Cancel);
        public event PreviewKeyHandler PreviewKey;

        /// <summary>
        /// Set at mouse down and cleared at mouse up. Together with over it decides which
        /// non-modifier key is drawn pressed.
        /// </summary>
        KeyLocation curKeyDown;
        bool over;

        /// <summary>
        /// shift lasts one key because OnMouseUp clears it, caps stays on until toggled, and symbol
        /// overrides both in CurrentKeySet.
        /// </summary>
        bool shift, caps, symbol;

        TextBox textBox;


        /// <summary>
        /// Shared by all instances. Their rectangles use the keySize of the instance that built
        /// them.
        /// </summary>
        static List<KeyLocation> keys, shiftKeys, symbolKeys;

        /// <summary>
        /// Side length in pixels of one grid cell. Wider keys span several cells.
        /// </summary>
        int keySize = -1;

        int keysAcross = 10;
        int keyLines = 5;

        public static Color buttonStartColor = Color.AliceBlue;
        /// <summary>
        /// Each channel of AliceBlue is scaled to 90%, so for example 240 becomes 216, giving the
        /// darker bottom of each row's gradient.
        /// </summary>
        public static Color buttonEndColor = Color.FromArgb(Convert.ToInt32(Color.AliceBlue.R * 0.9), Convert.ToInt32(Color.AliceBlue.G * 0.9), Convert.ToInt32(Color.AliceBlue.B * 0.9));

        static StringFormat format;
        static Font font;

        public string CurrentText = "";

        static bool forceHandheld = false;
        static bool rebuildShared = false;
        /// <summary>
        /// Setting this after the font exists marks the shared font and key lists for replacement.
        /// The next constructor then rebuilds both with the new font choice. shiftKeys and symbolKeys
        /// are only replaced at that same rebuild, because the constructor rebuilds all three lists
        /// whenever keys is null or a rebuild is pending.
        /// </summary>
        public static bool ForceHandheld
        {
            set
            {
                forceHandheld = value;
                // With no font yet the constructor builds everything anyway, so a rebuild only
                // needs to be flagged once shared state exists.
                if (font != null)
                {
                    rebuildShared = true;
                }
            }
            get
            {
                return forceHandheld;
            }
        }


        /// <summary>
        /// ProcessKey edits this TextBox, so Bind must be called before any text or editing key is
        /// released.
        /// </summary>
        public void Bind(TextBox TargetTextBox)
        {
            this.textBox = TargetTextBox;
        }

        /// <summary>
        /// Sets the styles for double-buffered custom painting, creates the shared font if needed,
        /// sizes the keys to the DPI and the screen, and builds the layouts only when none exist or
        /// a rebuild is pending.
        /// </summary>
        public AlphaKeypad()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            if (font == null || rebuildShared)
            {
                if (forceHandheld)
                    font = new Font("Tahoma", 12, FontStyle.Bold);
                else
                    font = new Font("Segoe UI", 13, FontStyle.Bold);
            }

            using (Graphics graphics = this.CreateGraphics())
            {
                // The key size is padding plus the text height of "Xj", which covers both
                // ascenders and descenders. At 96 DPI the padding is 12 and the floor below is 36
                // pixels.
                keySize = Convert.ToInt32(6 * UI.CurrentDPI.Height / 48)
                    + RawWindows.MeasureTextHeight(graphics, font, "Xj", new Rectangle(0, 0, 1000, 3)).Height;

                if (keySize < Convert.ToInt32(18 * UI.CurrentDPI.Height / 48))
                    keySize = Convert.ToInt32(18 * UI.CurrentDPI.Height / 48);

                // Integer division. On a 320-pixel-wide work area a 40-pixel key gives 8 keys,
                // fewer than 10, so keySize shrinks to 32.
                while (Screen.PrimaryScreen.WorkingArea.Width / keySize < keysAcross)
                    keySize--;
            }

            if (format == null)
            {
                format = new StringFormat();
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                format.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            }

            // The extra 3 pixels hold the outer border and the two shadow lines drawn at the end
            // of OnPaint.
            this.Size = new Size(keysAcross * keySize + 3, keyLines * keySize + 3);

            // Later instances reuse the existing layouts and only compute their own size.
            if (keys != null && !rebuildShared)
                return;
            rebuildShared = false;

            // Each row must hold at least keysAcross (10) characters, or ConvertMapToKeys indexes
            // past its end. Adjacent equal characters merge into one key, so the four spaces form
            // a four-cell space bar and the paired codes form two-cell keys.
            string[] map = new string[] { 
                "qwertyuiop", 
                "asdfghjkl" + BACK,
                CAPSLOCK.ToString() + CAPSLOCK.ToString() + "zxcvbnm'",
                new string(new char[] { SHIFT, SHIFT, ',', ' ', ' ', ' ', ' ', '.'})
                    + new string(new char[] { SHIFT, SHIFT }),
                new string(new char[] { SYMBOL, SYMBOL, '<', '>', '(', ')', ARROWLEFT, ARROWRIGHT, ENTER, ENTER})};

            string[] shiftMap = new string[] { 
                "QWERTYUIOP", 
                "ASDFGHJKL" + BACK,
                CAPSLOCK.ToString() + CAPSLOCK.ToString() + "ZXCVBNM\"",
                new string(new char[] { SHIFT, SHIFT, ';', ' ', ' ', ' ', ' ', '?'})
                    + new string(new char[] { SHIFT, SHIFT }),
                new string(new char[] { SYMBOL, SYMBOL, '[', ']', '{', '}', ARROWLEFT, ARROWRIGHT, ENTER, ENTER})};

            string[] symMap = new string[] { 
                "1234567890", 
                "!@#$%^&*\\" + BACK,
                CAPSLOCK.ToString() + CAPSLOCK.ToString() + "~`|/-=" + DEL + DEL,
                new string(new char[] { SHIFT, SHIFT, ':', ' ', ' ', ' ', ' ', '.'})
                    + new string(new char[] { SHIFT, SHIFT }),
                new string(new char[] { SYMBOL, SYMBOL, '?', ',', '_', '+', ARROWLEFT, ARROWRIGHT, ENTER, ENTER})};

            keys = new List<KeyLocation>();
            shiftKeys = new List<KeyLocation>();
            symbolKeys = new List<KeyLocation>();

            ConvertMapToKeys(map, keys);
            ConvertMapToKeys(shiftMap, shiftKeys);
            ConvertMapToKeys(symMap, symbolKeys);
        }

        /// <summary>
        /// Walks each row left to right, widening the rectangle while the next character matches.
        /// When the run ends or the row ends it emits a key. For the row CAPSLOCK, CAPSLOCK,
        /// "zxcvbnm'", column 0 widens the rectangle to 2 cells and column 1 emits a caps key at
        /// (0, 2k, 2k, k). Two distinct keys with the same character side by side would merge.
        /// </summary>
        void ConvertMapToKeys(string[] Map, List<KeyLocation> Keys)
        {
            Rectangle rect = new Rectangle(0, 0, keySize, keySize);

            for (int i = 0; i < Map.Length; i++)
            {
                rect = new Rectangle(0, i * keySize, keySize, keySize);
                for (int x = 0; x < keysAcross; x++)
                {
                    char c = Map[i][x];

                    if (x == keysAcross - 1 || ((x + 1 < keysAcross) && c != Map[i][x + 1]))
                    {
                        
                        Keys.Add(new KeyLocation(rect, Map[i][x]));

                        // The rectangle is offset by its merged width before the size is reset, so
                        // the next key starts right after a wide key.
                        rect.Offset(rect.Width, 0);
                        rect.Size = new Size(keySize, keySize);
                    }
                    else
                    {
                        rect.Size = new Size(rect.Width + keySize, rect.Height);
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Precedence is symbol first, then shift or caps, then lower case.
        /// </summary>
        List<KeyLocation> CurrentKeySet
        {
            get
            {
                if (symbol)
                    return symbolKeys;
                if (shift || caps)
                    return shiftKeys;
                return keys;
            }
        }

        /// <summary>
        /// Left empty because OnPaint fills every row with a gradient, so erasing the background
        /// first would only cause flicker.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            /* Make this 0 artifacts. */
        }
        /// <summary>
        /// Paints only what meets the clip rectangle: row gradients first, then each key's fill,
        /// edges and label or image, then the border and shadow.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            List<KeyLocation> keys = CurrentKeySet;

            Rectangle rect = e.ClipRectangle;

            for (int i = 0; i < keyLines; i++)
            {
                Rectangle keyRect = new Rectangle(0, i * keySize, Width - 3, keySize);

                if (keyRect.IntersectsWith(rect))
                    UI.DrawVerticalGradient(e.Graphics, keyRect, buttonStartColor, buttonEndColor);
            }

            foreach (KeyLocation kl in keys)
            {
                if (rect.IntersectsWith(kl.Rectangle))
                {
                    char c = kl.Key;
                    Rectangle r = kl.Rectangle;
                    // Modifier keys look pressed while their flag is on. Other keys look pressed
                    // only while held with the pointer still over them.
                    bool pressed = (caps && c == CAPSLOCK) || (shift && c == SHIFT) || (symbol && c == SYMBOL) || (over && curKeyDown == kl);

                    if (c == NOOP || pressed)
                        e.Graphics.FillRectangle(GraphicCache.GetBrush(Color.DarkGray), r);
                    
                    // Draws the top, left and bottom edges and leaves the right side open. The
                    // next key's left edge or the navy border closes it.
                    e.Graphics.DrawLines(GraphicCache.GetPen(Color.DimGray),
                        new Point[] { new Point(r.Right, r.Top), new Point(r.Left, r.Top),
                            new Point(r.Left, r.Bottom), new Point(r.Right, r.Bottom)});

                    object display = pressed ? kl.DisplayPressed : kl.Display;

                    if (display is Bitmap)
                    {
                        // Shrinks the image area by a quarter of keySize on each side. For example
                        // a 40-pixel key gives -10 and a centred 20-by-20 area.
                        int inflateBy = Convert.ToInt32(this.keySize * -0.25);

                        r.Inflate(inflateBy, inflateBy);
                        UI.DrawPictureZoomed(e.Graphics, (Bitmap)display, r, StringAlignment.Center, StringAlignment.Center, 1.5, true);
                        r.Inflate(inflateBy * -1, inflateBy * -1);
                    }
                    else
                    {
                        // NOOP keys get no label.
                        if (c != NOOP)
                            e.Graphics.DrawString(display.ToString(), font, GraphicCache.GetBrush(SystemColors.ControlText), r, format);
                    }
                }
            }

            e.Graphics.DrawRectangle(GraphicCache.GetPen(Color.Navy), 0, 0, keysAcross * keySize, keyLines * keySize);

            // The shadow lies in the 3-pixel margin, so it is redrawn only when the clip reaches
            // within 2 pixels of the bottom or right edge.
            if (ClientRectangle.Bottom - rect.Bottom <= 2 || ClientRectangle.Right - rect.Right <= 2)
            {
                e.Graphics.DrawLine(GraphicCache.GetPen(Color.Gainsboro), 2, keyLines * keySize + 1, keysAcross * keySize + 1, keyLines * keySize + 1);
                e.Graphics.DrawLine(GraphicCache.GetPen(Color.Gainsboro), keysAcross * keySize + 1, keyLines * keySize + 1, keysAcross * keySize + 1, 2);

                e.Graphics.DrawLine(GraphicCache.GetPen(Color.Gainsboro), 3, keyLines * keySize + 2, keysAcross * keySize + 2, keyLines * keySize + 2);
                e.Graphics.DrawLine(GraphicCache.GetPen(Color.Gainsboro), keysAcross * keySize + 2, keyLines * keySize + 2, keysAcross * keySize + 2, 3);
            }
        }

        /// <summary>
        /// Returns the first key in the current layout that contains the point. It returns null for
        /// NOOP keys and for points in the margin.
        /// </summary>
        KeyLocation FindKey(int X, int Y)
        {
            List<KeyLocation> kl = CurrentKeySet;

            foreach (KeyLocation loc in kl)
            {
                if (loc.Rectangle.Contains(X, Y))
                {
                    return loc.Key == NOOP ? null : loc;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the pressed key's rectangle is repainted.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            curKeyDown = FindKey(e.X, e.Y);

            if (curKeyDown != null)
            {
                over = true;
                base.Invalidate(curKeyDown.Rectangle);
            }
        }

        /// <summary>
        /// Repaints only when the pointer crosses the key's edge, so dragging off shows the key
        /// released and dragging back shows it pressed again.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (curKeyDown != null)
            {
                bool stillOver = curKeyDown.Rectangle.Contains(e.X, e.Y);

                if (over != stillOver)
                {
                    over = stillOver;
                    Invalidate(curKeyDown.Rectangle);
                }
            }
        }

        /// <summary>
        /// Order: the preview may cancel, modifier keys toggle flags and repaint everything, and
        /// other keys edit the bound TextBox.
        /// </summary>
        private void ProcessKey(char KeyChar)
        {
            if (PreviewKey != null)
            {
                bool Cancel = false;

                PreviewKey(KeyChar, ref Cancel);

                if (Cancel)
                    return;
            }

            if (KeyChar == SHIFT)
            {
                // Turning shift or caps on clears symbol, and turning symbol on clears both, so
                // symbol is never active together with shift or caps.
                shift = !shift;

                if (shift)
                    symbol = false;

                Invalidate();
                return;
            }
            if (KeyChar == CAPSLOCK)
            {
                caps = !caps;

                if (caps)
                    symbol = false;

                Invalidate();
                return;
            }
            if (KeyChar == SYMBOL)
            {
                symbol = !symbol;

                if (symbol)
                {
                    shift = false;
                    caps = false;
                }

                Invalidate();
                return;
            }

            // The caret start is saved before any edit because assigning Text moves the caret. It
            // is restored below as the start plus the inserted length.
            int selStart = textBox.SelectionStart;

            if (textBox != null)
            {
                string typing = KeyChar.ToString();

                // Enter inserts CRLF, two characters, so the caret advances by 2.
                if (KeyChar == ENTER)
                    typing = "\r\n";

                switch (KeyChar)
                {
                    case AlphaKeypad.BACK:
                        // With no selection, this selects the character before the caret and
                        // widens the selection over a CR that comes before an LF. For example
                        // "ab\r\n" with the caret at 4 first selects 3..4, then 2..4, leaving
                        // "ab". An existing selection is simply deleted.
                        if (textBox.SelectionStart > 0 && textBox.SelectionLength == 0)
                        {
                            textBox.SelectionStart--;
                            textBox.SelectionLength = 1;

                            if (textBox.SelectedText == "\n" && textBox.SelectionStart > 0 && textBox.Text.Substring(textBox.SelectionStart - 1, 1) == "\r")
                            {
                                textBox.SelectionStart--;
                                textBox.SelectionLength++;
                            }
                        }
                        textBox.SelectedText = "";
                        return;
                    case AlphaKeypad.DEL:
                        // Deletes one character forward, or the selection. A CRLF pair is not
                        // joined here.
                        if (textBox.SelectionStart < textBox.Text.Length && textBox.SelectionLength == 0)
                        {
                            textBox.SelectionLength = 1;
                        }
                        textBox.SelectedText = "";
                        return;
                    // The arrows first collapse any selection, then move one character, and stop
                    // at either end of the text.
                    case AlphaKeypad.ARROWLEFT:
                        textBox.SelectionLength = 0;
                        if (textBox.SelectionStart > 0)
                            textBox.SelectionStart--;
                        return;
                    case AlphaKeypad.ARROWRIGHT:
                        textBox.SelectionLength = 0;
                        if (textBox.SelectionStart < textBox.Text.Length)
                            textBox.SelectionStart++;
                        return;
                }

                // With no selection the text is appended or inserted at the caret. Otherwise the
                // selection is replaced.
                if (textBox.SelectionLength == 0)
                {
                    if (textBox.SelectionStart == textBox.Text.Length)
                        textBox.Text += typing;
                    else
                        textBox.Text = textBox.Text.Insert(textBox.SelectionStart, typing);
                }
                else
                {
                    textBox.SelectedText = typing;
                }

                // With the caret at 3, typing "x" leaves it at 4. After replacing a selection the
                // caret lands just after the new text.
                textBox.SelectionStart = selStart + typing.Length;
            }
        }

        /// <summary>
        /// Shift is cleared when any other key is released, even outside its rectangle. Releasing
        /// outside the pressed key cancels it. Exceptions from ProcessKey, including those from
        /// PreviewKey handlers, are swallowed.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // if they did a mouse down then they got a key
            if (this.curKeyDown != null)
            {
                if (this.shift && this.curKeyDown.Key != AlphaKeypad.SHIFT)
                {
                    this.shift = false;
                    Invalidate();
                }

                this.over = false;

                // find and process key
                if (this.curKeyDown.Rectangle.Contains(e.X, e.Y))
                {
                    try
                    {
                        this.ProcessKey(this.curKeyDown.Key);
                    }
                    catch { }
                }

                // The key is saved before curKeyDown is cleared so its rectangle can be repainted
                // as released.
                KeyLocation lastKey = curKeyDown;
                this.curKeyDown = null;

                if (lastKey != null)
                    Invalidate(lastKey.Rectangle);
            }
        }
    }
}
