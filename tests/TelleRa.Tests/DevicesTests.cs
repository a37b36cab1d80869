using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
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
	public class DevicesTests
	{
		static void Mouse(Control Target, string Event, int X, int Y)
		{
			MethodInfo raise = typeof(Control).GetMethod("On" + Event, BindingFlags.Instance | BindingFlags.NonPublic);
			raise.Invoke(Target, new object[] { new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0) });
		}

		[Fact]
		public void SignatureDrawnByMouseSavedAsPictureValue()
		{
			using (Form parent = new Form())
			{
				parent.CreateControl();
				WinDeviceInputSignatureCapture device = new WinDeviceInputSignatureCapture(parent);

				// While the capture dialog is up: one stroke from (20,30) to (120,70), then OK.
				Timer signer = new Timer();
				signer.Interval = 100;
				signer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms)
					{
						if (!(open is frmSignatureCapture)) continue;
						signer.Stop();
						Control pad = open.Controls.Find("pnlSignature", true)[0];
						Mouse(pad, "MouseDown", 20, 30);
						Mouse(pad, "MouseMove", 70, 50);
						Mouse(pad, "MouseMove", 120, 70);
						Mouse(pad, "MouseUp", 120, 70);
						((Button)open.Controls.Find("btnOK", true)[0]).PerformClick();
						return;
					}
				};
				signer.Start();

				ResultValue value = null;
				Assert.True(device.InputGetData(ref value, TelleRa.AppRuntime.ResultType.DigitalSignature));

				ResultBlobValue picture = (ResultBlobValue)value.GetValueAsObject();
				Assert.True(picture.IsPictureType);
				using (Bitmap signature = picture.GetAsBitmap())
				{
					Assert.Equal(101, signature.Width);
					Assert.Equal(41, signature.Height);
					Assert.Equal(Color.Black.ToArgb(), signature.GetPixel(50, 20).ToArgb());
				}
			}
		}

		[Fact]
		public void DeviceListBuiltAndLicensedPluginRefused()
		{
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
				CompilerParameters options = new CompilerParameters(new string[] { typeof(TelleRa.AppRuntime.ResultType).Assembly.Location, typeof(WindowsDeviceHost).Assembly.Location },
					Path.Combine(folder, "Plugins", "MFTestDriver.dll"));
				CompilerResults built = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options,
					string.Format(device, "FreeDevice", "", "") + string.Format(device, "LicensedDevice", ", TelleRa.DotNet.Workflow.MFLicensedPluginInterface", "public string LicensedProductSKU { get { return \"TEST-DEVICE-SKU\"; } }"));
				Assert.False(built.Errors.HasErrors);

				TelleRa.DotNet.Utility.ChangeDocumentsPath(folder);
				using (DBConnection connection = new DBConnection(TelleRa.Database.DBType.SQLite, database, "", "", "", "admin", "secret"))
				using (Form parent = new Form())
				{
					WindowsDeviceHost host = new WindowsDeviceHost(connection.LicenseInfo, TelleRa.AppRuntime.SessionType.ThickClient, parent);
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
			CreatePdfConfig config = CreatePdfConfig.GetConfig(null);
			config.FileName = "Layout";
			config.KeepOpen = KeepOpen;
			PrintOutputInfo info = new PrintOutputInfo();
			Set(info, "Context", config.SaveToBytes());
			Set(info, "PageWidth", 8.5);
			Set(info, "PageHeight", 11.0);

			List<PrintOutputControl> page = new List<PrintOutputControl>();
			foreach (string value in new string[] { "Label", "12345" })
			{
				PrintOutputControl control = new PrintOutputControl();
				Set(control, "ControlType", value == "Label" ? TelleRa.ScreenDesign.ControlType.Shape : TelleRa.ScreenDesign.ControlType.Step);
				Set(control, "ShapeStyle", TelleRa.ScreenDesign.ShapeStyle.Label);
				Set(control, "StepStyle", TelleRa.ScreenDesign.StepStyle.Barcode);
				Set(control, "BarcodeOptions", "Format=CODE_128");
				Set(control, "StringPrintValue", value);
				Set(control, "Font", new Font(FontFamily.GenericSansSerif, 10));
				Set(control, "X", 1.0);
				Set(control, "Width", 3.0);
				control.Y = page.Count * 2 + 1.0;
				control.Height = 1.0;
				page.Add(control);
			}
			typeof(PrintOutputInfo).GetField("pages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(info, new List<List<PrintOutputControl>> { page });
			return info;
		}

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
			ResultBlobValue pdf = MFSerializer.Deserialize<ResultBlobValue>((byte[])writer.OutputSendData(PrintJob(false)));

			Assert.Equal("Layout.PDF", pdf.FullFileName);
			PdfSharp.Pdf.PdfDocument read = PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(pdf.GetData()), PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import);
			Assert.Equal(2, read.PageCount);
		}

		[Fact]
		public void BarcodeMadeAndDecodedToTheSameText()
		{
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
			Assert.Throws<ArgumentException>(() => MFBarcodeMaker.CreateBarcode("1", "Format=NO_SUCH_CODE", 1, 1, 96, 96));
			Assert.Throws<ArgumentException>(() => MFBarcodeMaker.CreateBarcode("1", "Margin=-3", 1, 1, 96, 96));
			Assert.Equal("Format=QR_CODE;Margin=0;PureBarcode=False;ErrorCorrection=L2;Compaction=AUTO;Shape=FORCE_NONE",
				MFBarcodeMaker.ValidateOptions("Format=NO_SUCH_CODE;Margin=-3;Colour=red"));
		}
	}
}
