/*
 * Exercises the Windows device layer through its real forms and files. Signatures and sketches are
 * drawn by raising mouse events through reflection, from a timer that waits for the dialog to
 * appear. PDFs are built from print jobs assembled by reflection, and a plugin assembly is
 * compiled at run time into a temporary documents folder. Whole apps are run to check the licence
 * gate and the sketch, photo and file steps, and barcodes are made and read back with ZXing.
 * Global state that a test changes (the documents path, an app setting, PATH) is put back in
 * finally.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelleRa.BarcodeMaker;
using TelleRa.DotNet.AppRuntime;
using TelleRa.DotNet.Database;
using TelleRa.DotNet.Devices;
using TelleRa.DotNet.ScreenDesign;
using TelleRa.DotNet.Serialization;
using TelleRa.DotNet.Workflow;
using Xunit;

namespace TelleRa.Tests
{
	using Client = TelleRa.DotNet.AppRuntime.Client;

	public class DevicesTests
	{
		/// <summary>
		/// Invokes Control's protected method named "On" plus Event on Target, passing a one-click
		/// left-button MouseEventArgs at X, Y, so the control's mouse handlers run. Event must name
		/// such a method, such as MouseDown.
		/// </summary>
		static void Mouse(Control Target, string Event, int X, int Y)
		{
			MethodInfo raise = typeof(Control).GetMethod("On" + Event, BindingFlags.Instance | BindingFlags.NonPublic);
			raise.Invoke(Target, new object[] { new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0) });
		}

		/// <summary>
		/// Signs through the capture dialog with one stroke through the given points, then OK.
		/// </summary>
		private static ResultValue Sign(params Point[] Stroke)
		{
			using (Form parent = new Form())
			{
				// CreateControl gives the parent a window handle before the capture device is
				// built on it.
				parent.CreateControl();
				WinDeviceInputSignatureCapture device = new WinDeviceInputSignatureCapture(parent);

				// The dialog is answered from a WinForms timer because InputGetData holds the test
				// thread until the dialog closes. The timer's ticks run in the message loop while
				// the dialog is up. It polls every 100 ms until a signature form is open.
				Timer signer = new Timer();
				signer.Interval = 100;
				signer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms)
					{
						if (!(open is frmSignatureCapture)) continue;
						// The timer is stopped before the stroke so that a later tick cannot draw
						// it a second time.
						signer.Stop();
						Control pad = open.Controls.Find("pnlSignature", true)[0];
						// Draws one stroke: press at the first point, move through the rest, and
						// release at the last.
						Mouse(pad, "MouseDown", Stroke[0].X, Stroke[0].Y);
						for (int i = 1; i < Stroke.Length; i++)
							Mouse(pad, "MouseMove", Stroke[i].X, Stroke[i].Y);
						Mouse(pad, "MouseUp", Stroke[Stroke.Length - 1].X, Stroke[Stroke.Length - 1].Y);
						((Button)open.Controls.Find("btnOK", true)[0]).PerformClick();
						return;
					}
				};
				signer.Start();

				ResultValue value = null;
				Assert.True(device.InputGetData(ref value, TelleRa.AppRuntime.ResultType.DigitalSignature));
				return value;
			}
		}

		[Fact]
		public void SignatureDrawnByMouseSavedAsPictureValue()
		{
			// The stroke spans x 20 to 120 and y 30 to 70.
			ResultBlobValue picture = (ResultBlobValue)Sign(new Point(20, 30), new Point(70, 50), new Point(120, 70)).GetValueAsObject();
			Assert.True(picture.IsPictureType);
			using (Bitmap signature = picture.GetAsBitmap())
			{
				// The saved picture is cropped to the stroke's bounds with both ends included: 120
				// − 20 + 1 = 101 wide and 70 − 30 + 1 = 41 high.
				Assert.Equal(101, signature.Width);
				Assert.Equal(41, signature.Height);
				// Pixel (50, 20) of the crop is the stroke point (70, 50) less the (20, 30)
				// origin.
				Assert.Equal(Color.Black.ToArgb(), signature.GetPixel(50, 20).ToArgb());
			}
		}

		[Fact]
		public void FlippedSignatureSavedTurnedOver()
		{
			// The flip setting is a global app setting, so finally removes it whatever the
			// outcome.
			TelleRa.DotNet.Utility.AppSettings.SetSetting("DIGITAL_SIGNATURE_FLIP", true);
			try
			{
				// Signed on the turned pad: a stroke along the top, then down the right side.
				ResultValue value = Sign(new Point(20, 30), new Point(120, 30), new Point(120, 70));

				// Turned over: the top stroke lies along the bottom, the side one on the left.
				using (Bitmap signature = ((ResultBlobValue)value.GetValueAsObject()).GetAsBitmap())
				{
					// In the 101 by 41 crop, the top stroke lies on row 0 and the side stroke on
					// column 100. Turned over, the top stroke lands on row Height − 1 = 40 and the
					// side stroke on column 0.
					Assert.Equal(Color.Black.ToArgb(), signature.GetPixel(50, signature.Height - 1).ToArgb());
					Assert.Equal(Color.Black.ToArgb(), signature.GetPixel(0, 20).ToArgb());
					// Row 0 at x 50 must now be white, since no stroke lies there after the turn.
					Assert.Equal(Color.White.ToArgb(), signature.GetPixel(50, 0).ToArgb());
				}
			}
			finally
			{
				TelleRa.DotNet.Utility.AppSettings.RemoveSetting("DIGITAL_SIGNATURE_FLIP");
			}
		}

		[Fact]
		public void DeviceListBuiltAndLicensedPluginRefused()
		{
			// The folder serves as the documents path, and the host finds driver assemblies in its
			// Plugins subfolder. The database file sits beside the folder, not inside it.
			string folder = Path.Combine(Path.GetTempPath(), "TelleRaDevicesTests-" + Guid.NewGuid().ToString("N"));
			string database = folder + ".db";
			string documents = TelleRa.DotNet.Utility.DocumentsPath;
			Directory.CreateDirectory(Path.Combine(folder, "Plugins"));
			try
			{
				// A driver assembly with a free device and one that needs a licence SKU.
				string device = "public class {0} : TelleRa.DotNet.DeviceManager.MFIDevice{1} {{ public string UniqueID {{ get {{ return \"{0}\"; }} }} public string Name {{ get {{ return \"{0}\"; }} }}"
					+ " public string VersionAndAuthor {{ get {{ return \"1\"; }} }} public TelleRa.DeviceManager.IODeviceType DeviceType {{ get {{ return TelleRa.DeviceManager.IODeviceType.OutputPrinter; }} }}"
					+ " public bool IsAvailableAndReady {{ get {{ return true; }} }} public object OutputSendData(object P) {{ return null; }} {2}"
					+ " public bool InputGetData(ref TelleRa.DotNet.AppRuntime.ResultValue V, TelleRa.AppRuntime.ResultType T) {{ return false; }} }}\n";
				// References the assemblies that define ResultType and WindowsDeviceHost, and
				// writes the DLL straight into the Plugins folder.
				CompilerParameters options = new CompilerParameters(new string[] { typeof(TelleRa.AppRuntime.ResultType).Assembly.Location, typeof(WindowsDeviceHost).Assembly.Location },
					Path.Combine(folder, "Plugins", "MFTestDriver.dll"));
				// Fills the template: {0} is the class and device name, {1} adds an interface and
				// {2} adds members, and the doubled braces stay literal under string.Format.
				// FreeDevice gets nothing extra. LicensedDevice also implements the licensed
				// plugin interface and names a SKU.
				CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options,
					string.Format(device, "FreeDevice", "", "") + string.Format(device, "LicensedDevice", ", TelleRa.DotNet.Workflow.MFLicensedPluginInterface", "public string LicensedProductSKU { get { return \"TEST-DEVICE-SKU\"; } }"));
				Assert.False(built.Errors.HasErrors);

				// The documents path must be changed before the host is built so that its device
				// list comes from the temporary folder. finally restores the old path.
				TelleRa.DotNet.Utility.ChangeDocumentsPath(folder);
				using (DBConnection connection = new DBConnection(TelleRa.Database.DBType.SQLite, database, "", "", "", "admin", "secret"))
				using (Form parent = new Form())
				{
					WindowsDeviceHost host = new WindowsDeviceHost(connection.LicenseInfo, TelleRa.AppRuntime.SessionType.ThickClient, parent);
					// The list must hold the built-in signature capture and the free plugin, but
					// not the licensed one. The refusal must be recorded in DeviceLoadErrors, and
					// creating the licensed device by name must throw.
					List<string> devices = host.GetDeviceList();

					Assert.Contains("FreeDevice", devices);
					Assert.Contains("MF_WINDEVICE_INPUT_SIGNATURECAPTURE", devices);
					Assert.DoesNotContain("LicensedDevice", devices);
					Assert.Contains(host.DeviceLoadErrors, e => e.Contains("LicensedDevice") && e.Contains("licensed plugin"));
					Assert.Equal("FreeDevice", host.CreateDevice("FreeDevice", null).UniqueID);
					Assert.Throws<Exception>(() => host.CreateDevice("LicensedDevice", null));
				}
			}
			finally
			{
				TelleRa.DotNet.Utility.ChangeDocumentsPath(documents);
				File.Delete(database);
				Directory.Delete(folder, true);
			}
		}

		// The print job a print layout gives: one page with a label and a barcode step (its members
		// are set by the runtime, so through reflection here).
		static PrintOutputInfo PrintJob(bool KeepOpen)
		{
			// The PDF device takes FileName and KeepOpen from the config stored in Context.
			CreatePdfConfig config = CreatePdfConfig.GetConfig(null);
			config.FileName = "Layout";
			config.KeepOpen = KeepOpen;
			PrintOutputInfo info = new PrintOutputInfo();
			// Properties are set by reflection through Set. The page is 8.5 by 11.
			Set(info, "Context", config.SaveToBytes());
			Set(info, "PageWidth", 8.5);
			Set(info, "PageHeight", 11.0);

			List<PrintOutputControl> page = new List<PrintOutputControl>();
			foreach (string value in new string[] { "Label", "12345" })
			{
				PrintOutputControl control = new PrintOutputControl();
				// Both controls get the same shape and step settings, and ControlType decides
				// which kind each is: "Label" becomes a shape and "12345" becomes a step.
				Set(control, "ControlType", value == "Label" ? TelleRa.ScreenDesign.ControlType.Shape : TelleRa.ScreenDesign.ControlType.Step);
				Set(control, "ShapeStyle", TelleRa.ScreenDesign.ShapeStyle.Label);
				Set(control, "StepStyle", TelleRa.ScreenDesign.StepStyle.Barcode);
				Set(control, "BarcodeOptions", "Format=CODE_128");
				Set(control, "StringPrintValue", value);
				Set(control, "Font", new Font(FontFamily.GenericSansSerif, 10));
				Set(control, "X", 1.0);
				Set(control, "Width", 3.0);
				// Y and Height are set directly, unlike the other properties. Page.Count * 2 + 1
				// puts the first control at 1.0 and the second at 3.0.
				control.Y = page.Count * 2 + 1.0;
				control.Height = 1.0;
				page.Add(control);
			}
			// The single page list is stored through the private pages field.
			typeof(PrintOutputInfo).GetField("pages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, new List<List<PrintOutputControl>> { page });
			return info;
		}

		/// <summary>
		/// Looks up a public property by name on the runtime type and assigns Value to it. This
		/// throws if no such property exists.
		/// </summary>
		static void Set(object Target, string Property, object Value)
		{
			Target.GetType().GetProperty(Property).SetValue(Target, Value);
		}

		[Fact]
		public void PdfWrittenFromPrintLayoutsReadBack()
		{
			WinDeviceOutputPdf writer = new WinDeviceOutputPdf(null);
			// A kept-open document takes the pages of later calls; the closing call returns it.
			Assert.Null(writer.OutputSendData(PrintJob(true)));
			// Each job holds one page. The closing call returns the serialized ResultBlobValue
			// bytes, named after FileName with a .PDF extension.
			ResultBlobValue pdf = MFSerializer.Deserialize<ResultBlobValue>((byte[])writer.OutputSendData(PrintJob(false)));

			Assert.Equal("Layout.PDF", pdf.FullFileName);
			PdfSharp.Pdf.PdfDocument read = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(pdf.GetData()), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
			// Two pages: one from the kept-open job and one from the closing job.
			Assert.Equal(2, read.PageCount);
		}

		[Fact]
		public void PdfWrittenWithAnEmptyBarcodeStep()
		{
			// The barcode step of the layout has no value yet.
			PrintOutputInfo job = PrintJob(false);
			// GetPrintControl(0, 1) is the second control on page 0, the barcode step. A null
			// value there must still yield a one-page PDF.
			Set(job.GetPrintControl(0, 1), "StringPrintValue", null);
			ResultBlobValue pdf = MFSerializer.Deserialize<ResultBlobValue>((byte[])new WinDeviceOutputPdf(null).OutputSendData(job));
			Assert.Equal(1, PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(pdf.GetData()), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import).PageCount);
		}

		static long AddStep(DBConnection Connection, long TaskID, string Name, TelleRa.AppRuntime.ResultType Type, TelleRa.AppRuntime.ResultInputMechanism InputMechanism)
		{
			// Inserts a step row for a deployed task straight into MF_SCHEDULED_STEP, with the
			// step name also used as the report column name and default attributes. It returns the
			// new row ID.
			MFDBValues values = new MFDBValues();
			values.AddString(Name, "NAME", false);
			values.AddString(Name, "REPORTCOLUMNNAME", false);
			values.AddInt64(TaskID, "TASKID");
			values.AddInt32((int)Type, "INPUTTYPE");
			values.AddInt32((int)InputMechanism, "INPUTMECHANISM");
			values.AddByteArray(new StepAttributesBase().SaveToBytes(), "ATTRIBUTES");
			return Connection.Insert("MF_SCHEDULED_STEP", values);
		}

		[Fact]
		public void RunningAppsCreatePdfLineIsRefusedUnlicensed()
		{
			string database = Path.Combine(Path.GetTempPath(), "TelleRaDevicesTests-" + Guid.NewGuid().ToString("N") + ".db");
			try
			{
				using (DBConnection connection = new DBConnection(TelleRa.Database.DBType.SQLite, database, "", "", "", "admin", "secret"))
				using (Form parent = new Form())
				{
					// A deployed app: a text step printed on both pages of the print layout
					// "Invoice", a file step, and a function step whose line would make the PDF.
					MFScreenLayoutCollection layouts = new MFScreenLayoutCollection();
					// Adds one print layout named Invoice. AddPage gives it a second page, and the
					// loop below places a Customer step control on each of the two pages.
					layouts.Add(TelleRa.ScreenDesign.ScreenLayoutType.Print, null, new List<string>(), "Invoice", false);
					layouts[0].PortraitWidth = 816;
					layouts[0].PortraitHeight = 1056;
					layouts[0].AddPage();
					for (uint page = 0; page < 2; page++)
					{
						TelleRa.DotNet.Controls.ClientStep step = new TelleRa.DotNet.Controls.ClientStep();
						step.Name = "Customer";
						step.SetBounds(96, 96, 300, 24);
						layouts[0][page][0].ReplaceControls(new List<MFControl> { new MFControl(step) });
					}
					MFDBValues values = new MFDBValues();
					values.AddString("Order", "NAME", false);
					values.AddInt64(1, "LIBRARYTASKID");
					values.AddInt64(1, "LIBRARYTASKVERSION");
					values.AddByteArray(layouts.SaveToBytes(), "SCREENLAYOUT");
					long task = connection.Insert("MF_SCHEDULED_TASK", values);
					AddStep(connection, task, "Customer", TelleRa.AppRuntime.ResultType.String, TelleRa.AppRuntime.ResultInputMechanism.TextBox);
					AddStep(connection, task, "Document", TelleRa.AppRuntime.ResultType.File, TelleRa.AppRuntime.ResultInputMechanism.FileAttachment);
					long button = AddStep(connection, task, "Make PDF", TelleRa.AppRuntime.ResultType.Function, TelleRa.AppRuntime.ResultInputMechanism.FunctionButton);
					// The config names the Invoice layout, the Document step to receive the file,
					// and a file name that refers to the Customer step.
					CreatePdfConfig config = CreatePdfConfig.GetConfig(null);
					config.PrintLayoutName = "Invoice";
					config.StepName = "Document";
					config.FileName = "Invoice {S:Customer}";
					values = new MFDBValues();
					values.AddInt64(button, "STEPID");
					// The line is tied to the Make PDF step and is set to fire on
					// AfterStepValueChange.
					values.AddInt32((int)WorkflowEventType.AfterStepValueChange, "WORKFLOWTYPE");
					values.AddString("{9E5B9EBD-C268-475c-A84E-F7DA70650E60}", "FUNCTIONID", false);
					values.AddByteArray(config.SaveToBytes(), "PARAMETERS");
					values.AddInt32(0, "EVALUATIONORDER");
					connection.Insert("MF_SCHEDULED_WORKFLOW", values);

					WindowsDeviceHost host = new WindowsDeviceHost(connection.LicenseInfo, TelleRa.AppRuntime.SessionType.ThickClient, parent);
					using (Client client = new Client(connection, null, null, host))
					{
						// Unlicensed, the line is refused with the licence's message and makes nothing.
						string session = client.StartApp(new TaskInfo(connection, task, false));
						client.SetStepValue(session, "Customer", new ResultValue("Ann", TelleRa.AppRuntime.ResultType.String));
						client.FunctionStepPressed(session, "Make PDF");
						// The refused line leaves Document empty. The newest MF_LOG row must carry
						// the licence message.
						Assert.Null(client.GetStepEditValue(session, "Document"));
						Assert.Contains("Create PDF workflow cannot be used because you're not licensed for the Advanced Workflow Pack",
							(string)connection.ExecuteSingleValue("SELECT MESSAGE FROM MF_LOG ORDER BY ID DESC", null, true));

						// Behind the gate: the device host's PDF output, run directly.
						ResultBlobValue pdf = MFSerializer.Deserialize<ResultBlobValue>((byte[])host.CreateDevice("MF_WINDEVICE_OUTPUT_PDF", null).OutputSendData(PrintJob(false)));
						Assert.Equal("Layout.PDF", pdf.FullFileName);
					}
				}
			}
			finally
			{
				File.Delete(database);
			}
		}

		[Fact]
		public void RunningAppsSketchIsDrawnOnAgainAndFilledPhotoAndFileShown()
		{
			// The database path also names the folder that holds the fake opener, so finally can
			// delete both.
			string database = Path.Combine(Path.GetTempPath(), "TelleRaDevicesTests-" + Guid.NewGuid().ToString("N") + ".db");
			// The desktop's opener, first on the path: one that writes down the file it is handed.
			string opener = database + ".bin", path = Environment.GetEnvironmentVariable("PATH");
			Directory.CreateDirectory(opener);
			// The script writes its first argument to a .tmp file and then renames it to .txt. The
			// polling loop below therefore never reads a half-written file.
			File.WriteAllText(Path.Combine(opener, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.txt\"\n");
			// WaitForExit makes sure the script is executable before anything can run it.
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(opener, "xdg-open")).WaitForExit();
			// The folder goes first on PATH, so this xdg-open is found ahead of any other. finally
			// restores the old PATH.
			Environment.SetEnvironmentVariable("PATH", opener + ":" + path);
			try
			{
				using (DBConnection connection = new DBConnection(TelleRa.Database.DBType.SQLite, database, "", "", "", "admin", "secret"))
				{
					// An app with a sketch step, a photo step that starts with a picture and a file step
					// that starts with a file, deployed in a project.
					TelleRa.DotNet.Authoring.LibraryTask app = new TelleRa.DotNet.Authoring.LibraryTask(connection);
					app.Name = "Visit";
					TelleRa.DotNet.Authoring.LibraryStep step = app.LibrarySteps.Add();
					step.StepName = "Sketch";
					step.InputType = TelleRa.AppRuntime.ResultType.Drawing;
					step.InputMechanism = TelleRa.AppRuntime.ResultInputMechanism.SketchPad;
					step = app.LibrarySteps.Add();
					step.StepName = "Photo";
					step.InputType = TelleRa.AppRuntime.ResultType.Photo;
					step.InputMechanism = TelleRa.AppRuntime.ResultInputMechanism.Camera;
					// The photo step starts with a 40 by 30 bitmap.
					step.Attributes.DefaultValue = new ResultBlobValue(new Bitmap(40, 30), "Photo");
					step = app.LibrarySteps.Add();
					step.StepName = "Document";
					step.InputType = TelleRa.AppRuntime.ResultType.File;
					step.InputMechanism = TelleRa.AppRuntime.ResultInputMechanism.FileAttachment;
					// The file step starts with three bytes named Notes with extension dat.
					step.Attributes.DefaultValue = new ResultBlobValue("Notes", new byte[] { 0, 1, 2 }, "dat");
					app.Save();
					// This is where the run is expected to write the file step's copy. It is
					// deleted first so that a leftover copy cannot pass the byte check.
					string copy = Path.Combine(Path.GetTempPath(), "TMP_Notes.dat");
					File.Delete(copy);
					TelleRa.DotNet.Authoring.ScheduledProject project = new TelleRa.DotNet.Authoring.ScheduledProject(connection, TelleRa.Database.ScheduledProjectType.Deployment);
					project.Name = "Field";
					project.Save(false, true);
					// SaveToProject returns the deployed task ID that frmRunApp runs.
					long task = app.SaveToProject(project.ID, false);

					using (TelleRa.Client.frmRunApp form = new TelleRa.Client.frmRunApp(connection, task, "Visit"))
					{
						form.Show();
						// DoEvents lets the shown form create its step controls before they are
						// looked up by name.
						Application.DoEvents();
						TelleRa.DotNet.Controls.RunningAppHost host = (TelleRa.DotNet.Controls.RunningAppHost)form.Controls.Find("runningAppHost", true)[0];
						// The session ID is read from one of the step controls, here Sketch.
						string session = ((TelleRa.DotNet.Controls.ClientStep)form.Controls.Find("Sketch", true)[0]).SessionID;

						// Each sketch pad shown: its starting picture kept, OK with nothing drawn the first
						// time, then a stroke (at y 20, then 60) and OK; any other window shown is closed.
						List<Form> seen = new List<Form>(Application.OpenForms.Cast<Form>());
						List<Bitmap> seeds = new List<Bitmap>();
						Timer answer = new Timer();
						answer.Interval = 100;
						answer.Tick += delegate
						{
							foreach (Form open in Application.OpenForms)
							{
								if (!open.Visible || seen.Contains(open)) continue;
								seen.Add(open);
								frmSketchpadCapture pad = open as frmSketchpadCapture;
								if (pad == null)
								{
									open.Close();
									return;
								}
								// GetBitmap gives the picture the pad opened with.
								seeds.Add(pad.GetBitmap());
								Control panel = pad.Controls.Find("pnlSketch", true)[0];
								// seeds.Count is taken after adding. 1 gives y = −20, so nothing
								// is drawn. 2 gives 20 and 3 gives 60, so the second and third
								// pads each get a horizontal line from x 10 to 110.
								int y = seeds.Count * 40 - 60;
								if (y > 0)
								{
									Mouse(panel, "MouseDown", 10, y);
									Mouse(panel, "MouseMove", 60, y);
									Mouse(panel, "MouseMove", 110, y);
									Mouse(panel, "MouseUp", 110, y);
								}
								((Button)pad.Controls.Find("btnOK", true)[0]).PerformClick();
								return;
							}
						};
						answer.Start();
						int before = seen.Count;
						host.LinkClick(session, "Sketch");
						// OK on an empty pad leaves the step with no value.
						Assert.Null(host.GetStepEditValue(session, "Sketch"));
						host.LinkClick(session, "Sketch");
						host.LinkClick(session, "Sketch");
						host.LinkClick(session, "Photo");
						// The file is written to the temp folder and handed to the desktop's opener.
						host.LinkClick(session, "Document");
						answer.Dispose();

						// The first two pads open empty. The third opens with the line drawn at y
						// 20.
						Assert.Null(seeds[0]);
						Assert.Null(seeds[1]);
						Assert.NotNull(seeds[2]);
						// The photo click opens the fourth new window, the picture viewer, which
						// the timer closes. The file click opens no window, so the count grows by
						// four in all.
						Assert.IsType<TelleRa.DotNet.Controls.Dialogs.frmDisplayPicture>(seen[before + 3]);
						Assert.Equal(before + 4, seen.Count);
						// The opener runs as a separate process, so the test waits up to 50 × 100
						// ms for its output.
						for (int i = 0; i < 50 && !File.Exists(Path.Combine(opener, "xdg-open.txt")); i++)
							System.Threading.Thread.Sleep(100);
						// The opener must have been handed the temp copy, and that copy must hold
						// the default bytes.
						Assert.Equal(copy, File.ReadAllText(Path.Combine(opener, "xdg-open.txt")).Trim());
						Assert.Equal(new byte[] { 0, 1, 2 }, File.ReadAllBytes(copy));
						((Button)form.Controls.Find("btnSave", true)[0]).PerformClick();
					}
					// Saving the run stored a resultset. Its serialized DATA is read back here.
					Resultset results = MFSerializer.Deserialize<Resultset>(connection.ExecuteReader("SELECT DATA FROM MF_RESULTSET", null).GetAsRecords()[0].GetByteArray("DATA"));
					using (Bitmap drawing = ((ResultBlobValue)results.GetResultValue("Sketch").GetValueAsObject()).GetAsBitmap())
					{
						Assert.Equal(Color.Black.ToArgb(), drawing.GetPixel(60, 20).ToArgb());
						// Both lines must be in the saved drawing, checked at x 60, which lies
						// inside both strokes.
						Assert.Equal(Color.Black.ToArgb(), drawing.GetPixel(60, 60).ToArgb());
					}
					Assert.True(((ResultBlobValue)results.GetResultValue("Photo").GetValueAsObject()).IsPictureType);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(opener, true);
				File.Delete(database);
			}
		}

		[Fact]
		public void BarcodeMadeAndDecodedToTheSameText()
		{
			// ValidateOptions yields the option string that CreateBarcode takes. Decoding the
			// image must give back the same text and the CODE_128 format.
			string options = MFBarcodeMaker.ValidateOptions("Format=CODE_128;Margin=4");
			using (Bitmap image = MFBarcodeMaker.CreateBarcode("TelleRa-42", options, 3.0, 1.0, 96, 96))
			{
				ZXing.BarcodeReader reader = new ZXing.BarcodeReader();
				ZXing.Result result = reader.Decode(image);
				Assert.NotNull(result);
				Assert.Equal("TelleRa-42", result.Text);
				Assert.Equal(ZXing.BarcodeFormat.CODE_128, result.BarcodeFormat);
			}
		}

		[Fact]
		public void BadBarcodeOptionsRefused()
		{
			// An unknown format or a negative margin makes CreateBarcode throw.
			Assert.Throws<ArgumentException>(() => MFBarcodeMaker.CreateBarcode("1", "Format=NO_SUCH_CODE", 1, 1, 96, 96));
			Assert.Throws<ArgumentException>(() => MFBarcodeMaker.CreateBarcode("1", "Margin=-3", 1, 1, 96, 96));
			// ValidateOptions does not throw on the same options. It returns the full option list
			// with defaults, here QR_CODE and margin 0, and the unknown Colour key is absent.
			Assert.Equal("Format=QR_CODE;Margin=0;PureBarcode=False;ErrorCorrection=L2;Compaction=AUTO;Shape=FORCE_NONE",
				MFBarcodeMaker.ValidateOptions("Format=NO_SUCH_CODE;Margin=-3;Colour=red"));
		}
	}
}
