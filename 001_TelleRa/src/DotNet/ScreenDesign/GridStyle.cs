/*
 * Holds the styles of a grid's columns in column order, a data colour per column name, ten
 * colours, and a set of display and editing flags. The public constructor derives defaults from a
 * GridDefinition. After that, column styles are read and replaced as copies through
 * GetGridColumnStyle and ChangeGridColumnStyle. GetDisplayInfo combines this style with a
 * ResultGrid's definition and row values to describe one cell at a time. Serialize and the
 * serializer constructor write and read the same fields in the same fixed order, so a change to
 * one must be mirrored in the other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TelleRa.DotNet.AppRuntime;
using ResultInputMechanism = TelleRa.AppRuntime.ResultInputMechanism;
using ResultType = TelleRa.AppRuntime.ResultType;
using TelleRa.DotNet.Serialization;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// The look of a grid on a screen: a style per column, the colours, lines and row height, and
	/// what the user may do with the grid. Widths and the row height are kept at 96 dpi.
	/// </summary>
	public unsafe partial class GridStyle : MFISerialize
	{
		/// <summary>
		/// Entry i styles column i+1 of the grid definition. GetDisplayInfo relies on both lists
		/// sharing that order and, for data cells, on a style existing for each column it is asked
		/// about.
		/// </summary>
		private List<GridColumnStyle> columnStyles = new List<GridColumnStyle>();
		/// <summary>
		/// Keys are column names compared with the default comparer, so a renamed column loses its
		/// colour unless UpdateDataStyles carries it over.
		/// </summary>
		private Dictionary<string, Color> dataStyles = new Dictionary<string, Color>();
		private bool showHeader = true;
		private bool showBorder = true;
		private bool showCellFocus = true;
		private bool showHighlightedRow = true;
		private bool showHorizontalGridLines = true;
		private bool showVerticalGridLines = true;
		private bool allowRowDragging;
		private bool allowSorting = true;
		private bool allowColumnResizing = true;
		private int extendedColumn = -1;
		/// <summary>
		/// Kept in 96-dpi pixels; 0 means the grid uses its own row height.
		/// </summary>
		private int dataRowHeight;
		// In the order SetColors takes them.
		private Color[] colors = { SystemColors.AppWorkspace, Color.White, Color.White, SystemColors.ControlText, SystemColors.Highlight,
			SystemColors.HighlightText, Color.WhiteSmoke, Color.Gainsboro, Color.Black, Color.DimGray };

		/// <summary>
		/// A default style for the grid: one column per column of the definition, headed by its
		/// name, with numbers aligned right and a button on function columns.
		/// </summary>
		public GridStyle(GridDefinition Definition)
		{
			// Styles are added in definition order, which is what makes style i belong to
			// definition column i+1.
			for (int i = 0; i < Definition.Count; i++)
			{
				GridColumnDefinition column = Definition[i];
				GridColumnStyle style = new GridColumnStyle();
				style.headerName = column.ColumnName;
				style.width = 100;
				style.format = "";
				style.headerAlignment = 10;
				// Alignment is the horizontal value plus 10 times the vertical one, so 12 differs
				// from the default 10 only by right instead of left; integer, double and currency
				// columns get it.
				style.alignment = (byte)(column.DataType == ResultType.Integer || column.DataType == ResultType.Double || column.DataType == ResultType.Currency ? 12 : 10);
				// Function columns get a button style built from the column name; other columns
				// get none, and Serialize writes a button block only when one exists.
				if (column.DataType == ResultType.Function)
					style.buttonStyle = new GridColumnButtonStyle(column.ColumnName);
				columnStyles.Add(style);
			}
		}

		public uint ColumnCount { get { return (uint)columnStyles.Count; } }
		public bool ShowHeader { get { return showHeader; } set { showHeader = value; } }
		public bool ShowBorder { get { return showBorder; } set { showBorder = value; } }
		public bool ShowCellFocus { get { return showCellFocus; } set { showCellFocus = value; } }
		public bool ShowHighlightedRow { get { return showHighlightedRow; } set { showHighlightedRow = value; } }
		public bool ShowHorizontalGridLines { get { return showHorizontalGridLines; } set { showHorizontalGridLines = value; } }
		public bool ShowVerticalGridLines { get { return showVerticalGridLines; } set { showVerticalGridLines = value; } }
		public bool AllowRowDragging { get { return allowRowDragging; } set { allowRowDragging = value; } }
		public bool AllowSorting { get { return allowSorting; } set { allowSorting = value; } }
		public bool AllowColumnResizing { get { return allowColumnResizing; } set { allowColumnResizing = value; } }

		/// <summary>
		/// The grid column that takes up the width left over, or -1 for none.
		/// </summary>
		public int ExtendedColumn { get { return extendedColumn; } set { extendedColumn = value; } }

		public Color UnusedAreaColor { get { return colors[0]; } }
		public Color BackgroundColor { get { return colors[1]; } }
		public Color AlternateColor { get { return colors[2]; } }
		public Color TextColor { get { return colors[3]; } }
		public Color HighlightColor { get { return colors[4]; } }
		public Color HighlightTextColor { get { return colors[5]; } }
		public Color FixedRowColorLight { get { return colors[6]; } }
		public Color FixedRowColorDark { get { return colors[7]; } }
		public Color FixedRowTextColor { get { return colors[8]; } }
		public Color GridLinesColor { get { return colors[9]; } }

		/// <summary>
		/// The whole array is replaced rather than written into; Clone relies on this, because its
		/// copies share the array with the original.
		/// </summary>
		public void SetColors(Color UnusedAreaColor, Color BackgroundColor, Color AlternateColor, Color TextColor, Color HighlightColor,
			Color HighlightTextColor, Color FixedRowColorLight, Color FixedRowColorDark, Color FixedRowTextColor, Color GridLinesColor)
		{
			colors = new Color[] { UnusedAreaColor, BackgroundColor, AlternateColor, TextColor, HighlightColor,
				HighlightTextColor, FixedRowColorLight, FixedRowColorDark, FixedRowTextColor, GridLinesColor };
		}

		/// <summary>
		/// The height of the data rows at 96 dpi (0 for the grid's own height). Set in pixels of
		/// the current screen, as GridColumnStyle.Width.
		/// </summary>
		public int DataRowHeight
		{
			get { return dataRowHeight; }
			// Converts screen pixels to 96 dpi and truncates. At 144 dpi, 30 is kept as 20, while
			// 25 becomes 16.67 and is kept as 16. Negative results are kept as 0.
			set { dataRowHeight = Math.Max(0, (int)((value / DisplayMetrics.GetSystemDpi()) * 96)); }
		}

		/// <summary>
		/// The height of the data rows in pixels of the current screen.
		/// </summary>
		public int DataRowHeightDisplay
		{
			// The inverse conversion, also truncated: at 144 dpi, 20 shows as 30 and 16 shows as
			// 24, so a value that is set and read back can lose a pixel.
			get { return (int)((dataRowHeight / 96d) * DisplayMetrics.GetSystemDpi()); }
		}

		/// <summary>
		/// Background colours of the data cells of some columns, by column name.
		/// </summary>
		public Dictionary<string, Color> DataStyles
		{
			// Both accessors copy, so a change to the returned dictionary does not change the
			// style. Assigning null throws ArgumentNullException from the Dictionary constructor.
			get { return new Dictionary<string, Color>(dataStyles); }
			set { dataStyles = new Dictionary<string, Color>(value); }
		}

		/// <summary>
		/// Carries the data styles over to a changed definition: a column renamed in place keeps
		/// its colour under the new name, and colours of columns that are gone are dropped.
		/// </summary>
		public void UpdateDataStyles(GridDefinition OriginalDefinition, GridDefinition NewDefinition)
		{
			Dictionary<string, Color> updated = new Dictionary<string, Color>();
			foreach (KeyValuePair<string, Color> entry in dataStyles)
			{
				string name = entry.Key;
				// A name that is missing from the new definition counts as renamed when the
				// original had it at a position, counted from 1, that still exists; the new column
				// at that position takes the colour. For example, changing A, B, C to A, X, C
				// moves B's colour to X, while changing A, B, C to A, B drops C's colour because
				// position 3 is gone.
				if (!NewDefinition.HasColumn(name) && OriginalDefinition != null && OriginalDefinition.HasColumn(name) && OriginalDefinition.GetColumnIndex(name) <= NewDefinition.Count)
					name = NewDefinition[OriginalDefinition.GetColumnIndex(name) - 1].ColumnName;
				// Other names are dropped. When two entries end up under one name, the one
				// enumerated later wins.
				if (NewDefinition.HasColumn(name))
					updated[name] = entry.Value;
			}
			dataStyles = updated;
		}

		/// <summary>
		/// A copy of the style of a column (0 is the first); change it and give it back with
		/// ChangeGridColumnStyle.
		/// </summary>
		public GridColumnStyle GetGridColumnStyle(uint Column)
		{
			// Columns here count from 0, unlike GetDisplayInfo, and an index past the end throws
			// from the list. Cloning on the way out, and again in ChangeGridColumnStyle, keeps
			// callers from changing the stored style in place.
			return columnStyles[(int)Column].Clone();
		}

		public void ChangeGridColumnStyle(uint Column, GridColumnStyle Style)
		{
			columnStyles[(int)Column] = Style.Clone();
		}

		public GridStyle Clone()
		{
			// MemberwiseClone copies the flags, the numbers and the colors array reference; the
			// column list and data styles are rebuilt so the copy can change without touching this
			// style.
			GridStyle copy = (GridStyle)MemberwiseClone();
			copy.columnStyles = new List<GridColumnStyle>();
			foreach (GridColumnStyle style in columnStyles)
				copy.columnStyles.Add(style.Clone());
			copy.dataStyles = new Dictionary<string, Color>(dataStyles);
			copy.gridStyle = null;
			copy.ownedPointer = false;
			return copy;
		}

		/// <summary>
		/// What a cell of the grid shows. Row 0 is the header and column 0 the row handle; data
		/// rows and columns count from 1, as in ResultGrid.
		/// </summary>
		public GridDisplayInfo GetDisplayInfo(ResultGrid Grid, uint Row, uint Column)
		{
			GridDisplayInfo info = new GridDisplayInfo();
			info.FixedBackColorLight = FixedRowColorLight;
			info.FixedBackColorDark = FixedRowColorDark;
			info.Alignment = 10;
			// Row 0 and column 0 are fixed cells. Only header cells of existing columns get text,
			// so the corner cell and header cells past ColumnCount stay empty with alignment 10.
			if (Row == 0 || Column == 0)
			{
				info.IsFixedContent = true;
				info.TextColor = FixedRowTextColor;
				if (Row == 0 && Column > 0 && Column <= ColumnCount)
				{
					info.FixedTextContent = columnStyles[(int)Column - 1].headerName ?? "";
					info.Alignment = columnStyles[(int)Column - 1].headerAlignment;
				}
				return info;
			}
			// Data cells index both lists with Column - 1, so Column must be at least 1 and within
			// both the styles and the definition, or the list throws.
			GridColumnStyle style = columnStyles[(int)Column - 1];
			GridColumnDefinition column = Grid.GridDefinition[(int)Column - 1];
			ResultValue value = Grid.GetRowValue((int)Row, (int)Column);
			bool highlighted = showHighlightedRow && Row == Grid.CurrentRow;
			Color dataColor;
			// The background is chosen in this order: the highlight of the current row, then a
			// data style for the column name, then alternation. Even rows take AlternateColor and
			// odd rows BackgroundColor, so row 1 is plain and row 2 is alternate.
			if (highlighted)
				info.BackgroundColor = HighlightColor;
			else if (dataStyles.TryGetValue(column.ColumnName, out dataColor))
				info.BackgroundColor = dataColor;
			else
				info.BackgroundColor = Row % 2 == 0 ? AlternateColor : BackgroundColor;
			info.TextColor = highlighted ? HighlightTextColor : TextColor;
			info.Alignment = style.alignment;
			info.EditValue = value.GetValueAsObject();
			// A read-only column gets no editor, whatever input mechanism its definition names.
			info.EditStyle = style.readOnly ? GridCellEditStyle.GridEditNone : GetEditStyle(column.InputMechanism);
			ResultBlobValue blob = info.EditValue as ResultBlobValue;
			// A function column is always a button, even without a button style, because a default
			// one is then made from the column name. Otherwise a picture blob is shown as an
			// image, and anything else as formatted text.
			if (column.DataType == ResultType.Function)
			{
				GridColumnButtonStyle button = style.buttonStyle ?? new GridColumnButtonStyle(column.ColumnName);
				info.IsButtonContent = true;
				info.ButtonLabelText = ReplaceColumnTags(button.labelCaption ?? "", Grid, Row);
				info.ButtonImage = button.image;
				// Without a pressed image the normal image serves both states; IsTelleRaButton is
				// set exactly when no image is given.
				info.ButtonImageDown = button.imageDown ?? button.image;
				info.IsTelleRaButton = button.image == null;
				info.IsRoundedButton = button.roundedButton;
				info.ButtonFont = button.font;
				info.ButtonTextColor = button.textColor;
			}
			else if (blob != null && blob.IsPictureType)
			{
				info.IsImageContent = true;
				info.ImageContent = blob.GetAsBitmap();
			}
			else
			{
				info.IsTextContent = true;
				info.TextContent = FormatValue(value, style.format, Grid, Row);
			}
			return info;
		}

		/// <summary>
		/// Four text-style mechanisms share the text box editor; any mechanism not listed gets no
		/// editor.
		/// </summary>
		private static GridCellEditStyle GetEditStyle(ResultInputMechanism InputMechanism)
		{
			switch (InputMechanism)
			{
				case ResultInputMechanism.TextBox:
				case ResultInputMechanism.MultilineTextBox:
				case ResultInputMechanism.NumericKeypad:
				case ResultInputMechanism.AlphaKeypad:
					return GridCellEditStyle.GridEditTextBox;
				case ResultInputMechanism.ComboList:
					return GridCellEditStyle.GridEditDropDownList;
				case ResultInputMechanism.ComboBox:
					return GridCellEditStyle.GridEditComboBox;
				case ResultInputMechanism.CheckBox:
					return GridCellEditStyle.GridEditCheckbox;
				case ResultInputMechanism.FunctionButton:
					return GridCellEditStyle.GridEditFunctionButton;
				default:
					return GridCellEditStyle.GridEditNone;
			}
		}

		/// <summary>
		/// A format with "{G:Column}" tags takes those columns' values from the row; any other
		/// format is a .NET format string for the value.
		/// </summary>
		private static string FormatValue(ResultValue Value, string Format, ResultGrid Grid, uint Row)
		{
			// Three cases, checked in turn. No format gives the value's own text. A format
			// containing "{G:" is a template, in which the cell's own value appears only if its
			// column is tagged. Any other format is a .NET format string, so a double 3.5 with
			// "0.00" gives "3.50".
			if (string.IsNullOrEmpty(Format))
				return Value.ToString();
			if (Format.IndexOf("{G:") >= 0)
				return ReplaceColumnTags(Format, Grid, Row);
			// Values that are not IFormattable, and formats that throw FormatException, fall back
			// to the value's plain text; the null provider means the current culture.
			IFormattable formattable = Value.GetValueAsObject() as IFormattable;
			try
			{
				return formattable == null ? Value.ToString() : formattable.ToString(Format, null);
			}
			catch (FormatException)
			{
				return Value.ToString();
			}
		}

		private static string ReplaceColumnTags(string Text, ResultGrid Grid, uint Row)
		{
			GridDefinition definition = Grid.GridDefinition;
			// Each pass replaces one column's tag with that row's value, using column i+1 in
			// ResultGrid numbering, and the loop stops once no "{G:" is left. Tags are matched
			// exactly and case-sensitively, so a tag naming an unknown column stays in the text.
			// For example, "{G:Qty} x {G:Item}" on a row holding 2 and Bolt gives "2 x Bolt".
			for (int i = 0; i < definition.Count && Text.IndexOf("{G:") >= 0; i++)
				Text = Text.Replace("{G:" + definition[i].ColumnName + "}", Grid.GetRowValue((int)Row, i + 1).ToString());
			return Text;
		}

		public void Serialize(MFSerializer Serializer)
		{
			// The order is: version, column styles with optional button blocks, data styles, nine
			// flags, the extended column, the row height in 96-dpi pixels, and the ten colours.
			// The serializer constructor reads them back in exactly this order.
			Serializer.PushByte(1);	//Version
			Serializer.PushInt32(columnStyles.Count);
			foreach (GridColumnStyle style in columnStyles)
			{
				Serializer.PushBoolean(style.hidden);
				Serializer.PushString(style.headerName);
				Serializer.PushInt32(style.width);
				Serializer.PushByte(style.alignment);
				Serializer.PushByte(style.headerAlignment);
				Serializer.PushBoolean(style.readOnly);
				Serializer.PushString(style.format);
				// This flag tells the reader whether a button block follows; a column without a
				// button style writes nothing more.
				Serializer.PushBoolean(style.buttonStyle != null);
				if (style.buttonStyle != null)
				{
					GridColumnButtonStyle button = style.buttonStyle;
					Serializer.PushFont(button.font);
					Serializer.PushImage(button.image);
					Serializer.PushImage(button.imageDown);
					Serializer.PushColor(button.textColor);
					Serializer.PushString(button.labelCaption);
					Serializer.PushBoolean(button.roundedButton);
				}
			}
			Serializer.PushInt32(dataStyles.Count);
			foreach (KeyValuePair<string, Color> entry in dataStyles)
			{
				Serializer.PushString(entry.Key);
				Serializer.PushColor(entry.Value);
			}
			// The constructor reads these nine flags back in this same order.
			foreach (bool flag in new bool[] { showHeader, showBorder, showCellFocus, showHighlightedRow, showHorizontalGridLines, showVerticalGridLines, allowRowDragging, allowSorting, allowColumnResizing })
				Serializer.PushBoolean(flag);
			Serializer.PushInt32(extendedColumn);
			Serializer.PushInt32(dataRowHeight);
			foreach (Color color in colors)
				Serializer.PushColor(color);
		}

		internal GridStyle(MFSerializer Serializer)
		{
			// The version byte is read to keep the stream in step; no field depends on it.
			byte version = Serializer.GetByte();
			int count = Serializer.GetInt32();
			for (int i = 0; i < count; i++)
			{
				GridColumnStyle style = new GridColumnStyle();
				style.hidden = Serializer.GetBoolean();
				style.headerName = Serializer.GetString();
				style.width = Serializer.GetInt32();
				style.alignment = Serializer.GetByte();
				style.headerAlignment = Serializer.GetByte();
				style.readOnly = Serializer.GetBoolean();
				style.format = Serializer.GetString();
				if (Serializer.GetBoolean())
				{
					// The font is read before the button style is made, following the write order:
					// font, image, pressed image, text colour, caption, rounded.
					Font font = Serializer.GetFont();
					GridColumnButtonStyle button = new GridColumnButtonStyle(null);
					button.font = font;
					button.image = Serializer.GetImage();
					button.imageDown = Serializer.GetImage();
					button.textColor = Serializer.GetColor();
					button.labelCaption = Serializer.GetString();
					button.roundedButton = Serializer.GetBoolean();
					style.buttonStyle = button;
				}
				columnStyles.Add(style);
			}
			count = Serializer.GetInt32();
			for (int i = 0; i < count; i++)
			{
				string name = Serializer.GetString();
				dataStyles[name] = Serializer.GetColor();
			}
			showHeader = Serializer.GetBoolean();
			showBorder = Serializer.GetBoolean();
			showCellFocus = Serializer.GetBoolean();
			showHighlightedRow = Serializer.GetBoolean();
			showHorizontalGridLines = Serializer.GetBoolean();
			showVerticalGridLines = Serializer.GetBoolean();
			allowRowDragging = Serializer.GetBoolean();
			allowSorting = Serializer.GetBoolean();
			allowColumnResizing = Serializer.GetBoolean();
			extendedColumn = Serializer.GetInt32();
			dataRowHeight = Serializer.GetInt32();
			// The array comes from the field initializer, so ten colours are read, matching the
			// ten written.
			for (int i = 0; i < colors.Length; i++)
				colors[i] = Serializer.GetColor();
		}
	}
}
