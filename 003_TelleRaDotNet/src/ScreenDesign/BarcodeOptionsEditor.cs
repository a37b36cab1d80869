/*
 * Edits one step's barcode option string in a modal dialog. EditValue validates the current string
 * with MFBarcodeMaker.ValidateOptions, opens BarcodeOptionsForm owned by the step's top-level
 * control, and returns a fresh ListEntry that StepControlProxy.BarcodeOptions stores in
 * LabelCaption.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using TelleRa.DotNet;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    // A barcode options editor. 
    public class BarcodeOptionsEditor : System.Drawing.Design.UITypeEditor
    {
        // Constructor
        public BarcodeOptionsEditor()
            : base()
        {
            
        }

        public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext context)
        {
            return false;
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            // Modal makes the property grid offer a button that calls EditValue.
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // A null value starts as an empty string; if the dialog is cancelled, the validated
            // text is returned unchanged.
            string options = value == null ? "" : ((ListEntry<string>)value).Value;
            options =TelleRa.BarcodeMaker.MFBarcodeMaker.ValidateOptions(options);

            // A multiple selection arrives as an array and is refused before any dialog opens.
            if (context.Instance is System.Array)
                throw new Exception("You can only change the barcode options of one barcode at a time.");

            StepControlProxy step = (StepControlProxy)context.Instance;

                using (BarcodeOptionsForm myForm = new BarcodeOptionsForm(options))
                {

                    if (DialogResult.OK == myForm.ShowDialog(step.TopLevelControl))
                    {
                        options = myForm.Options;
                    }
                }
            

            return new ListEntry<string>("(Click to change)", options);
        }
    }
}
