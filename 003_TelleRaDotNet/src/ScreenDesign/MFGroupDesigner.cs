/*
 * A parent designer for the group box proxy that lets controls be dropped into it while blocking
 * group boxes from nesting in one another. Nesting is refused from both sides, through the parent
 * and child checks. A new group box that defaults to a group box parent is moved to the root
 * component instead. Lasso selection inside the box is turned off.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TelleRa.ScreenDesign;
using TelleRa.DotNet.Controls;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// This designer is used for dropping controls onto a Group Box
    /// control.
    /// </summary>
    public class MFGroupDesigner : ParentControlDesigner
    {
        public override bool CanBeParentedTo(IDesigner parentDesigner)
        {
            // Refuses a parent whose designer is also a group designer, and otherwise defers to
            // the base rules.
            if (parentDesigner is MFGroupDesigner || parentDesigner is GroupBoxProxy || parentDesigner is TelleRa.DotNet.Controls.GroupBox)
                return false;
            return base.CanBeParentedTo(parentDesigner);
        }
        public override bool CanParent(Control control)
        {
            // Group box controls cannot be dropped inside a group box.
            if (control is GroupBoxProxy || control is TelleRa.DotNet.Controls.GroupBox)
                return false;
            return base.CanParent(control);
        }
        public override void InitializeNewComponent(IDictionary defaultValues)
        {
            // This applies when the new component's proposed parent is a group box. The parent is
            // moved to the host's root component, so the new box lands on the form rather than
            // inside another box.
            if (defaultValues != null && defaultValues.Contains("Parent") &&
                defaultValues["Parent"] is GroupBoxProxy)
            {
                IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
                if (host != null)
                {
                    defaultValues["Parent"] = host.RootComponent;
                }
                else
                {
                    // Without a host there is nowhere to move the parent, so base initialization
                    // is skipped entirely.
                    return;
                }
            }
            base.InitializeNewComponent(defaultValues);
        }
        public override bool CanParent(ControlDesigner controlDesigner)
        {
            if (controlDesigner is MFGroupDesigner)
                return false;
            return base.CanParent(controlDesigner);
        }
        /// <summary>
        /// Returning false stops a lasso drag that starts inside the box from selecting its child
        /// controls.
        /// </summary>
        protected override bool AllowControlLasso
        {
            get
            {
                return false;
            }
        }
    }
}
