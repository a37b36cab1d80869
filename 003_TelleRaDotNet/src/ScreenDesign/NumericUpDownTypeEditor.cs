/*
 * Provides a drop-down NumericUpDown editor for numeric properties that carry a MinMaxAttribute,
 * taking its bounds, increment and decimal places from that attribute. EditValue stores the
 * context and provider in fields so that the ValueChanged handler can push each new value straight
 * onto a ShapeProxy or StepControlProxy while the drop-down is still open. The finally block
 * clears those fields once editing ends. If there is no attribute, context, provider or editor
 * service, the incoming value is returned unchanged.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel.Design;

namespace TelleRa.DotNet.ScreenDesign
{
    public class NumericUpDownTypeEditor : UITypeEditor
    {
        /// <summary>
        /// Set only for the length of one EditValue call; nmr_ValueChanged reads it to know which
        /// instance and property to update.
        /// </summary>
        ITypeDescriptorContext currentContext;
        IServiceProvider currentProvider;

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            if (context == null || context.Instance == null) return base.GetEditStyle(context);

            // Read-only properties get no drop-down button; writable ones open the NumericUpDown.
            if (!context.PropertyDescriptor.IsReadOnly)
                return UITypeEditorEditStyle.DropDown;
            else
                return UITypeEditorEditStyle.None;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            try
            {
                if (context == null || context.Instance == null || provider == null)
                    return value;

                IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (edSvc == null)
                    return value;

                // Without this attribute the block below is skipped and the original value is
                // returned, so such properties never get a drop-down.
                MinMaxAttribute att = (MinMaxAttribute)context.PropertyDescriptor.Attributes[typeof(MinMaxAttribute)];

                // PutInRange clamps the starting value, because NumericUpDown rejects a Value
                // outside Minimum..Maximum. For example, 30 with MinMax(0, 25, 0.25, 2) starts at
                // 25.
                if (att != null)
                {
                    // Calls CloseDropDown on its own
                    NumericUpDown nmr = new NumericUpDown
                    {
                        Size = new Size(60, 120),
                        Minimum = System.Convert.ToDecimal(att.Min),
                        Maximum = System.Convert.ToDecimal(att.Max),
                        Increment = System.Convert.ToDecimal(att.Increment),
                        DecimalPlaces = att.DecimalPlaces,
                        Value = att.PutInRange(value),
                    };

                    // Weird hack.  I WANT to update the control's property immediately but I don't 
                    // want TelleRa.Designer to verify the property's validity like it normally does.  We
                    // should be. it'll put it in the right range.
                    currentContext = context;
                    currentProvider = provider;
                    nmr.ValueChanged += new System.EventHandler(nmr_ValueChanged);

                    // DropDownControl blocks until the drop-down closes, so the final value is
                    // read only after the user finishes.
                    edSvc.DropDownControl(nmr);

                    // The designer is told the component changed, and the decimal is converted
                    // back to the property's own type. For example, 1.25m becomes the double 1.25
                    // for LineSize.
                    context.OnComponentChanged();
                    return System.Convert.ChangeType(nmr.Value, context.PropertyDescriptor.PropertyType);
                }
            }
            catch
            {
            }
            finally
            {
                // Once cleared, any ValueChanged raised later fails the null check and changes
                // nothing.
                currentContext = null;
                currentProvider = null;
            }

            // Reached when there is no attribute or when an exception was swallowed; the property
            // keeps its old value.
            return value;
        }

        private void nmr_ValueChanged(object sender, System.EventArgs e)
        {
            try
            {
                if (currentContext != null)
                {
                    if (currentContext.Instance is ShapeProxy)
                    {
                        ShapeProxy shp = (ShapeProxy)currentContext.Instance;
                        // Only these named properties are pushed live. For ShapeProxy, the
                        // LineSize setter divides by 96, so 1.5 becomes a LineWidth of 0.015625.
                        if (currentContext.PropertyDescriptor.Name == "LineSize")
                            shp.LineSize = System.Convert.ToDouble(((NumericUpDown)sender).Value);
                        else if (currentContext.PropertyDescriptor.Name == "CornerWidth")
                            shp.CornerWidth = System.Convert.ToDouble(((NumericUpDown)sender).Value);
                    }
                    else if (currentContext.Instance is StepControlProxy)
                    {
                        StepControlProxy stp = (StepControlProxy)currentContext.Instance;
                        if (currentContext.PropertyDescriptor.Name == "LabelWidth")
                            stp.LabelWidth = System.Convert.ToDouble(((NumericUpDown)sender).Value);
                        else if (currentContext.PropertyDescriptor.Name == "CornerWidth")
                            stp.CornerWidth = System.Convert.ToDouble(((NumericUpDown)sender).Value);
                        else if (currentContext.PropertyDescriptor.Name == "LineSize")
                            stp.LineSize = System.Convert.ToDouble(((NumericUpDown)sender).Value);
                    }
                }
            }
            catch { }
        }
    }
}
