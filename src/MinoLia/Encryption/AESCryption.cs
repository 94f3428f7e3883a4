/*
 * Encrypts a UTF-8 string with AES and returns Base64. Key and IV strings of any length are hashed
 * to the byte sizes AES needs.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace MinoLia.Encryption
{
    /// <summary>
    /// AES による文字列の暗号化
    /// </summary>
    public static class AESCryption
    {
        /// <summary>鍵は SHA-256、IV は MD5 で長さを揃え、結果を Base64 で返す</summary>
        public static string Encrypt(string plain, string key, string iv)
        {
            using (Aes aes = Aes.Create())
            using (SHA256 sha = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            {
                // SHA-256 gives 32 bytes, which selects AES-256. MD5 gives 16 bytes, the AES block
                // size that the IV must match.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(iv));
                byte[] data = Encoding.UTF8.GetBytes(plain);
                using (ICryptoTransform enc = aes.CreateEncryptor())
                    return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
            }
        }
    }
}
