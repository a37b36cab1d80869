/*
 * Opens the real screen designer on an app saved in a temporary SQLite library and drives it
 * through its private handlers. Get and Call reach private fields and methods by reflection, and
 * Drop, Menu and Placed build on them to drop steps, click menu commands and read the page model.
 * NewApp creates the connection, so it must run before Open, and Dispose frees whatever was
 * created. The last tests exercise the paste-style dialog and preset parsing without opening the
 * designer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.AppRuntime;
using TelleRa.DotNet.Authoring;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.ScreenDesign;
using Xunit;

namespace TelleRa.Tests
{
	public class ScreenDesignerTests : IDisposable
	{
		private string file = Path.Combine(Path.GetTempPath(), "TelleRaScreenDesignerTests-" + Guid.NewGuid().ToString("N") + ".db");
		private DBConnection connection;
		/// <summary>
		/// Set by Open; tests that never open the designer leave it null, which Dispose allows for.
		/// </summary>
		private frmScreenDesigner designer;

		// The program's side of the designer: saving the app when the designer asks.
		private class SaveRequest : IScreenDesignerRequest
		{
			/// <summary>
			/// The app that SaveTaskRequest saves; Open passes the same app to the designer.
			/// </summary>
			public LibraryTask Task;

			public void SaveTaskRequest()
			{
				Task.Save();
			}
		}

		/// <summary>
		/// Each field is checked because PresetSizesReadUnderACommaLocale creates neither a
		/// connection nor a designer.
		/// </summary>
		public void Dispose()
		{
			if (designer != null)
				designer.Dispose();
			if (connection != null)
				connection.Dispose();
			if (File.Exists(file))
				File.Delete(file);
		}

		// An app with two steps and one empty desktop layout, saved in the library.
		private LibraryTask NewApp()
		{
			connection = new DBConnection(TelleRa.Database.DBType.SQLite, file, "", "", "", "admin", "secret");
			LibraryTask task = new LibraryTask(connection);
			task.Name = "Designer Test";
			foreach (string name in new string[] { "Age", "Town" })
			{
				LibraryStep step = task.LibrarySteps.Add();
				step.StepName = name;
				step.DefaultPrompt = name;
				step.InputType = ResultType.String;
				step.InputMechanism = ResultInputMechanism.TextBox;
			}
			MFScreenLayoutCollection layouts = new MFScreenLayoutCollection();
			// A single device layout for desktops and tablets, with a 640 by 480 portrait size.
			layouts.Add(ScreenLayoutType.Device, null, new List<string> { "Desktop", "Tablet" }, "Any Desktop Device", false);
			layouts[0].PortraitWidth = 640;
			layouts[0].PortraitHeight = 480;
			// The layout reaches the app only as bytes, so it is serialized before saving.
			task.ScreenLayout = layouts.SaveToBytes();
			task.Save();
			return task;
		}

		private void Open(LibraryTask Task)
		{
			// The designer edits a TaskDesigner wrapping the app and asks SaveRequest when the app
			// should be saved.
			designer = new frmScreenDesigner(new TaskDesigner(Task, null), new SaveRequest { Task = Task });
			designer.Show();
			// Lets queued window messages run so the newly shown form is ready before the test
			// reaches into it.
			Application.DoEvents();
		}

		private static object Get(object Target, string Field)
		{
			// Reads a private instance field by its name; a wrong name leaves GetField with null,
			// and the call then throws.
			return Target.GetType().GetField(Field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Target);
		}

		private object Call(string Method, params object[] Arguments)
		{
			// Takes the first private instance method whose name and argument count match and
			// whose every parameter accepts its argument. A null argument fits any parameter. A
			// by-ref parameter such as ProcessCmdKey's ref Message is matched through its element
			// type, since the argument's own type is Message.
			MethodInfo method = typeof(frmScreenDesigner).GetMethods(BindingFlags.NonPublic | BindingFlags.Instance)
				.First(m => m.Name == Method && m.GetParameters().Length == Arguments.Length
					&& m.GetParameters().Select((p, i) => Arguments[i] == null || p.ParameterType.GetElementType() == Arguments[i].GetType() || p.ParameterType.IsInstanceOfType(Arguments[i])).All(b => b));
			return method.Invoke(designer, Arguments);
		}

		private Control Root
		{
			// The root component of the designer's host is the design surface; Drop uses it to
			// turn page points into screen points.
			get { return (Control)((IDesignerHost)Get(designer, "host")).RootComponent; }
		}

		// Drops an unused step from the steps list at a point of the page, as the drag window does.
		private Control Drop(string StepName, Point At)
		{
			// Makes the steps list the current toolbox and selects the item whose Description is
			// the step name, as picking it by hand would.
			ListBox steps = (ListBox)Get(designer, "lstSteps");
			((ToolboxService)Get(designer, "toolboxService")).CurrentToolbox = steps;
			steps.ClearSelected();
			for (int i = 0; i < steps.Items.Count; i++)
			{
				if (((System.Drawing.Design.ToolboxItem)steps.Items[i]).Description == StepName)
					steps.SetSelected(i, true);
			}
			// The drop handler takes screen coordinates, so a page point such as (20, 30) is
			// offset by the surface's screen origin. The step is dropped at 120 by 21, and the
			// control is then found on the surface by its name.
			Point screen = Root.PointToScreen(At);
			Call("dragControl_ControlDropped", screen.X, screen.Y, 120, 21);
			return Root.Controls.Find(StepName, true)[0];
		}

		private void Menu(string Command)
		{
			// Raises the menu's click handler with the named menu field as the clicked item.
			Call("menuStrip1_ItemClicked", designer, new ToolStripItemClickedEventArgs((ToolStripItem)Get(designer, Command)));
		}

		private MFControl Placed(string StepName)
		{
			// Reads the step from the layout model of the current view; the tests compare it with
			// the control on the design surface.
			return designer.CurrentPageView.Controls.GetControlByName(StepName);
		}

		[Fact]
		public void StepDroppedMovedUndoneAndRedone()
		{
			Open(NewApp());
			Control age = Drop("Age", new Point(20, 30));
			Assert.Equal(new Point(20, 30), new Point(Placed("Age").Left, Placed("Age").Top));

			// Moved one pixel right by the arrow key, as on the design surface.
			Call("SelectComponents", age);
			// A key-down message for the Right arrow, sent through ProcessCmdKey as on the design
			// surface.
			Message key = Message.Create(designer.Handle, 0x100, (IntPtr)Keys.Right, IntPtr.Zero);
			Call("ProcessCmdKey", key, Keys.Right);
			// Dropped at 20, one pixel right gives 21.
			Assert.Equal(21, Placed("Age").Left);

			Menu("cmdUndo");
			Assert.Equal(20, Placed("Age").Left);
			// Undo must restore both the model and the control on the surface.
			Assert.Equal(20, Root.Controls.Find("Age", true)[0].Left);

			Menu("cmdRedo");
			Assert.Equal(21, Placed("Age").Left);
		}

		[Fact]
		public void LayoutSavedIntoTheAppAndReloaded()
		{
			LibraryTask task = NewApp();
			Open(task);
			Drop("Town", new Point(40, 64));
			// The reload below reads from the database, so the position only survives if Save
			// reached the app's stored row.
			Menu("cmdSave");

			LibraryTask reloaded = new LibraryTask(connection, task.ID);
			// The first layout, its first page and that page's first view.
			MFControl town = MFScreenLayoutCollection.LoadFromBytes(reloaded.ScreenLayout)[0][0][0].Controls.GetControlByName("Town");
			Assert.Equal(new Point(40, 64), new Point(town.Left, town.Top));
		}

		[Fact]
		public void StyleAppliedAndPastedToASecondControl()
		{
			LibraryTask task = NewApp();
			Open(task);
			Control age = Drop("Age", new Point(10, 10));
			Control town = Drop("Town", new Point(10, 60));

			StyleInfo style = new StyleInfo("Warning");
			style.AddOrUpdateProperty("BackColor", Color.Gold);
			style.AddOrUpdateProperty("ForeColor", Color.DarkRed);
			Call("SelectComponents", age);
			Call("ApplyStyleToSelection", style);
			Assert.Equal(Color.Gold.ToArgb(), Placed("Age").BackColor.ToArgb());

			// Copy the styled step, then paste its style onto the other one.
			Call("SelectComponents", Root.Controls.Find("Age", true)[0]);
			Menu("cmdCopy");
			// The designer's editedComponents list holds the copied step's model, which serves as
			// the style source.
			MFControl copied = ((List<MFControl>)Get(designer, "editedComponents"))[0];
			town = Root.Controls.Find("Town", true)[0];
			// The dialog is never shown; its OK handler is called directly to paste the style onto
			// Town.
			using (frmPasteStyle paste = new frmPasteStyle(copied, new List<Control> { town }, (TaskDesigner)Get(designer, "task")))
			{
				typeof(frmPasteStyle).GetMethod("btnOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(paste, new object[] { null, EventArgs.Empty });
			}
			Assert.Equal(Color.Gold.ToArgb(), town.BackColor.ToArgb());
			Assert.Equal(Color.DarkRed.ToArgb(), town.ForeColor.ToArgb());
		}

		[Fact]
		public void ViewNamedInLowerCaseSelected()
		{
			Open(NewApp());
			MFPage page = designer.CurrentPageView.Parent;
			page.AddPageView("Tall", false);
			MFPageView tall = page[page.FindViewIndex("Tall", false)];
			((LayoutNavigator)Get(designer, "layoutNavigator")).CurrentPageView = tall;
			Assert.Same(tall, designer.CurrentPageView);
		}

		[Fact]
		public void StylePreviewOnAToolAndAStepUndoneByCancel()
		{
			// A rounded rectangle's style previewed on a square rectangle and on a step.
			TelleRa.DotNet.Controls.Shape source = new TelleRa.DotNet.Controls.Shape(), shape = new TelleRa.DotNet.Controls.Shape();
			// Both shapes are rectangles, so only CornerWidth and the blend colour differ between
			// source and targets.
			source.Style = shape.Style = ShapeStyle.Rectangle;
			source.CornerWidth = 0.25;
			source.BackColorBlend = Color.Gold;
			TelleRa.DotNet.Controls.ClientStep step = new TelleRa.DotNet.Controls.ClientStep();
			step.BackColorBlend = Color.Silver;
			using (frmPasteStyle paste = new frmPasteStyle(new MFControl(source), new List<Control> { shape, step }, null))
			{
				((CheckBox)paste.Controls.Find("chkStyle", true)[0]).Checked = true;
				Assert.Equal(0.25, shape.CornerWidth);
				Assert.Equal(Color.Gold.ToArgb(), step.BackColorBlend.ToArgb());
				// Cancel must undo the preview: the shape's corner goes back to 0.0 and the step
				// goes back to Silver.
				typeof(frmPasteStyle).GetMethod("btnCancel_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(paste, new object[] { null, EventArgs.Empty });
			}
			Assert.Equal(0.0, shape.CornerWidth);
			Assert.Equal(Color.Silver.ToArgb(), step.BackColorBlend.ToArgb());
		}

		[Fact]
		public void PresetSizesReadUnderACommaLocale()
		{
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// de-DE uses a comma as its decimal separator. Values such as "6.67,5" use a point for
			// decimals and a comma between width and height, so they must parse the same under any
			// culture.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			try
			{
				SystemPresetEntry desktop = new SystemPresetEntry("0;Desktop;1;0;Desktop or Tablet;;Any Desktop Device;6.67,5;6.5,4.5|Desktop;Tablet");
				Assert.Equal(new SizeF(6.67F, 5F), desktop.DefaultPortraitSize);
				Assert.Equal(new SizeF(6.5F, 4.5F), desktop.DefaultLandscapeSize);
			}
			finally
			{
				// The thread's culture is restored so later tests parse numbers as before.
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}
