using System;
using System.Collections.Generic;
using TelleRa.DotNet.Controls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using TelleRa.ScreenDesign;
using LabelAlignments = TelleRa.ScreenDesign.LabelAlignments;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.DotNet.UserInterface;
using TelleRa.DotNet.ScreenDesign;
using System.Windows.Forms.Design;

namespace TelleRa.DotNet.ScreenDesign
{
    /// <summary>
    /// Design-time shape that hides properties which do not apply to its Style, and hides more on
    /// print layouts, through ICustomTypeDescriptor.
    /// </summary>
    [ToolboxItem(false)]
    public class ShapeProxy : TelleRa.DotNet.Controls.Shape, ICustomTypeDescriptor
    {
        protected override Padding DefaultMargin
        {
            get
            {
                // ONLY because height/widths that strech to the full width of the control don't look
                // as good if they are touching...and I can't cause some layout issues in the experts.
                return new Padding(1);
            }
        }

        // Holds the properties that show up for a given style mode.
        private static Dictionary<ShapeStyle, PropertyDescriptorCollection> showProperties;
        /// <summary>
        /// Both caches are static and keyed only by style, so the first attributes filter used for
        /// a style is reused for every later call and every instance.
        /// </summary>
        private static Dictionary<ShapeStyle, PropertyDescriptorCollection> showPrintProperties;

        /// <summary>
        /// This private constructor is here to prevent the .NET designer from
        /// creating an instance.
        /// </summary>
        /// <param name="Style">Determines the style of the rendered shape.</param>
        /// <param name="LineWidth">Determines how wide in points the support line is.</param>
        /// <param name="Left">The upper left point of the control.  -1 for default control point.</param>
        /// <param name="Top">The upper left point of the control.   -1 for default control point.</param>
        /// <param name="Width">The width of the control.  -1 for default control width.</param>
        /// <param name="Height">The height of the control.  -1 for default control height.</param>
        /// <param name="Font">The default font of the control.  Current will be set to this automatically.</param>
        /// <param name="BackColor">The base or start color of the control.  Can be transparent.</param>
        /// <param name="BackColorBlend">The end color of the control if using a gradient.  Use empty for no gradient.</param>
        /// <param name="ForeColor">The base color of the text.</param>
        /// <param name="Text">The initial text to enter in the control.</param>
        /// <param name="StepName">The name of the step.</param>
        /// <param name="Image">Any image that might be used by the control.</param>
        /// <param name="Visible">Whether or not to show the control to the user.</param>
        /// <param name="Enabled">Whether or not to allow input/visually highlight on the control.</param>
        /// <param name="Anchor">Which direction to anchor the control on resize.</param>
        /// <param name="TabIndex">The tabbing order.</param>
        /// <param name="TabStop">Whether or not to include in the tabbing order.</param>
        /// <param name="Alignment">The alignment of any text on the control.</param>
        private ShapeProxy(ShapeStyle Style, double LineWidth, int Left, int Top, int Width, int Height,
            Font Font, Color BackColor, Color BackColorBlend, Color ForeColor, string Text, string StepName,
            Bitmap Image, bool Visible, bool Enabled, AnchorStyles Anchor, int TabIndex, bool TabStop,
            LabelAlignments.LabelAlignment Alignment, double CornerWidth, string PropertyChangeStep
            ) :
            base(Style, LineWidth, Left, Top, Width, Height, Font, BackColor, BackColorBlend, ForeColor, Text, StepName, Image, Visible, Enabled,
                Anchor, TabIndex, TabStop, Alignment, CornerWidth, PropertyChangeStep) { }


        /// <summary>
        /// Defaults use -1 for position and size so the base control picks its default geometry,
        /// start as a Cylinder, and have no property controller.
        /// </summary>
        public ShapeProxy()
            : this(ShapeStyle.Cylinder, 0, -1, -1, -1, -1, null, Color.Transparent, Color.Empty, SystemColors.ControlText, "", "", null, true, true,
                AnchorStyles.Top | AnchorStyles.Left, 0, false, LabelAlignments.LabelAlignment.Left, 0, null) { }

