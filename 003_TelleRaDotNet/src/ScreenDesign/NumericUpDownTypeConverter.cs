using System;
using System.ComponentModel;
using System.Globalization;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// This TypeConverter is necessary, becuase the default behavior in .Net is to convert strings
    /// that cannot be converted to the given type to the default.  This will convert the string to
    /// the closest number and put that into the MinMax range before returning that value.  So if you
    /// type in a string of "Hot", it will convert that to 1.
    /// </summary>
    public class NumericUpDownTypeConverter : TypeConverter
    {
        /// <summary>
        /// Any source type is accepted, since ConvertFrom turns whatever it gets into a number and
        /// falls back to the base converter when that fails.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            try
            {
                string strVal;
                // Non-string values are first coerced to the property's own type so that they pass
                // through the same parse and clamp path as typed text.
                if (!(value is string))
                    strVal = System.Convert.ChangeType(value, context.PropertyDescriptor.PropertyType).ToString();
                else
                    strVal = value as string;

                decimal dec;
                // Text that does not parse becomes 1 rather than the type default, so "Hot" yields
                // 1 before range clamping.
                if (!decimal.TryParse(strVal, out dec))
                    dec = 1;

                // Without a MinMaxAttribute on the property the parsed value is returned
                // unclamped.
                MinMaxAttribute att = (MinMaxAttribute)context.PropertyDescriptor.Attributes[typeof(MinMaxAttribute)];

                if (att != null)
                    dec = att.PutInRange(dec);

                // The clamped decimal is converted back to the property type, for example 30 on
                // LineSize with a range of 0 to 25 comes back as the double 25.
                return System.Convert.ChangeType(dec, context.PropertyDescriptor.PropertyType);
            }
            catch
            {
                // Any exception, including a null context or PropertyDescriptor, falls back to the
                // base TypeConverter behaviour.
                return base.ConvertFrom(context, culture, value);
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            try
            {
                // Strings go through the property type first so the text matches what the property
                // holds, for example a double shows as "0.75" and not as a decimal form.
                if (destinationType == typeof(string))
                    return System.Convert.ChangeType(value, context.PropertyDescriptor.PropertyType).ToString();
                else
                    return System.Convert.ChangeType(value, destinationType);
            }
            catch { }

            // Reached only when the conversion above threw.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Allows you to set max/min type information to the numeric properties.  Very useful for a 
    /// numeric up down control as the user will not be able to increment beyond this boundary
    /// with the control.  Should you apply this as an attribute to a numeric property and if
    /// TelleRa knows about this attribute (all internal one's will) it will be applied to the
    /// NumericUpDown control in the default editor for numeric properties.
    /// 
    /// The Increment is how many digits (or fractional digits) to increment/decrement when using the
    /// Numeric control.  The DecimalPlaces is how many digits to show after the decimal when using
    /// the Numeric control.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MinMaxAttribute : Attribute
    {
        public double Min
        {
            get;
            private set;
        }

        public double Max
        {
            get;
            private set;
        }

        public double Increment
        {
            get;
            private set;
        }

        public int DecimalPlaces
        {
            get;
            private set;
        }

        /// <summary>
        /// Values are stored as double but compared as decimal, so Min and Max must fit the decimal
        /// range or the conversions throw.
        /// </summary>
        public MinMaxAttribute(double min, double max, double increment, int decimalPlaces)
        {
            Min = min;
            Max = max;
            Increment = increment;
            DecimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// Determines if the given value is within the range provided by the Min/Max values.
        /// </summary>
        /// <param name="value">The value to test</param>
        /// <returns>Returns true if the value is within the min/max values provided (inclusive)</returns>
        public bool IsInRange(object value)
        {
            // Throws when the value cannot be converted to decimal, which includes null being
            // unboxed, so callers must pass a numeric value.
            decimal val = (decimal)System.Convert.ChangeType(value, typeof(decimal));
            return val <= System.Convert.ToDecimal(Max) && val >= System.Convert.ToDecimal(Min);
        }

        /// <summary>
        /// Puts the given value into the min/max range provided.  If it's outside
        /// the range, it will return the closest number inside the given range.
        /// </summary>
        /// <param name="value">The number to put into the min/max range provided</param>
        /// <returns>Returns an object reprsenting the number in the min/max range.  Cast as necessary</returns>
        public decimal PutInRange(object value)
        {
            // Min and Max are both inclusive, and a value equal to either bound is returned
            // unchanged.
            decimal val = (decimal)System.Convert.ChangeType(value, typeof(decimal));

            // Max is checked first, so if Min is greater than Max any value above Max returns Max.
            if (val > System.Convert.ToDecimal(Max))
                val = System.Convert.ToDecimal(Max);
            else if (val < System.Convert.ToDecimal(Min))
                val = System.Convert.ToDecimal(Min);

            return val;
        }
    }
}
