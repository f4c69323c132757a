// Stand-in for the maker's CA.Core library: AesEncryptionService, handing on to System.Security.Cryptography.Aes.
using System;
using System.Security.Cryptography;

namespace CA.Core.Security.Cryptography
{
    /// <summary>AES-CBC with PKCS7 padding; each result is a fresh 16-byte IV followed by the cipher text.</summary>
    public class AesEncryptionService : IAesEncryptionService
    {
        private const int IvLength = 16;

        public byte[] Encrypt(byte[] data, int offset, int count, EncryptionKey key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key.Key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var cipher = encryptor.TransformFinalBlock(data, offset, count);
                    var result = new byte[IvLength + cipher.Length];
                    Array.Copy(aes.IV, result, IvLength);
                    Array.Copy(cipher, 0, result, IvLength, cipher.Length);
                    return result;
                }
            }
        }

        public byte[] Decrypt(byte[] data, EncryptionKey key)
        {
            if (data == null || data.Length < 2 * IvLength || data.Length % IvLength != 0)
            {
                throw new CryptographicException("Encrypted data has an invalid length.");
            }

            using (var aes = Aes.Create())
            {
                aes.Key = key.Key;
                var iv = new byte[IvLength];
                Array.Copy(data, iv, IvLength);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, IvLength, data.Length - IvLength);
                }
            }
        }
    }
}
