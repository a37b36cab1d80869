/*
 * Supplies the property grid with the styles allowed for the selected steps and the display text
 * for each style. GetStandardValues gathers the library steps matching the selected ClientStep
 * names, the same way StepStyleEditor does, and passes them to
 * MFComboStyleChooser.GetAllowedStyles. ConvertTo turns a StepStyle into its EnumDescription
 * display name.
 */
using System;
using TelleRa.ScreenDesign;
using System.Collections.Generic;

namespace TelleRa.DotNet.ScreenDesign
{
	public class StepStyleTypeConverter : System.ComponentModel.TypeConverter
	{
		/// <summary>
		/// Returning true lets the grid ask GetStandardValues for a value list.
		/// </summary>
		public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context)
		{
			return true;
		}

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
		{
			IMFDesignerHost designer = null;
			List<TelleRa.DotNet.Authoring.LibraryStep> steps = new List<TelleRa.DotNet.Authoring.LibraryStep>();
			// Without an IMFDesignerHost container, GetAllowedStyles receives an empty list.
			if (context.Container is IMFDesignerHost)
				designer = (IMFDesignerHost) context.Container;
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
					// With several steps selected, each ClientStep whose Name exists in
					// LibrarySteps contributes a step; other objects are ignored.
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
             List<StepStyle> possibleValues = MFComboStyleChooser.GetAllowedStyles(steps);
            
            return new System.ComponentModel.TypeConverter.StandardValuesCollection(possibleValues);
        }
		
		public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType)
		{
			// String conversion is handled here; every other target type falls back to the base
			// converter.
			if (destinationType == typeof(string))
				return true;
			
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Display text comes from the style passed in as value; with no style value the
				// text is empty.
				if (value is StepStyle)
				{
					return EnumDescription<StepStyle>.GetDisplayName((StepStyle)value);
				}
				else 
					return "";
			}
			
			return base.ConvertTo(context, culture, value, destinationType);
		} 
        
		
		
	}
}
