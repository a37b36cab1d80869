using System.ComponentModel;
using System.Drawing;
using TelleRa.ScreenDesign;
using Em = TelleRa.DotNet.Controls.MFColorEdit;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// Simple class with a custom attribute list to allow accurate control over the properties listed in the designer's Property Grid
	/// </summary>
	public class FormPropertiesProxy : ICustomTypeDescriptor
	{
		/// <summary>
		/// The wrapped form is required; every property getter and setter dereferences it.
		/// </summary>
		public FormPropertiesProxy(baseForm MainForm) {
			this.mainForm = MainForm;
		}

		private baseForm mainForm;
		/// <summary>
		/// Gets or sets the default size in pixels of the form.
		/// </summary>
		/// <value>The default size of the form.</value>
		[Description("Indicates the default size in pixels of the form.")]
		public Size Size {
			get {
				return this.mainForm.PortraitSize;
			}
			set {
				this.mainForm.PortraitSize = value;
			}
		}
		/// <summary>
		/// Gets or sets the minimum size of the form.
		/// </summary>
		/// <value>The minimum size of the form.</value>
		[Description("Indicates the smallest size the layout can be shrunk to.  Useful for ensuring a minimally acceptable view of the layout contents.  May be 0,0 to define no minimum.")]
		[DefaultValue(typeof(Size), "0,0")]
		public Size SizeMinimum {
			get {
				return this.mainForm.MinimumPortraitSize;
			}
			set {
				this.mainForm.MinimumPortraitSize = value;
			}
		}
		/// <summary>
		/// Gets or sets the default size of the portrait form.
		/// </summary>
		/// <value>The default size of the portrait form.</value>
		[Description("Indicates the default size of the portrait view of the form in pixels.  This size applies to the portrait view of all pages and views.")]
		public Size PortraitSize {
			get {
				return this.mainForm.PortraitSize;
			}
			set {
				this.mainForm.PortraitSize = value;
			}
		}
		/// <summary>
		/// Gets or sets the size of the landscape form.
		/// </summary>
		/// <value>The size of the landscape form.</value>
		[Description("Indicates the default size of the landscape view of the form in pixels.  This size applies to the landscape view of all pages and views.")]
		public Size LandscapeSize {
			get {
				return this.mainForm.LandscapeSize;
			}
			set {
				this.mainForm.LandscapeSize = value;
			}
		}
		/// <summary>
		/// Gets or sets the size for the portrait form.
		/// </summary>
		/// <value>The size of the portrait form.</value>
		[Description("Indicates the smallest size a resizable layout can be shrunk to while in portrait view.  May be 0,0 to define no minimum.")]
		[DefaultValue(typeof(Size), "0,0")]
		public Size PortraitSizeMinimum {
			get {
				return this.mainForm.MinimumPortraitSize;
			}
			set {
				this.mainForm.MinimumPortraitSize = value;
			}
		}
		/// <summary>
		/// Gets or sets the size for the landscape form.
		/// </summary>
		/// <value>The size of the landscape form.</value>
		[Description("Indicates the smallest size a resizable layout can be shrunk to while in landscape view.  May be 0,0 to define no minimum.")]
		[DefaultValue(typeof(Size), "0,0")]
		public Size LandscapeSizeMinimum {
			get {
				return this.mainForm.MinimumLandscapeSize;
			}
			set {
				this.mainForm.MinimumLandscapeSize = value;
			}
		}
		/// <summary>
		/// Indicates the visibility status of the navigation bar.
		/// </summary>
		[DefaultValue(true)]
		[Description("Indicates if the navigation bar should be shown at the bottom of the client to allow the user to freely navigate the pages, save, repeat, and/or hold the app.")]
		public bool ShowNavigationBar {
			get {
				return this.mainForm.ShowNavigationBar;
			}
			set {
				this.mainForm.ShowNavigationBar = value;
			}
		}
		/// <summary>
		/// Gets or sets a value indicating whether the screen can be resized at runtime.
		/// </summary>
		/// <value><c>true</c> if sizable; otherwise, <c>false</c>.</value>
		[DefaultValue(true)]
		[Description("Indicates if the screen will resize itself with the client screen or remain a fixed size.  Hint: If set to true, use the Anchor properties on the controls to determine how they will resize with the main window.")]
		public bool Sizable {
			get {
				return this.mainForm.Sizable;
			}
			set {
				this.mainForm.Sizable = value;
			}
		}
		/// <summary>
		/// Gets or sets the RGB color to use as the form background color.
		/// </summary>
		/// <value>The RGB color for the form background color.</value>
		[Editor(typeof(Em), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The background color of the pages in this layout.")]
		[DefaultValue(typeof(Color), "White")]
		public Color BackColor {
			get {
				return this.mainForm.BackColor;
			}
			set {
				// An empty or partly transparent colour falls back to white, so the form
				// background is always fully opaque; for example an alpha of 128 stores White.
				if (value == Color.Empty || value.A < 255)
					this.mainForm.BackColor = Color.White;
				else
					this.mainForm.BackColor = value;
			}
		}
		/// <summary>
		/// Gets or sets the second RGB color to use as the form background color.
		/// </summary>
		/// <value>The RGB color for the form background color.</value>
		[Editor(typeof(Em), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("The second color to blend into the primary background color in order to create a gradient effect.")]
		public Color BackColorBlend {
			get {
				return this.mainForm.BackColorBlend;
			}
			set {
				// Any alpha below 255, including Color.Empty, clears the blend and also resets the
				// primary background to white, so it acts as removing the gradient.
				if (value.A < 255) {
					this.mainForm.BackColor = Color.White;
					this.mainForm.BackColorBlend = Color.Empty;
				}
				else
					this.mainForm.BackColorBlend = value;
			}
		}
		/// <summary>
		/// Gets or sets the background image to use as the form background.
		/// </summary>
		/// <value>The background image to use as the form background.</value>
		[DefaultValue(typeof(Image), null)]
		[Description("The background image of the pages in this layout.")]
		public Image BackgroundImage {
			get {
				return this.mainForm.BackgroundImage;
			}
			set {
				this.mainForm.BackgroundImage = value;
			}
		}
		/// <summary>
		/// Gets the underlying wrapped Form object.
		/// </summary>
		/// <value>The underlying wrapped Form object.</value>
		[Browsable(false)]
		[Description("The underlying wrapped control that these form properties apply to.")]
		public System.Windows.Forms.Control BaseFormControl {
			get {
				return this.mainForm;
			}
		}
		/// <summary>
		/// Gets the property that describes if the form provides extra arrow key behaviour.
		/// </summary>
		[DefaultValue(false)]
		[Description("Allows the user to use the arrow keys to switch between pages.")]
		public bool AllowAutomaticPagination {
			get {
				return this.mainForm.AllowAutomaticPagination;
			}
			set {
				this.mainForm.AllowAutomaticPagination = value;
			}
		}

		#region ICustomTypeDescriptor Members

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		public AttributeCollection GetAttributes() {
			return TypeDescriptor.GetAttributes(this, true);
		}

		/// <summary>
		/// Gets the name of the class.
		/// </summary>
		public string GetClassName() {
			return TypeDescriptor.GetClassName(this, true);
		}

		/// <summary>
		/// Gets the name of the component.
		/// </summary>
		public string GetComponentName() {
			return TypeDescriptor.GetComponentName(this, true);
		}

		/// <summary>
		/// Gets the converter.
		/// </summary>
		public TypeConverter GetConverter() {
			return TypeDescriptor.GetConverter(this, true);
		}

		/// <summary>
		/// Gets the default event.
		/// </summary>
		public EventDescriptor GetDefaultEvent() {
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		/// <summary>
		/// Gets the default property.
		/// </summary>
		public PropertyDescriptor GetDefaultProperty() {
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		/// <summary>
		/// Gets the editor.
		/// </summary>
		/// <param name="editorBaseType">Type of the editor base.</param>
		public object GetEditor(System.Type editorBaseType) {
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		/// <summary>
		/// Gets the events.
		/// </summary>
		/// <param name="attributes">The attributes.</param>
		public EventDescriptorCollection GetEvents(System.Attribute[] attributes) {
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		/// <summary>
		/// Gets the events.
		/// </summary>
		public EventDescriptorCollection GetEvents() {
			return TypeDescriptor.GetEvents(this, true);
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		/// <param name="attributes">The attributes.</param>
		public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes) {
			// The attributes filter is applied first, then properties are dropped by name
			// according to the layout type and landscape support; any name not listed in the
			// switch always passes through.
			PropertyDescriptorCollection source = TypeDescriptor.GetProperties(this, attributes, true);
			PropertyDescriptorCollection desc = new PropertyDescriptorCollection(new PropertyDescriptor[] { });

			ScreenLayoutType deviceType = this.mainForm.DeviceType;

			for (int i = 0; i < source.Count; i++) {
				string pName = source[i].Name;

				switch (pName) {
					// The navigation bar setting is never offered in this grid, though the
					// property itself stays public.
					case "ShowNavigationBar":
						continue;
					// Arrow key pagination is listed only for portrait layouts.
					case "AllowAutomaticPagination":
						if (deviceType == ScreenLayoutType.Portrait)
							break;
						continue;
					// A blend colour is hidden for landscape-only layouts, so a gradient can only
					// be set where a portrait view exists.
					case "BackColorBlend":
						if (deviceType == ScreenLayoutType.LandscapeAll)
							continue;
						break;
					// The separate portrait and landscape minimums are shown only when landscape
					// is supported and the layout is not landscape-only.
					case "PortraitSizeMinimum":
					case "LandscapeSizeMinimum":
						if (!this.mainForm.SupportsLandscape)
							continue;
						if (deviceType == ScreenLayoutType.LandscapeAll)
							continue;
						break;
					// Separate portrait and landscape sizes appear only together with landscape
					// support; otherwise the single Size entry replaces them.
					case "LandscapeSize":
					case "PortraitSize":
						if (this.mainForm.SupportsLandscape)
							break;
						continue;
					// SizeMinimum is the single-orientation counterpart of the two per-orientation
					// minimums, and it too is hidden for landscape-only layouts.
					case "SizeMinimum":
						if (this.mainForm.SupportsLandscape)
							continue;
						if (deviceType == ScreenLayoutType.LandscapeAll)
							continue;
						break;
					// Size and PortraitSize read and write the same PortraitSize value, so exactly
					// one of them is listed at a time.
					case "Size":
						if (this.mainForm.SupportsLandscape)
							continue;
						break;
				}

				// A break inside the switch leads here and keeps the property; a continue skips
				// it.
				desc.Add(source[i]);
			}

			return desc;
		}

		/// <summary>
		/// Gets the properties.
		/// </summary>
		public PropertyDescriptorCollection GetProperties() {
			// The parameterless overload applies no name filtering, so only the overload taking
			// attributes hides properties.
			return TypeDescriptor.GetProperties(this, true);
		}

		/// <summary>
		/// Gets the property owner.
		/// </summary>
		/// <param name="pd">The pd.</param>
		public object GetPropertyOwner(PropertyDescriptor pd) {
			// Every property descriptor belongs to this proxy, whose getters and setters forward
			// to the wrapped form.
			return this;
		}

		#endregion
	}
}
