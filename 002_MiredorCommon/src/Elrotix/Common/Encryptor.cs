/*
 * Turns text into Base64 AES-CBC ciphertext and back, using a key fixed for the process: the
 * 32-byte SHA-256 hash of a constant string, so AES-256. Both methods use the same key and IV,
 * which makes MyDecryption reverse MyEncryption.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Elrotix.Common
{
    /// <summary>
    /// 本地保存密码用的加密
    /// </summary>
    public static class Encryptor
    {
        private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Elrotix.Common.Encryptor"));

        /// <summary>
        /// AES 加密，返回 Base64
        /// </summary>
        public static string MyEncryption(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = new byte[16];
                // Null is encrypted as the empty string. With the default PKCS7 padding that gives
                // one 16-byte block, 24 Base64 characters, while a 20-byte input pads to 32 bytes.
                byte[] data = Encoding.UTF8.GetBytes(text ?? string.Empty);
                return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
            }
        }

        /// <summary>
        /// AES 解密：MyEncryption 的逆运算，返回原文
        /// </summary>
        public static string MyDecryption(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.IV = new byte[16];
                // Null or input that is not valid Base64 throws here instead of returning text.
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.DecryptCbc(data, aes.IV));
            }
        }
    }
}
