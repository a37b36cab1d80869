/*
 * Lets the designer pick a property controller from the task's non-deleted steps whose input type
 * is MultiValueGrid. EditValue collects those steps from the designer host and passes them, with
 * the current value, to MFPropertyControllerChooser. It then blocks in DropDownControl until the
 * chooser closes itself, and the chooser's SelectedStep becomes the new value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using System.Windows.Forms;
using System.ComponentModel.Design;

namespace TelleRa.DotNet.ScreenDesign
{
    [ToolboxItem(false)]
    public class PropertyControllerEditor : UITypeEditor
    {

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
            List<LibraryStep> targets = new List<LibraryStep>();
            LibraryTask task = null;
            string currentSelectedStep = null;
            IMFDesignerHost host = null;

            // Outside an IMFDesignerHost the task stays null and the target list stays empty, so
            // the chooser lists only "(None)".
            if (context.Container is IMFDesignerHost)
                host = (IMFDesignerHost)context.Container;

            if (host != null)
            {
                task = host.Task;

                foreach (LibraryStep stp in task.LibrarySteps)
                    if (stp.InputType == ResultType.MultiValueGrid && !stp.IsDeleted)
                        targets.Add(stp);

                // The current value is matched by name against each step's StepName so the chooser
                // can preselect it.
                if (value == null)
                    currentSelectedStep = null;
                else
                    currentSelectedStep = value.ToString();
            }

            // The chooser itself closes the drop-down, either when an item is clicked or when the
            // new-controller dialog ends.
            MFPropertyControllerChooser box = new MFPropertyControllerChooser(task, targets, currentSelectedStep, edSvc);
            edSvc.DropDownControl(box);
            box.Focus();

            // This is the clicked step's name, or null for "(None)", or the original value if the
            // drop-down closed without a click.
            return box.SelectedStep;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override bool IsDropDownResizable
        {
            get
            {
                return false;
            }
        }
    }
}
