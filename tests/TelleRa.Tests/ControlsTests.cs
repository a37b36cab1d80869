/*
 * Tests the client's desktop controls one at a time by hosting each in a shown form. Each control
 * is driven through public calls or through protected WinForms methods reached by reflection, such
 * as ProcessCmdKey, OnMouseUp, OnMouseDown and OnKeyDown. Grid tests share one column setup string
 * and fill rows with ChangeData, then read them back with GetRowDataAt, where index 0 is the first
 * data row. The colour chooser tests give MFColorEdit a fake editor service, ColorPick or
 * ColorSearch, which hosts the drop-down and clicks or types in it. Database tests open a SQLite
 * file with a unique temporary name, and Dispose removes it after each test.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TelleRa.AppRuntime;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Controls;
using TelleRa.DotNet.Database;
using Xunit;

namespace TelleRa.Tests
{
	/// <summary>
	/// Implements IDisposable so that xUnit, which makes a new instance for each test, calls
	/// Dispose afterwards and removes any database file Open created.
	/// </summary>
	public class ControlsTests : IDisposable
	{
		[Fact]
		public void NumberEditorKeepsAStoredValueOutsideItsRange()
		{
			GeneralDesktopList grid = new GeneralDesktopList();
			grid.ColumnSetup = new InfoGridColumns("AQMAAAAQAAAABAEFTG9naW5gAAAAAAABABUAAAAEAQpOZXcgQ29sdW1uGAAAAAEAAQEUAAAABAEJVXNlciBOYW1lYAAAAAEAAQA=");
			// The stored values 40 and 30 both lie above the spinner's limit of 25, so any
			// clamping on commit would show in the read-back.
			GridNumericColumnEditor editor = new GridNumericColumnEditor(0, 25, 1, 0);
			// Column 2 takes the numbers: each row holds a string, a bool and a value, one for
			// each of the three columns in the setup.
			grid.AddEditor(2, editor);
			using (Form form = Host(grid, new Size(300, 200)))
			{
				grid.ChangeData(new List<object[]> { new object[] { "a", false, 40 }, new object[] { "b", false, 30 } });
				// The spinner can show no more than 25: leaving it, or pressing Tab, keeps 40.
				grid.BeginEdit(1, 2);
				grid.CloseAndAcceptEdit();
				// GetRowDataAt takes a data index, so 0 is the row opened for editing as grid row
				// 1, grid row 0 being the header.
				Assert.Equal(40, grid.GetRowDataAt(0)[2]);
				grid.BeginEdit(2, 2);
				// ProcessCmdKey is protected, so reflection calls it on the editor with Tab and an
				// empty Message.
				typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { new Message(), Keys.Tab });
				Assert.Equal(30, grid.GetRowDataAt(1)[2]);
				// Tab both commits the value and closes the editor, so no edit is left open.
				Assert.False(grid.IsEditing);
				// A value the user sets is taken.
				grid.BeginEdit(1, 2);
				((NumericUpDown)editor.Controls[0]).Value = 20;
				grid.CloseAndAcceptEdit();
				Assert.Equal(20, grid.GetRowDataAt(0)[2]);
			}
		}

		[Fact]
		public void ChoiceFromAGridDropDownIsTakenAndEscapeLeavesIt()
		{
			GeneralDesktopList grid = new GeneralDesktopList();
			grid.ColumnSetup = new InfoGridColumns("AQMAAAAQAAAABAEFTG9naW5gAAAAAAABABUAAAAEAQpOZXcgQ29sdW1uGAAAAAEAAQEUAAAABAEJVXNlciBOYW1lYAAAAAEAAQA=");
			// A combo editor over int values with two entries, 10 and 20; the row starts on 10 so
			// that taking 20 shows as a change.
			GridComboColumnEditor<int> editor = new GridComboColumnEditor<int>(false, new List<TelleRa.DotNet.ListEntry<int>> { new TelleRa.DotNet.ListEntry<int>("Ten", 10), new TelleRa.DotNet.ListEntry<int>("Twenty", 20) }, true);
			grid.AddEditor(2, editor);
			using (Form form = Host(grid, new Size(300, 200)))
			{
				grid.ChangeData(new List<object[]> { new object[] { "a", false, 10 } });
				// A click on an entry takes it, and the drop-down's closing ends nothing more (under
				// Mono each Close inside Closing raised Closing again, without end).
				grid.BeginEdit(1, 2);
				// AcceptValue reports true when the choice is taken, and it writes 20 into data
				// row 0, column 2.
				Assert.True(editor.AcceptValue(20));
				Assert.Equal(20, grid.GetRowDataAt(0)[2]);
				grid.BeginEdit(1, 2);
				// CancelEdit must end the edit and leave the value accepted last, 20, untouched.
				editor.CancelEdit();
				Assert.Equal(20, grid.GetRowDataAt(0)[2]);
				Assert.False(grid.IsEditing);
			}
		}

		/// <summary>
		/// A window with its own shortcut keys, as frmHelp takes F5 and Escape.
		/// </summary>
		private class ShortcutForm : Form
		{
			/// <summary>
			/// Holds the last key the form's ProcessCmdKey saw, so the test can tell whether a key
			/// reached the window.
			/// </summary>
			public Keys Pressed;

			protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
			{
				Pressed = keyData;
				// Returning true marks every key as handled, so a key passed up from a child
				// control also reports as handled.
				return true;
			}
		}

		[Fact]
		public void WindowShortcutWorksInTheSearchBar()
		{
			using (ShortcutForm form = new ShortcutForm())
			{
				SearchBar search = new SearchBar();
				form.Controls.Add(search);
				form.Show();
				// The search bar is expected to hold exactly one TextBox; Single throws otherwise.
				TextBox box = search.Controls.OfType<TextBox>().Single();
				box.Focus();
				// DoEvents lets the show and focus messages run before any key is sent.
				Application.DoEvents();
				// F5 pressed in the search text reaches the window; an arrow moves in the text.
				MethodInfo process = typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic);
				// True means the key was handled; Control.ProcessCmdKey passes unhandled keys up
				// to the parent, and here that is the window.
				Assert.True((bool)process.Invoke(box, new object[] { new Message(), Keys.F5 }));
				// False leaves the arrow to the text box's own key handling, and Pressed stays F5
				// because the window never saw this key.
				Assert.False((bool)process.Invoke(box, new object[] { new Message(), Keys.Right }));
				Assert.Equal(Keys.F5, form.Pressed);
			}
		}

		/// <summary>
		/// The colour editor's drop-down, where the user types S on the Named list to find a
		/// colour, then presses Enter or closes the drop-down some other way.
		/// </summary>
		private class ColorSearch : ColorPick, IWindowsFormsEditorService
		{
			/// <summary>
			/// Set this before EditValue so the drop-down also gets Enter after S; while it is
			/// false, the host form is disposed right after S.
			/// </summary>
			public bool Enter;

			/// <summary>
			/// Hides ColorPick.DropDownControl. Because this class lists IWindowsFormsEditorService
			/// again, C# maps the interface method to this one, so calls made through the interface
			/// land here.
			/// </summary>
			public new void DropDownControl(Control control)
			{
				using (Form form = Host(control, control.Size))
				{
					((TabControl)control.Controls[0]).SelectedIndex = 1;
					MethodInfo key = typeof(Control).GetMethod("ProcessCmdKey", BindingFlags.Instance | BindingFlags.NonPublic);
					// The key goes to the drop-down control itself through its protected
					// ProcessCmdKey.
					key.Invoke(control, new object[] { new Message(), Keys.S });
					if (Enter)
						key.Invoke(control, new object[] { new Message(), Keys.Return });
				}
			}
		}

		[Fact]
		public void ColorChooserKeepsTheColorUnlessTheFoundOneIsChosen()
		{
			ColorSearch search = new ColorSearch();
			// Without Enter, the typed S only finds a colour, so EditValue must hand back the
			// White it was given.
			Assert.Equal(Color.White, new MFColorEdit().EditValue(search, search, Color.White));
			search.Enter = true;
			Color chosen = (Color)new MFColorEdit().EditValue(search, search, Color.White);
			// Closed is set only by CloseDropDown, so it shows that the editor asked to close the
			// drop-down after Enter.
			Assert.True(search.Closed);
			// The colour returned must be named with a leading S, the letter typed, which shows
			// the found colour was the one taken.
			Assert.StartsWith("S", MFColorSwatch.GetColorName(chosen, null));
		}

		[Fact]
		public void WorkflowSummaryDrawsAOneLetterWordBeforeALineBreak()
		{
			// "X" ends the first line of "X\nY": drawn, it inks more than "\nY" alone.
			Func<string, int> ink = delegate(string text)
			{
				// Counts pixels darker than half brightness; the bitmap is cleared to white first,
				// so only drawn text adds to the count.
				int dark = 0;
				using (Bitmap bitmap = new Bitmap(200, 60))
				using (Graphics g = Graphics.FromImage(bitmap))
				using (Font font = new Font("Segoe UI", 9))
				{
					g.Clear(Color.White);
					// The rectangle matches the 200 by 60 bitmap, and every argument except the
					// text is the same for both calls, so only the text changes the ink.
					WorkflowGrid.DrawWorkflowConfigurationSummary(g, font, new Rectangle(0, 0, 200, 60), text, Color.Black, Color.White, false, false);
					for (int x = 0; x < bitmap.Width; x++)
						for (int y = 0; y < bitmap.Height; y++)
							if (bitmap.GetPixel(x, y).GetBrightness() < 0.5)
								dark++;
				}
				return dark;
			};
			// Both strings share the line Y, so any extra dark pixels can only come from X being
			// drawn.
			Assert.True(ink("X\nY") > ink("\nY"));
		}

		[Fact]
		public void StepListRowsFollowTheFont()
		{
			StepPickerListBox list = new StepPickerListBox();
			list.Items.Add("Customer");
			using (Form form = Host(list, new Size(200, 200)))
			{
				// The font is changed after the list is shown, so the row height must follow a
				// change made at run time.
				list.Font = new Font(list.Font.FontFamily, 24);
				Application.DoEvents();
				// The first row must be at least as tall as one line of the 24-point font.
				Assert.True(list.GetItemRectangle(0).Height >= list.Font.Height);
			}
		}

		/// <summary>
		/// A GUID gives each test instance its own file, so tests never share or reopen an old
		/// database.
		/// </summary>
		private string file = Path.Combine(Path.GetTempPath(), "TelleRaControlsTests-" + Guid.NewGuid().ToString("N") + ".db");

		public void Dispose()
		{
			// Only tests that call Open create the file, so it may be absent.
			if (File.Exists(file))
				File.Delete(file);
		}

		/// <summary>
		/// Each call opens a new connection to the same file, and the caller disposes it.
		/// </summary>
		private DBConnection Open()
		{
			return new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", "secret");
		}

		/// <summary>
		/// Docks the control to fill a form of the given client size, shows it and pumps messages
		/// once so handles and layout exist before the test acts. The caller disposes the returned
		/// form, and with it the control.
		/// </summary>
		private static Form Host(Control Control, Size Size)
		{
			Form form = new Form();
			form.ClientSize = Size;
			Control.Dock = DockStyle.Fill;
			form.Controls.Add(Control);
			form.Show();
			Application.DoEvents();
			return form;
		}

		/// <summary>
		/// Raises a control's mouse-up as a click of the left button at Location would.
		/// </summary>
		private static void MouseUp(Control Control, Point Location)
		{
			// OnMouseUp is protected, so reflection raises it with one left click at Location and
			// a wheel delta of zero.
			typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, Location.X, Location.Y, 0) });
		}

		[Fact]
		public void UserListFilledSortedSearchedAndTicked()
		{
			// The grid of frmChooseUsers, with its own column setup: login, check box, name.
			GeneralDesktopList grid = new GeneralDesktopList();
			grid.ColumnSetup = new InfoGridColumns("AQMAAAAQAAAABAEFTG9naW5gAAAAAAABABUAAAAEAQpOZXcgQ29sdW1uGAAAAAEAAQEUAAAABAEJVXNlciBOYW1lYAAAAAEAAQA=");
			grid.ExtendedColumn = 2;
			using (Form form = Host(grid, new Size(300, 200)))
			{
				grid.ChangeData(new List<object[]> {
					new object[] { "cyrus", false, "Cyrus Vance" },
					new object[] { "ann", false, "Ann Lee" },
					new object[] { "bob", false, "Bob Stone" } });
				Assert.Equal(3, grid.TotalRows);

				// The first sort on column 2 puts the names in ascending order, so the row holding
				// the alphabetically first name moves from data index 1 to 0.
				grid.SortItems(2, Point.Empty);
				Assert.Equal("Ann Lee", grid.GetRowDataAt(0)[2]);
				Assert.Equal("Cyrus Vance", grid.GetRowDataAt(2)[2]);
				// A second sort on the same column turns the order round.
				grid.SortItems(2, Point.Empty);
				Assert.Equal("Cyrus Vance", grid.GetRowDataAt(0)[2]);

				// A search for "an", as frmChooseUsers runs it, hides the one user without it in
				// login or name.
				grid.SetRowVisibility(new int[] { 0, 1, 2 }, new bool[] { true, false, true });
				Assert.True(grid.GetRowVisibility(0));
				Assert.False(grid.GetRowVisibility(1));

				int ticked = -1;
				grid.GridCellChecked += delegate(InfoGrid Grid, int Row, int Col) { ticked = Row; };
				// Grid row 1 is data row 0 (row 0 is the header): Cyrus is ticked through his box.
				Rectangle box = grid.GetDefaultCheckboxRect(1, 1);
				Assert.False(box.IsEmpty);
				bool cancel = false;
				// A click at the centre of the box ticks it. GridCellChecked reports grid row 1,
				// while the value changes in data row 0.
				grid.CellClicked(1, 1, box.Left + box.Width / 2, box.Top + box.Height / 2, ref cancel);
				Assert.Equal(1, ticked);
				Assert.Equal(true, grid.GetRowDataAt(0)[1]);
				// The next row keeps false, so the click touched only one row.
				Assert.Equal(false, grid.GetRowDataAt(1)[1]);
			}
		}

		[Fact]
		public void RecordEditedAndRealized()
		{
			using (DBConnection connection = Open())
			{
				connection.ExecuteNonQuery("CREATE TABLE CUSTOMER (ID INTEGER PRIMARY KEY AUTOINCREMENT, NAME VARCHAR(50), CREATE_DATE DATETIME, LAST_UPDATE DATETIME, " +
					"CREATED_BY INTEGER, LAST_UPDATED_BY INTEGER, DELETED_BY INTEGER)", null, false);
				MFDBValues values = new MFDBValues();
				values.AddString("Ada", "NAME", false);
				long id = connection.Insert("CUSTOMER", values);
				connection.RefreshCaches();

				ItemEntry item = new ItemEntry(connection, "CUSTOMER", id);
				EDEditor editor = new EDEditor();
				using (Form form = Host(editor, new Size(400, 300)))
				{
					// Bind shows the item in the editor, and FindControlForColumn then returns the
					// ClientStep that shows NAME.
					editor.Bind(item, 1, null);
					ClientStep name = editor.FindControlForColumn("NAME");
					Assert.Equal("Ada", name.Text);

					TextBox box = null;
					// Looks among the step's child controls for the text box; if there were more
					// than one, the last one found would be kept.
					foreach (Control c in name.Controls)
						if (c is TextBox)
							box = (TextBox)c;
					box.Text = "Grace";
					// Setting Text from code leaves a TextBox's Modified flag false, so it is set
					// by hand, as typing would set it.
					box.Modified = true;

					// RealizeChanges copies the edited text into the item; the item is written
					// only by the Save that follows.
					Assert.True(editor.RealizeChanges());
					Assert.Equal("Grace", item["NAME"].Value);
					item.Save();
				}
				// A new ItemEntry reads the record from the database again, which shows that Save
				// stored the new name.
				Assert.Equal("Grace", new ItemEntry(connection, "CUSTOMER", id).Name);
			}
		}

		[Fact]
		public void StepComboOffersOnlyTheAllowedTypes()
		{
			using (DBConnection connection = Open())
			{
				LibraryTask task = new LibraryTask(connection);
				LibraryStep count = task.LibrarySteps.Add();
				count.StepName = "Count";
				count.InputType = ResultType.Integer;
				LibraryStep remark = task.LibrarySteps.Add();
				remark.StepName = "Remark";
				remark.InputType = ResultType.String;
				LibraryStep price = task.LibrarySteps.Add();
				price.StepName = "Price";
				price.InputType = ResultType.Currency;

				TaskDesigner designer = new TaskDesigner(task, null);
				CommonStepCombo combo = new CommonStepCombo();
				using (Form form = Host(combo, new Size(200, 30)))
				{
					// With NumericStepTypes, the Integer and Currency steps are offered and the
					// String step is left out.
					combo.Bind(designer, CommonStepCombo.NumericStepTypes, null);
					List<string> offered = new List<string>();
					foreach (object o in combo.Items)
						offered.Add(((LibraryStep)o).StepName);
					Assert.Equal(new List<string> { "Count", "Price" }, offered);

					// Excluded types stay out even when shown otherwise.
					combo.Bind(designer, null, new ResultType[] { ResultType.Integer });
					Assert.DoesNotContain(count, ToList(combo.Items));
					Assert.Contains(remark, ToList(combo.Items));
				}
			}
		}

		/// <summary>
		/// Copies the combo's items into a List so that xUnit's Contains and DoesNotContain can
		/// check them.
		/// </summary>
		private static List<object> ToList(ComboBox.ObjectCollection Items)
		{
			List<object> list = new List<object>();
			foreach (object o in Items)
				list.Add(o);
			return list;
		}

		/// <summary>
		/// Stands in for the property grid around the colour editor: the grid item being edited and
		/// the drop-down host, where the user clicks a colour in the Named list.
		/// </summary>
		private class ColorPick : IWindowsFormsEditorService, IServiceProvider, ITypeDescriptorContext
		{
			/// <summary>
			/// A Panel whose BackColor is the property the editor is told it edits, through
			/// Instance and PropertyDescriptor.
			/// </summary>
			public Control Target = new Panel();
			/// <summary>
			/// The colour DropDownControl clicks. It must be in the Named list, because otherwise
			/// IndexOf gives -1 and the selection and click fail.
			/// </summary>
			public Color Pick;
			public bool Closed;

			/// <summary>
			/// Only the editor service is offered; a request for any other service gets null.
			/// </summary>
			public object GetService(Type serviceType) { return serviceType == typeof(IWindowsFormsEditorService) ? this : null; }
			public IContainer Container { get { return null; } }
			public object Instance { get { return Target; } }
			public PropertyDescriptor PropertyDescriptor { get { return TypeDescriptor.GetProperties(Target)["BackColor"]; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			public void CloseDropDown() { Closed = true; }
			/// <summary>
			/// Any dialog the editor opens is answered with Cancel and never shown.
			/// </summary>
			public DialogResult ShowDialog(Form dialog) { return DialogResult.Cancel; }

			public void DropDownControl(Control control)
			{
				using (Form form = Host(control, control.Size))
				{
					TabControl tabs = (TabControl)control.Controls[0];
					tabs.SelectedIndex = 1;
					ListBox named = (ListBox)tabs.TabPages[1].Controls[0];
					// Pick is a Color, so the Named list must hold Color items for IndexOf to find
					// it.
					int index = named.Items.IndexOf(Pick);
					named.SelectedIndex = index;
					// TopIndex scrolls the item into view, so its rectangle lies in the visible
					// area where the click lands.
					named.TopIndex = index;
					Rectangle item = named.GetItemRectangle(index);
					// A mouse-up a few pixels inside the item's top-left corner acts as the user's
					// click on that colour.
					MouseUp(named, new Point(item.Left + 4, item.Top + 2));
				}
			}
		}

		[Fact]
		public void ColorChooserReturnsTheChosenColor()
		{
			ColorPick pick = new ColorPick();
			pick.Pick = Color.SteelBlue;
			object chosen = new MFColorEdit().EditValue(pick, pick, Color.White);
			Assert.True(pick.Closed);
			// The result must be the clicked colour, SteelBlue, not the White passed in.
			Assert.Equal(Color.SteelBlue, chosen);
		}

		[Fact]
		public void SavedGridValuesSelectedRowIsCopiedWithCtrlC()
		{
			GridDefinition definition = new GridDefinition();
			definition.AddColumn(new GridColumnDefinition("Fruit", ResultType.String, ResultInputMechanism.TextBox, null));
			ResultGrid grid = new ResultGrid(definition);
			grid.AddRow(new ResultValue[] { new ResultValue("Apple", ResultType.String) });
			// The clipboard is filled first so the final check cannot pass on text left over from
			// an earlier run.
			Clipboard.SetText("nothing");
			// The delegate gets the inspector form, copies the row and closes the form, which lets
			// ShowStepValue return.
			using (ClientProgramTests.Answer(delegate(Form inspector)
			{
				GeneralDesktopList rows = inspector.Controls.OfType<GeneralDesktopList>().Single();
				// Row 0 is the only row, the one added with Apple.
				rows.CurrentRow = 0;
				// Ctrl+C is raised through the protected OnKeyDown, as a key press on the grid
				// would raise it.
				typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(rows, new object[] { new KeyEventArgs(Keys.C | Keys.Control) });
				inspector.Close();
			}))
				frmInspectStepValue.ShowStepValue(null, "Fruit", grid, null);
			Assert.Contains("Apple", Clipboard.GetText());
		}

		[Fact]
		public void SortKeepsTheAddRowLast()
		{
			GeneralDesktopList grid = new GeneralDesktopList();
			grid.ColumnSetup = new InfoGridColumns("AQMAAAAQAAAABAEFTG9naW5gAAAAAAABABUAAAAEAQpOZXcgQ29sdW1uGAAAAAEAAQEUAAAABAEJVXNlciBOYW1lYAAAAAEAAQA=");
			// AllowAddNewRow adds an empty row after the two data rows; it is read back at data
			// index 2 with a null cell.
			grid.AllowAddNewRow = true;
			using (Form form = Host(grid, new Size(300, 200)))
			{
				grid.ChangeData(new List<object[]> {
					new object[] { "cyrus", false, "Cyrus Vance" },
					new object[] { "ann", false, "Ann Lee" } });
				grid.SortItems(2, Point.Empty);
				Assert.Equal("Ann Lee", grid.GetRowDataAt(0)[2]);
				// The empty row stays at index 2 after both the ascending and the descending sort.
				Assert.Null(grid.GetRowDataAt(2)[2]);
				grid.SortItems(2, Point.Empty);
				Assert.Equal("Cyrus Vance", grid.GetRowDataAt(0)[2]);
				Assert.Null(grid.GetRowDataAt(2)[2]);
			}
		}

		[Fact]
		public void DesignTimeGridTakesAClick()
		{
			// Bound at design time with no client handler, as the screen designer previews it.
			ClientGrid grid = new ClientGrid();
			using (Form form = Host(grid, new Size(300, 200)))
			{
				// Bound with no handler, so the click below must go through without one.
				grid.Bind("DESIGNER", "Items", null, true);
				bool cancel = false;
				// A click on grid row 2, column 1, at point 5,5; cancel staying false shows the
				// click was not refused.
				grid.CellClicked(2, 1, 5, 5, ref cancel);
				Assert.False(cancel);
			}
		}

		[Fact]
		public void ErrorOfAButtonsClickHandlerIsNotHidden()
		{
			MFButton button = new MFButton();
			button.Click += delegate { throw new InvalidOperationException("Refused"); };
			using (Form form = Host(button, new Size(100, 40)))
			{
				// A mouse-down comes first, so that the following mouse-up counts as a click on
				// the button.
				typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(button, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
				// Reflection wraps the handler's exception in TargetInvocationException, and the
				// inner message shows the handler's own error came through.
				Assert.Equal("Refused", Assert.Throws<TargetInvocationException>(() => MouseUp(button, new Point(5, 5))).InnerException.Message);
				// PerformClick, called without reflection, must raise the handler's exception
				// directly.
				Assert.Throws<InvalidOperationException>(() => button.PerformClick());
			}
		}

		[Fact]
		public void TabSelectingIsRaised()
		{
			FlatTabs tabs = new FlatTabs();
			tabs.TabPages.Add("One");
			tabs.TabPages.Add("Two");
			using (Form form = Host(tabs, new Size(300, 200)))
			{
				int selecting = -1;
				// -1 stays if Selecting is never raised; setting SelectedIndex from code must
				// raise it with the new index, 1.
				tabs.Selecting += delegate(object sender, TabControlCancelEventArgs e) { selecting = e.TabPageIndex; };
				tabs.SelectedIndex = 1;
				Assert.Equal(1, selecting);
			}
		}
	}
}
