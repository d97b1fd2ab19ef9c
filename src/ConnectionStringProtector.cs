/*
 * Turns a plain string into Base64 AES ciphertext and back. Key and IV are both derived from a
 * built-in passphrase and salt through PBKDF2 with SHA-256 and 100000 iterations. Encrypt and
 * Decrypt redo the same derivation on each call, so text encrypted by one can be read by the other
 * only while these constants stay unchanged. Blank input yields an empty string in both
 * directions.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace sytevik
{
    internal static class ConnectionStringProtector
    {
        private static readonly byte[] Salt =
            Encoding.UTF8.GetBytes("YOUR_SALT_HERE");

        private const string PassphrasePart1 = "YOUR_PASSPHRASE_PART_1";
        private const string PassphrasePart2 = "YOUR_PASSPHRASE_PART_2";
        private const string PassphrasePart3 = "YOUR_PASSPHRASE_PART_3";
        private const string PassphrasePart4 = "YOUR_PASSPHRASE_PART_4";

        private static string GetPassphrase()
        {
            return PassphrasePart1 + PassphrasePart2 + PassphrasePart3 + PassphrasePart4;
        }

        public static string Encrypt(string plainText)
        {
            if (string.IsNullOrWhiteSpace(plainText))
                return "";

            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes key =
                new Rfc2898DeriveBytes(GetPassphrase(), Salt, 100000, HashAlgorithmName.SHA256))
            using (MemoryStream ms = new MemoryStream())
            {
                // The first 32 bytes become the 256-bit key and the next 16 bytes the IV; Decrypt
                // must request them in this same order to get matching values.
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);

                using (CryptoStream cs = new CryptoStream(
                    ms,
                    aes.CreateEncryptor(),
                    CryptoStreamMode.Write))
                using (StreamWriter sw = new StreamWriter(cs, Encoding.UTF8))
                {
                    sw.Write(plainText);
                }

                // ms is read only after the CryptoStream block has been disposed, which writes the
                // final padded block; reading it earlier would lose the tail.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static string Decrypt(string? encryptedText)
        {
            if (string.IsNullOrWhiteSpace(encryptedText))
                return "";

            byte[] cipher = Convert.FromBase64String(encryptedText);

            using (Aes aes = Aes.Create())
            using (Rfc2898DeriveBytes key =
                new Rfc2898DeriveBytes(GetPassphrase(), Salt, 100000, HashAlgorithmName.SHA256))
            using (MemoryStream ms = new MemoryStream(cipher))
            {
                aes.Key = key.GetBytes(32);
                aes.IV = key.GetBytes(16);

                using (CryptoStream cs = new CryptoStream(
                    ms,
                    aes.CreateDecryptor(),
                    CryptoStreamMode.Read))
                using (StreamReader sr = new StreamReader(cs, Encoding.UTF8))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