        [EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // A Text that equals the control's Name is ignored, which keeps the control name
                // from being written in as the text.
                if (Name.Length > 0 && Name == value)
                    return;

                base.Text = value;
            }
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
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

        /// <summary>
        /// Filtering happens here instead of through Browsable, so adding a browsable property to
        /// Shape needs its display name added to the lists below as well.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // The two dictionaries are built together, so one being non-null implies the other is
            // too.
            if (showProperties == null)
            {
                showProperties = new Dictionary<ShapeStyle, PropertyDescriptorCollection>();
                showPrintProperties = new Dictionary<ShapeStyle, PropertyDescriptorCollection>();
            }

            ShapeStyle style = this.Style;

            if (!showProperties.ContainsKey(style))
            {
                // Names are wrapped in ';' so the IndexOf match is exact, and "Size" does not
                // match "LineSize". Styles not named in the switch show this full list.
                string showProps = ";Anchor;Location;Size;ForeColor;PropertyController;BackColor;BackColorBlend;Visible;Style;LineSize;CornerWidth;Image;ControlName;Text;Font;Alignment;";

                switch (style)
                {
                    case ShapeStyle.Cylinder:
                        showProps = ";Anchor;Location;Size;ForeColor;PropertyController;BackColor;BackColorBlend;Visible;Style;LineSize;ControlName;Text;Font;Alignment;";
                        break;
                    case ShapeStyle.Image:
                        showProps = ";Anchor;Location;Size;ForeColor;PropertyController;BackColor;BackColorBlend;Visible;Style;LineSize;Image;ControlName;Alignment;";
                        break;
                    case ShapeStyle.HorizontalLine:
                    case ShapeStyle.VerticalLine:
                        showProps = ";Anchor;Location;Size;ForeColor;PropertyController;Visible;Style;LineSize;ControlName;";
                        break;
                    case ShapeStyle.RoundedRectangle:
                        showProps = ";Anchor;Location;Size;ForeColor;PropertyController;BackColor;BackColorBlend;Visible;Style;LineSize;CornerWidth;ControlName;";
                        break;
                }

                PropertyDescriptorCollection coll = TypeDescriptor.GetProperties(this, attributes, true);

                List<PropertyDescriptor> props = new List<PropertyDescriptor>();
                List<PropertyDescriptor> printProps = new List<PropertyDescriptor>();
                for (int i = 0; i < coll.Count; i++)
                {
                    // Matching is by DisplayName, so a property with a DisplayName attribute must
                    // be listed under that display name.
                    if (showProps.IndexOf(";" + coll[i].DisplayName + ";") >= 0)
                    {
                        props.Add(coll[i]);

                        // Don't show parent-level design properties when in print mode only.
                        if (coll[i].Name != "Visible" && coll[i].Name != "PropertyController" && coll[i].Name != "Anchor")
                            printProps.Add(coll[i]);
                    }
                }
                showProperties.Add(style, new PropertyDescriptorCollection(props.ToArray()));
                showPrintProperties.Add(style, new PropertyDescriptorCollection(printProps.ToArray()));
            }

            bool isPrintDevice = false;
            IDesignerHost host = (IDesignerHost)this.GetService(typeof(IDesignerHost));
            if (host != null)
            {
                // This cast throws, and property listing fails, if the host is an IDesignerHost
                // that is not an IMFDesignerHost.
                IMFDesignerHost mfHost = (IMFDesignerHost)host;
                MFScreenLayout layout = mfHost.CurrentLayout;
                isPrintDevice = layout != null && layout.TargetDevice == ScreenLayoutType.Print;
            }

            if (isPrintDevice)
                return showPrintProperties[style];
            else
                return showProperties[style];
        }

