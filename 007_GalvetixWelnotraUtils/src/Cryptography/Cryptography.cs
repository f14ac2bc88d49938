/*
 * Encrypt returns base64 of one buffer: salt (16 bytes), then nonce (12), then tag (16), then
 * ciphertext as long as the UTF-8 plaintext. Decrypt reads back at the same offsets and derives
 * the key again from the stored salt with PBKDF2-SHA256 over 10,000 iterations, giving a 32-byte
 * key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Galvetix.Welnotra.Utils.Cryptography
{
    /// <summary>
    /// Password-based AES-GCM: a key is derived from the password and a random salt, and the
    /// output carries salt, nonce and tag, so Decrypt with a wrong password throws a
    /// CryptographicException.
    /// </summary>
    public static class Cryptography
    {
        private const int SaltSize = 16;
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private const int Iterations = 10_000;

        public static string Encrypt(string plainText, string password)
        {
            var salt = RandomNumberGenerator.GetBytes(SaltSize);
            var nonce = RandomNumberGenerator.GetBytes(NonceSize);
            var plain = Encoding.UTF8.GetBytes(plainText);
            // Example: a 5-byte plaintext gives 16 + 12 + 16 + 5 = 49 bytes.
            var output = new byte[SaltSize + NonceSize + TagSize + plain.Length];

            using (var aes = new AesGcm(Key(password, salt), TagSize))
            {
                // The ciphertext goes at offset 44 and the tag at offset 28. Salt and nonce are
                // copied into the front afterwards.
                aes.Encrypt(nonce, plain, output.AsSpan(SaltSize + NonceSize + TagSize), output.AsSpan(SaltSize + NonceSize, TagSize));
            }

            salt.CopyTo(output, 0);
            nonce.CopyTo(output, SaltSize);
            return Convert.ToBase64String(output);
        }

        public static string Decrypt(string cipherText, string password)
        {
            var input = Convert.FromBase64String(cipherText);

            // Input shorter than 44 bytes gives a negative length here, so it throws before
            // decryption starts.
            var plain = new byte[input.Length - SaltSize - NonceSize - TagSize];
            using (var aes = new AesGcm(Key(password, input.AsSpan(0, SaltSize).ToArray()), TagSize))
            {
                aes.Decrypt(input.AsSpan(SaltSize, NonceSize), input.AsSpan(SaltSize + NonceSize + TagSize),
                    input.AsSpan(SaltSize + NonceSize, TagSize), plain);
            }

            return Encoding.UTF8.GetString(plain);
        }

        /// <summary>
        /// The same password and salt always give the same key, which is why storing the salt lets
        /// Decrypt undo Encrypt.
        /// </summary>
        private static byte[] Key(string password, byte[] salt)
            => Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
    }
}
