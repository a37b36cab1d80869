/*
 * Internal contract for a Data Matrix encoding mode, with its mode number and an encode step over
 * EncoderContext.
 */
namespace TelleRa.BarcodeMaker.DataMatrix
{
    internal interface Encoder
    {
        int EncodingMode { get; }

        void encode(EncoderContext context);
    }
}