        /// <summary>
        /// The parameterless overload bypasses the style filter and returns every property.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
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

        #region overrides

        /// <summary>
        /// Overrides the standard Image property to give us special access to format
        /// the value and give us a FILE editor for it.
        /// </summary>
        [Browsable(true), Description("The image to display."),
        DefaultValue(typeof(Image), null), Category("Appearance")]
        public new Bitmap Image
        {
            get
            {
                return base.Image;
            }
            set
            {
                if (value == null)
                    base.Image = null;
                else
                    base.Image = UI.ImageToBitmap(value, true);
            }
        }

        /// <summary>
        /// Sets the color of text and line to a specific named color.
        /// </summary>
        [Editor(typeof(MFColorEdit), typeof(UITypeEditor))]
        [DefaultValue(typeof(Color), "Black")]
        [Category("Appearance")]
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

        /// <summary>
        /// Gets or sets the style of the shape to render.  Selecting a different style
        /// will turn off/on properties relavent to a given style.
        /// </summary>
        [Description("Determines the shape style to draw."),
        Browsable(true), Category("Behavior")]
        public new TelleRa.ScreenDesign.ShapeStyle Style
        {
            // Setting the same style is ignored, so no property-refresh notice is raised.
            get { return base.Style; }
            set
            {
                if (base.Style == value)
                    return;

                base.Style = value;

                IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
                if (host != null)
                {
                    IMFDesignerHost mfHost = (IMFDesignerHost)host;
                    // The host is told to refresh the grid because the visible property set
                    // depends on Style.
                    mfHost.PropertiesChanged(this);
                }
            }
        }

        /// <summary>
        /// Lets you set the default background color.  Can also set transparency
        /// </summary>
        [DefaultValue(typeof(Color), "Transparent")]
        [Editor(typeof(MFColorEdit), typeof(UITypeEditor))]
        [Category("Appearance")]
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

        /// <summary>
        /// Lets you set a blended form to a different color.  Empty is "no blend".
        /// </summary>
        [Editor(typeof(MFColorEdit), typeof(UITypeEditor))]
        [Category("Appearance")]
        public new Color BackColorBlend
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

        /// <summary>
        /// Enabled font editing
        /// </summary>
        [DefaultValue(typeof(Font), "Arial, 9pt")]
        [Editor(typeof(MFFontEditor), typeof(UITypeEditor))]
        public override Font Font
        {
            get
            {
                return base.Font;
            }

            set
            {
                base.Font = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the line drawn by a line shape, or the border
        /// outline of an ellipse, rectangle or rounded rectangle.
        /// </summary>
        [TypeConverterAttribute(typeof(NumericUpDownTypeConverter)),
        Description("Sets the size of the line in points.  A point being 1/96 of an inch."),
        Editor(typeof(NumericUpDownTypeEditor), typeof(UITypeEditor)),
        MinMaxAttribute(0, 25, 0.25, 2),
        Browsable(true), DefaultValue(0.75), Category("Appearance")]
        public double LineSize
        {
            // LineWidth is kept in inches and shown in points at 96 per inch, so a LineWidth of
            // 0.0078125 shows as 0.75 and a LineSize of 25 stores 0.2604.
            get { return LineWidth * 96.0; }
            set { LineWidth = value * (1.0 / 96.0); }
        }

        /// <summary>
        /// Allows selecting a property controller to alter the properties dynamically
        /// based on the data within the site.
        /// </summary>
        [Browsable(true), Description("Determines the property controller that will dynamically alter the properties of this shape.  May be empty if you don't want to alter the properties dynamically via workflow logic."),
        DefaultValue(null), Category("Behavior"), Editor(typeof(PropertyControllerEditor), typeof(System.Drawing.Design.UITypeEditor)), TypeConverter(typeof(PropertyControllerTypeConverter))]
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
        #endregion
    }
}
