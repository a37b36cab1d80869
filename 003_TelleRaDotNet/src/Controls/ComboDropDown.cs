/*
 * Shows a popup for a ClientStep, picked by the step's Style: a calendar, a numeric keypad, an
 * alpha keypad, or otherwise a list box filled from RunningListEntry items. Each popup is added to
 * the step's top-level control. It is placed in screen coordinates, flipped above the step when it
 * would run past the bottom, and then converted to client coordinates. A choice or an abort is
 * reported back through the step's DateTimeSelected, DropDownListItemSelected or DropDownAborted,
 * and Detach then unhooks, removes and disposes the popup and clears both parent references.
 * bHoldDetach keeps focus changes made while showing the popup or while notifying the step from
 * tearing it down early.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.AppRuntime;

namespace TelleRa.DotNet.Controls
{
    class ComboDropDown
    {
        ClientStep parent;
        ListBox lb;
        MFCalendar cal;
        NumericKeypad kp;
        AlphaKeypad ap;
        /// <summary>
        /// While true, Detach and the lost-focus and Escape handlers return at once. It is set
        /// around Show/Focus and around parent callbacks, because the focus moves these cause would
        /// otherwise close the popup halfway through.
        /// </summary>
        bool bHoldDetach;
        Control topLevelParent;
        /// <summary>
        /// Set on list KeyDown and cleared on KeyUp, so arrow-key moves through the list do not
        /// commit a choice. cal_DateChanged checks it too.
        /// </summary>
        public bool ignoreValueChange;

        internal ComboDropDown(List<RunningListEntry> ItemsCollection, object Value, ClientStep ParentControl)
        {
            parent = ParentControl;
            topLevelParent = parent.TopLevelControl;
            ignoreValueChange = false;
            // r is the step and tl is the top-level client area, both in screen coordinates so
            // they can be compared directly.
            Rectangle r = parent.RectangleToScreen(parent.ClientRectangle);
            Rectangle tl = topLevelParent.RectangleToScreen(topLevelParent.ClientRectangle);
            if (parent.Style == TelleRa.ScreenDesign.StepStyle.Calendar)
            {
                cal = new MFCalendar();
                // The calendar is right-aligned with the step unless that would start left of the
                // top-level area, in which case it is left-aligned. It starts at the step's bottom
                // minus 1, overlapping one pixel. Example: step right edge 150, calendar 200 wide,
                // tl.Left 0 gives -50 < 0, so it is left-aligned.
                if ((r.Right - cal.Width) < tl.Left)
                    r = new Rectangle(r.Left, r.Top + r.Height - 1, r.Width, cal.Height);
                else
                    r = new Rectangle(r.Right - cal.Width, r.Top + r.Height - 1, r.Width, cal.Height);
                // If the popup would pass the bottom, it moves above the step. Example: step top
                // 400, height 20, calendar 150 gives top 419; the shift of 20+150-2=168 gives 251,
                // so the bottom sits at 401, one pixel over the step.
                if (r.Top + cal.Height > tl.Bottom)
                    r.Offset(0, -1 * (parent.ClientRectangle.Height + cal.Height - 2));
                // Converted to top-level client coordinates because the popup becomes a child of
                // that control.
                r = topLevelParent.RectangleToClient(r);
                // Defaults to now. Text values are parsed through ToString(), and a failed parse
                // keeps now.
                DateTime d = DateTime.Now;
                if (Value is DateTime)
                    d = (DateTime)Value;
                else if (Value is String || Value is TelleRa.DotNet.ScreenDesign.StepDisplayInfo)
                    try
                    {
                        d = Convert.ToDateTime(Value.ToString());
                    }
                    catch { }
                cal.Value = d;
                bHoldDetach = true;
                cal.DateChanged += cal_DateChanged;
                cal.LostFocus += cal_LostFocus;
                cal.KeyPress += new KeyPressEventHandler(cal_KeyPress);
                topLevelParent.Controls.Add(cal);
                cal.Location = r.Location;
                cal.Show();
                cal.BringToFront();
                cal.Focus();
                bHoldDetach = false;
                return;
            }
            else if (parent.Style == TelleRa.ScreenDesign.StepStyle.NumericKeypad)
            {
                kp = new NumericKeypad();
                if ((r.Right - kp.Width) < tl.Left)
                    r = new Rectangle(r.Left, r.Top + r.Height - 1, kp.Width, kp.Height);
                else
                    r = new Rectangle(r.Right - kp.Width + 2, r.Top + r.Height - 1, kp.Width, kp.Height);
                // If the keypad would stick out more than 2 pixels past the right edge, it is
                // centred horizontally instead. Example: tl 0..320 and keypad 240 wide gives a
                // left of (320-240)/2 = 40.
                if (r.Right > tl.Right + 2)
                    r = new Rectangle(tl.Left + (tl.Width - kp.Width) / 2, r.Top, kp.Width, kp.Height);
                if (r.Top + kp.Height > tl.Bottom)
                    r.Offset(0, -1 * (parent.ClientRectangle.Height + kp.Height - 2));
                r = topLevelParent.RectangleToClient(r);
                // A read-only step passes null instead of its text box.
                kp.Bind(ParentControl.ReadOnly ? null : ParentControl.txt);
                bHoldDetach = true;
                kp.PreviewKey += new AlphaKeypad.PreviewKeyHandler(ap_PreviewKey);
                topLevelParent.Controls.Add(kp);
                kp.Location = new Point(r.Left, r.Top);
                kp.Show();
                kp.BringToFront();
                // Unlike the calendar, focus goes back to the step rather than to the keypad.
                ParentControl.Focus();
                bHoldDetach = false;
                return;
            }
            else if (parent.Style == TelleRa.ScreenDesign.StepStyle.AlphaKeypad)
            {
                ap = new AlphaKeypad();
                if ((r.Right - ap.Width) < tl.Left)
                    r = new Rectangle(r.Left, r.Top + r.Height - 1, ap.Width, ap.Height);
                else
                    r = new Rectangle(r.Right - ap.Width + 2, r.Top + r.Height - 1, ap.Width, ap.Height);
                if (r.Right > tl.Right + 2)
                    r = new Rectangle(tl.Left + (tl.Width - ap.Width) / 2, r.Top, ap.Width, ap.Height);
                if (r.Top + ap.Height > tl.Bottom)
                    r.Offset(0, -1 * (parent.ClientRectangle.Height + ap.Height - 2));
                r = topLevelParent.RectangleToClient(r);
                ap.Bind(ParentControl.ReadOnly ? null : ParentControl.txt);
                bHoldDetach = true;
                ap.PreviewKey += new AlphaKeypad.PreviewKeyHandler(ap_PreviewKey);
                topLevelParent.Controls.Add(ap);
                ap.Location = new Point(r.Left, r.Top);
                ap.Show();
                ap.BringToFront();
                ParentControl.Focus();
                bHoldDetach = false;
                return;
            }
            // List box path, used for every other style.
            lb = new ListBox();
            lb.BorderStyle = BorderStyle.FixedSingle;
            if (ItemsCollection != null)
            {
                try
                {
                    lb.BeginUpdate();
                    int g, c, i;
                    g = -1;
                    // Picks the first entry whose Value is the same reference as Value or Equals
                    // it. An entry with a null Value throws on Equals; the empty catch skips that
                    // entry.
                    for (c = ItemsCollection.Count, i = 0; i < c; i++)
                    {
                        lb.Items.Add(ItemsCollection[i]);
                        try
                        {
                            if (g == -1)
                                if (((object)ItemsCollection[i].Value == Value || ((object)ItemsCollection[i].Value).Equals(Value)))
                                    g = i;
                        }
                        catch { }
                    }
                    if (g > -1)
                        lb.SelectedIndex = g;
                }
                finally
                {
                    lb.EndUpdate();
                }
            }

            Graphics gr = null;
            lb.Font = parent.Font;
            // Fallback row height, used when measuring gives nothing usable.
            int newHeight = 115;
            try
            {
                gr = parent.CreateGraphics();
                // The item height is the measured height of a sample string in the step's font.
                // Results outside 1..255 are replaced by 115 and ItemHeight is left unchanged.
                newHeight = RawWindows.MeasureTextHeight(gr, parent.Font, "Xj".ToString(), lb.ClientRectangle).Height;
                if (newHeight > 0 && newHeight < 256)
                    lb.ItemHeight = newHeight;
                else
                    newHeight = 115;
                int maxHeight = 6;
                try
                {
                    // Maximum visible rows is 40% of the top-level height divided by the row
                    // height. Example: 600 high with 15-pixel rows gives 16. It stays 6 if the
                    // conversion throws.
                    maxHeight = Convert.ToInt32(parent.TopLevelControl.Height * .4 / newHeight);
                }
                catch { }
                // Fewer items than the maximum gives exactly one row per item with integral
                // height. Otherwise the list is capped at the maximum with partial rows allowed. A
                // null or empty collection keeps a single row's height. Example: 3 items at 15
                // pixels gives 45.
                if (ItemsCollection != null && ItemsCollection.Count > 0 && ItemsCollection.Count < maxHeight)
                {
                    newHeight *= ItemsCollection.Count;
                    lb.IntegralHeight = true;
                }
                else if (ItemsCollection != null && ItemsCollection.Count >= maxHeight)
                {
                    newHeight *= maxHeight;
                    lb.IntegralHeight = false;
                }
                // Never taller than half the primary screen.
                if (newHeight > Screen.PrimaryScreen.Bounds.Height / 2)
                    newHeight = Screen.PrimaryScreen.Bounds.Height / 2;
            }
            finally
            {
                if (gr != null)
                    gr.Dispose();
            }
            // Adds 4 pixels over the rows' height. Example: 45 becomes 49.
            lb.Height = newHeight + 4;
            // Unlike the keypads and calendar, the list starts exactly at the step's bottom, with
            // no one-pixel overlap.
            r = new Rectangle(r.Left, r.Top + r.Height, r.Width, lb.Height);
            // The list is narrowed to skip the label area, with a minimum width of 40. Example: a
            // left label 100 pixels wide on a 300-wide step moves the list right by 101 and makes
            // it 199 wide.
            int fullLabelWidth = UI.GetFullPixelsFromInches(parent.LabelWidth);
            if (parent.LabelPosition == TelleRa.ScreenDesign.LabelPosition.Top && r.Width - parent.LabelWidth > 25)
                r = new Rectangle(r.Left, r.Top, r.Width - fullLabelWidth >= 40 ? r.Width - fullLabelWidth : 40, r.Height);
            else if (parent.LabelPosition == TelleRa.ScreenDesign.LabelPosition.Left)
                r = new Rectangle(r.Left + fullLabelWidth + 1, r.Top, r.Width - fullLabelWidth - 1 >= 40 ? r.Width - fullLabelWidth - 1 : 40, r.Height);
            if (r.Top + lb.Height > tl.Bottom)
                r.Offset(0, -1 * (parent.ClientRectangle.Height + lb.Height - 2));
            r = topLevelParent.RectangleToClient(r);
            lb.Location = new Point(r.Left, r.Top);
            lb.Size = new Size(r.Width, r.Height);
            // Assigning Parent adds the list to the top-level control's children.
            lb.Parent = topLevelParent;
            lb.KeyUp += new KeyEventHandler(lb_KeyUp);
            lb.KeyDown += new KeyEventHandler(lb_KeyDown);
            lb.MouseUp += new MouseEventHandler(lb_MouseUp);
            lb.LostFocus += new EventHandler(lb_LostFocus);
            lb.BringToFront();
            lb.Focus();
        }

        /// <summary>
        /// Enter commits the shown date by calling cal_DateChanged directly, after clearing
        /// ignoreValueChange. Escape aborts unless a hold is active.
        /// </summary>
        void cal_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                ignoreValueChange = false;
                cal_DateChanged(null, null);
            }
            else if (e.KeyChar == '\u001B')
            {
                if (bHoldDetach)
                    return;
                if (parent != null)
                    parent.DropDownAborted();
                Detach();
                e.Handled = true;
            }
        }

        /// <summary>
        /// forceDetach clears the hold so the popup is removed even while it is being shown or
        /// while the step is being notified.
        /// </summary>
        internal void Detach(bool forceDetach)
        {
            if (forceDetach)
                bHoldDetach = false;
            Detach();
        }

        /// <summary>
        /// Only one popup exists per instance, so only one branch runs. Exceptions are swallowed,
        /// but parent and topLevelParent are still cleared, so a second call or any later handler
        /// finds parent null and does nothing to the step.
        /// </summary>
        internal void Detach()
        {
            if (bHoldDetach)
                return;
            try
            {
                if (parent != null)
                {
                    if (cal != null)
                    {
                        cal.DateChanged -= cal_DateChanged;
                        cal.LostFocus -= cal_LostFocus;
                        cal.KeyPress -= cal_KeyPress;
                        topLevelParent.Controls.Remove(cal);
                        cal.Dispose();
                        cal = null;
                    }
                    else if (kp != null)
                    {
                        kp.PreviewKey -= ap_PreviewKey;
                        topLevelParent.Controls.Remove(kp);
                        kp.Dispose();
                        kp = null;
                    }
                    else if (ap != null)
                    {
                        ap.PreviewKey -= ap_PreviewKey;
                        topLevelParent.Controls.Remove(ap);
                        // The alpha keypad is unbound from the text box before it is disposed.
                        ap.Bind(null);
                        ap.Dispose();
                        ap = null;
                    }
                    else
                    {
                        lb.MouseUp -= lb_MouseUp;
                        lb.LostFocus -= lb_LostFocus;
                        lb.KeyUp -= lb_KeyUp;
                        lb.KeyDown -= lb_KeyDown;
                        // The area under the list is invalidated before the list is unparented,
                        // and Update repaints it at once.
                        topLevelParent.Invalidate(lb.Bounds);
                        lb.Parent = null;
                        topLevelParent.Update();
                        lb.Dispose();
                        lb = null;
                    }
                }
            }
            catch
            { }
            parent = null;
            topLevelParent = null;
        }

        /// <summary>
        /// Losing focus reports a null entry to the step and closes the list.
        /// </summary>
        void lb_LostFocus(object sender, EventArgs e)
        {
            if (bHoldDetach)
                return;
            if (parent != null)
                parent.DropDownListItemSelected(null,0);
            Detach();
        }

        void lb_KeyDown(object sender, KeyEventArgs e)
        {
            ignoreValueChange = true;
        }

        /// <summary>
        /// The flag is cleared before Return calls lb_MouseUp, so Return commits the highlighted
        /// entry.
        /// </summary>
        void lb_KeyUp(object sender, KeyEventArgs e)
        {
            ignoreValueChange = false;
            if (e.KeyCode == Keys.Return)
            {
                lb_MouseUp(null, null);
            }
            else if(e.KeyCode == Keys.Escape)
            {
                if (parent != null)
                {
                    // c keeps the step so it can still be focused after the abort callback.
                    Control c = parent;
                    parent.DropDownAborted();
                    c.Focus();
                }
                Detach();
            }
        }

        void lb_SelectedIndexChanged(object sender, EventArgs e)
        {
            lb_MouseUp(null, null);
        }

        /// <summary>
        /// Clicks that leave nothing selected are ignored. The hold around the callback stops the
        /// focus move it causes from firing lb_LostFocus's null report.
        /// </summary>
        void lb_MouseUp(object sender, MouseEventArgs e)
        {
            if (ignoreValueChange)
                return;
            if (lb.SelectedIndex == -1)
                return;
            bHoldDetach = true;
            if (parent != null)
                parent.DropDownListItemSelected((RunningListEntry)lb.SelectedItem, 0);
            bHoldDetach = false;
            Detach();
        }

        void cal_LostFocus(object sender, EventArgs e)
        {
            if (bHoldDetach)
                return;
            if(parent != null)
                parent.DropDownAborted();
            Detach();
        }

        /// <summary>
        /// The calendar is hidden and the step focused before the date is reported. The hold makes
        /// the resulting LostFocus a no-op, and Detach runs once the hold is released.
        /// </summary>
        void cal_DateChanged(object sender, EventArgs e)
        {
            if (ignoreValueChange)
                return;
            bHoldDetach = true;
            DateTime d = cal.Value;
            if (parent != null)
            {
                parent.Focus();
                cal.Visible = false;
                parent.DateTimeSelected(d);
            }
            
            bHoldDetach = false;
            Detach();
        }

        /// <summary>
        /// Shared by both keypads. Enter and Escape both abort and close, and Cancel stops the
        /// keypad from handling the key.
        /// </summary>
        void ap_PreviewKey(char KeyChar, ref bool Cancel)
        {
            if (KeyChar == '\r' || KeyChar == '\u001B')
            {
                parent.DropDownAborted();
                parent.Focus();
                Detach();
                Cancel = true;
            }
        }
    }
}
