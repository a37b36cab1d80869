/*
 * Shows a drop-down in the property grid for choosing a step's style. EditValue looks up the
 * library step for each selected ClientStep by Name in the designer host's task. It hands those
 * steps, the current value and the editor service to MFComboStyleChooser, then returns the style
 * the chooser holds once the drop-down closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using Microsoft.Win32;
using TelleRa.ScreenDesign;
using System.Collections.Generic;

namespace TelleRa.DotNet.ScreenDesign
{
    [System.ComponentModel.ToolboxItem(false)]
	public class StepStyleEditor :System.Drawing.Design.UITypeEditor
	{
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            System.Windows.Forms.Design.IWindowsFormsEditorService service = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
            List<TelleRa.DotNet.Authoring.LibraryStep> steps = new List<TelleRa.DotNet.Authoring.LibraryStep>();

            IMFDesignerHost designer = null;
            // When the container is not an IMFDesignerHost, the step list stays empty and the
            // chooser receives no steps.
            if (context.Container is IMFDesignerHost)
                designer = (IMFDesignerHost)context.Container;
            if (designer != null)
            {
                TelleRa.DotNet.Authoring.LibraryTask task = designer.Task;
               
                if (context.Instance is TelleRa.DotNet.Controls.ClientStep)
                {
                    string Name = ((TelleRa.DotNet.Controls.ClientStep)context.Instance).Name;
                    if (task.LibrarySteps.HasStepName(Name))
                        steps.Add(task.LibrarySteps[Name]);
                }
                else if (context.Instance is object[])
                {
                    // A multiple selection arrives as an object array; entries that are not
                    // ClientStep, and names missing from LibrarySteps, are skipped.
                    foreach (object obj in (object[])(context.Instance))
                    {
                        if (obj is TelleRa.DotNet.Controls.ClientStep)
                        {
                            string Name = ((TelleRa.DotNet.Controls.ClientStep)obj).Name;
                            if (task.LibrarySteps.HasStepName(Name))
                                steps.Add(task.LibrarySteps[Name]);
                        }
                    }
                }
            }
            MFComboStyleChooser cntrl = new MFComboStyleChooser(steps, value, service);
            // DropDownControl returns only when the drop-down closes, so CurrentStyle is read
            // after the user has chosen.
            service.DropDownControl(cntrl);
            cntrl.Focus(); 
            return (cntrl.CurrentStyle == null) ? null : cntrl.CurrentStyle; 

        }

        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }


        /// <summary>
        /// The drop-down keeps the chooser's own size; the user cannot resize it.
        /// </summary>
        public override bool IsDropDownResizable
        {
            get
            {
                return false;
            }
        }


    }
}
