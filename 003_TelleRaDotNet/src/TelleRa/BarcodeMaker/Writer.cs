/*
 * Barcode writer contract over ZXing's BitMatrix: it encodes content in a given format at a given
 * width and height.
 */
using System.Collections.Generic;
using BitMatrix = ZXing.Common.BitMatrix;
using EncodeHintType = ZXing.EncodeHintType;

namespace TelleRa.BarcodeMaker
{
    public interface Writer
    {
        BitMatrix encode(string contents, BarcodeFormat format, int width, int height);

        /// <summary>
        /// This overload also takes ZXing encode hints keyed by EncodeHintType.
        /// </summary>
        BitMatrix encode(string contents, BarcodeFormat format, int width, int height, IDictionary<EncodeHintType, object> hints);
    }
}
