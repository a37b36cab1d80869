/*
 * Shows a month grid with a header of year and month buttons, and a footer holding a "now" button,
 * the date text and hour, minute, second and AM/PM fields that can be stepped with up and down
 * arrows. Layout is computed once per size into DayRect cells. Each cell knows its own rectangle,
 * date and role, and draws itself from the parent's shared state. Mouse handling is
 * press-then-release: OnMouseDown records the pressed cell, OnMouseMove tracks whether the pointer
 * is still over it, and OnMouseUp acts only if the release lands inside it. Date changes funnel
 * through JumpToDate, which rebuilds the grid when the month or year changes and can raise
 * DateChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel.Design;

using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls {
    /// <summary>
    /// Brushes, pens, fonts, formats and icons are static, so every instance shares them. They are
    /// created by the static constructor and the first instance constructor.
    /// </summary>
    public class MFCalendar : Control {

        /// <summary>
        /// Shared paint resources for all calendars; changing one of these recolours every instance
        /// on its next paint.
        /// </summary>
        public static SolidBrush backgroundBrush;
        public static SolidBrush selectionBrush;
        public static SolidBrush textBrush;
        public static SolidBrush selectionTextBrush;
        public static SolidBrush hitBrush;
        public static SolidBrush hitTextBrush;
        public static Pen currentDayBorderPen;
        public static Pen borderPen;
        public static SolidBrush buttonBrush;
        public static Pen borderHighlight;
        public static Pen borderShadow;
        public static SolidBrush headerBackgroundBrush;
        public static SolidBrush headerButtonBackgroundBrush;
        public static SolidBrush headerTextBrush;
        public static SolidBrush footerBackgroundBrush;
        public static SolidBrush dayHeaderTextBrush;
        public static SolidBrush dimTextBrush;

        /// <summary>
        /// Both fonts stay null until the first instance is built; that null check is what makes
        /// the instance constructor's shared setup run only once.
        /// </summary>
        public static Font font = null;
        public static Font fontBold = null;
        /// <summary>
        /// Pixel height of the regular font, measured from "Xj". It stays -1 until the first
        /// instance measures it, and it drives every row and column size in MakeLayout.
        /// </summary>
        public static int fontHeight = -1;

        /// <summary>
        /// Spacing units scaled from the screen DPI in the static constructor; pad is the gap
        /// between elements, and hpad widens each day column.
        /// </summary>
        public static int pad;
        public static int hpad;

        /// <summary>
        /// Role of a DayRect: a day cell, a weekday letter, a header navigation button, the footer
        /// "now" button, one of the four time fields, or a time step arrow. The role picks both the
        /// drawing branch and the click action.
        /// </summary>
        private enum DayRectType : byte
        {
            Normal,
            WeekdayHeader,
            NextYear,
            NextMonth,
            PrevYear,
            PrevMonth,
            Now,
            Hour,
            Minute,
            Second,
            AMPM,
            UpTime,
            DownTime
        }

        /// <summary>
        /// One clickable or drawable area of the control. Rect is used for hit testing and fills,
        /// and Date is used only by grid cells.
        /// </summary>
        private class DayRect
        {
            public Rectangle Rect;
            /// <summary>
            /// One pixel narrower than Rect, so right-aligned day numbers end one pixel inside the
            /// cell's right edge.
            /// </summary>
            private Rectangle textRect;
            /// <summary>
            /// For grid cells, the day shown; weekday header cells carry a date from the first
            /// week, so their weekday name can be printed.
            /// </summary>
            public DateTime Date;
            public DayRectType Type;

            public DayRect(DayRectType Type)
            {
                this.Type = Type;
            }

            public DayRect(DayRectType Type, int Left, int Top, int Width, int Height)
            {
                this.Type = Type;
                SetRect(Left, Top, Width, Height);
            }

            /// <summary>
            /// Keeps Rect and textRect in step; MakeLayout calls this on the grid cells so the same
            /// 49 objects are reused across layouts.
            /// </summary>
            public void SetRect(int Left, int Top, int Width, int Height)
            {
                Rect = new Rectangle(Left, Top, Width, Height);
                textRect = new Rectangle(Left, Top, Width - 1, Height);
            }

            /// <summary>
            /// Draws this area according to Type, reading the parent's currentDate, hitButton,
            /// overHitButton and selectedTime. A highlight appears only while the pointer is still
            /// over the pressed area.
            /// </summary>
            public void Draw(Graphics g, MFCalendar Parent)
            {
                DateTime CurrentDate = Parent.currentDate;

                // Time fields draw a piece of the parent's current date. The selected field gets
                // the selection colours; otherwise a pressed field under the pointer gets the hit
                // colours.
                if (Type == DayRectType.AMPM || Type == DayRectType.Second || Type == DayRectType.Minute || Type == DayRectType.Hour)
                {
                    Brush font = MFCalendar.textBrush;
                    if (this == Parent.selectedTime)
                    {
                        g.FillRectangle(MFCalendar.selectionBrush, Rect);
                        font = MFCalendar.selectionTextBrush;
                    }
                    else if (this == Parent.hitButton && Parent.overHitButton)
                    {
                        g.FillRectangle(MFCalendar.hitBrush, Rect);
                        font = MFCalendar.hitTextBrush;
                    }
                    switch (Type)
                    {

                        case DayRectType.AMPM:
                            // "tt" gives the culture's AM/PM designator for the current time.
                            g.DrawString(CurrentDate.ToString("tt"), MFCalendar.font, font, Rect, MFCalendar.leftCenterFormat);
                            break;

                        case DayRectType.Second:
                            g.DrawString(CurrentDate.ToString("ss"), MFCalendar.font, font, Rect, MFCalendar.leftCenterFormat);
                            break;

                        case DayRectType.Minute:
                            g.DrawString(CurrentDate.ToString("mm:"), MFCalendar.font, font, Rect, MFCalendar.leftCenterFormat);
                            break;

                        case DayRectType.Hour:
                            // "hh" is the 12-hour clock, so the 24-hour value is split between
                            // this field and the AM/PM field.
                            g.DrawString(CurrentDate.ToString("hh:"), MFCalendar.font, font, Rect, MFCalendar.leftCenterFormat);
                            break;

                    }
                }
                else if (Type == DayRectType.UpTime || Type == DayRectType.DownTime)
                {
                    // The step arrows are hidden until a time field is selected, though they are
                    // still hit-tested and can still be clicked.
                    if (Parent.selectedTime == null)
                        return;
                    if (this == Parent.hitButton && Parent.overHitButton)
                        g.FillRectangle(MFCalendar.headerButtonBackgroundBrush, Rect);
                    TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(g, (Type == DayRectType.UpTime) ? MFCalendar.upIcon : MFCalendar.downIcon, Rect, StringAlignment.Center, StringAlignment.Center, 1, false);
                }
                else if (Type == DayRectType.Now)
                {
                    // Pressing the "now" button shrinks its icon by 2 pixels on each side as press
                    // feedback.
                    Rectangle DrawRect = Rect;
                    if (this == Parent.hitButton && Parent.overHitButton)
                        DrawRect.Inflate(-2, -2);
                    TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(g, MFCalendar.nowIcon, DrawRect, StringAlignment.Center, StringAlignment.Center, 1, false);
                }
                else if (Type == DayRectType.Normal || Type == DayRectType.WeekdayHeader)
                {
                    if (Type == DayRectType.WeekdayHeader)
                    {
                        // Prints only the first letter of the abbreviated day name for this cell's
                        // date, in bold and centred.
                        g.DrawString(Date.ToString("ddd").Substring(0, 1), MFCalendar.fontBold, MFCalendar.dayHeaderTextBrush, Rect, MFCalendar.centerCenterFormat);
                        return;
                    }
                    Brush Text = MFCalendar.textBrush;
                    Font Font = MFCalendar.font;
                    // Priority for a day cell: pressed-and-hovered first, then the selected date,
                    // then dimmed days from other months, then bold for today. Today's red border
                    // is drawn whatever the fill.
                    if (this == Parent.hitButton && Parent.overHitButton)
                    {
                        g.FillRectangle(MFCalendar.hitBrush, Rect);
                        Text = MFCalendar.hitTextBrush;
                    }
                    else if (CurrentDate.Date == Date)
                    {
                        g.FillRectangle(MFCalendar.selectionBrush, Rect);
                        Text = MFCalendar.selectionTextBrush;
                    }
                    else if (CurrentDate.Month != Date.Month)
                        Text = MFCalendar.dimTextBrush;
                    else if (Date == DateTime.Now.Date)
                        Font = MFCalendar.fontBold;
                    g.DrawString(Date.Day.ToString(), Font, Text, textRect, MFCalendar.rightCenterFormat);
                    // Compared with the local clock at paint time, so the border follows the real
                    // current day, not currentDate.
                    if (Date == DateTime.Now.Date)
                        g.DrawRectangle(MFCalendar.currentDayBorderPen, new Rectangle(Rect.Left, Rect.Top, Rect.Width - 1, Rect.Height - 1));
                }
                else
                {
                    // Header navigation buttons draw their arrow icon, shrunk by 2 pixels per side
                    // while pressed and hovered.
                    Rectangle DrawRect = Rect;
                    if (this == Parent.hitButton && Parent.overHitButton)
                        DrawRect.Inflate(-2, -2);
                    Bitmap Graphics = null;
                    switch (Type)
                    {
                        case DayRectType.NextYear:
                            Graphics = MFCalendar.nextYearIcon;
                            break;

                        case DayRectType.NextMonth:
                            Graphics = MFCalendar.nextMonthIcon;
                            break;

                        case DayRectType.PrevMonth:
                            Graphics = MFCalendar.prevMonthIcon;
                            break;

                        case DayRectType.PrevYear:
                            Graphics = MFCalendar.prevYearIcon;
                            break;
                    }
                    TelleRa.DotNet.UserInterface.UI.DrawPictureZoomed(g, Graphics, DrawRect, StringAlignment.Center, StringAlignment.Center, 1, false);
                }
            }

        }

        /// <summary>
        /// Created empty in the static constructor and given their alignment, wrapping and trimming
        /// by the first instance constructor.
        /// </summary>
        public static StringFormat centerCenterFormat;
        public static StringFormat rightCenterFormat;
        public static StringFormat leftCenterFormat;

        public static Bitmap nextYearIcon;
        public static Bitmap nextMonthIcon;
        public static Bitmap prevYearIcon;
        public static Bitmap prevMonthIcon;

        public static Bitmap upIcon;
        public static Bitmap downIcon;
        public static Bitmap nowIcon;

        /// <summary>
        /// Offscreen bitmap and its Graphics used by OnPaint. Both are created lazily at the client
        /// size and dropped on resize, so the next paint rebuilds them at the new size.
        /// </summary>
        private Bitmap buffer;
        private Graphics bufferG;

        private Rectangle headerRect;
        /// <summary>
        /// Header buttons, rebuilt by every layout pass that is not skipped.
        /// </summary>
        private DayRect nextYear, nextMonth, prevYear, prevMonth;

        private Rectangle footerRect;
        private DayRect today;
        private DayRect hour, minute, second, ampm, up, down;
        /// <summary>
        /// Space between the "now" button and the hour field, where the short date string is drawn
        /// right-aligned.
        /// </summary>
        private Rectangle dateRect;

        /// <summary>
        /// The area pressed by the last mouse down, kept until mouse up. overHitButton says whether
        /// the pointer is over it now, and both together decide every hover highlight.
        /// </summary>
        private DayRect hitButton = null;
        private bool overHitButton = false;

        /// <summary>
        /// The time field that the up and down arrows act on; null means no field is selected and
        /// the arrows do nothing.
        /// </summary>
        private DayRect selectedTime = null;

        /// <summary>
        /// Size produced by the last layout; MakeLayout compares against it to skip work.
        /// </summary>
        private Size lastSize;

        private DateTime currentDate = DateTime.Now;
        /// <summary>
        /// 7 by 7 grid indexed [row, column]. Row 0 holds weekday headers and rows 1 to 6 hold 42
        /// consecutive days starting on a Sunday.
        /// </summary>
        private DayRect[,] days = new DayRect[7, 7];
        /// <summary>
        /// Backing delegate for DateChanged, read directly by JumpToDate when raising it.
        /// </summary>
        private EventHandler ed = null;
        /// <summary>
        /// Raised by JumpToDate only when its caller asks, which happens for day-cell clicks, the
        /// "now" button and Enter. Navigation buttons, arrow keys, time stepping and the Value
        /// setter change the date without raising it.
        /// </summary>
        public event EventHandler DateChanged
        {
            add
            {
                EventHandler d = ed;
                EventHandler c;
                // Lock-free update: build the combined delegate from the value read, and publish
                // it only if ed still holds that value; otherwise retry with the newer value.
                do
                {
                    c = d;
                    EventHandler e = (EventHandler)Delegate.Combine(c, value);
                    d = System.Threading.Interlocked.CompareExchange(ref ed, e, c);
                } while (d != c);
            }
            remove
            {
                EventHandler d = ed;
                EventHandler c;
                do
                {
                    c = d;
                    EventHandler e = (EventHandler)Delegate.Remove(c, value);
                    d = System.Threading.Interlocked.CompareExchange(ref ed, e, c);
                } while (d != c);
            }
        }

        public MFCalendar()
        {
            // The days come first: measuring the font creates the window, and on some runtimes
            // (Mono) that already raises a resize, which lays the days out.
            for (int y = 0; y < 7; y++)
                for (int x = 0; x < 7; x++)
                    days[y, x] = new DayRect((y == 0) ? DayRectType.WeekdayHeader : DayRectType.Normal);

            // One-time shared setup for all instances: fonts, the measured font height, string
            // formats and icons.
            if (font == null) {
                font = new Font("Arial", 12, FontStyle.Regular);
                fontBold = new Font("Arial", 12, FontStyle.Bold);
                using (Graphics g = this.CreateGraphics())
                {
                    // Needs a window handle for CreateGraphics, which is why the grid must exist
                    // before this point.
                    fontHeight = g.MeasureString("Xj", font).ToSize().Height;
                }

                centerCenterFormat.Alignment = StringAlignment.Center;
                centerCenterFormat.LineAlignment = StringAlignment.Center;
                centerCenterFormat.FormatFlags = StringFormatFlags.NoWrap;

                rightCenterFormat.Alignment = StringAlignment.Far;
                rightCenterFormat.LineAlignment = StringAlignment.Center;
                // Right-aligned text may draw past its rectangle instead of being clipped, so wide
                // day numbers and dates stay whole.
                rightCenterFormat.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;

                leftCenterFormat.Alignment = StringAlignment.Near;
                leftCenterFormat.LineAlignment = StringAlignment.Center;
                leftCenterFormat.FormatFlags = StringFormatFlags.NoWrap;
                leftCenterFormat.Trimming = StringTrimming.None;
                rightCenterFormat.Trimming = StringTrimming.None;
                centerCenterFormat.Trimming = StringTrimming.None;
                nextYearIcon = Utility.GetImageResource("DOUBLEARROWRIGHT.PNG");
                prevYearIcon = Utility.GetImageResource("DOUBLEARROWLEFT.PNG");
                nextMonthIcon = Utility.GetImageResource("ARROWRIGHT.PNG");
                prevMonthIcon = Utility.GetImageResource("ARROWLEFT.PNG");
                upIcon = Utility.GetImageResource("ARROWUP.PNG");
                downIcon = Utility.GetImageResource("ARROWDOWN.PNG");
                nowIcon = Utility.ImageStepCalendar;
            }

            // Seven columns plus a pad margin on each side. MakeLayout then sets the final size
            // itself.
            int TodaySize = fontHeight + hpad + (pad * 2);
            this.Width = (TodaySize * 7) + (pad * 2);
            MakeLayout();

            // Sets the date again just before filling the grid, so the grid matches the date read
            // at the end of construction.
            currentDate = DateTime.Now;
            MakeDays();
        }

        private void MakeLayout()
        {
            // MakeLayout sets Size at its end, which raises a resize that calls MakeLayout again.
            // This check stops that second pass once the size matches, and makes the control
            // refuse other sizes only when the size really changes.
            if (lastSize == this.Size)
                return;

            // Column width. For example, with fontHeight 19, hpad 8 and pad 4, a column is 19 + 8
            // + 8 = 35 px, and the header is 245 px wide and 27 px tall.
            int TodaySize = fontHeight + hpad + (pad * 2);

            headerRect = new Rectangle(pad, pad, TodaySize * 7, pad + fontHeight + pad);
            // Square header buttons sized to the header height less the padding; 27 - 8 = 19 px in
            // that example.
            int ButtonSize = headerRect.Height - pad * 2;

            prevYear = new DayRect(DayRectType.PrevYear, headerRect.Left, headerRect.Top + pad, ButtonSize, ButtonSize);
            prevMonth = new DayRect(DayRectType.PrevMonth, prevYear.Rect.Right + pad, headerRect.Top + pad, ButtonSize, ButtonSize);
            // Year buttons sit at the outer edges and month buttons just inside them, leaving the
            // centre free for the month title.
            nextYear = new DayRect(DayRectType.NextYear, headerRect.Right - ButtonSize, headerRect.Top + pad, ButtonSize, ButtonSize);
            nextMonth = new DayRect(DayRectType.NextMonth, nextYear.Rect.Left - ButtonSize - pad, headerRect.Top + pad, ButtonSize, ButtonSize);

            int LineHeight = fontHeight + pad * 2;

            // Rows start one pixel below the header. With LineHeight 27 and header bottom 31, row
            // 0 starts at y 32 and row 6 ends at 221.
            for (int y = 0; y < 7; y++)
                for (int x = 0; x < 7; x++)
                    days[y, x].SetRect(TodaySize * x + headerRect.Left, LineHeight * y + headerRect.Bottom + 1, TodaySize, LineHeight);

            // The footer sits one pixel below the last grid row, with the header's width and one
            // row's height; at y 222 in that example.
            footerRect = new Rectangle(headerRect.Left, days[6, 0].Rect.Bottom + 1, headerRect.Width, LineHeight);

            int SectionHour, SectionMinuteOrSecond;
            using (Graphics g = this.CreateGraphics())
            {
                // Hour, minute and AM/PM fields all use the width of "00:", and the second field
                // the width of "00", as measured in the current font.
                SectionHour = g.MeasureString("00:", font).ToSize().Width;
                SectionMinuteOrSecond = g.MeasureString("00", font).ToSize().Width;
            }
            today = new DayRect(DayRectType.Now, footerRect.Left + pad, footerRect.Top + pad, footerRect.Height - (pad * 2), footerRect.Height - (pad * 2));

            int timeControlRight = footerRect.Right;
            // Arrows are three quarters of the footer height wide; up takes the top half and down
            // the rest, so an odd height gives down the extra pixel.
            int arrowWidth = Convert.ToInt32(footerRect.Height * 0.75);

            up = new DayRect(DayRectType.UpTime, timeControlRight - arrowWidth, footerRect.Top, arrowWidth, footerRect.Height / 2);
            down = new DayRect(DayRectType.DownTime, up.Rect.Left, up.Rect.Bottom, arrowWidth, footerRect.Height - up.Rect.Height);
            // The time fields are laid out right to left from the arrows: AM/PM, second, minute,
            // hour. Whatever remains between the "now" button and the hour field becomes dateRect.
            ampm = new DayRect(DayRectType.AMPM, up.Rect.Left - SectionHour, footerRect.Top, SectionHour, footerRect.Height);
            second = new DayRect(DayRectType.Second, ampm.Rect.Left - SectionMinuteOrSecond, ampm.Rect.Top, SectionMinuteOrSecond, ampm.Rect.Height);
            minute = new DayRect(DayRectType.Minute, second.Rect.Left - SectionHour, second.Rect.Top, SectionHour, second.Rect.Height);
            hour = new DayRect(DayRectType.Hour, minute.Rect.Left - SectionHour, minute.Rect.Top, SectionHour, minute.Rect.Height);
            dateRect = new Rectangle(today.Rect.Right + pad, footerRect.Top, hour.Rect.Left - (today.Rect.Right + pad), footerRect.Height);

            // The control is forced to exactly fit its content plus a pad margin. With the example
            // numbers that is 253 by 253.
            this.lastSize = new Size(headerRect.Width + (pad * 2), footerRect.Bottom + pad);
            this.Size = this.lastSize;
        }
        private void MakeDays()
        {
            // Starts from the first of the month and steps back by its DayOfWeek (Sunday is 0). A
            // month starting on a Wednesday begins the grid three days earlier.
            DateTime Current = new DateTime(currentDate.Year, currentDate.Month, 1);
            Current = Current.AddDays(-1 * Convert.ToInt32(Current.DayOfWeek));
            // The first index is the row here. Rows 1 to 6 receive 42 consecutive dates, so every
            // month fits, with leading and trailing days from the neighbouring months.
            for (int x = 1; x < 7; x++)
            {
                for (int y = 0; y < 7; y++)
                {
                    days[x, y].Date = Current;
                    // The header row copies row 1's dates so each header cell knows which weekday
                    // its column is.
                    if (x == 1)
                        days[0, y].Date = Current;
                    Current = Current.AddDays(1);
                }
            }
        }

        /// <summary>
        /// Left empty because OnPaint fills the whole client area from its buffer, so a separate
        /// background erase is not needed.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Paints everything into the offscreen buffer, then copies it to the screen in one
            // call. Sections outside the clip rectangle are left as plain background in the
            // buffer; since the paint Graphics is clipped, only the invalidated area reaches the
            // screen.
            if (buffer == null)
            {
                buffer = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                bufferG = Graphics.FromImage(buffer);
            }
            bufferG.FillRectangle(backgroundBrush, this.ClientRectangle);

            // Header: background, the month and year title centred, then the four navigation
            // buttons drawn over it.
            if (headerRect.IntersectsWith(e.ClipRectangle))
            {
                bufferG.FillRectangle(headerBackgroundBrush, headerRect);
                bufferG.DrawString(currentDate.ToString("MMMM yyyy"), fontBold, headerTextBrush, headerRect, centerCenterFormat);
                prevYear.Draw(bufferG, this);
                prevMonth.Draw(bufferG, this);
                nextMonth.Draw(bufferG, this);
                nextYear.Draw(bufferG, this);
            }
            // Only cells touching the clip area are redrawn, so invalidating one cell's rectangle
            // repaints just that cell.
            foreach (var Day in days)
                if (Day.Rect.IntersectsWith(e.ClipRectangle))
                    Day.Draw(bufferG, this);

            // Light separator under the weekday header row, inset 3 and 4 pixels from the row's
            // ends.
            bufferG.DrawLine(borderHighlight, days[0, 0].Rect.Left + 3, days[0, 0].Rect.Bottom - 1, days[0, 6].Rect.Right - 4, days[0, 6].Rect.Bottom - 1);


            // Footer parts are drawn in a fixed order onto the footer background, ending with the
            // short date string in dateRect.
            if (footerRect.IntersectsWith(e.ClipRectangle))
            {
                bufferG.FillRectangle(footerBackgroundBrush, footerRect);
                today.Draw(bufferG, this);
                up.Draw(bufferG, this);
                down.Draw(bufferG, this);
                ampm.Draw(bufferG, this);
                second.Draw(bufferG, this);
                minute.Draw(bufferG, this);
                hour.Draw(bufferG, this);
                bufferG.DrawString(currentDate.ToShortDateString(), font, textBrush, dateRect, rightCenterFormat);
            }

            bufferG.DrawRectangle(borderPen, new Rectangle(0, 0, ClientRectangle.Width - 1, ClientRectangle.Height - 1));
            e.Graphics.DrawImage(buffer, 0, 0);
        }

        /// <summary>
        /// Drops the buffer so the next paint allocates one at the new client size, then redoes the
        /// layout, which may reset the size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (buffer != null)
            {
                bufferG.Dispose();
                buffer = null;
            }
            MakeLayout();
            this.Invalidate();
        }

        /// <summary>
        /// Returns the area under a point, checking the header buttons, then the footer items, then
        /// the grid. The first match wins, and null means empty space.
        /// </summary>
        private DayRect HitTest(Point Position)
        {
            if (prevYear.Rect.Contains(Position))
                return prevYear;
            if (prevMonth.Rect.Contains(Position))
                return prevMonth;
            if (nextYear.Rect.Contains(Position))
                return nextYear;
            if (nextMonth.Rect.Contains(Position))
                return nextMonth;

            if (today.Rect.Contains(Position))
                return today;
            if (up.Rect.Contains(Position))
                return up;
            if (down.Rect.Contains(Position))
                return down;
            if (ampm.Rect.Contains(Position))
                return ampm;
            if (second.Rect.Contains(Position))
                return second;
            if (minute.Rect.Contains(Position))
                return minute;
            if (hour.Rect.Contains(Position))
                return hour;

            // Grid cells are checked last, and weekday headers can be hit too.
            foreach (DayRect Day in days)
                if (Day.Rect.Contains(Position))
                    return Day;
            return null;
        }

        /// <summary>
        /// Matches by date part only and returns the first cell in row order. Row 0 carries row 1's
        /// dates, so a date in the first week is found in the header row.
        /// </summary>
        private DayRect FindDate(DateTime Date)
        {
            foreach (DayRect Day in days)
                if (Day.Date == Date.Date)
                    return Day;
            return null;
        }

        /// <summary>
        /// Records the pressed area and shows its pressed state right away. The action waits for
        /// mouse up.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            hitButton = HitTest(new Point(e.X, e.Y));
            if (hitButton != null)
                overHitButton = true;

            // Clicking empty space drops the time field selection and repaints the footer so the
            // highlight and arrows disappear.
            if (hitButton == null && selectedTime != null)
            {
                selectedTime = null;
                Invalidate(footerRect);
            }
            if (hitButton != null)
                Invalidate(hitButton.Rect);
        }

        /// <summary>
        /// Moves currentDate to Date. Unless ChangeTimeAlso is set, only the day changes and the
        /// current time of day is kept. It rebuilds the grid only when the month or year differs,
        /// always clears the time field selection, and raises DateChanged when asked.
        /// </summary>
        private void JumpToDate(DateTime Date, bool FireDateChangedEvent, bool ChangeTimeAlso)
        {
            DayRect OldDate = FindDate(currentDate);

            // If the current date is not on the grid, the control just repaints and the requested
            // date is ignored.
            if (OldDate == null)
            {
                Invalidate();
                return;
            }

            // Crossing into another month or year needs new grid dates before repainting.
            if (OldDate.Date.Month != Date.Month || OldDate.Date.Year != Date.Year)
            {
                if (ChangeTimeAlso)
                    currentDate = Date;
                else
                    currentDate = new DateTime(Date.Year, Date.Month, Date.Day, currentDate.Hour, currentDate.Minute, currentDate.Second);

                selectedTime = null;
                MakeDays();
                Invalidate();
            }
            else {
                // Same month: the grid stays and only the date and the repaint change.
                if (ChangeTimeAlso)
                    currentDate = Date;
                else
                    currentDate = new DateTime(Date.Year, Date.Month, Date.Day, currentDate.Hour, currentDate.Minute, currentDate.Second);
                    selectedTime = null;
                Invalidate();
            }
            // Handlers get null event args. Any exception they throw is caught and discarded here.
            if (FireDateChangedEvent && ed != null)
                try {
                    ed(this, null);
                } catch { }
        }

        /// <summary>
        /// Acts only when the button is released over the same area it was pressed on. Whatever
        /// happens, the press state is cleared and the button's area is repainted.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (hitButton != null)
            {
                // Copied before hitButton is cleared so the pressed area can still be invalidated
                // afterwards.
                Rectangle ButtonRect = hitButton.Rect;

                if (hitButton.Rect.Contains(new Point(e.X, e.Y)))
                {
                    switch (hitButton.Type)
                    {
                        case DayRectType.Normal:
                            JumpToDate(hitButton.Date, true, false);
                            break;

                        case DayRectType.Now:
                            JumpToDate(DateTime.Now, true, true);
                            break;

                        case DayRectType.WeekdayHeader:
                            // Moves within the current week to the clicked weekday. From a
                            // Wednesday (3), clicking the Friday column (5) adds 2 days. This does
                            // not raise DateChanged.
                            JumpToDate(currentDate.AddDays(Convert.ToInt32(hitButton.Date.DayOfWeek) - Convert.ToInt32(currentDate.DayOfWeek)), false, false);
                            Invalidate(FindDate(currentDate).Rect);
                            break;

                        // Navigation keeps the day and time. AddMonths and AddYears clamp the day,
                        // so January 31 plus a month gives the last day of February.
                        case DayRectType.NextYear:
                            JumpToDate(currentDate.AddYears(1), false, false);
                            break;

                        case DayRectType.NextMonth:
                            JumpToDate(currentDate.AddMonths(1), false, false);
                            break;

                        case DayRectType.PrevYear:
                            JumpToDate(currentDate.AddYears(-1), false, false);
                            break;

                        case DayRectType.PrevMonth:
                            JumpToDate(currentDate.AddMonths(-1), false, false);
                            break;

                        case DayRectType.Hour:
                        case DayRectType.Minute:
                        case DayRectType.Second:
                        case DayRectType.AMPM:
                            // Clicking a time field selects it, and clicking it again deselects
                            // it.
                            if (selectedTime == hitButton)
                                selectedTime = null;
                            else
                                selectedTime = hitButton;
                            Invalidate(footerRect);
                            break;

                        case DayRectType.UpTime:
                            // AM/PM swaps the hour by 12, for example 9 becomes 21. Hour, minute
                            // and second wrap within their own range without carrying, so 23 goes
                            // to 0 on the same day. The date is changed directly, and DateChanged
                            // is not raised.
                            if (selectedTime == ampm)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        (currentDate.Hour < 12) ? currentDate.Hour + 12 : currentDate.Hour - 12,
                                                        currentDate.Minute,
                                                        currentDate.Second);
                            else if (selectedTime == hour)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        (currentDate.Hour < 23) ? currentDate.Hour + 1 : 0,
                                                        currentDate.Minute,
                                                        currentDate.Second);
                            else if (selectedTime == minute)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        currentDate.Hour,
                                                        (currentDate.Minute < 59) ? currentDate.Minute + 1 : 0,
                                                        currentDate.Second);
                            else if (selectedTime == second)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        currentDate.Hour,
                                                        currentDate.Minute,
                                                        (currentDate.Second < 59) ? currentDate.Second + 1 : 0);

                            Invalidate(footerRect);
                            break;
                        // Mirror of the up arrow: AM/PM swaps the same way, and the other fields
                        // count down and wrap, 0 to 23 or 0 to 59.
                        case DayRectType.DownTime:
                            if (selectedTime == ampm)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        (currentDate.Hour < 12) ? currentDate.Hour + 12 : currentDate.Hour - 12,
                                                        currentDate.Minute,
                                                        currentDate.Second);
                            else if (selectedTime == hour)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        (currentDate.Hour > 0) ? currentDate.Hour - 1 : 23,
                                                        currentDate.Minute,
                                                        currentDate.Second);
                            else if (selectedTime == minute)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        currentDate.Hour,
                                                        (currentDate.Minute > 0) ? currentDate.Minute - 1 : 59,
                                                        currentDate.Second);
                            else if (selectedTime == second)
                                currentDate = new DateTime(currentDate.Year,
                                                        currentDate.Month,
                                                        currentDate.Day,
                                                        currentDate.Hour,
                                                        currentDate.Minute,
                                                        (currentDate.Second > 0) ? currentDate.Second - 1 : 59);

                            Invalidate(footerRect);
                            break;
                    }
                }

                hitButton = null;
                overHitButton = false;
                Invalidate(ButtonRect);
            }
        }

        /// <summary>
        /// Repaints only when the pointer crosses the pressed area's edge, switching its highlight
        /// on or off.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            bool oldOverHitButton = overHitButton;
            overHitButton = hitButton != null && hitButton.Rect.Contains(new Point(e.X, e.Y));
            if (oldOverHitButton != overHitButton)
            {
                if (hitButton != null)
                    Invalidate(hitButton.Rect);
                else
                    Invalidate();
            }
        }

        /// <summary>
        /// Setting the value repaints and rebuilds the grid only when the month or year changes. It
        /// neither raises DateChanged nor clears the time field selection.
        /// </summary>
        public DateTime Value
        {
            get
            {
                return currentDate;
            }
            set
            {
                if (currentDate.Year != value.Year || currentDate.Month != value.Month)
                {
                    currentDate = value;
                    this.MakeDays();
                }
                else
                {
                    currentDate = value;
                }
                this.Invalidate();
            }
        }

        /// <summary>
        /// Releases the offscreen buffer's Graphics; the shared static brushes, fonts and icons
        /// stay alive.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (buffer != null)
            {
                bufferG.Dispose();
                buffer = null;
                bufferG = null;
            }
        }

        /// <summary>
        /// Arrows move by a day or a week, Page Up and Page Down by a month, all without raising
        /// DateChanged; Enter raises it for the current date. Only these keys are marked handled.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            bool usable = true;
            switch (e.KeyCode)
            {
                case Keys.Up:
                    JumpToDate(currentDate.AddDays(-7), false, false);
                    break;
                case Keys.Down:
                    JumpToDate(currentDate.AddDays(7), false, false);
                    break;
                case Keys.Left:
                    JumpToDate(currentDate.AddDays(-1), false, false);
                    break;
                case Keys.Right:
                    JumpToDate(currentDate.AddDays(1), false, false);
                    break;
                case Keys.PageUp:
                    JumpToDate(currentDate.AddMonths(-1), false, false);
                    break;
                case Keys.PageDown:
                    JumpToDate(currentDate.AddMonths(1), false, false);
                    break;
                case Keys.Enter:
                    JumpToDate(currentDate, true, false);
                    break;
                default:
                    usable = false;
                    break;
            }
            if (usable)
                e.Handled = true;

        }

        /// <summary>
        /// Makes the arrow, page and Enter keys reach OnKeyDown instead of being taken for focus
        /// movement or dialog buttons. Next, Prior and Return are the same Keys values as PageDown,
        /// PageUp and Enter.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Left:
                case Keys.Right:
                case Keys.Next:
                case Keys.Prior:
                case Keys.Return:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Runs before any instance is built, so the brushes and the still-empty StringFormats
        /// exist when the first instance constructor configures them.
        /// </summary>
        static MFCalendar()
        {
            backgroundBrush = new SolidBrush(Color.White);
            selectionBrush = new SolidBrush(Color.Navy);
            textBrush = new SolidBrush(Color.Black);
            selectionTextBrush = new SolidBrush(Color.White);
            hitBrush = new SolidBrush(Color.Blue);
            hitTextBrush = new SolidBrush(Color.Orange);
            currentDayBorderPen = new Pen(Color.Red);
            borderPen = new Pen(Color.DimGray);

            buttonBrush = new SolidBrush(Color.Gainsboro);

            borderHighlight = new Pen(Color.GhostWhite);
            borderShadow = new Pen(Color.DarkGray);

            headerBackgroundBrush = new SolidBrush(Color.Gainsboro);
            headerButtonBackgroundBrush = new SolidBrush(Color.DarkGray);
            headerTextBrush = new SolidBrush(Color.FromArgb(27, 51, 97));

            footerBackgroundBrush = new SolidBrush(Color.Gainsboro);

            dayHeaderTextBrush = new SolidBrush(Color.RoyalBlue);
            dimTextBrush = new SolidBrush(Color.LightGray);

            SizeF currentDPI = TelleRa.DotNet.UserInterface.UI.CurrentDPI;
            // Both spacings scale with the horizontal DPI and are rounded. At 96 DPI, pad becomes
            // 4 and hpad becomes 8.
            pad = Convert.ToInt32(currentDPI.Width * 0.04166);
            hpad = Convert.ToInt32(TelleRa.DotNet.UserInterface.UI.CurrentDPI.Width * 0.08333);

            centerCenterFormat = new StringFormat();
            rightCenterFormat = new StringFormat();
            leftCenterFormat = new StringFormat();
        }
    }
}
