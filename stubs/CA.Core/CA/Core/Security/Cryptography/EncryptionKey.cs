// Stand-in for the maker's CA.Core library: EncryptionKey, written from its callers.
using System;
using System.Security.Cryptography;

namespace CA.Core.Security.Cryptography
{
    /// <summary>An AES key (16, 24 or 32 bytes).</summary>
    public class EncryptionKey
    {
        public EncryptionKey(byte[] key)
        {
            if (key == null || (key.Length != 16 && key.Length != 24 && key.Length != 32))
            {
                throw new ArgumentException("An AES key is 16, 24 or 32 bytes long.", nameof(key));
            }

            Key = (byte[])key.Clone();
        }

        public byte[] Key { get; }

        public static EncryptionKey Create()
        {
            using (var aes = Aes.Create())
            {
                aes.KeySize = 256;
                aes.GenerateKey();
                return new EncryptionKey(aes.Key);
            }
        }
    }
}
