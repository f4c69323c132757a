/*
 * Reads, adds and removes certificates in the operating-system X509 store whose name and location
 * come from EnvironmentCertificateConfiguration. No store handle is shared between calls: every
 * method opens its own handle inside a using block, so it is closed when the method returns. Reads
 * open the store read-only, while adds and removes open it read-write.
 */
using DeviceManagerServer.Repository.Entity;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Repository.CertificateStore;

public class OsCertificateStore : IOsCertificateStore
{
    public X509Certificate2Collection GetCertificates()
    {
        using (X509Store store = new X509Store(EnvironmentCertificateConfiguration.StoreName, EnvironmentCertificateConfiguration.StoreLocation))
        {
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates;
        }
    }

    public void SetCertificates(X509Certificate2Collection certificates)
    {
        using (X509Store store = new X509Store(EnvironmentCertificateConfiguration.StoreName, EnvironmentCertificateConfiguration.StoreLocation))
        {
            store.Open(OpenFlags.ReadWrite);
            store.AddRange(certificates);
        }
    }

    public void DeleteCertificates(X509Certificate2Collection certificates)
    {
        using (X509Store store = new X509Store(EnvironmentCertificateConfiguration.StoreName, EnvironmentCertificateConfiguration.StoreLocation))
        {
            store.Open(OpenFlags.ReadWrite);
            store.RemoveRange(certificates);
        }
    }
}
