/*
 * Internal two-value sign: Positive is zero, Negative is one.
 */
namespace TelleRa.BarcodeMaker
{
    internal enum Sign
    {
        Positive = 0,
        Negative = 1
    }
}
