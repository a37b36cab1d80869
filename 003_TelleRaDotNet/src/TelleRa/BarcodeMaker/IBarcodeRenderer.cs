/*
 * Generic contract that turns an encoded bit matrix, its format and content into TOutput,
 * optionally with encoding options.
 */
using TelleRa.BarcodeMaker;
using ZXing.Common;

namespace TelleRa.BarcodeMaker
{
    public interface IBarcodeRenderer<TOutput>
    {
            TOutput Render(BitMatrix matrix, BarcodeFormat format, string content);
            TOutput Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options);
    }
}
