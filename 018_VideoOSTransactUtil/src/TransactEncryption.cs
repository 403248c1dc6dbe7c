/*
 * DES encryption as the data layer uses it for the connection string kept in the registry.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace VideoOS.Transact.Util
{
    /// <summary>
    /// Encrypts and decrypts data with DES (CBC mode, PKCS7 padding).
    /// </summary>
    public static class TransactEncryption
    {
        /// <summary>
        /// Encrypts data with an 8-byte key and an 8-byte initialisation vector.
        /// </summary>
        public static byte[] DesEncrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                return Transform(data, des.CreateEncryptor(key, iv));
        }

        /// <summary>
        /// Decrypts data that DesEncrypt made with the same key and initialisation vector.
        /// </summary>
        public static byte[] DesDecrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
                return Transform(data, des.CreateDecryptor(key, iv));
        }

        private static byte[] Transform(byte[] data, ICryptoTransform transform)
        {
            using (transform)
            using (MemoryStream stream = new MemoryStream())
            {
                using (CryptoStream crypto = new CryptoStream(stream, transform, CryptoStreamMode.Write))
                    crypto.Write(data, 0, data.Length);
                return stream.ToArray();
            }
        }
    }
}
