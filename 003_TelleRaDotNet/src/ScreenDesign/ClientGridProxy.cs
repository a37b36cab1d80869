/*
 * A grid control for the screen designer that limits the properties a property grid lists for it.
 * On its first call, GetProperties builds two static descriptor sets: one for screen layouts and a
 * smaller one for print layouts. It then asks the designer host for the current layout's target
 * device and returns the matching set. The other descriptor members pass `true` to TypeDescriptor,
 * so they skip this class's own descriptor and don't call back into it. Text is fixed to empty,
 * and GridStyle and Font are re-exposed with designer editors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet;
using TelleRa.DotNet.AppRuntime;
using System.ComponentModel.Design;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
	[ToolboxItem(false)]
	public class ClientGridProxy : ClientGrid, ICustomTypeDescriptor
	{
		//grid cache
		static PropertyDescriptorCollection showProperties = null;
		static PropertyDescriptorCollection showPrintProperties = null;

		/// <summary>
		/// A margin of one pixel on every side.
		/// </summary>
		protected override System.Windows.Forms.Padding DefaultMargin
		{
			get
			{
				return new System.Windows.Forms.Padding(1);
			}
		}

		#region ICustomTypeDescriptor

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		public EventDescriptorCollection GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		public object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			//cache the propery descriptors for showing.
			if (showProperties == null)
			{
				PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this, attributes, true);
				List<PropertyDescriptor> showpds = new List<PropertyDescriptor>();
				for (int i = 0; i < pdc.Count; i++)
				{
					// Wrapping the display name in semicolons forces a whole-name match. For
					// example, ";MinimumSize;" is not found even though the list contains "Size".
					if (";GridStyle;Anchor;Location;Size;Font;Visible;Enabled;TabIndex;TabStop;".IndexOf(";" + pdc[i].DisplayName + ";") >= 0)
						showpds.Add(pdc[i]);
				}
				showProperties = new PropertyDescriptorCollection(showpds.ToArray());

				//this is the print version - no Visible or Enabled, no anchor, and no TabIndex or TabStop
				List<PropertyDescriptor> showpds2 = new List<PropertyDescriptor>();
				foreach (PropertyDescriptor pd in showpds)
				{
					// This filter tests Name, while the one above tests DisplayName. Print keeps
					// GridStyle, Location, Size and Font.
					if (pd.Name != "Visible" && pd.Name != "Enabled" && pd.Name != "Anchor" && pd.Name != "TabStop" && pd.Name != "TabIndex")
						showpds2.Add(pd);
				}
				showPrintProperties = new PropertyDescriptorCollection(showpds2.ToArray());
			}

			// With no designer host, isprint stays false and the screen set is returned.
			IDesignerHost idh = (IDesignerHost)GetService(typeof(IDesignerHost));
			bool isprint = false;
			if (idh != null)
			{ 
				// The cast throws if the host does not implement IMFDesignerHost.
				IMFDesignerHost mfidh = (IMFDesignerHost)idh;
				MFScreenLayout layout = mfidh.CurrentLayout;
				isprint = (layout != null && layout.TargetDevice == ScreenLayoutType.Print);
			}

			//return the cached set.
            if (isprint)
				return showPrintProperties;
			else
				return showProperties;
		}

		/// <summary>
		/// Unlike the overload above, this returns the full, unfiltered property set.
		/// </summary>
		PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
		{
			return TypeDescriptor.GetProperties(this, true);
		}

		public object GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		#endregion
		#region Public Properties

		//no text for the grid.
		public override string Text
		{
			get
			{
				return "";
			}
			// Assignments are discarded, so Text always reads back as empty.
			set
			{
				//do nothing.
			}
		}

		/// <summary>
		/// Re-declared with `new` so the modal GridStyleEditor can be attached to the inherited
		/// property.
		/// </summary>
		[Editor(typeof(GridStyleEditor), typeof(UITypeEditor)), 
		Description("The visual style settings for the grid.")]
		public new GridStyle GridStyle
		{
			get
			{
				return base.GridStyle;
			}
			set
			{
				base.GridStyle = value;
			}
		}

		/// <summary>
		/// Font of the title label
		/// </summary>
		[
		Editor(typeof(MFFontEditor), typeof(UITypeEditor)),
		Description("The default font the grid uses for all text-based content"),
		DefaultValue(typeof(Font), "Arial, 9pt")
		]
		public override Font Font
		{
			get { return base.Font; }
			set { base.Font = value; }
		}

		#endregion
    }
}
