/*
 * Internal message ids, numbered from zero in declaration order.
 */
namespace PdfSharp
{
    internal enum PSMsgID
    {
         SampleMessage1,
         SampleMessage2,
         NameMustStartWithSlash,
         UserOrOwnerPasswordRequired,
         UnexpectedToken,
         UnknownEncryption,
    };
}
