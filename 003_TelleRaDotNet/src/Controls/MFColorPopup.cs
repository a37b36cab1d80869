/*
 * Shows a single shared ToolStripDropDown that hosts an MFColorChooser near a control, moving the
 * call onto the control's UI thread when needed. This object is handed to the chooser as its
 * IWindowsFormsEditorService. CloseDropDown reads the chooser's color, writes it to the target
 * kept in the drop-down's Tag (a swatch, a panel, or a list cell) and raises ColorChanged. Because
 * the drop-down is static, all instances share it, and Dispose on any instance destroys it until
 * the next show recreates it.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Drawing;
using TelleRa.DotNet.UserInterface;

namespace TelleRa.DotNet.Controls
{
    public class MFColorPopup : IWindowsFormsEditorService, IDisposable
    {
        /// <summary>
        /// Static, so every MFColorPopup shares this one drop-down and its Tag.
        /// </summary>
        static ToolStripDropDown colorFormatDropDownEdit = null;

        public delegate void ShowColorChooserDropDownHandler(Control Control, Point LowerRight, Color CurrentColor, object TargetToChange, bool AllowAlpha, bool AllowEmpty);
        public delegate void ColorChangedHandler(object Target, Color NewColor);
        ColorChangedHandler cg;
        public event ColorChangedHandler ColorChanged { add{cg+=value;} remove{cg-=value;} }

        public void ShowColorChooserDropDown(Control Control, Point LowerRight, Color CurrentColor, object TargetToChange, bool AllowAlpha, bool AllowEmpty)
        {
            if (Control.InvokeRequired)
            {
                // Re-posts itself asynchronously and returns before the drop-down is shown.
                Control.BeginInvoke(new ShowColorChooserDropDownHandler(ShowColorChooserDropDown), new object[] { Control, LowerRight, CurrentColor, TargetToChange, AllowAlpha, AllowEmpty });
                return;
            }
            if (colorFormatDropDownEdit == null)
            {
                colorFormatDropDownEdit = new ToolStripDropDown();
                colorFormatDropDownEdit.BackColor = Color.White;
                colorFormatDropDownEdit.ShowItemToolTips = false;
                colorFormatDropDownEdit.AutoSize = true;
            }
            Control[] refs = null;
            string property = null;
            // Only a swatch target gives the chooser a control reference and the "ColorValue"
            // property name. Other targets pass nulls.
            if (TargetToChange is MFColorSwatch)
            {
                refs = new Control[] { (Control)TargetToChange };
                property = "ColorValue";
            }
            // Clearing first keeps Items[0] as the current chooser, which is what CloseDropDown
            // reads.
            colorFormatDropDownEdit.Items.Clear();
            ToolStripControlHost host = new ToolStripControlHost(new MFColorChooser(CurrentColor, this, refs, property, AllowAlpha, AllowEmpty, true));
            host.AutoSize = true;
            host.Padding = new Padding(0, 0, 0, 0);
            host.Margin = new Padding(0, 0, 0, 0);
            colorFormatDropDownEdit.Items.Add(host);
            colorFormatDropDownEdit.Tag = TargetToChange;
            // An empty LowerRight defaults to the control's bottom-right corner. BelowLeft opens
            // the drop-down down and to the left of that point.
            Point l = LowerRight.IsEmpty ? new Point(Control.Width, Control.Height) : LowerRight;
            colorFormatDropDownEdit.Show(Control, l, ToolStripDropDownDirection.BelowLeft);
            colorFormatDropDownEdit.BackColor = Control.BackColor;
            host.BackColor = Control.BackColor;
            try
            {
                host.Focus();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Needs the drop-down to exist, so it must follow ShowColorChooserDropDown.
        /// </summary>
        public void CloseDropDown()
        {
            colorFormatDropDownEdit.Hide();
            Color color = Color.Empty;
            try
            {
                MFColorChooser mfc = (MFColorChooser)((ToolStripControlHost)colorFormatDropDownEdit.Items[0]).Control;
                color = mfc.CurrentColor;
                if (colorFormatDropDownEdit.Tag is MFColorSwatch)
                {
                    ((MFColorSwatch)colorFormatDropDownEdit.Tag).ColorValue = color;
                }
                else if (colorFormatDropDownEdit.Tag is Panel)
                {
                    Panel p = (Panel)colorFormatDropDownEdit.Tag;
                    p.BackColor = color;
                }
                else if (colorFormatDropDownEdit.Tag is object[])
                {
                    // An array target is expected to hold a GeneralDesktopList followed by two
                    // ints, which are passed to ChangeCellValue. Any cast failure is swallowed.
                    object[] o = (object[])colorFormatDropDownEdit.Tag;
                    GeneralDesktopList g = (GeneralDesktopList)o[0];
                    g.ChangeCellValue((int)o[1], (int)o[2], color);
                }
            }
            catch
            {
            }
            // Raised for every target, recognised or not. The color is Color.Empty if reading the
            // chooser failed.
            if (cg != null)
                try
                {
                    cg(colorFormatDropDownEdit.Tag, color);
                }catch
                {
                }
            // Reset so the next show starts with no target and no host.
            colorFormatDropDownEdit.Tag = null;
            colorFormatDropDownEdit.Items.Clear();
        }

        public void DropDownControl(Control control)
        {
        }

        public DialogResult ShowDialog(Form dialog)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disposes the shared static drop-down, which affects every instance.
        /// </summary>
        public void Dispose()
        {
            if (colorFormatDropDownEdit != null)
            {
                colorFormatDropDownEdit.Items.Clear();
                colorFormatDropDownEdit.Tag = null;
                colorFormatDropDownEdit.Dispose();
                colorFormatDropDownEdit = null;
            }
        }
    }
}
