using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Repository.CertificateStore;

/// <summary>
/// Thin wrapper over the operating system certificate store so callers can be tested without
/// touching it.
/// </summary>
public interface IOsCertificateStore
{
    /// <summary>
    /// Get all certificates in the store
    /// </summary>
    /// <returns>X509Certificate2Collection</returns>
    X509Certificate2Collection GetCertificates();

    /// <summary>
    /// Add certificate to the store
    /// </summary>
    /// <param name="certificates"></param>
    void SetCertificates(X509Certificate2Collection certificates);

    /// <summary>
    /// Remove certificate from the store
    /// </summary>
    /// <param name="certificates"></param>
    void DeleteCertificates(X509Certificate2Collection certificates);
}
