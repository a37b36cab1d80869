/*
 * A design-time subclass of the group box that decides which properties the designer's property
 * grid may show, by acting as its own type descriptor. On its first call, GetProperties filters
 * the base properties against a fixed name list and caches two static collections: a full set and
 * a smaller one for print layouts. Each later call picks one of the two by asking the designer
 * host whether the current layout targets a print device. When the text is blank, the box paints a
 * dashed outline so it can still be seen and selected on the design surface.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using TelleRa.DotNet.Controls;
using System.ComponentModel.Design;
using System.Reflection;
using Microsoft.Win32;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// Design-time proxy for the group box control.  Limits the properties
	/// shown in the designer.
	/// </summary>
	[Designer (
        typeof (MFGroupDesigner),
        typeof (IDesigner))]
	public class GroupBoxProxy : TelleRa.DotNet.Controls.GroupBox, ICustomTypeDescriptor
	{
		public bool PushToBack;
		
		/// <summary>
		/// Gives a margin of one pixel on every side.
		/// </summary>
		protected override Padding DefaultMargin
		{
			get
			{
				return new Padding(1);
			}
		}

        public GroupBoxProxy()
		{
			this.Text = "New Group Box";
		}

		[Browsable(true)]
		[System.ComponentModel.Description ("Gets or sets the text of the group box control.  Leave blank to remove all graphics.")]
        public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// Drops any assignment that equals the control's non-empty Name, so the current
				// text stays. For example, with Name "groupBoxProxy1", setting Text to
				// "groupBoxProxy1" leaves "New Group Box" in place.
				if (this.Name.Length > 0 && this.Name == value)
					return;

				base.Text = value;
			}
		}

		public TypeConverter GetConverter()
		{
			return TypeDescriptor.GetConverter (this, true);
		}

		public EventDescriptorCollection GetEvents (Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents (this, attributes, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents (this, true);
		}

		public string GetComponentName()
		{
			return TypeDescriptor.GetComponentName (this, true);
		}

		/// <summary>
		/// Properties are always read from this proxy itself, never from some wrapped object.
		/// </summary>
		public object GetPropertyOwner (PropertyDescriptor pd)
		{
			return this;
		}

		public AttributeCollection GetAttributes()
		{
			return TypeDescriptor.GetAttributes (this, true);
		}

		/// <summary>
		/// Both caches are static, so every instance shares them. They are built once, from the
		/// attributes passed on the first call.
		/// </summary>
		private static PropertyDescriptorCollection showProperties;
		private static PropertyDescriptorCollection showPrintProperties;
		public PropertyDescriptorCollection GetProperties (Attribute[] attributes)
		{
			//ideally this lazy init would occur in a static constructor, but only
			//if all of the property attributes were static - which they aren't!  :(

			if (showProperties == null)
			{
				PropertyDescriptorCollection baseProperties =
					TypeDescriptor.GetProperties (this, attributes, true);

				List<PropertyDescriptor> propList = new List<PropertyDescriptor>();
				for (int i=0; i<baseProperties.Count; i++)
				{
					// Wrapping the display name in semicolons makes the search match whole entries
					// only. ";Text;" is found in the list, but ";TextAlign;" is not.
					string propName = ( ";" + baseProperties[i].DisplayName + ";" );

					if (";Text;Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;PropertyController;TabIndex;".IndexOf (propName) >=0)
						propList.Add (baseProperties[i]);
				}

				showProperties = new PropertyDescriptorCollection(propList.ToArray());

				//now create a proper subset for print devices
				List<PropertyDescriptor> printPropList = new List<PropertyDescriptor>();

				// The print subset is taken from the filtered list and compared by Name rather
				// than DisplayName. It drops the entries that deal with runtime interaction.
				foreach (PropertyDescriptor pd in propList) 
				{
					if (pd.Name != "Visible" &&
						pd.Name != "Enabled" &&
						pd.Name != "PropertyController" &&
						pd.Name != "Anchor" &&
						pd.Name != "TabIndex" &&
						pd.Name != "TabStop")
						printPropList.Add (pd);
				}

				showPrintProperties = new PropertyDescriptorCollection(printPropList.ToArray());
			}

			bool IsPrintForm = false;
			// If the component has no designer host, the full set is returned.
			IDesignerHost host = (IDesignerHost)this.GetService(typeof (IDesignerHost));
			if (host != null)
			{
				// The host is expected to implement IMFDesignerHost as well, since it is cast
				// without a check. A null current layout counts as not a print form.
				IMFDesignerHost mfHost = (IMFDesignerHost)host;
				MFScreenLayout currentLayout = mfHost.CurrentLayout;

				IsPrintForm =
					currentLayout != null &&
					currentLayout.TargetDevice == TelleRa.ScreenDesign.ScreenLayoutType.Print;
			}

			if (IsPrintForm)
				return showPrintProperties;
			else
				return showProperties;
		}

		/// <summary>
		/// The version without parameters is not filtered and returns every base property.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return TypeDescriptor.GetProperties (this, true);
		}

		public object GetEditor (Type editorBaseType)
		{
			return TypeDescriptor.GetEditor (this, editorBaseType, true);
		}

		public PropertyDescriptor GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty (this, true);
		}

		public EventDescriptor GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent (this, true);
		}

		public string GetClassName()
		{
			return TypeDescriptor.GetClassName (this, true);
		}

		/// <summary>
		/// The colour overrides change no behaviour. They only attach the custom colour editor and
		/// the Appearance category in the designer.
		/// </summary>
		[Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(UITypeEditor))]
		[Category ("Appearance")]
		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
			}
		}
		[Editor (typeof (TelleRa.DotNet.Controls.MFColorEdit),
			typeof (UITypeEditor))]
		[Category ("Appearance")]
		public Color BackColorBlend
		{
			get
			{
				return base.BackColorBlend;
			}
			set
			{
				base.BackColorBlend = value;
			}
		}
		[Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(UITypeEditor))]
		[Category ("Appearance")]
        public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
			}
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint (e);

			// The outline is drawn only when the text is null or empty, on top of whatever the
			// base painted.
			if (this.Text == null || this.Text.Length == 0)
			{
				using (Pen ForePen = new Pen(Color.LightGray, 1))
				{
					ForePen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

					// One is subtracted from the width and height because DrawRectangle covers
					// width+1 by height+1 pixels. Without it, the right and bottom edges would be
					// clipped.
					Rectangle drawTo = new Rectangle(0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);
					e.Graphics.DrawRectangle(ForePen, drawTo);
				}
			}
		}

		/// <summary>
		/// The base property is hidden with new only to attach the editor, the converter and the
		/// browsing attributes. Get and set pass straight through.
		/// </summary>
		[Editor (typeof (PropertyControllerEditor),
			typeof (UITypeEditor))]
		[TypeConverter (typeof (PropertyControllerTypeConverter))]
		[Browsable (true)]
		[Category ("Behavior"), DefaultValue (null)]
		[System.ComponentModel.Description("Determines the property controller that will dynamically alter the properties of this group.  May be empty if you don't want to alter the properties dynamically via workflow logic.")]
		public new string PropertyController
		{
			get
			{
				return base.PropertyController;
			}
			set
			{
				base.PropertyController = value;
			}
		}
	}
}
