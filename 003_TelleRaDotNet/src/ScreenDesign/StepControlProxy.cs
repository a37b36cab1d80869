using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Microsoft.Win32;

using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
    [System.ComponentModel.ToolboxItem(false)]
	public class StepControlProxy : TelleRa.DotNet.Controls.ClientStep, System.ComponentModel.ICustomTypeDescriptor
	{
        /// <summary>
        /// Per-style caches of filtered property lists. They are static, so every instance shares
        /// them and each StepStyle is filtered only once. All three dictionaries are created
        /// together on the first GetProperties call and filled together for each new style.
        /// </summary>
        private static Dictionary<StepStyle, System.ComponentModel.PropertyDescriptorCollection> showProperties;
        /// <summary>
        /// Web-layout view: the allowed set minus ShowFocus.
        /// </summary>
        private static Dictionary<StepStyle, System.ComponentModel.PropertyDescriptorCollection> showBrowserProperties;
        /// <summary>
        /// Print-layout view: the allowed set minus the names excluded in GetProperties, such as
        /// Visible, TabIndex and HintText.
        /// </summary>
        private static Dictionary<StepStyle, System.ComponentModel.PropertyDescriptorCollection> showPrinterProperties;

        /// <summary>
        /// Passing true makes TypeDescriptor bypass this class's own ICustomTypeDescriptor, so
        /// these delegating members read plain reflection data instead of calling back into
        /// themselves.
        /// </summary>
        public System.ComponentModel.TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public System.ComponentModel.EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public string GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        /// <summary>
        /// Descriptors come from this instance directly, so the owner of every property is the
        /// proxy itself.
        /// </summary>
        public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }

        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// Returns the property names the grid may show for a style. The result is a dictionary
        /// whose keys and values are both the name, used only for key lookups. Each case replaces
        /// the broad starting list, and any style without its own case keeps that list through
        /// default.
        /// </summary>
        public static Dictionary<string, string> GetAllowedProperties(StepStyle Style)
        {
            string allowedProperties = ";Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;Image;TabIndex;" + 
                "TabStop;ReadOnly;LabelAlignment;ImageDown;Password;ShowFocus;AllowHTML;EditAlignment;EditForeColor;EditBackColor;EditBorderColor;";

            switch (Style)
            {
                case StepStyle.LabelOnly:
                case StepStyle.FieldEditable:
                case StepStyle.FieldLabel:
                case StepStyle.NumericKeypad:
                case StepStyle.InputEntryCombo:
                case StepStyle.FieldLabelLeftStacked:    
                case StepStyle.FieldLabelRightStacked:    
                    allowedProperties = ";Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "TabIndex;TabStop;ReadOnly;LabelAlignment;Password;ShowFocus;EditAlignment;EditForeColor;EditBackColor;EditBorderColor;";
                    if (Style != StepStyle.LabelOnly)
                    {
                        allowedProperties += "HintText;";
                    }
                    break;
                case StepStyle.TextBox:
                    allowedProperties = ";HintText;Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "TabIndex;TabStop;LabelAlignment;Password;ShowFocus;EditAlignment;EditForeColor;EditBackColor;EditBorderColor;";
                    break;
                case StepStyle.FunctionButton:
                    allowedProperties = ";Anchor;LabelCaption;LabelPosition;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "Image;TabIndex;TabStop;LabelAlignment;ImageDown;ReadOnly;ShowFocus;";
                    break; 
                case StepStyle.ComboBox:
                    allowedProperties = ";HintText;Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "TabIndex;TabStop;LabelAlignment;ReadOnly;ShowFocus;EditAlignment;EditForeColor;EditBackColor;EditBorderColor;";
                    break;
                // BarcodeImage offers its option string through BarcodeOptions and exposes no
                // label, font or color properties.
                case StepStyle.BarcodeImage:
                    allowedProperties = ";Anchor;BarcodeOptions;Style;Location;Size;Visible;";
                    break;
                case StepStyle.ImageOnly:
                case StepStyle.ImageOnlyStretch:
                case StepStyle.ImageOnlyZoom:
                    allowedProperties = ";Anchor;Style;Location;Size;BackColor;BackColorBlend;Visible;";
                    break;
                case StepStyle.ListBox:
                case StepStyle.ListSearchBox:
                case StepStyle.MultiDisplay:
                case StepStyle.ComboList:
                case StepStyle.InputMultiSelect:
                    allowedProperties = ";HintText;Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "TabIndex;TabStop;ReadOnly;LabelAlignment;ShowFocus;EditAlignment;EditForeColor;EditBackColor;EditBorderColor;";
                    break;
                case StepStyle.MultilineTextBox:
                    allowedProperties = ";HintText;Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "Image;TabIndex;TabStop;ReadOnly;LabelAlignment;ShowFocus;EditAlignment;EditForeColor;EditBackColor;EditBorderColor;";
                    break;
                case StepStyle.Square:
                    allowedProperties = ";Anchor;LabelCaption;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;EditBorderColor;CornerWidth;LineSize;Visible;Enabled;"
                           + "ShowFocus;Image;TabIndex;TabStop;ReadOnly;ImageDown;";
                    break;
                case StepStyle.Oval:
                    allowedProperties = ";Anchor;LabelCaption;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "ShowFocus;Image;TabIndex;TabStop;ReadOnly;ImageDown;";
                    break;
                case StepStyle.LabelAsis:
                    allowedProperties = ";Anchor;LabelCaption;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "LabelAlignment;ShowFocus;TabIndex;TabStop;AllowHTML;";
                    break;
                case StepStyle.Barcode:
                    allowedProperties = ";HintText;Anchor;LabelCaption;LabelPosition;LabelWidth;Style;Location;Size;Font;ForeColor;BackColor;BackColorBlend;Visible;Enabled;"
                           + "TabIndex;TabStop;ReadOnly;LabelAlignment;Password;ShowFocus;EditAlignment;EditForeColor;EditBackColor;EditBorderColor;";
                    break;
                default:
                    break;
            }

            // The leading and trailing semicolons produce empty pieces, which RemoveEmptyEntries
            // drops; for BarcodeImage this yields six names.
            string[] properties = allowedProperties.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            Dictionary<string, string> propertyOutput = new Dictionary<string, string>();

            foreach (string myProperty in properties)
            {
                // Add throws ArgumentException if a name appears twice in one list, so every list
                // must keep its names unique.
                propertyOutput.Add(myProperty, myProperty);
            }

            return propertyOutput;
        }

        /// <summary>
        /// Builds and caches three filtered collections per style, then picks one for the current
        /// layout target and strips LabelWidth when the label sits above or below. The cache key is
        /// only the style, so the attributes passed on the first call for a style decide what is
        /// cached for all later calls.
        /// </summary>
        public System.ComponentModel.PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {

            if (showProperties == null)
            {
                showProperties = new Dictionary<StepStyle, System.ComponentModel.PropertyDescriptorCollection>();
                showBrowserProperties = new Dictionary<StepStyle, System.ComponentModel.PropertyDescriptorCollection>();
                showPrinterProperties = new Dictionary<StepStyle, System.ComponentModel.PropertyDescriptorCollection>();
            }

            StepStyle Style = this.Style;

            // The first call for a style builds its three views; later calls for that style, from
            // any instance, reuse them.
            if (!showProperties.ContainsKey(Style))
            {
                Dictionary<string, string> allow = GetAllowedProperties(Style);

                // Candidates are matched by DisplayName against the allowed names, so a property
                // is filtered by its display name rather than its member name.
                System.ComponentModel.PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this, attributes, true);

                List<System.ComponentModel.PropertyDescriptor> returnProperties = new List<System.ComponentModel.PropertyDescriptor>();
                List<System.ComponentModel.PropertyDescriptor> returnBrowserProperties = new List<System.ComponentModel.PropertyDescriptor>();
                List<System.ComponentModel.PropertyDescriptor> returnPrinterProperties = new List<System.ComponentModel.PropertyDescriptor>();

                for (int i = 0; i < properties.Count; i++)
                {
                    string propName = properties[i].DisplayName;
                    if (allow.ContainsKey(propName))
                    {
                        // For BarcodeImage, the default and web views keep all six allowed names.
                        // The print view keeps only BarcodeOptions, Style, Location and Size,
                        // because Anchor and Visible are excluded.
                        if (propName != "AllowHTML")
                            returnProperties.Add(properties[i]);
                        if (propName != "ShowFocus")
                            returnBrowserProperties.Add(properties[i]); 
                        if (propName != "Visible" &&  propName != "AllowHTML" && propName != "ShowFocus" && propName != "Enabled" 
                            && propName != "Anchor" && propName != "ReadOnly" 
                            && propName != "TabIndex" && propName != "TabStop" 
                            && propName != "EditAlignment" && propName != "EditForeColor" && propName != "EditBackColor"
                            && propName != "HintText" 
                            )
                            returnPrinterProperties.Add(properties[i]); 
                    }
                }

                // All three views are added in one step, so a style present in showProperties is
                // also present in the other two; the indexing below depends on this.
                showProperties.Add(Style, new System.ComponentModel.PropertyDescriptorCollection(returnProperties.ToArray()));
                showBrowserProperties.Add(Style, new System.ComponentModel.PropertyDescriptorCollection(returnBrowserProperties.ToArray()));
                showPrinterProperties.Add(Style, new System.ComponentModel.PropertyDescriptorCollection(returnPrinterProperties.ToArray()));
            } 
               

            bool isWebDevice = false;

            // Now alter the possible returned properties
            bool PrinterStyle = false;

            // Without a designer host both flags stay false and the default view is used. With a
            // host, it must also implement IMFDesignerHost, or the cast throws
            // InvalidCastException.
            System.ComponentModel.Design.IDesignerHost designer = (System.ComponentModel.Design.IDesignerHost)this.GetService(typeof(System.ComponentModel.Design.IDesignerHost));

            if (designer != null)
            {
                IMFDesignerHost imfDesigner = (IMFDesignerHost)designer;
                PrinterStyle = imfDesigner.CurrentLayout.TargetDevice == ScreenLayoutType.Print;
                isWebDevice = PrinterStyle == false && imfDesigner.CurrentLayout.TargetDevice == ScreenLayoutType.Web;
            }


            System.ComponentModel.PropertyDescriptorCollection retProperties = null;

            // Any target other than Print or Web falls through to the default view.
            if (isWebDevice)
                retProperties = showBrowserProperties[Style];
            else if (PrinterStyle)
                retProperties = showPrinterProperties[Style];
            else
                retProperties = showProperties[Style];

            // LabelWidth is hidden whenever the label is on top or below. A new collection is
            // built on each such call, so the cached one stays intact for other positions.
            if (
                this.LabelPosition == TelleRa.ScreenDesign.LabelPosition.Top
                || this.LabelPosition == TelleRa.ScreenDesign.LabelPosition.Below
                )
            {
                List<System.ComponentModel.PropertyDescriptor> finalProperties = new List<System.ComponentModel.PropertyDescriptor>();
                foreach (System.ComponentModel.PropertyDescriptor prop in retProperties)
                {
                    if (prop.DisplayName != "LabelWidth")
                        finalProperties.Add(prop);
                }
                retProperties = new System.ComponentModel.PropertyDescriptorCollection(finalProperties.ToArray()); 
            }

            return retProperties; 
        }

        /// <summary>
        /// The parameterless overload returns every reflected property unfiltered; only the
        /// attributes overload applies the style and layout filtering.
        /// </summary>
        System.ComponentModel.PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        public object GetEditor(System.Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public string GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        /// <summary>
        /// Padding(1) gives a one-pixel default margin on all four sides.
        /// </summary>
        protected override Padding DefaultMargin
        { 
            get
            {
                return new Padding(1);
            } 
        }

        /// <summary>
        /// Text always reads as empty, and any assigned value is discarded.
        /// </summary>
        public override string Text
        {
            get
            {
                return "";
            }

            set
            {
                // Do nothing
            }
        }

        /// <summary>
        /// Backing field for AllowHTML, false until set.
        /// </summary>
        private bool allowHTML = false;

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The image to display on a function button,image function button, or checkbox if not being pressed or not checked.  If using a bitmap, any area that is transparent should be set to pure magenta (RGB value of 255,0,255).")]
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Bitmap), null)]
        [System.ComponentModel.Category("Appearance")]
        public new System.Drawing.Bitmap Image
        {
            get
            {
                return base.Image; 
            }

            set
            {
                // Null clears the base image directly; any other image goes through
                // UserInterface.UI.ImageToBitmap with true before it is stored.
                if (value == null)
                {
                    base.Image = null;
                    return;
                }
                base.Image = UserInterface.UI.ImageToBitmap(value, true);
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The image to display on a function button, image function button, or checkbox when it's depressed/checked.  If using a bitmap, any area that is transparent should be set to pure magenta (RGB value of 255,0,255).")]
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Bitmap), null)]
        [System.ComponentModel.Category("Appearance")]
        public new System.Drawing.Bitmap ImageDown
        {
            get
            {
                return base.ImageDown;
            }

            set
            {
                // Same handling as Image: null clears the image, and anything else goes through
                // ImageToBitmap.
                if (value == null)
                {
                    base.ImageDown = null;
                    return;
                }
                base.ImageDown = UserInterface.UI.ImageToBitmap(value, true);
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("If set to true, the step value is rendered without modification to any HTML output.  This only applies to the LabelOnly style and only for web-based pages.  This allows you to introduce your own custom HTML into your form.  It is not recommended that you turn this on for user-entered fields as users can potentially enter HTML statements into fields in order to compromise the security of your system.  It is recommended that you only turn this on for HTML that you will generate and know is safe.")]
        public bool AllowHTML
        {
            get
            {
                return this.allowHTML;
            }

            set
            {
                this.allowHTML = value; 
            }
        }

        
        /// <summary>
        /// These color overrides only attach the MFColorEdit editor and the Appearance category;
        /// each getter and setter passes straight through to the base.
        /// </summary>
        [System.ComponentModel.Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Appearance")]
        public override System.Drawing.Color ForeColor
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

        [System.ComponentModel.Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Appearance")]
        public override System.Drawing.Color BackColor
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

        [System.ComponentModel.Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Appearance")]
        public new System.Drawing.Color BackColorBlend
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

        [System.ComponentModel.Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Appearance")]
        public new System.Drawing.Color EditBackColor
        {
            get
            {
                return base.EditBackColor;
            }

            set
            {
                base.EditBackColor = value;
            }
        }

        [System.ComponentModel.Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Appearance")]
        public new System.Drawing.Color EditForeColor
        {
            get
            {
                return base.EditForeColor;
            }

            set
            {
                base.EditForeColor = value;
            }
        }

        [System.ComponentModel.Editor(typeof(TelleRa.DotNet.Controls.MFColorEdit), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Category("Appearance")]
        public new System.Drawing.Color EditBorderColor
        {
            get
            {
                return base.EditBorderColor;
            }

            set
            {
                base.EditBorderColor = value;
            }
        }

        /// <summary>
        /// StepStyleEditor supplies the drop-down, and StepStyleTypeConverter supplies the list of
        /// allowed values and their display text.
        /// </summary>
        [System.ComponentModel.Description("The visual and/or functional style that the step should use.")]
		[System.ComponentModel.Editor(typeof(StepStyleEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.TypeConverter(typeof(StepStyleTypeConverter))]
        [System.ComponentModel.Category("Behavior")]
        public new StepStyle Style
        {
            get
            {
                return base.Style;
            }

            set
            {
                // Returning on an unchanged value skips the color reset and the host notification.
                if (base.Style == value)
                    return;

                // wasSquare must be read before base.Style is assigned, because Style returns the
                // base value.
                bool wasSquare = this.Style == StepStyle.Square;
                bool nowSquare = value == StepStyle.Square;
                
                // Leaving Square resets the background to Transparent with no blend, and entering
                // Square gives WhiteSmoke blended with Silver. Moves between two non-square styles
                // keep the colors.
                if (wasSquare && !nowSquare)
                {
                    BackColor = System.Drawing.Color.Transparent;
                    BackColorBlend = System.Drawing.Color.Empty;                    
                }
                else if (nowSquare && !wasSquare)
                {
                    BackColor = System.Drawing.Color.WhiteSmoke;
                    BackColorBlend = System.Drawing.Color.Silver;        
                }

				base.Style = value;

				// The host is notified only after the new style is in place, because GetProperties
				// picks its cached list by the current Style.
				System.ComponentModel.Design.IDesignerHost designer = (System.ComponentModel.Design.IDesignerHost) this.GetService(typeof(System.ComponentModel.Design.IDesignerHost));

				if (designer != null)
				{
					IMFDesignerHost imfDesigner = (IMFDesignerHost)designer;
					imfDesigner.PropertiesChanged(this);
				}
            }
        }

        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Appearance")]
        [MinMaxAttribute(0, 25, .25, 2)]
        [System.ComponentModel.TypeConverter(typeof(NumericUpDownTypeConverter))]
		[System.ComponentModel.Editor(typeof(NumericUpDownTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.Description("Sets the size of the line in points.  A point being 1/96 of an inch.")]
        [System.ComponentModel.DefaultValue(.75)]
        public double LineSize
        {
            get
            {
                // LineSize is LineWidth multiplied by 96, and the setter divides back. The default
                // 0.75 is stored as LineWidth 0.0078125, which reads back as 0.75.
                return this.LineWidth * 96.0;
            }

            set
            {
                LineWidth = value * (1.0 / 96);
            }
        }

        public new LabelPosition LabelPosition
        {
            get
            {
                return base.LabelPosition;
            }

            set
            {
                // The equality check runs before the LabelAsis substitution. Asking for Below on a
                // LabelAsis step whose label is already Top still reaches the assignment, which
                // writes Top again.
                if (base.LabelPosition == value)
                    return;

                // A LabelAsis step never takes Below; the request is turned into Top.
                if (value == LabelPosition.Below && this.Style == StepStyle.LabelAsis)
                    value = LabelPosition.Top;

                // True only when the label moves between the Left/Right pair and any other
                // position. For example, Left to Top changes orientation, while Top to Below does
                // not and so sends no notification.
                bool changedOrientation = (base.LabelPosition == LabelPosition.Right || base.LabelPosition == LabelPosition.Left) !=
                                          (value == LabelPosition.Right || value == LabelPosition.Left);
                
                base.LabelPosition =  value;

                // Only an orientation change notifies the host, because GetProperties hides
                // LabelWidth for Top and Below.
                if (changedOrientation)
                {
                    System.ComponentModel.Design.IDesignerHost designer = (System.ComponentModel.Design.IDesignerHost)this.GetService(typeof(System.ComponentModel.Design.IDesignerHost));

                    if (designer != null)
                    {
                        IMFDesignerHost imfDesigner = (IMFDesignerHost)designer;
                        imfDesigner.PropertiesChanged(this);
                    }
                }
            }
        }

        /// <summary>
        /// After the base paint, image-only styles get a dashed SteelBlue outline with the
        /// control's Name centered inside in LightSteelBlue.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint (e);
			if (this.Style == StepStyle.ImageOnly || this.Style == StepStyle.ImageOnlyStretch || this.Style == StepStyle.ImageOnlyZoom)
			{
                using (Pen drawPen = new Pen(System.Drawing.Color.SteelBlue, 1f))
                {
                    drawPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    // Width and height are reduced by one because DrawRectangle covers one pixel
                    // more than the given size; this keeps the right and bottom edges inside the
                    // client area.
                    System.Drawing.Rectangle R = new System.Drawing.Rectangle(0, 0, this.ClientRectangle.Width - 1, this.ClientRectangle.Height - 1);

                    e.Graphics.DrawRectangle(drawPen, R);
                    e.Graphics.DrawString(this.Name, this.Font, Brushes.LightSteelBlue, R, TelleRa.DotNet.Controls.GraphicCache.CenterCenterFormat);
                }
            }
        }

        /// <summary>
        /// The barcode option string is stored in LabelCaption; the getter wraps it in a new
        /// ListEntry paired with the text "(Click to change)".
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The options used to control the display of the barcode image.")]
        [System.ComponentModel.Editor(typeof(BarcodeOptionsEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public ListEntry<string> BarcodeOptions
        {
            get
            {
                return new ListEntry<string>("(Click to change)", this.LabelCaption);
            }

            set
            {
                // BarcodeOptionsEditor always returns a new non-null entry, so values coming from
                // that editor can be dereferenced here.
                this.LabelCaption = value.Value;
            }
        }


	}
}
