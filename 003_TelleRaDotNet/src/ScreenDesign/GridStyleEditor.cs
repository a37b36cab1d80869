using System;
using System.ComponentModel;
using System.Drawing.Design;
using TelleRa.DotNet.AppRuntime;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Editor a GridStyle visually, this just opens the UI in the client grid.
    /// </summary>
    public class GridStyleEditor : UITypeEditor
    {
        public GridStyleEditor()
            : base()
        {
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            GridStyle style = null;

            //You can't assign multiple grids grid styles.
            if (context.Instance is Array)
            {
                throw new Exception("You can only change the grid style properties of one grid at a time.");
            }

            // This cast fails for any instance other than a ClientGridProxy.
            ClientGridProxy proxy = ((ClientGridProxy)context.Instance);

            //it's not our job to figure out what is new - it's the main grid's job.
            GridDefinition def = proxy.GridDefinition;

            if (value == null)
            {
                // With no style yet, one is built from the grid's own definition.
                style = new GridStyle(def);
            }
            else
            {
                style = ((GridStyle)value);
            }

            // Assumes the container is an IMFDesignerHost with a current layout; otherwise this
            // throws.
            IMFDesignerHost idh = (IMFDesignerHost)context.Container;

            using (frmGridStyle fgs = new frmGridStyle(style, def, proxy, idh.CurrentLayout.TargetDevice))
            {
                fgs.ShowDialog(proxy.TopLevelControl);
            }
            // Returns a copy of the style the dialog left on the grid, so the property sees a new
            // value rather than the same reference.
            return proxy.GridStyle.Clone();
        }
    }
}
