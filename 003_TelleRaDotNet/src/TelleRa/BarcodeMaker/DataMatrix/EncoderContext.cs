namespace TelleRa.BarcodeMaker.DataMatrix
{
    /// <summary>
    /// The state an Encoder works on. ZXing.Net keeps its own EncoderContext internal, so this one
    /// stands for it; MFBarcodeMaker encodes through the package's writers and does not use it.
    /// </summary>
    internal sealed class EncoderContext
    {
    }
}
