using TelleRa.DotNet.BackwardCompatibility;

namespace TelleRa.DotNet
{
    /// <summary>
    /// The second form of the older text encryption (task passwords): the same cipher as
    /// OldMFEncryption under its own key.
    /// </summary>
    public static class OldCrypto
    {
        private static readonly byte[] key = OldMFEncryption.DeriveKey("TelleRa.OldCrypto.2");

        public static string Encrypt2(string Text)
        {
            return OldMFEncryption.Transform(Text, key, true);
        }

        public static string Decrypt2(string Text)
        {
            return OldMFEncryption.Transform(Text, key, false);
        }
    }
}
