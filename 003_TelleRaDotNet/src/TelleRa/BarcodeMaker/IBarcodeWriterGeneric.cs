/*
 * Same encode-and-write shape as IBarcodeWriter, but the output type is a generic parameter.
 */
using ZXing.Common;

namespace TelleRa.BarcodeMaker
{
    public interface IBarcodeWriterGeneric<TOutput>
    {
            BitMatrix Encode(string contents);
            TOutput Write(string contents);
            TOutput Write(BitMatrix matrix);
    }
}
