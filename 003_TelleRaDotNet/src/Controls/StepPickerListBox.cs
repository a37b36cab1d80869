/*
 * A list box draws each item as its ToString text on one left-aligned, vertically centred line,
 * with a fixed row height measured from its font. The height is measured at construction and again
 * on each font change, and the handle is then recreated so the new height takes effect.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls {
    public class StepPickerListBox : ListBox {
        /// <summary>
        /// Starts at the list box default, since measuring the font creates the window, which on
        /// some runtimes (Mono) already reads the item height.
        /// </summary>
        private int itemHeight = 13;

        public StepPickerListBox() {
            DrawMode = DrawMode.OwnerDrawFixed;
            MeasureItemHeight();
        }

        private void MeasureItemHeight() {
            using (Graphics g = CreateGraphics()) {
                itemHeight = Convert.ToInt32(Math.Ceiling((g.MeasureString("X_j", Font).Height)));
            }
        }

        /// <summary>
        /// Returns the stored height rather than the base list box value; setting it only stores
        /// the number.
        /// </summary>
        public override int ItemHeight {
            get {
                return itemHeight;
            }
            set {
                itemHeight = value;
            }
        }

        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            MeasureItemHeight();
            // Recreating the handle makes the window take up the newly measured height.
            RecreateHandle();
        }

        /// <summary>
        /// Width is the rounded-up measured width of the item's text; an out-of-range index or null
        /// item gives width 0.
        /// </summary>
        protected override void OnMeasureItem(MeasureItemEventArgs e) {
            object obj = e.Index >= 0 && e.Index < Items.Count ? Items[e.Index] : null;
            int width = 0;
            if (obj != null) {
                width = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(e.Graphics.MeasureString(obj.ToString(), Font).Width)));
            }
            e.ItemHeight = itemHeight;
            e.ItemWidth = width;
        }

        /// <summary>
        /// Any exception while drawing is swallowed. In the designer with no item the control's
        /// name is drawn, and null or empty text leaves only the background.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e) {
            try {
                e.DrawBackground();
                string s = null;
                if (e.Index >= 0 && e.Index < Items.Count) {
                    object obj = Items[e.Index];
                    if (obj != null) {
                        s = obj.ToString();
                    }
                }
                else if (DesignMode) {
                    s = Name;
                }

                if (s != null && s.Length > 0) {
                    e.Graphics.DrawString(s, Font, GraphicCache.GetBrush(e.ForeColor), e.Bounds, GraphicCache.LeftCenterSingleLineFormat);
                }
            }
            catch { }
        }
    }
}
