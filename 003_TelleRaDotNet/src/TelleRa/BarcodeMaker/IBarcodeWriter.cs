/*
 * Encodes text to a bit matrix and writes either text or a matrix as a Bitmap.
 */
using System.Drawing;
using ZXing.Common;

using TelleRa.BarcodeMaker;

namespace TelleRa.BarcodeMaker
{
    public interface IBarcodeWriter
    {
            BitMatrix Encode(string contents);
            Bitmap Write(string contents);
            Bitmap Write(BitMatrix matrix);
    }
}
