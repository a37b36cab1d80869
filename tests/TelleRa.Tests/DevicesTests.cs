using System;
using System.Drawing;
using TelleRa.BarcodeMaker;
using Xunit;

namespace TelleRa.Tests
{
	public class DevicesTests
	{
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
