using System;
using System.Security.Cryptography;
using System.Text;

namespace TelleRa.DotNet.BackwardCompatibility
{
    /// <summary>
    /// The older reversible text encryption, kept for values stored or passed in that form:
    /// Triple DES under a fixed key, written as base64.
    /// </summary>
    public static class OldMFEncryption
    {
        private static readonly byte[] key = DeriveKey("TelleRa.OldMFEncryption");

        public static string Encrypt(string Text)
        {
            return Transform(Text, key, true);
        }

        public static string Decrypt(string Text)
        {
            return Transform(Text, key, false);
        }

        internal static byte[] DeriveKey(string Seed)
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Seed, Encoding.UTF8.GetBytes(Seed.ToUpperInvariant()), 1000))
            {
                return derive.GetBytes(32);
            }
        }

        /// <summary>
        /// The first 24 bytes of Key are the cipher key and the last 8 the IV. Null and empty text
        /// pass through unchanged.
        /// </summary>
        internal static string Transform(string Text, byte[] Key, bool Encrypting)
        {
            if (Text == null || Text.Length == 0)
                return Text;
            byte[] cipherKey = new byte[24];
            byte[] iv = new byte[8];
            Array.Copy(Key, 0, cipherKey, 0, 24);
            Array.Copy(Key, 24, iv, 0, 8);
            using (TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider())
            {
                if (Encrypting)
                {
                    using (ICryptoTransform t = des.CreateEncryptor(cipherKey, iv))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(Text);
                        return Convert.ToBase64String(t.TransformFinalBlock(plain, 0, plain.Length));
                    }
                }
                using (ICryptoTransform t = des.CreateDecryptor(cipherKey, iv))
                {
                    byte[] cipher = Convert.FromBase64String(Text);
                    return Encoding.UTF8.GetString(t.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }
    }
}
