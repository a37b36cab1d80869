/*
 * Edits a Font property through frmFontEditor, seeding the dialog with the current value and
 * parenting it to the design host when that host is a control.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Resources;
using TelleRa.DotNet.ScreenDesign;

namespace TelleRa.DotNet.Controls {
    public class MFFontEditor : FontEditor {

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
            Font Font = null;
            if (value is System.Drawing.Font) { Font = (Font)value; }

            // The explicit cast throws InvalidCastException when the context's container doesn't
            // implement IMFDesignerHost.
            IMFDesignerHost Host = (IMFDesignerHost)context.Container;
            Control ParentControl = null;
            if (Host is System.Windows.Forms.Control) { ParentControl = (Control)Host; }

            using (frmFontEditor Dlg = new frmFontEditor(Font, "Change Font")) {
                if (Dlg.ShowDialog(ParentControl) == System.Windows.Forms.DialogResult.OK) {
                    return Dlg.SelectedFont;
                }

                // Cancel, or any result other than OK, returns the original value, so the property
                // stays unchanged.
                return value;
            }
        }

    }
}
