/*
 * Edits a grid's look, covering ten colours, the data row height and six display flags. Each
 * colour is kept on a button as its BackColor and read back from there on save. No workflow is
 * passed to the base form. RealizeChanges copies every control value into the style, then hands
 * the style to the designer grid's proxy when one was given.
 */
using System;
using System.Windows.Forms;

using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Workflow;
using TelleRa.ScreenDesign;

namespace TelleRa.DotNet.ScreenDesign
{
	/// <summary>
	/// Edits a grid style: its colours, row height and what is shown. OK writes the changes into
	/// the style passed in and, when a designer grid is given, puts the style back on it.
	/// </summary>
	public class frmGridStyle : frmFunctionConfigure
	{
		private GridStyle style;
		/// <summary>
		/// The proxy may be null, in which case only the style object is updated.
		/// </summary>
		private ClientGridProxy proxy;
		private Button btnText, btnBackground, btnAlternate, btnHighlightText, btnHighlight, btnHeaderLight, btnHeaderDark, btnHeaderText, btnGridLines, btnUnused;
		private NumericUpDown udRowHeight;
		private CheckBox chkBorder, chkCellFocus, chkHeader, chkHighlightRow, chkHorizontalLines, chkVerticalLines;

		public frmGridStyle(GridStyle Style, GridDefinition GridDefinition, ClientGridProxy Proxy, ScreenLayoutType TargetDevice)
			: base(null, "Grid Style")
		{
			style = Style;
			proxy = Proxy;
			// AddColor returns a button whose BackColor carries the current colour. RealizeChanges
			// reads BackColor, not any separate field.
			btnText = AddColor("&Text color:", style.TextColor);
			btnBackground = AddColor("&Background color:", style.BackgroundColor);
			btnAlternate = AddColor("&Alternate row color:", style.AlternateColor);
			btnHighlightText = AddColor("Highlighted te&xt color:", style.HighlightTextColor);
			btnHighlight = AddColor("&Highlight color:", style.HighlightColor);
			btnHeaderLight = AddColor("Header color (&light):", style.FixedRowColorLight);
			btnHeaderDark = AddColor("Header color (&dark):", style.FixedRowColorDark);
			btnHeaderText = AddColor("Header t&ext color:", style.FixedRowTextColor);
			btnGridLines = AddColor("&Grid line color:", style.GridLinesColor);
			btnUnused = AddColor("&Unused area color:", style.UnusedAreaColor);
			// Row height is limited to whole numbers from 1 to 1000.
			udRowHeight = AddNumber("&Row height:", style.DataRowHeight, 1, 1000, 0);
			chkBorder = AddCheck("Show the b&order", style.ShowBorder);
			chkCellFocus = AddCheck("Show the &cell focus", style.ShowCellFocus);
			chkHeader = AddCheck("Show the header", style.ShowHeader);
			chkHighlightRow = AddCheck("Highlight the current ro&w", style.ShowHighlightedRow);
			chkHorizontalLines = AddCheck("Show hori&zontal grid lines", style.ShowHorizontalGridLines);
			chkVerticalLines = AddCheck("Show &vertical grid lines", style.ShowVerticalGridLines);
		}

		protected override void RealizeChanges()
		{
			// SetColors takes its colours by position, in an order that differs from the form's
			// layout. The unused area comes first, then background, alternate, text, highlight,
			// highlight text, header light, header dark, header text and grid lines. Swapping two
			// arguments would swap those colours without any error.
			style.SetColors(btnUnused.BackColor, btnBackground.BackColor, btnAlternate.BackColor, btnText.BackColor, btnHighlight.BackColor,
				btnHighlightText.BackColor, btnHeaderLight.BackColor, btnHeaderDark.BackColor, btnHeaderText.BackColor, btnGridLines.BackColor);
			style.DataRowHeight = (int)udRowHeight.Value;
			style.ShowBorder = chkBorder.Checked;
			style.ShowCellFocus = chkCellFocus.Checked;
			style.ShowHeader = chkHeader.Checked;
			style.ShowHighlightedRow = chkHighlightRow.Checked;
			style.ShowHorizontalGridLines = chkHorizontalLines.Checked;
			style.ShowVerticalGridLines = chkVerticalLines.Checked;
			// Assigned last, so the proxy receives the style only after all its fields are set.
			if (proxy != null)
				proxy.GridStyle = style;
		}
	}
}
