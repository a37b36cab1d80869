using System.Drawing;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// What one grid cell shows: fixed (header) text, text, a picture or a button, with its
	/// colours, alignment and how it is edited.
	/// </summary>
	public unsafe partial class GridDisplayInfo
	{
		public bool IsFixedContent { get; internal set; }
		public bool IsTextContent { get; internal set; }
		public bool IsImageContent { get; internal set; }
		public bool IsButtonContent { get; internal set; }
		public bool IsTelleRaButton { get; internal set; }
		public bool IsRoundedButton { get; internal set; }
		public bool IsDefaultTelleRaCheckbox { get; internal set; }
		public string FixedTextContent { get; internal set; } = "";
		public string TextContent { get; internal set; } = "";
		public string ButtonLabelText { get; internal set; } = "";
		public Bitmap ImageContent { get; internal set; }
		public Bitmap ButtonImage { get; internal set; }
		public Bitmap ButtonImageDown { get; internal set; }
		public Font ButtonFont { get; internal set; }
		public Color ButtonTextColor { get; internal set; }
		public Color TextColor { get; internal set; }
		public Color BackgroundColor { get; internal set; }
		public Color FixedBackColorLight { get; internal set; }
		public Color FixedBackColorDark { get; internal set; }
		/// <summary>
		/// Horizontal alignment (0 left, 1 centre, 2 right) plus 10 times the vertical one.
		/// </summary>
		public byte Alignment { get; internal set; }
		public double ImageMaxZoom { get; internal set; } = 1.0;
		public GridCellEditStyle EditStyle { get; internal set; }
		public object EditValue { get; internal set; }
	}
}
