/*
 * Keeps a named dictionary of property values that style screen controls, guarded by a lock, and
 * pushes those values onto controls through reflection. Entries are keyed by upper-cased names, so
 * lookups through the public methods ignore case. Merging, cloning and copying build new instances
 * from that dictionary; a null id marks a derived style, and OriginalID points back to the style
 * it came from. ApplyStyleToControl walks every entry, rewrites special values (partial sizes,
 * prompt placeholders, empty images) and collects GRIDSTYLE- entries so they can be written to a
 * grid's GridStyle in one pass at the end. GetSupportedProperties supplies cached default property
 * sets per control kind, and Serialize together with the MFSerializer constructor writes and reads
 * a versioned binary form that needs an owning Theme on both sides.
 */
namespace TelleRa.DotNet.ScreenDesign {

  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Reflection;
  using System.Windows.Forms;

  using TelleRa.DotNet;
  using TelleRa.DotNet.Authoring;
  using TelleRa.DotNet.Serialization;
  using TelleRa.ScreenDesign;
  using TelleRa.ScreenDesign.LabelAlignments;

  #endregion

  /// <summary>
  /// Provides a name for a set of property value pairs
  /// that describe the appearance of controls on a screen.
  /// </summary>
  public class StyleInfo
    : MFISerialize, IDisposable {

    #region Public Methods and Constructors

    /// <summary>
    /// Gets a StyleInfo with the given name.
    /// </summary>
    /// <param name="Name">
    /// The name for the style.
    /// </param>
    public StyleInfo(string Name) {
      // New styles get a fresh GUID, so IsCalculated is false and OriginalID returns this id until
      // the style is cloned. Null names and group names become empty strings, a rule the Name and
      // GroupName setters keep as well.
      this.id = Utility.CreateGuid(true);
      this.name = Name == null ? "" : Name;
      this.groupName = "";
    }

    /// <summary>
    /// Adds or updates a property.
    /// </summary>
    /// <param name="PropertyName">
    /// The name of the property to add or update.  The name is
    /// case insensitive but case-preserving.
    /// </param>
    /// <param name="Value">
    /// The value of the property.  If the value is null the property
    /// is removed from the StyleInfo.
    /// </param>
    public void AddOrUpdateProperty(string PropertyName, object Value) {
      // The dictionary uses the default case-sensitive comparer, so every entry point upper-cases
      // the name: "BackColor" and "backcolor" both land on "BACKCOLOR". A null PropertyName throws
      // here before any lock is taken.
      string key = PropertyName.ToUpper();
      // Passing null is the removal path, so this method never stores a null value, and a missing
      // key and a removed key look the same afterwards.
      if (Value == null) {
        lock (this.styleSettings) {
          if (this.styleSettings.ContainsKey(key)) {
            this.styleSettings.Remove(key);
          }
        }
      }
      else {
        lock (this.styleSettings) {
          // The indexer assignment adds the key when absent and overwrites it when present, so
          // repeated calls with the same name leave one entry.
          this.styleSettings[key] = Value;
        }
      }
    }

    /// <summary>
    /// Removes a property from the style.
    /// </summary>
    /// <param name="PropertyName">
    /// The name of the property to remove.
    /// </param>
    public void RemoveProperty(string PropertyName) {
      this.AddOrUpdateProperty(PropertyName, null);
      // Removal goes through AddOrUpdateProperty so the name is upper-cased the same way. The
      // owning theme is asked to revalidate only when the last property is gone, and a style with
      // no theme skips that step.
      if (this.styleSettings.Count == 0 && this.parentTheme != null) {
        this.parentTheme.Revalidate(false);
      }
    }

    /// <summary>
    /// Returns true even for an entry whose value is null, which the MFSerializer constructor can
    /// store for an unknown type code.
    /// </summary>
    public bool HasProperty(string PropertyName) {
      lock (this.styleSettings) {
        return this.styleSettings.ContainsKey(PropertyName.ToUpper());
      }
    }

    /// <summary>
    /// Replaces all of this StyleInfo's properties with those from WithStyle.
    /// </summary>
    /// <param name="WithStyle">
    /// The StyleInfo with which to replace all of this StyleInfo's properties.
    /// </param>
    public void ReplaceProperties(StyleInfo WithStyle) {
      // Both dictionaries are locked, this one first, so the clear and the copy happen as one step
      // with neither side changing midway. Keys are copied as stored and values by reference, so
      // reference-type values such as a Font end up shared by both styles. Id, name, group and
      // theme are left unchanged.
      lock (this.styleSettings) {
        Dictionary<string, object> withSettings = WithStyle.styleSettings;
        lock (withSettings) {
          this.styleSettings.Clear();
          foreach (string name in withSettings.Keys) {
            this.styleSettings.Add(name, withSettings[name]);
          }
        }
      }
    }

    /// <summary>
    /// Read-only lookup that returns null for a missing name; use GetProperty when a missing
    /// property needs a fallback value.
    /// </summary>
    public object this[string PropertyName] {
      get {
        string key = PropertyName.ToUpper();
        lock (this.styleSettings) {
          if (this.styleSettings.ContainsKey(key)) {
            return this.styleSettings[key];
          }
          else {
            return null;
          }
        }
      }
    }

    /// <summary>
    /// Gets the value for a specific property.
    /// </summary>
    /// <param name="PropertyName">
    /// The name of the property to get.  This string
    /// is case insensitive.
    /// </param>
    /// <param name="DefaultValue">
    /// The default value to return if the style does not contain
    /// the specified property.
    /// </param>
    public object GetProperty(string PropertyName, object DefaultValue) {
      // Same upper-cased lookup as the indexer, but a missing key yields DefaultValue; a key
      // stored with a null value still returns null rather than the default.
      string key = PropertyName.ToUpper();
      lock (this.styleSettings) {
        if (this.styleSettings.ContainsKey(key)) {
          return this.styleSettings[key];
        }
        else {
          return DefaultValue;
        }
      }
    }

    /// <summary>
    /// Gets the number of properties in the style.
    /// </summary>
    public int Count {
      // Read without taking the lock, unlike the other members, so the value is only a snapshot.
      get { return this.styleSettings.Count; }
    }

    /// <summary>
    /// Gets the names of all properties in the style.
    /// </summary>
    public string[] Properties {
      get {
        string[] properties;
        int index = 0;
        lock (this.styleSettings) {
          // The array is sized and filled under one lock so the count cannot change between the
          // two. Names come back in their stored form and in the dictionary's enumeration order.
          properties = new string[this.styleSettings.Count];
          foreach (string propertyName in this.styleSettings.Keys) {
            properties[index] = propertyName;
            index += 1;
          }
        }
        return properties;
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets a value indicating whether this StyleInfo was
    /// calculated by combining other StyleInfos.
    /// </summary>
    public bool IsCalculated {
      // Clone sets id to null, so any style produced by Clone or CreatedMergedStyle reports true
      // here until CopyAndMakeNew gives it a new id.
      get { return this.id == null; }
    }

    /// <summary>
    /// Gets this StyleInfo's globally unique ID (GUID).
    /// </summary>
    public string ID {
      get { return this.id; }
    }

    /// <summary>
    /// Gets this StyleInfo's original globally unique ID (GUID).
    /// </summary>
    public string OriginalID {
      // A style that has never been cloned has no originalID, so its own id is returned; a clone
      // returns the id of the style it descends from. A calculated style with no recorded
      // originalID returns null.
      get {
        if (this.originalID == null) {
          return this.id;
        }
        else {
          return this.originalID;
        }
      }
    }

    /// <summary>
    /// Gets or sets this StyleInfo's name.
    /// </summary>
    public string Name {
      get {
        return this.name;
      }
      set {
        this.name = value == null ? "" : value;
      }
    }

    /// <summary>
    /// Gets or sets this StyleInfo's group name.
    /// </summary>
    public string GroupName {
      get {
        return this.groupName;
      }
      set {
        this.groupName = value == null ? "" : value;
      }
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Maps a value to the one-byte type code written by Serialize and read back by the
    /// MFSerializer constructor, so these codes are the stored format. int, short, uint and ushort
    /// all share code 1 and come back as Int32. Any type not listed falls through to code 0, so it
    /// is written through ToString and read back as a string.
    /// </summary>
    private static byte GetValueType(Object Value) {
      // Null cannot be typed, so it throws; AddOrUpdateProperty never stores null, but a null read
      // back for an unknown type code would make Serialize throw here.
      if (Value == null) {
        throw new Exception("Value is null.  Cannot get type.");
      }
      // strings
      if (Value is string) { return 0; }
      // integers
      if (Value is int) { return 1; }
      if (Value is short) { return 1; }
      if (Value is uint) { return 1; }
      if (Value is ushort) { return 1; }
      // booleans
      if (Value is bool) { return 5; }
      if (Value is Boolean) { return 5; }
      // Color
      if (Value is Color) { return 12; }
      // Font
      if (Value is Font) { return 11; }
      // Bitmap
      if (Value is Bitmap) { return 13; }
      // Size
      if (Value is Size) { return 14; }
      // Doubles
      if (Value is Double) { return 4; }
      // Bytes
      if (Value is byte) { return 3; }
      // Longs
      if (Value is long) { return 2; }
      // Dates/Times
      if (Value is DateTime) { return 10; }
      // Data-bound single selection lists
      if (Value is ListEntry<string>) { return 15; }
      // StepStyle
      if (Value is StepStyle) { return 20; }
      // ShapeStyle
      if (Value is ShapeStyle) { return 21; }
      // LabelPosition
      if (Value is LabelPosition) { return 22; }
      // Label alignment
      if (Value is LabelAlignment) { return 23; }
      // NoImage
      if (Value is NoImage) { return 24; }
      // default to string
      return 0; // string
    }

    /// <summary>
    /// Creates a new StyleInfo from the settings of another StyleInfo, 
    /// combined with a default StyleInfo's.  Properties from the Style
    /// take precedence over any conflicting properties of the DefaultStyle.
    /// </summary>
    /// <param name="DefaultStyle">
    /// The StyleInfo with ssettings that should apply unless overridden by
    /// those of the Style.
    /// </param>
    /// <param name="Style">
    /// The StyleInfo with settings that should apply unless not provided by
    /// the DefaultStyle.
    /// </param>
    /// <returns>
    /// A new StyleInfo with the combined settings.
    /// </returns>
    public static StyleInfo CreatedMergedStyle(StyleInfo DefaultStyle, StyleInfo Style) {
      // Cloning Style first means its values are already present, so the loop adds only keys it
      // lacks. For example, Style {SIZE:(100,28)} merged with default {SIZE:(0,21), FONT:Arial}
      // yields SIZE (100,28) and FONT Arial. The result has a null id, so IsCalculated is true,
      // and it has no parent theme.
      StyleInfo mergedStyle = Style.Clone();
      try {
        Dictionary<string, object> mergedStyleSettings = mergedStyle.styleSettings;
        // add all property defaults that have not been overwritten
        // to the merged style.
        lock (DefaultStyle.styleSettings) {
          foreach (string key in DefaultStyle.styleSettings.Keys) {
            // Keys are compared exactly as stored, so this precedence depends on both styles using
            // the same upper-case keys.
            if (!mergedStyleSettings.ContainsKey(key)) {
              mergedStyleSettings.Add(key, DefaultStyle.styleSettings[key]);
            }
          }
        }
        // done!
        return mergedStyle;
      }
      catch (Exception ex) {
        // Any failure, including a null argument, is rethrown as a plain Exception carrying only
        // the inner message; the inner exception itself is not attached.
        throw new Exception("Unexpected error while merging style with default style: " + ex.Message);
      }
    }

    /// <summary>
    /// Both overloads share ApplyPropertiesToControl, which takes object so that a WinForms Control
    /// and an MFControl go through one reflection loop.
    /// </summary>
    public void ApplyStyleToControl(LibraryTask Task, Control Control) {
      this.ApplyPropertiesToControl(Task, Control);
    }

    public void ApplyStyleToControl(LibraryTask Task, MFControl Control) {
      this.ApplyPropertiesToControl(Task, Control);
    }

    private void ApplyPropertiesToControl(LibraryTask Task, object Control) {
      // Each stored name is matched to a public instance property of the control's runtime type,
      // ignoring case, so the key "BACKCOLOR" finds BackColor. Names with no matching property are
      // skipped.
      Type type = Control.GetType();
      Dictionary<string, object> gridStyleProperties = null;
      // Grids are detected up front because their GRIDSTYLE- entries are not properties of the
      // control; they are gathered here and written through the grid's GridStyle object after the
      // loop.
      bool isMFControlGrid = Control is ClientGridProxy || (Control is MFControl && ((MFControl)Control).ControlType == ControlType.Grid);
      lock (this.styleSettings) {
        BindingFlags bindingFlags = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.SetProperty;
        foreach (string name in this.styleSettings.Keys) {
          // Each property is applied in its own try, so a bad cast, a missing step or a setter
          // that throws skips only that property and the rest of the style is still applied.
          // Errors are discarded without any report.
          try {
            object value = styleSettings[name];
            // The prefix test relies on upper-case keys, as stored by AddOrUpdateProperty.
            if (isMFControlGrid && name.StartsWith("GRIDSTYLE-")) {
              // we have to wait to the end to actually apply these, because
              // MFControl grids use a proxy.
              if (gridStyleProperties == null) {
                gridStyleProperties = new Dictionary<string, object>();
              }
              gridStyleProperties.Add(name, value);
            }
            else {
              PropertyInfo propertyInfo = type.GetProperty(name, bindingFlags);
              if (propertyInfo != null) {
                // A zero dimension in a stored size means keep the control's current one. With the
                // control at 150 by 40, Size(0, 21) becomes Size(150, 21) and Size(80, 0) becomes
                // Size(80, 40). Size(0, 0) is empty and leaves the size untouched. The default
                // step size Size(0, 21) from GetSupportedProperties therefore sets only the
                // height.
                if (name == "SIZE") {
                  int currentWidth = 0;
                  int currentHeight = 0;
                  if (Control is Control) {
                    currentWidth = ((Control)Control).Width;
                    currentHeight = ((Control)Control).Height;
                  }
                  else if (Control is MFControl) {
                    currentWidth = ((MFControl)Control).Width;
                    currentHeight = ((MFControl)Control).Height;
                  }
                  Size size = (Size)value;
                  if (size.IsEmpty) {
                    continue;
                  }
                  if (size.Width == 0) {
                    value = new Size(currentWidth, size.Height);
                  }
                  else if (size.Height == 0) {
                    value = new Size(size.Width, currentHeight);
                  }
                }
                else if (name == "BARCODEOPTIONS" && Control is MFControl) {
                  ((MFControl)Control).LabelCaption = ((ListEntry<string>)value).Value;
                  // For an MFControl whose type has a BarcodeOptions property, the stored
                  // ListEntry's Value is shown as the label caption instead of being set on that
                  // property, and the loop moves on to the next key.
                  continue;
                }
                else if (value is string) {
                  string strValue = (string)value;
                  // These two placeholder strings are resolved per control. Without a task they
                  // become fixed display text; with a task they are looked up by the control's
                  // name in Task.LibrarySteps. If no step has that name, the placeholder text is
                  // assigned unchanged.
                  if (strValue == "[DEFAULTPROMPT]" || strValue == "[STEPNAME]") {
                    if (Task == null) {
                      if (strValue == "[DEFAULTPROMPT]") {
                        value = "(Default Prompt)";
                      }
                      else {
                        value = "(Step Name)";
                      }
                    }
                    else {
                      // The step name comes from a StepControlProxy when the control is one, and
                      // otherwise from an MFControl cast. A control that is neither fails the
                      // cast, and through the surrounding catch it gets no value for this
                      // property.
                      string stepName = Control is StepControlProxy ? ((StepControlProxy)Control).Name : ((MFControl)Control).Name;
                      if (Task.LibrarySteps.HasStepName(stepName)) {
                        LibraryStep step = Task.LibrarySteps[stepName];
                        if (strValue == "[DEFAULTPROMPT]") {
                          value = step.DefaultPrompt;
                        }
                        else {
                          value = step.StepName;
                        }
                      }
                    }
                  }
                }
                else if (value is NoImage) {
                  // NoImage marks an empty image in a style because AddOrUpdateProperty treats
                  // null as removal. It is turned into null here so the image property on the
                  // control is cleared.
                  value = null;
                }
                // Values are passed as stored, so a value whose type does not match the property
                // throws and is swallowed below.
                propertyInfo.SetValue(Control, value, null);
              }
            }
          }
          catch { }
        }
      }
      // GridStyle is read from the control, changed in place by SetGridStyleProperties and then
      // assigned back, so the control receives the new style through its setter.
      if (gridStyleProperties != null) {
        if (isMFControlGrid) {
          GridStyle gridStyle = null;
          if (Control is ClientGridProxy) {
            gridStyle = ((ClientGridProxy)Control).GridStyle;
          }
          else {
            gridStyle = ((MFControl)Control).GridStyle;
          }
          StyleInfo.SetGridStyleProperties(gridStyle, gridStyleProperties);
          if (Control is ClientGridProxy) {
            ((ClientGridProxy)Control).GridStyle = gridStyle;
          }
          else {
            ((MFControl)Control).GridStyle = gridStyle;
          }
        }
      }
    }

    /// <summary>
    /// A null GridStyle is ignored. Colors start from the grid's current values and are overwritten
    /// by matching entries, then all are written together through one SetColors call. Row height
    /// and the show flags are set directly as they are met.
    /// </summary>
    public static void SetGridStyleProperties(GridStyle GridStyle, Dictionary<string, object> Properties) {
      if (GridStyle == null) {
        return;
      }
      Color textColor = GridStyle.TextColor;
      Color backgroundColor = GridStyle.BackgroundColor;
      Color alternateColor = GridStyle.AlternateColor;
      Color hightlightTextColor = GridStyle.HighlightTextColor;
      Color highlightColor = GridStyle.HighlightColor;
      Color fixedRowColorLight = GridStyle.FixedRowColorLight;
      Color fixedRowColorDark = GridStyle.FixedRowColorDark;
      Color unusedAreaColor = GridStyle.UnusedAreaColor;
      Color fixedRowTextColor = GridStyle.FixedRowTextColor;
      Color gridLinesColor = GridStyle.GridLinesColor;
      foreach (string key in Properties.Keys) {
        // Drops the ten-character "GRIDSTYLE-" prefix, so "GRIDSTYLE-TEXTCOLOR" becomes
        // "TEXTCOLOR". A key shorter than ten characters throws. A key in another case, or an
        // unknown name, matches no case and is ignored.
        string unprefixedKey = key.Substring(10, key.Length - 10);
        object value = Properties[key];
        switch (unprefixedKey) {
        // Each cast unboxes the stored value, so an entry of the wrong type throws out of this
        // method; any direct settings made before that point stay on the grid.
        case "TEXTCOLOR": textColor = (Color)value; break;
        case "BACKGROUNDCOLOR": backgroundColor = (Color)value; break;
        case "ALTERNATECOLOR": alternateColor = (Color)value; break;
        case "HIGHLIGHTTEXTCOLOR": hightlightTextColor = (Color)value; break;
        case "HIGHLIGHTCOLOR": highlightColor = (Color)value; break;
        case "FIXEDROWCOLORLIGHT": fixedRowColorLight = (Color)value; break;
        case "FIXEDROWCOLORDARK": fixedRowColorDark = (Color)value; break;
        case "FIXEDROWTEXTCOLOR": fixedRowTextColor = (Color)value; break;
        case "GRIDLINESCOLOR": gridLinesColor = (Color)value; break;
        case "UNUSEDAREACOLOR": unusedAreaColor = (Color)value; break;
        case "DATAROWHEIGHT": GridStyle.DataRowHeight = (int)value; break;
        case "SHOWBORDER": GridStyle.ShowBorder = (bool)value; break;
        case "SHOWCELLFOCUS": GridStyle.ShowCellFocus = (bool)value; break;
        case "SHOWHEADER": GridStyle.ShowHeader = (bool)value; break;
        case "HIGHLIGHTCURRENTROW": GridStyle.ShowHighlightedRow = (bool)value; break;
        case "SHOWHORIZONTALGRIDLINES": GridStyle.ShowHorizontalGridLines = (bool)value; break;
        case "SHOWVERTICALGRIDLINES": GridStyle.ShowVerticalGridLines = (bool)value; break;
        }
      }
      // at this point we're ready to set the color properties.
      GridStyle.SetColors(
        unusedAreaColor,
        backgroundColor,
        alternateColor,
        textColor,
        highlightColor,
        hightlightTextColor,
        fixedRowColorLight,
        fixedRowColorDark,
        fixedRowTextColor,
        gridLinesColor
      );
    }

    /// <summary>
    /// Builds the reverse of SetGridStyleProperties: one prefixed, upper-case entry for each of the
    /// 17 grid settings that method's switch handles, so the result can be passed straight back to
    /// it. A null GridStyle throws here.
    /// </summary>
    public static Dictionary<string, object> GetGridStyleProperties(GridStyle GridStyle) {
      return new Dictionary<string, object>() {
        { "GRIDSTYLE-TEXTCOLOR", GridStyle.TextColor },
        { "GRIDSTYLE-BACKGROUNDCOLOR", GridStyle.BackgroundColor },
        { "GRIDSTYLE-ALTERNATECOLOR", GridStyle.AlternateColor },
        { "GRIDSTYLE-HIGHLIGHTTEXTCOLOR", GridStyle.HighlightTextColor },
        { "GRIDSTYLE-HIGHLIGHTCOLOR", GridStyle.HighlightColor },
        { "GRIDSTYLE-FIXEDROWCOLORLIGHT", GridStyle.FixedRowColorLight },
        { "GRIDSTYLE-FIXEDROWCOLORDARK", GridStyle.FixedRowColorDark },
        { "GRIDSTYLE-UNUSEDAREACOLOR", GridStyle.UnusedAreaColor },
        { "GRIDSTYLE-FIXEDROWTEXTCOLOR", GridStyle.FixedRowTextColor },
        { "GRIDSTYLE-GRIDLINESCOLOR", GridStyle.GridLinesColor },
        { "GRIDSTYLE-DATAROWHEIGHT", GridStyle.DataRowHeight },
        { "GRIDSTYLE-SHOWBORDER", GridStyle.ShowBorder },
        { "GRIDSTYLE-SHOWCELLFOCUS", GridStyle.ShowCellFocus },
        { "GRIDSTYLE-SHOWHEADER", GridStyle.ShowHeader },
        { "GRIDSTYLE-HIGHLIGHTCURRENTROW", GridStyle.ShowHighlightedRow },
        { "GRIDSTYLE-SHOWHORIZONTALGRIDLINES", GridStyle.ShowHorizontalGridLines },
        { "GRIDSTYLE-SHOWVERTICALGRIDLINES", GridStyle.ShowVerticalGridLines },
      };
    }

    /// <summary>
    /// Cache of default property sets, keyed by SetType.Key, with "" for the screen. Each set is
    /// built on first request and the same dictionary instance is returned afterwards, so a caller
    /// that changes it changes the defaults for every later caller.
    /// </summary>
    private static Dictionary<string, Dictionary<string, object>> supportedProperties =
      new Dictionary<string, Dictionary<string, object>>();

    public static Dictionary<string, object> GetSupportedProperties(SetType SetType) {
      // Screen, grid, shape, group box and step sets are built below. A control type not handled
      // there gets an empty dictionary, which is cached and returned, and so does a shape type not
      // listed.
      string key = SetType == null ? "" : SetType.Key;
      if (!supportedProperties.ContainsKey(key)) {
        // Names here are in display case, unlike the upper-case keys inside a StyleInfo;
        // AddOrUpdateProperty upper-cases them if they pass through it.
        Dictionary<string, object> result = new Dictionary<string, object>();
        if (SetType == null) {
          // screen
          result.Add("AllowAutomaticPagination", false);
          result.Add("BackColor", Color.White);
          result.Add("BackColorBlend", Color.Empty);
          // NoImage holds the place of an empty image, so the default can be stored and serialized
          // under type code 24.
          result.Add("BackgroundImage", new NoImage());
          result.Add("Sizable", true);
        }
        else if (SetType.ControlType == ControlType.Grid) {
          // grid
          result.Add("Font", new Font("Arial", 9));
          result.Add("Size", new Size(120, 90));
          result.Add("GridStyle-TextColor", SystemColors.ControlText);
          result.Add("GridStyle-BackgroundColor", Color.White);
          result.Add("GridStyle-AlternateColor", Color.White);
          result.Add("GridStyle-HighlightColor", SystemColors.Highlight);
          result.Add("GridStyle-HighlightTextColor", SystemColors.HighlightText);
          result.Add("GridStyle-FixedRowColorLight", Color.WhiteSmoke);
          result.Add("GridStyle-FixedRowColorDark", Color.Gainsboro);
          result.Add("GridStyle-FixedRowTextColor", Color.Black);
          result.Add("GridStyle-GridLinesColor", Color.DimGray);
          result.Add("GridStyle-UnusedAreaColor", SystemColors.AppWorkspace);
          result.Add("GridStyle-DataRowHeight", 0);
          result.Add("GridStyle-ShowBorder", true);
          result.Add("GridStyle-ShowCellFocus", true);
          result.Add("GridStyle-ShowHeader", true);
          result.Add("GridStyle-HighlightCurrentRow", true);
          result.Add("GridStyle-ShowHorizontalGridLines", true);
          result.Add("GridStyle-ShowVerticalGridLines", true);
        }
        else if (SetType.ControlType == ControlType.Shape) {
          // shape
          if (SetType.ShapeType == ShapeStyle.Rectangle
            || SetType.ShapeType == ShapeStyle.Circle) {
            result.Add("Size", new Size(200, 21));
            result.Add("ForeColor", Color.Black);
            result.Add("LineSize", 0.0);
          }
          else if (SetType.ShapeType == ShapeStyle.RoundedRectangle) {
            result.Add("Size", new Size(200, 21));
            result.Add("BackColor", Color.Transparent);
            result.Add("BackColorBlend", Color.Empty);
            result.Add("ForeColor", Color.Black);
            result.Add("LineSize", 0.0);
            result.Add("CornerWidth", 0.0);
          }
          else if (SetType.ShapeType == ShapeStyle.Label) {
            result.Add("Font", new Font("Arial", 9));
            result.Add("Size", new Size(200, 21));
            result.Add("BackColor", Color.Transparent);
            result.Add("BackColorBlend", Color.Empty);
            result.Add("ForeColor", Color.Black);
            result.Add("LineSize", 0.0);
            result.Add("Text", "New Label");
            result.Add("Alignment", LabelAlignment.Left);
          }
          else if (SetType.ShapeType == ShapeStyle.Image) {
            result.Add("Size", new Size(200, 21));
            result.Add("BackColor", Color.Transparent);
            result.Add("BackColorBlend", Color.Empty);
            result.Add("ForeColor", Color.Black);
            result.Add("LineSize", 0.0);
            result.Add("Alignment", LabelAlignment.Left);
            result.Add("Image", new NoImage());
          }
        }
        else if (SetType.ControlType == ControlType.GroupBox) {
          // group panel
          result.Add("Font", new Font("Arial", 9));
          result.Add("Size", new Size(200, 21));
          result.Add("BackColor", Color.Transparent);
          result.Add("BackColorBlend", Color.Empty);
          result.Add("ForeColor", Color.Black);
          result.Add("Text", "Group Box");
        }
        else if (SetType.ControlType == ControlType.Step) {
          // regular step
          StepStyle stepStyle = SetType.StepStyle;
          result.Add("Font", new Font("Arial", 9));
          // Function and image function buttons get a fixed 100 by 28 size. Other steps get
          // Size(0, 21), and ApplyPropertiesToControl reads the zero width as keeping the
          // control's current width while setting the height to 21.
          result.Add("Size",
            (stepStyle == StepStyle.FunctionButton || stepStyle == StepStyle.ImageFunctionButton) ? new Size(100, 28) : new Size(0, 21));
          result.Add("BackColor", stepStyle == StepStyle.FunctionButton ? Color.WhiteSmoke : Color.Transparent);
          result.Add("BackColorBlend", stepStyle == StepStyle.FunctionButton ? Color.Silver : Color.Empty);
          result.Add("ForeColor", SystemColors.ControlText);
          result.Add("ReadOnly", false);
          result.Add("ShowFocus", true);
          // Each optional default below is added only if StepControlProxy lists that name for this
          // step style, so every step style gets defaults only for the properties it allows.
          Dictionary<string, string> allowedProperties = StepControlProxy.GetAllowedProperties(stepStyle);
          if (allowedProperties.ContainsKey("EditAlignment")) {
            result.Add("EditAlignment", LabelAlignment.Left);
          }
          if (allowedProperties.ContainsKey("EditBackColor")) {
            result.Add("EditBackColor", SystemColors.Window);
          }
          if (allowedProperties.ContainsKey("EditForeColor")) {
            result.Add("EditForeColor", SystemColors.WindowText);
          }
          if (allowedProperties.ContainsKey("EditBorderColor")) {
            result.Add("EditBorderColor", Color.Black);
          }
          if (allowedProperties.ContainsKey("HintText")) {
            result.Add("HintText", "");
          }
          if (allowedProperties.ContainsKey("LabelAlignment")) {
            result.Add("LabelAlignment", LabelAlignment.Left);
          }
          if (allowedProperties.ContainsKey("LabelCaption")) {
            result.Add("LabelCaption", 
              (stepStyle == StepStyle.FunctionButton || stepStyle == StepStyle.ImageFunctionButton) ? "Function Button" : "Step");
          }
          if (allowedProperties.ContainsKey("LabelPosition")) {
            // Check boxes default to a label on the right; every other step style puts it on the
            // left.
            result.Add("LabelPosition", stepStyle == StepStyle.CheckBox ? LabelPosition.Right : LabelPosition.Left);
          }
          if (allowedProperties.ContainsKey("LabelWidth")) {
            result.Add("LabelWidth", 1.25);
          }
          if (allowedProperties.ContainsKey("Password")) {
            result.Add("Password", false);
          }
          if (allowedProperties.ContainsKey("Image")) {
            result.Add("Image", new NoImage());
          }
          if (allowedProperties.ContainsKey("ImageDown")) {
            result.Add("ImageDown", new NoImage());
          }
          if (allowedProperties.ContainsKey("CornerWidth")) {
            result.Add("CornerWidth", (stepStyle == StepStyle.FunctionButton || stepStyle == StepStyle.ImageFunctionButton) ? 0.0625 : 0.0);
          }
          if (allowedProperties.ContainsKey("LineSize")) {
            result.Add("LineSize", 0.75);
          }
          if (allowedProperties.ContainsKey("BarcodeOptions")) {
            // An empty ListEntry default; applied to an MFControl, its empty Value becomes the
            // label caption.
            result.Add("BarcodeOptions", new ListEntry<string>("", ""));
          }
        }
        // Stored under key so later calls skip the building step.
        supportedProperties[key] = result;
      }
      return supportedProperties[key];
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// Unlike Clone, the copy gets a fresh GUID and no originalID, so it is a standalone style:
    /// IsCalculated is false and OriginalID returns the new id. Like Clone, it has no parent theme.
    /// </summary>
    internal StyleInfo CopyAndMakeNew() {
      StyleInfo copy = this.Clone();
      copy.id = Utility.CreateGuid(true);
      copy.originalID = null;
      return copy;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Creates a copy of this StyleInfo.
    /// </summary>
    /// <returns>
    /// A copy of this StyleInfo.
    /// </returns>
    public StyleInfo Clone() {
      try {
        // The copy's id is cleared, marking it as calculated, and originalID is carried down the
        // chain. Cloning style A (id "a") gives B with originalID "a", and cloning B gives C with
        // originalID "a" as well.
        StyleInfo copy = new StyleInfo(this.name);
        copy.id = null;
        copy.originalID = this.id == null ? this.originalID : this.id;
        copy.groupName = this.groupName;
        Dictionary<string, object> copyStyleSettings = copy.styleSettings;
        // Values are copied by reference under this style's lock; the new dictionary is not yet
        // reachable from other code, so it is filled without a lock. The parent theme is not
        // copied.
        lock (this.styleSettings) {
          foreach (string key in this.styleSettings.Keys) {
            copyStyleSettings.Add(key, this.styleSettings[key]);
          }
        }
        return copy;
      }
      catch (Exception ex) {
        // Failures are rethrown as a plain Exception carrying only the inner message.
        throw new Exception("Unexpected error while copying style: " + ex.Message);
      }
    }

    /// <summary>
    /// Set by the MFSerializer constructor or through the internal field. Serialize requires it,
    /// and RemoveProperty uses it to revalidate the theme.
    /// </summary>
    public Theme ParentTheme {
      get { return this.parentTheme; }
    }

    #region MFISerialize

    /// <summary>
    /// Serializes this StyleInfo with the given MFSerializer.
    /// </summary>
    public void Serialize(MFSerializer Serializer) {
      // A style without a theme cannot be written, and the reading constructor likewise needs a
      // PARENT_THEME context, so a style is only written and read as part of a theme.
      if (this.parentTheme == null) {
        throw new Exception("Style Info cannot be serialized because it is not "
          + "associated to a theme.");
      }
      // Format version 2 carries the id and originalID fields. Each is preceded by a flag byte: 1
      // when the string follows, 0 when the field is null.
      Serializer.PushByte(2);
      if (this.id == null) {
        Serializer.PushByte(0);
      }
      else {
        Serializer.PushByte(1);
        Serializer.PushString(this.id);
      }
      if (this.originalID == null) {
        Serializer.PushByte(0);
      }
      else {
        Serializer.PushByte(1);
        Serializer.PushString(this.originalID);
      }
      Serializer.PushString(this.name);
      Serializer.PushString(this.groupName);
      // After name and group name comes an Int32 entry count, then for each entry the key, the
      // GetValueType code and a code-specific payload. This writer and the switch in the reading
      // constructor must stay in step, since the stream has no other marker of where one value
      // ends.
      lock (this.styleSettings) {
        Int32 count = this.styleSettings.Count;
        Serializer.PushInt32(count);
        foreach (string key in this.styleSettings.Keys) {
          Object value = this.styleSettings[key];
          byte valueType = GetValueType(value);
          Serializer.PushString(key);
          Serializer.PushByte(valueType);
          switch (valueType) {
          case 0: // string
            Serializer.PushString(value.ToString()); break;
          case 1: // integer
            // One branch covers all four integer types of code 1; a uint above Int32.MaxValue
            // makes Convert.ToInt32 throw OverflowException.
            Serializer.PushInt32(Convert.ToInt32(value)); break;
          case 2: // long
            // These direct casts match because GetValueType chose the code from the value's exact
            // runtime type.
            Serializer.PushInt64((long)value); break;
          case 3: // byte
            Serializer.PushByte((byte)value); break;
          case 4: // double
            Serializer.PushDouble((double)value); break;
          case 5: // boolean
            Serializer.PushBoolean(Convert.ToBoolean(value)); break;
          case 10: // date
            Serializer.PushDate((DateTime)value); break;
          case 11: // font
            Serializer.PushFont((Font)value); break;
          case 12: // color
            Serializer.PushColor((Color)value); break;
          case 13: // bitmap
            Serializer.PushImage((Bitmap)value); break;
          case 14: // size
            Size size = (Size)value;
            Serializer.PushInt32(size.Width);
            Serializer.PushInt32(size.Height);
            break;
          case 15: // ListEntry<string> (for std list property, e.g., font family)
            Serializer.PushString(((ListEntry<string>)value).DisplayName);
            Serializer.PushString(((ListEntry<string>)value).Value);
            break;
          case 20: // StepStyle
          case 21: // ShapeStyle
          case 22: // LabelPosition
          case 23: // LabelAlignment
            // Enum values are written as Int32 and cast back to their enum when read.
            Serializer.PushInt32(Convert.ToInt32(value));
            break;
          case 24: // NoImage
            // NoImage has no payload; the type code alone recreates it.
            break;
          }
        }
      }
    }

    internal StyleInfo(MFSerializer Serializer) {
      // The owning theme must be supplied as serializer context under "PARENT_THEME"; without it,
      // construction fails before any bytes are read.
      if (Serializer.HasContext("PARENT_THEME")) {
        this.parentTheme = (Theme)Serializer.GetContext("PARENT_THEME");
      }
      else {
        throw new Exception("Cannot deserialize a style info without the parent theme.");
      }
      byte version = Serializer.GetByte();
      // Data written before version 2 has no id fields, so such a style gets a fresh GUID and no
      // originalID, the same state as a newly constructed style.
      if (version >= 2) {
        // A flag byte other than 1 means the field was written as null, so no string follows and
        // the field stays null.
        if (Serializer.GetByte() == 1) {
          this.id = Serializer.GetString();
        }
        if (Serializer.GetByte() == 1) {
          this.originalID = Serializer.GetString();
        }
      }
      else {
        this.id = Utility.CreateGuid(true);
        this.originalID = null;
      }
      this.name = Serializer.GetString();
      this.groupName = Serializer.GetString();
      Int32 count = Serializer.GetInt32();
      for (Int32 i = 0; i < count; i++) {
        string key = Serializer.GetString();
        byte valueType = Serializer.GetByte();
        object value = null;
        // A type code not listed here leaves value null and reads no payload bytes.
        switch (valueType) {
        case 0: // string
          value = Serializer.GetString(); break;
        case 1: // integer
          value = Serializer.GetInt32(); break;
        case 2: // long
          value = Serializer.GetInt64(); break;
        case 3: // byte
          value = Serializer.GetByte(); break;
        case 4: // double
          value = Serializer.GetDouble(); break;
        case 5: // boolean
          value = Serializer.GetBoolean(); break;
        case 10: // date
          value = Serializer.GetDate(); break;
        case 11: // font
          value = Serializer.GetFont(); break;
        case 12: // color
          value = Serializer.GetColor(); break;
        case 13: // bitmap
          value = Serializer.GetImage(); break;
        case 14: // size
          Int32 width = Serializer.GetInt32();
          Int32 height = Serializer.GetInt32();
          value = new Size(width, height);
          break;
        case 15: // ListEntry<string> (for std list property, e.g., font family)
          string displayName = Serializer.GetString();
          string entryValue = Serializer.GetString();
          value = new ListEntry<string>(displayName, entryValue);
          break;
        case 20: // StepStyle
          value = (StepStyle)Serializer.GetInt32();
          break;
        case 21: // ShapeStyle
          value = (ShapeStyle)Serializer.GetInt32();
          break;
        case 22: // LabelPosition
          value = (LabelPosition)Serializer.GetInt32();
          break;
        case 23: // LabelAlignment
          value = (LabelAlignment)Serializer.GetInt32();
          break;
        case 24: // NoImage
          value = new NoImage();
          break;
        }
        // Keys are stored as read, in the form Serialize wrote them, without upper-casing. The
        // indexer assignment lets a repeated key overwrite the earlier one.
        this.styleSettings[key] = value;
      }
    }

    #endregion

    #region IDisposable

    /// <summary>
    /// Disposes of this StyleInfo.
    /// </summary>
    public void Dispose() {
      // Drops the theme link and all settings. The instance can still be used afterwards, but
      // Serialize will throw until a theme is attached again.
      this.parentTheme = null;
      this.styleSettings.Clear();
    }

    #endregion

    public override string ToString() {
      // The name is empty rather than null when set through the public constructor or the Name
      // setter.
      return this.name;
    }

    #endregion

    #region Private Fields

    /// <summary>
    /// Null for styles produced by Clone and CreatedMergedStyle. It is set for new and
    /// CopyAndMakeNew styles and for deserialized ones written with an id.
    /// </summary>
    private string id;
    /// <summary>
    /// Id of the style that a clone descends from; null for styles that were never cloned.
    /// </summary>
    private string originalID;
    private string name;
    private string groupName;
    /// <summary>
    /// Internal, so code inside the assembly can attach a style to a theme as well as the reading
    /// constructor.
    /// </summary>
    internal Theme parentTheme;
    /// <summary>
    /// Also serves as the lock object for every guarded access. Keys are the stored property names,
    /// upper-cased when added through AddOrUpdateProperty.
    /// </summary>
    private Dictionary<string, Object> styleSettings = new Dictionary<string, Object>();

    #endregion
  }
}
