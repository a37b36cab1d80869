/*
 * Supplies the property grid with standard values for a property controller: null first, then the
 * names of the task's non-deleted MultiValueGrid steps. ConvertTo shows null as "(None)" and
 * leaves every other value to the base converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TelleRa.DotNet.Authoring;
using TelleRa.AppRuntime;
using System.Globalization;

namespace TelleRa.DotNet.ScreenDesign
{
    public class PropertyControllerTypeConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            IMFDesignerHost host = null;
            List<string> values = new List<string>();
            // The null entry lets the user clear the controller, and ConvertTo displays it as
            // "(None)".
            values.Add(null);

            // Without an IMFDesignerHost, only the null entry is offered.
            if (context.Container is IMFDesignerHost)
                host = (IMFDesignerHost)context.Container;

            if (host != null)
            {
                LibraryTask task = host.Task;

                foreach (LibraryStep stp in task.LibrarySteps)
                    if (stp.InputType == ResultType.MultiValueGrid && !stp.IsDeleted)
                        values.Add(stp.StepName);
            }

            return new TypeConverter.StandardValuesCollection(values);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if(destinationType == typeof(string))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null value is displayed as "(None)" whatever the destination type; a step name
            // goes to the base converter, which returns it as text.
            if (value == null)
                return "(None)";
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
