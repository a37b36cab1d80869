/*
 * Captures a Windows Forms control's designer properties by reflection into a case-insensitive
 * dictionary, keyed by the names in keptProperties, and decides the element kind from what it
 * found. The typed properties read that dictionary through GetValue, which gives a default for
 * anything absent, and write it directly. CopyAttributesToControl replays the dictionary onto a
 * control in list order, while Serialize and the serializer constructor store it as a name, a kind
 * byte and a value. Grid styles are cloned each time they enter or leave the dictionary, so a
 * snapshot shares no GridStyle with a live control or with another snapshot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.DotNet.Serialization;
using TelleRa.ScreenDesign;
using TelleRa.ScreenDesign.LabelAlignments;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// A screen element as the designer keeps it: its kind, its name, the designer properties read
	/// from the control it was made from, and for group boxes the elements inside.
	/// </summary>
	public unsafe partial class MFControl : MFISerialize
	{
		/// <summary>
		/// The properties kept, in the order they are given back to a control: the style first,
		/// because changing it resets colours, and the bounds last, after anything that resizes.
		/// </summary>
		private static readonly string[] keptProperties = { "Style", "GridStyle", "Font", "Text", "LabelCaption", "LabelPosition",
			"LabelWidth", "LabelAlignment", "Alignment", "ForeColor", "BackColor", "BackColorBlend", "EditForeColor", "EditBackColor",
			"EditBorderColor", "EditAlignment", "Image", "ImageDown", "LineWidth", "CornerWidth", "ReadOnly", "Password", "ShowFocus",
			"AllowHTML", "HintText", "PropertyController", "TabStop", "TabIndex", "Anchor", "Left", "Top", "Width", "Height" };

		private ControlType controlType;
		private string name;
		/// <summary>
		/// Case-insensitive keys let a stored value match its property name whatever the case of
		/// the lookup. A null value reads the same as a missing key, because GetValue returns the
		/// default for both.
		/// </summary>
		private Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Null until SetChildControls is called; Serialize writes a flag so the reader knows
		/// whether a child list follows.
		/// </summary>
		private MFControls childControls;

		/// <summary>
		/// Reads a designed control. A control with a grid style is a grid, one with a step style a
		/// step, one with a shape style a shape, and any other a group box.
		/// </summary>
		public MFControl(Control Control)
		{
			name = Control.Name;
			foreach (string property in keptProperties)
			{
				// Members the control does not have are skipped, so each kind of control keeps
				// only the properties it actually has.
				MemberInfo member = FindMember(Control.GetType(), property);
				if (member == null)
					continue;
				object value = member is PropertyInfo ? ((PropertyInfo)member).GetValue(Control, null) : ((FieldInfo)member).GetValue(Control);
				// The grid style is cloned so that later edits on the control do not reach this
				// snapshot.
				if (value is GridStyle)
					value = ((GridStyle)value).Clone();
				if (value != null)
					values[property] = value;
			}
			// The grid test looks for the member itself, so a grid is recognised even when its
			// GridStyle value is null and was not stored. The other kinds depend on the type of
			// the stored Style value.
			if (FindMember(Control.GetType(), "GridStyle") != null)
				controlType = ControlType.Grid;
			else if (values.ContainsKey("Style") && values["Style"] is StepStyle)
				controlType = ControlType.Step;
			else if (values.ContainsKey("Style") && values["Style"] is ShapeStyle)
				controlType = ControlType.Shape;
			else
				controlType = ControlType.GroupBox;
		}

		private MFControl()
		{
		}

		public ControlType ControlType { get { return controlType; } }
		public string Name { get { return name; } set { name = value; } }

		public StepStyle StepStyle
		{
			// Step and shape styles share the Style key, so setting one replaces the other. Each
			// getter returns its default unless the element is of that kind, even when a value is
			// stored.
			get { return controlType == ControlType.Step ? GetValue("Style", StepStyle.ComboBox) : StepStyle.ComboBox; }
			set { values["Style"] = value; }
		}

		public ShapeStyle ShapeStyle
		{
			get { return controlType == ControlType.Shape ? GetValue("Style", ShapeStyle.Rectangle) : ShapeStyle.Rectangle; }
			set { values["Style"] = value; }
		}

		public int Left { get { return GetValue("Left", 0); } set { values["Left"] = value; } }
		public int Top { get { return GetValue("Top", 0); } set { values["Top"] = value; } }
		public int Width { get { return GetValue("Width", 0); } set { values["Width"] = value; } }
		public int Height { get { return GetValue("Height", 0); } set { values["Height"] = value; } }
		/// <summary>
		/// Size is not stored itself; it is built from Width and Height and split back into them.
		/// </summary>
		public Size Size { get { return new Size(Width, Height); } set { Width = value.Width; Height = value.Height; } }
		public int TabIndex { get { return GetValue("TabIndex", 0); } set { values["TabIndex"] = value; } }
		/// <summary>
		/// The default Top | Left comes back from serialization as the number 5, and GetValue turns
		/// it into AnchorStyles again.
		/// </summary>
		public AnchorStyles Anchoring { get { return GetValue("Anchor", AnchorStyles.Top | AnchorStyles.Left); } set { values["Anchor"] = value; } }
		public Font Font { get { return GetValue<Font>("Font", null); } set { values["Font"] = value; } }
		public string Text { get { return GetValue<string>("Text", null); } set { values["Text"] = value; } }
		public string LabelCaption { get { return GetValue<string>("LabelCaption", null); } set { values["LabelCaption"] = value; } }
		public LabelPosition LabelPosition { get { return GetValue("LabelPosition", LabelPosition.None); } set { values["LabelPosition"] = value; } }
		public double LabelWidth { get { return GetValue("LabelWidth", 0.0); } set { values["LabelWidth"] = value; } }
		public LabelAlignment LabelAlignment { get { return GetValue("LabelAlignment", LabelAlignment.Left); } set { values["LabelAlignment"] = value; } }
		public LabelAlignment Alignment { get { return GetValue("Alignment", LabelAlignment.Left); } set { values["Alignment"] = value; } }
		public LabelAlignment EditAlignment { get { return GetValue("EditAlignment", LabelAlignment.Left); } set { values["EditAlignment"] = value; } }
		public Color ForeColor { get { return GetValue("ForeColor", Color.Empty); } set { values["ForeColor"] = value; } }
		public Color BackColor { get { return GetValue("BackColor", Color.Empty); } set { values["BackColor"] = value; } }
		public Color BackColorBlend { get { return GetValue("BackColorBlend", Color.Empty); } set { values["BackColorBlend"] = value; } }
		public Color EditForeColor { get { return GetValue("EditForeColor", Color.Empty); } set { values["EditForeColor"] = value; } }
		public Color EditBackColor { get { return GetValue("EditBackColor", Color.Empty); } set { values["EditBackColor"] = value; } }
		public Color EditBorderColor { get { return GetValue("EditBorderColor", Color.Empty); } set { values["EditBorderColor"] = value; } }
		public Bitmap Image { get { return GetValue<Bitmap>("Image", null); } set { values["Image"] = value; } }
		public Bitmap ImageDown { get { return GetValue<Bitmap>("ImageDown", null); } set { values["ImageDown"] = value; } }
		public double LineWidth { get { return GetValue("LineWidth", 0.0); } set { values["LineWidth"] = value; } }
		/// <summary>
		/// The line width in points of 1/96 inch, as the designer shows it.
		/// </summary>
		public double LineSize { get { return LineWidth * 96.0; } set { LineWidth = value * (1.0 / 96); } }
		public double CornerWidth { get { return GetValue("CornerWidth", 0.0); } set { values["CornerWidth"] = value; } }
		public bool ReadOnly { get { return GetValue("ReadOnly", false); } set { values["ReadOnly"] = value; } }
		public bool Password { get { return GetValue("Password", false); } set { values["Password"] = value; } }
		public bool ShowFocus { get { return GetValue("ShowFocus", false); } set { values["ShowFocus"] = value; } }
		public string HintText { get { return GetValue<string>("HintText", null); } set { values["HintText"] = value; } }
		public string PropertyController { get { return GetValue<string>("PropertyController", null); } set { values["PropertyController"] = value; } }
		public GridStyle GridStyle { get { return GetValue<GridStyle>("GridStyle", null); } set { values["GridStyle"] = value; } }

		/// <summary>
		/// The elements inside a group box, or null when there are none.
		/// </summary>
		public MFControls ChildControls
		{
			get { return childControls; }
		}

		/// <summary>
		/// Each call builds a new MFControls, replacing any earlier children.
		/// </summary>
		public void SetChildControls(List<MFControl> Controls)
		{
			childControls = new MFControls(Controls);
		}

		/// <summary>
		/// Grid styles and child controls are copied; every other value, fonts and bitmaps
		/// included, is shared by reference with the original.
		/// </summary>
		public MFControl Clone()
		{
			MFControl copy = new MFControl();
			copy.controlType = controlType;
			copy.name = name;
			foreach (KeyValuePair<string, object> entry in values)
				copy.values[entry.Key] = entry.Value is GridStyle ? ((GridStyle)entry.Value).Clone() : entry.Value;
			if (childControls != null)
				copy.childControls = childControls.Clone();
			return copy;
		}

		/// <summary>
		/// Gives the kept properties back to a control that has them. A property the control
		/// refuses is left as it is.
		/// </summary>
		public static void CopyAttributesToControl(MFControl Control, Control Target)
		{
			// The loop walks keptProperties rather than the dictionary, so values are set in the
			// list's fixed order and keys outside the list are never applied.
			foreach (string property in keptProperties)
			{
				object value;
				MemberInfo member = FindMember(Target.GetType(), property);
				if (member == null || !Control.values.TryGetValue(property, out value))
					continue;
				Type type = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
				// After deserialization an enum is stored as a plain Int32. Either way, it is
				// turned into the target member's enum type by its number.
				if (type.IsEnum)
					value = Enum.ToObject(type, Convert.ToInt32(value));
				else if (value is GridStyle)
					value = ((GridStyle)value).Clone();
				// Each property is set on its own, and an exception from one is swallowed so the
				// remaining properties are still applied.
				try
				{
					if (member is PropertyInfo)
						((PropertyInfo)member).SetValue(Target, value, null);
					else
						((FieldInfo)member).SetValue(Target, value);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The public property or field of that name declared nearest the control's own type, so
		/// one hidden by a redeclaration is not seen.
		/// </summary>
		private static MemberInfo FindMember(Type Type, string Name)
		{
			// The search goes up the base types, checking a property and then a field at each
			// level. Only a public instance property with both get and set and no index parameters
			// counts, and a property that fails this test does not stop the search.
			for (Type t = Type; t != null; t = t.BaseType)
			{
				PropertyInfo property = t.GetProperty(Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
					return property;
				FieldInfo field = t.GetField(Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (field != null)
					return field;
			}
			return null;
		}

		private T GetValue<T>(string Name, T Default)
		{
			object value;
			// Missing and null values both give Default.
			if (!values.TryGetValue(Name, out value) || value == null)
				return Default;
			// Enums are rebuilt from their number, which accepts both an Int32 read from the
			// stream and an enum value. Every other type is cast as stored, so the value must
			// already be a T or the cast throws.
			if (typeof(T).IsEnum)
				return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));
			return (T)value;
		}

		public void Serialize(MFSerializer Serializer)
		{
			Serializer.PushByte(1);	//Version
			Serializer.PushByte((byte)controlType);
			Serializer.PushString(name);
			// Values of a kind that is not kept are filtered out first, so the count written
			// matches the entries that follow.
			List<KeyValuePair<string, object>> kept = new List<KeyValuePair<string, object>>();
			foreach (KeyValuePair<string, object> entry in values)
				if (GetValueKind(entry.Value) != 255)
					kept.Add(entry);
			Serializer.PushInt32(kept.Count);
			foreach (KeyValuePair<string, object> entry in kept)
			{
				byte kind = GetValueKind(entry.Value);
				Serializer.PushString(entry.Key);
				Serializer.PushByte(kind);
				switch (kind)
				{
					case 0: Serializer.PushString((string)entry.Value); break;
					// Enums are written as their number, so the enum type is not in the stream;
					// GetValue or CopyAttributesToControl restores it on use. For example,
					// AnchorStyles Top | Left is written as 5.
					case 1: Serializer.PushInt32(Convert.ToInt32(entry.Value)); break;
					case 4: Serializer.PushDouble((double)entry.Value); break;
					case 5: Serializer.PushBoolean((bool)entry.Value); break;
					case 11: Serializer.PushFont((Font)entry.Value); break;
					case 12: Serializer.PushColor((Color)entry.Value); break;
					case 13: Serializer.PushImage((Image)entry.Value); break;
					case 30: Serializer.PushObject((GridStyle)entry.Value); break;
				}
			}
			Serializer.PushBoolean(childControls != null);
			if (childControls != null)
				Serializer.PushObject(childControls);
		}

		/// <summary>
		/// The kinds of value kept, numbered as StyleInfo numbers its values; enums are kept as
		/// their number (1). 255 is a value that is not kept.
		/// </summary>
		private static byte GetValueKind(object Value)
		{
			// int and Enum both get kind 1 here. A value of any type not listed, such as a float,
			// gets 255 and is left out of the stream.
			if (Value is string) return 0;
			if (Value is int || Value is Enum) return 1;
			if (Value is double) return 4;
			if (Value is bool) return 5;
			if (Value is Font) return 11;
			if (Value is Color) return 12;
			if (Value is Image) return 13;
			if (Value is GridStyle) return 30;
			return 255;
		}

		internal MFControl(MFSerializer Serializer)
		{
			// The version byte keeps the stream in step; no field depends on it.
			byte version = Serializer.GetByte();
			controlType = (ControlType)Serializer.GetByte();
			name = Serializer.GetString();
			int count = Serializer.GetInt32();
			for (int i = 0; i < count; i++)
			{
				string key = Serializer.GetString();
				// Kind bytes are those GetValueKind gives, and each case reads back the type its
				// writer pushed.
				switch (Serializer.GetByte())
				{
					case 0: values[key] = Serializer.GetString(); break;
					case 1: values[key] = Serializer.GetInt32(); break;
					case 4: values[key] = Serializer.GetDouble(); break;
					case 5: values[key] = Serializer.GetBoolean(); break;
					case 11: values[key] = Serializer.GetFont(); break;
					case 12: values[key] = Serializer.GetColor(); break;
					case 13: values[key] = Serializer.GetImage(); break;
					case 30: values[key] = Serializer.GetObject<GridStyle>(); break;
				}
			}
			// Children follow only when the writer's flag is set; otherwise ChildControls stays
			// null.
			if (Serializer.GetBoolean())
				childControls = Serializer.GetObject<MFControls>();
		}
	}
}
