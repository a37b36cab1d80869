/*
 * Tests screen layouts. A collection holds layouts, each layout holds pages and page views, and
 * MFControl wraps WinForms controls and takes attributes from their properties. The round-trip
 * test saves a layout to bytes and loads it back, then checks names, colours, pages, views, nested
 * controls, copying attributes back onto a control, and byte-equal re-saving. The other tests
 * cover control-name uniqueness inside a view, including group children, and how a grid style
 * colours header, current and other rows.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.ScreenDesign;
using Xunit;
using GridStyle = TelleRa.DotNet.ScreenDesign.GridStyle;

namespace TelleRa.Tests
{
	public class LayoutTests
	{
		// Designed controls as the screen designer's proxies show them to MFControl.
		private class StepControl : Control
		{
			public StepStyle Style { get; set; }
			public string LabelCaption { get; set; }
			public Color BackColorBlend { get; set; }
		}

		private class GridControl : Control
		{
			public GridStyle GridStyle { get; set; }
		}

		/// <summary>
		/// Column 1 is Name and column 2 is Count in grid display calls, while GetGridColumnStyle
		/// numbers them from 0.
		/// </summary>
		private static GridDefinition TwoColumns()
		{
			GridDefinition definition = new GridDefinition();
			definition.AddColumn(new GridColumnDefinition("Name", ResultType.String, ResultInputMechanism.TextBox, null));
			definition.AddColumn(new GridColumnDefinition("Count", ResultType.Integer, ResultInputMechanism.TextBox, null));
			return definition;
		}

		[Fact]
		public void ScreenLayoutSavedAndLoadedBack()
		{
			MFScreenLayoutCollection layouts = new MFScreenLayoutCollection();
			// One device layout targeting LCID 1033 and named "Phone"; it starts with one page,
			// and AddPage below adds the second.
			layouts.Add(ScreenLayoutType.Device, new List<uint> { 1033 }, new List<string> { "Handheld" }, "Phone", false);
			MFScreenLayout layout = layouts[0];
			layout.PortraitWidth = 192;
			layout.BackColor = Color.Beige;
			layout.SupportsMultipleViews = true;
			layout[0].Name = "Page 1";
			layout.AddPage();
			layout[1].Name = "Page 2";
			layout[1].AddPageView("Wide", true);

			StepControl step = new StepControl { Name = "Age", Style = StepStyle.NumericKeypad, LabelCaption = "Your age", Bounds = new Rectangle(4, 8, 120, 21), BackColorBlend = Color.Silver };
			layout[0][0].Controls.Add(new MFControl(step));
			Control group = new Control { Name = "Group", Text = "Details", Bounds = new Rectangle(0, 40, 180, 90) };
			MFControl groupControl = new MFControl(group);
			groupControl.SetChildControls(new List<MFControl> { new MFControl(new GridControl { Name = "Items", GridStyle = new GridStyle(TwoColumns()) }) });
			// Index 2 of page 2 is the view added as "Wide"; after loading it is found again by
			// name.
			layout[1][2].Controls.Add(groupControl);

			byte[] saved = layouts.SaveToBytes();
			MFScreenLayoutCollection loaded = MFScreenLayoutCollection.LoadFromBytes(saved);

			MFScreenLayout phone = loaded[0];
			Assert.Equal("Phone", phone.Name);
			Assert.Equal(new List<uint> { 1033 }, phone.TargetLCIDs);
			Assert.Equal(192, phone.PortraitWidth);
			// Colors are compared as ARGB values because Color equality also compares whether a
			// colour is named, which a loaded colour need not keep.
			Assert.Equal(Color.Beige.ToArgb(), phone.BackColor.ToArgb());
			Assert.Equal(2u, phone.PageCount);
			Assert.Equal(new[] { "Page 1", "Page 2" }, loaded.GetPageNames());
			// Page index and parent link are restored on load.
			Assert.Equal(1u, phone[1].PageIndex);
			Assert.Same(phone, phone[1].Parent);

			MFControl age = phone[0][0].Controls.GetControlByName("Age");
			Assert.Equal(TelleRa.ScreenDesign.ControlType.Step, age.ControlType);
			Assert.Equal(StepStyle.NumericKeypad, age.StepStyle);
			Assert.Equal("Your age", age.LabelCaption);
			Assert.Equal(new Size(120, 21), age.Size);

			// The lookup with "WIDE" finds the view named "Wide".
			MFPageView wide = phone[1][phone[1].FindViewIndex("WIDE", true)];
			Assert.Equal("Wide", wide.ViewName);
			MFControl items = wide.Controls.GetControlByName("Items");
			Assert.Equal(TelleRa.ScreenDesign.ControlType.Grid, items.ControlType);
			Assert.Equal("Count", items.GridStyle.GetGridColumnStyle(1).HeaderName);
			// The group and its child grid are both listed, the group first.
			Assert.Equal(new List<string> { "Group", "Items" }, wide.AllControlNames);

			StepControl restored = new StepControl();
			// Writes the stored style, bounds and blend colour back onto a fresh control.
			MFControl.CopyAttributesToControl(age, restored);
			Assert.Equal(StepStyle.NumericKeypad, restored.Style);
			Assert.Equal(new Rectangle(4, 8, 120, 21), restored.Bounds);
			Assert.Equal(Color.Silver.ToArgb(), restored.BackColorBlend.ToArgb());

			// Re-saving the loaded collection gives the same bytes.
			Assert.Equal(saved, loaded.SaveToBytes());
		}

		[Fact]
		public void ElementNamesAreUniqueAcrossGroupBoxes()
		{
			MFScreenLayoutCollection layouts = new MFScreenLayoutCollection();
			layouts.Add(ScreenLayoutType.Device, null, null, "Any", false);
			MFControls controls = layouts[0][0][0].Controls;
			MFControl group = new MFControl(new Control { Name = "Box" });
			group.SetChildControls(new List<MFControl> { new MFControl(new Control { Name = "Label" }) });
			controls.Add(group);

			// "label" collides with the group's child "Label" regardless of case, so Add renames
			// the new control "label1".
			Assert.Equal("label1", controls.Add(new MFControl(new Control { Name = "label" })));
			Assert.True(controls.HasControl("LABEL"));
			// Removing by name reaches the child inside the group. Count stays 2 because it counts
			// the group and label1.
			controls.Remove("Label");
			Assert.False(group.ChildControls.HasControl("Label"));
			Assert.Equal(2u, controls.Count);
		}

		[Fact]
		public void GridCellsShowHeaderHighlightAndAlternateRows()
		{
			ResultGrid grid = new ResultGrid(TwoColumns());
			grid.AddRow(new ResultValue[] { new ResultValue("a", ResultType.String), new ResultValue("7", ResultType.Integer) });
			// The second row has no Count value, so its cell shows "".
			grid.AddRow(new ResultValue[] { new ResultValue("b", ResultType.String) });
			grid.CurrentRow = 1;
			GridStyle style = new GridStyle(grid.GridDefinition);
			// Only some colour roles are pinned by the asserts: Linen as the background of a
			// non-current row, Navy and Yellow for the current row, Maroon for header text.
			style.SetColors(Color.Gray, Color.White, Color.Linen, Color.Black, Color.Navy, Color.Yellow, Color.WhiteSmoke, Color.Gainsboro, Color.Maroon, Color.DimGray);

			// Row 0 is the header row; column 2 shows the header text "Count".
			GridDisplayInfo header = style.GetDisplayInfo(grid, 0, 2);
			Assert.True(header.IsFixedContent);
			Assert.Equal("Count", header.FixedTextContent);
			Assert.Equal(Color.Maroon, header.TextColor);

			GridDisplayInfo current = style.GetDisplayInfo(grid, 1, 2);
			Assert.Equal("7", current.TextContent);
			Assert.Equal(Color.Navy, current.BackgroundColor);
			Assert.Equal(Color.Yellow, current.TextColor);

			// Row 2 is not the current row and shows the plain row background.
			GridDisplayInfo second = style.GetDisplayInfo(grid, 2, 2);
			Assert.Equal("", second.TextContent);
			Assert.Equal(Color.Linen, second.BackgroundColor);
		}
	}
}
