using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MELMEVEX_AppCoreResources.Api
{
    /// <summary>
    /// AES text cipher keyed by a pass phrase: the key is the phrase's SHA-256 hash (useHashing) or is
    /// derived from it with PBKDF2. The result is base64 of a random IV followed by the cipher text.
    /// </summary>
    public static class Encryption
    {
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("AppCoreResources.Api");

        public static string Encrypt(this string text, bool useHashing, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key(useHashing, key);
                aes.GenerateIV();
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(text);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Gives an empty string for a text that was not made by <see cref="Encrypt"/> with the same key.
        /// </summary>
        public static string Decrypt(this string cipherText, bool useHashing, string key)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipherText);
                using (Aes aes = Aes.Create())
                {
                    int ivLength = aes.BlockSize / 8;
                    if (data.Length <= ivLength) return string.Empty;
                    aes.Key = Key(useHashing, key);
                    aes.IV = ArrayPart(data, 0, ivLength);
                    byte[] cipher = ArrayPart(data, ivLength, data.Length - ivLength);
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                    }
                }
            }
            catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
            {
                return string.Empty;
            }
        }

        private static byte[] Key(bool useHashing, string key)
        {
            if (useHashing)
            {
                using (SHA256 sha = SHA256.Create())
                {
                    return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                }
            }
            using (var pbkdf2 = new Rfc2898DeriveBytes(key, Salt, 10000))
            {
                return pbkdf2.GetBytes(32);
            }
        }

        private static byte[] ArrayPart(byte[] data, int start, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, start, part, 0, length);
            return part;
        }
    }
}
