using DeviceManagerServer.Domain.Certificate;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Repository.Database;

public interface ICertificateAuthorityRepository
{
    /// <summary>
    /// Each collection in the result is one stored chain.
    /// </summary>
    IEnumerable<X509Certificate2Collection> GetChains();

    /// <summary>
    /// Add Certificate Chain to db
    /// </summary>
    /// <param name="chain"></param>
    /// <returns>Chain from db</returns>
    X509Certificate2Collection AddChain(X509Certificate2Collection chain);

    /// <summary>
    /// Chains are removed by certificate thumbprint; the count returned is the number of rows
    /// deleted.
    /// </summary>
    int DeleteChain(CertificateThumbprint thumbprint);
}
