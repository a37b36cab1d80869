/*
 * Shows toolbox entries in an owner-drawn list and turns a left press, followed by a move out of a
 * small box around the press point, into one BeginDrag event carrying the pressed index.
 * OnMouseDown arms the drag by storing the index and the box. OnMouseMove raises the event and
 * disarms the drag, and OnMouseUp disarms it without raising anything.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// A list of toolbox entries drawn like the dragged control, which raises BeginDrag when the
    /// mouse is pressed on an entry and moved past the system drag distance.
    /// </summary>
    public class DragListBox : ListBox
    {
        /// <summary>
        /// Setting Cancel keeps the drag from starting.
        /// </summary>
        public delegate void BeginDragEvent(object sender, int HitIndex, ref bool Cancel);

        public event BeginDragEvent BeginDrag;

        /// <summary>
        /// Index under the left press, or -1 when no drag is armed.
        /// </summary>
        private int downIndex = -1;
        private Rectangle dragBox = Rectangle.Empty;

        public DragListBox()
        {
            // Owner drawing at a fixed height makes every row go through OnDrawItem.
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a left press on an item arms a drag; a press on empty space gets -1 from
            // IndexFromPoint.
            downIndex = (e.Button == MouseButtons.Left ? IndexFromPoint(e.Location) : -1);
            if (downIndex >= 0)
            {
                Size s = SystemInformation.DragSize;
                // Centred on the press point. With a 4 by 4 drag size and a press at (100, 50),
                // the box is (98, 48, 4, 4), and the drag starts once the pointer leaves it.
                dragBox = new Rectangle(e.X - s.Width / 2, e.Y - s.Height / 2, s.Width, s.Height);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (downIndex >= 0 && (e.Button & MouseButtons.Left) == MouseButtons.Left && !dragBox.Contains(e.Location))
            {
                int index = downIndex;
                // Disarmed before the event is raised, so one press raises BeginDrag at most once
                // while the mouse keeps moving.
                downIndex = -1;
                bool cancel = false;
                if (BeginDrag != null)
                    BeginDrag(this, index, ref cancel);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            downIndex = -1;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            // An index out of range, as with an empty list, gets only its background.
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                e.DrawBackground();
                return;
            }
            object item = Items[e.Index];
            ToolboxItem tool = item as ToolboxItem;
            DragControlDrawStyles style = ((e.State & DrawItemState.Selected) == DrawItemState.Selected) ? DragControlDrawStyles.DrawHighlighted : DragControlDrawStyles.DrawNormal;
            // Toolbox items supply name, company and bitmap; any other item is drawn by its string
            // form alone.
            if (tool != null)
                frmDragControl.DrawControl(e.Graphics, Font, e.Bounds, tool.DisplayName, tool.Company, tool.Bitmap, this, style);
            else
                frmDragControl.DrawControl(e.Graphics, Font, e.Bounds, Convert.ToString(item), null, null, this, style);
        }
    }
}
