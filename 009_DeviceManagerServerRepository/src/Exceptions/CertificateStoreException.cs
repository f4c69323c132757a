/*
 * Exception with only a parameterless constructor, so it carries the default message.
 */
namespace DeviceManagerServer.Repository.Exceptions
{
    public class CertificateStoreException: Exception
    {
        public CertificateStoreException() { }
    }
}
