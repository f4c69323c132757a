// Stand-in for the maker's CA.Core library: IAesEncryptionService, written from its callers.
namespace CA.Core.Security.Cryptography
{
    public interface IAesEncryptionService
    {
        byte[] Encrypt(byte[] data, int offset, int count, EncryptionKey key);

        byte[] Decrypt(byte[] data, EncryptionKey key);
    }
}
