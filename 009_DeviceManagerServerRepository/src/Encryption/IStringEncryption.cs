/*
 * Declares paired string encryption and decryption, each mapping one string to another.
 */
namespace DeviceManagerServer.Repository.Encryption;

public interface IStringEncryption
{
    string Encrypt(string plainText);
    string Decrypt(string encrypted);
}
