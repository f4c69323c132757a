/*
 * Manages certificate authority chains that live in two places. The database holds one row per
 * registered chain, keyed by the thumbprint of the chain's first certificate. The operating system
 * certificate store holds the certificates themselves. Reads join the two: registered thumbprints
 * pick certificates out of the store, and a chain is built from each. Adds write the certificates
 * to the store and the row to the database. Deletes remove the row, then remove only those store
 * certificates that no remaining registered chain still uses. Each call opens its own short-lived
 * context from the factory.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.CertificateStore;
using DeviceManagerServer.Repository.Entity;
using DeviceManagerServer.Repository.Exceptions;
using Microsoft.EntityFrameworkCore;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Repository.Database;
/// <inheritdoc/>
public class CertificateAuthorityRepository(IDbContextFactory<AdmDbContext> dbContextFactory, IOsCertificateStore osCertificateStore) : ICertificateAuthorityRepository
{
    /// <inheritdoc />
    public IEnumerable<X509Certificate2Collection> GetChains()
    {
        using var adm = dbContextFactory.CreateDbContext();
        // The rows are materialized before projecting, so each CertificateThumbprint is built in
        // memory and compared through that type rather than as raw strings.
        var thumbprints = adm.CertificateAuthorities
            .ToList()
            .Select(c => new CertificateThumbprint(c.Thumbprint))
            .ToHashSet();

        var certificates = osCertificateStore.GetCertificates();

        return certificates
            .Where(c => thumbprints.Contains(new CertificateThumbprint(c.Thumbprint)))
            .Select(x => ExtractChain(certificates, x))
            .ToList();
    }

    /// <inheritdoc />
    public X509Certificate2Collection? AddChain(X509Certificate2Collection chain)
    {
        using var adm = dbContextFactory.CreateDbContext();
        // The chain's first certificate identifies it; an empty collection makes First throw.
        var thumbprint = chain.First().Thumbprint;

        // A thumbprint that is already registered makes the method return null, and nothing is
        // written to either the database or the store.
        if (adm.CertificateAuthorities.ToList().Select(c => new CertificateThumbprint(c.Thumbprint)).Contains(new CertificateThumbprint(thumbprint)))
        {
            return null;
        }

        var certificateAuthority = new CertificateAuthority
        {
            Thumbprint = thumbprint
        };

        adm.CertificateAuthorities.Add(certificateAuthority);

        var collection = EnsureExportableKeySet(chain);
        // The store is written before SaveChanges, so if the save throws, the certificates stay in
        // the store without a database row.
        osCertificateStore.SetCertificates(collection);
        adm.SaveChanges();

        // The store is read back so that the returned chain is made of the store's own instances;
        // if the first certificate cannot be found there, CertificateStoreException is thrown.
        var storeCertificates = osCertificateStore.GetCertificates();

        var current = storeCertificates.FirstOrDefault(c => c.Thumbprint == thumbprint) ?? throw new CertificateStoreException();

        return ExtractChain(storeCertificates, current);
    }

    /// <inheritdoc />
    public int DeleteChain(CertificateThumbprint thumbprint)
    {
        using var adm = dbContextFactory.CreateDbContext();

        // If no row matched, -1 is returned and the store is left untouched.
        if (adm.CertificateAuthorities.Where(c => c.Thumbprint == thumbprint.Value).ExecuteDelete() == 0)
        {
            return -1;
        }

        var certificates = osCertificateStore.GetCertificates();

        // This runs after the delete, so it gathers the chain thumbprints of the other registered
        // authorities only.
        var allAuthorities = adm.CertificateAuthorities
            .Select(c => new CertificateThumbprint(c.Thumbprint))
            .ToHashSet()
            .SelectMany(x => GetChainThumbprints(x, certificates))
            .ToHashSet();

        var chainThumbprints = GetChainThumbprints(thumbprint, certificates);

        // Shared certificates are kept. For example, if chains A (leafA, I, R) and B (leafB, I, R)
        // are registered, deleting A leaves only leafA here, and the method returns 1.
        chainThumbprints.ExceptWith(allAuthorities);

        var storeCertificates = GetStoreCertificates(chainThumbprints, certificates);

        if (storeCertificates.Count > 0)
        {
            osCertificateStore.DeleteCertificates(new X509Certificate2Collection(storeCertificates.ToArray()));
        }

        // The count can be 0 when every certificate is shared or the endpoint certificate is
        // missing from the store.
        return storeCertificates.Count;
    }

    private static HashSet<CertificateThumbprint> GetChainThumbprints(CertificateThumbprint chainEndpoint, X509Certificate2Collection storeCertificates)
    {
        var endpointCertificate = storeCertificates.FirstOrDefault(x => new CertificateThumbprint(x.Thumbprint) == chainEndpoint);
        if (endpointCertificate == null)
        {
            // A registered thumbprint with no certificate in the store contributes nothing to the
            // chain sets.
            return [];
        }

        var certificates = ExtractChain(storeCertificates, endpointCertificate);

        return certificates.Select(x => new CertificateThumbprint(x.Thumbprint)).ToHashSet();
    }

    private static X509Certificate2Collection GetStoreCertificates(IEnumerable<CertificateThumbprint> thumbprints, X509Certificate2Collection storeCertificates)
    {
        return new X509Certificate2Collection(storeCertificates.Where(c => thumbprints.Contains(new CertificateThumbprint(c.Thumbprint))).ToArray());
    }

    /// <summary>
    /// Ensures that each certificate in the collection has exportable private keys by
    /// exporting and re-importing the entire collection with the KeyStorageFlags set.
    /// </summary>
    /// <see cref="EnvironmentCertificateConfiguration.KeyStorageFlags"/>
    private static X509Certificate2Collection EnsureExportableKeySet(X509Certificate2Collection certificateChain)
    {
        // The random password only protects the PKCS#12 bytes between the export and the import
        // just below.
        var password = Guid.NewGuid().ToString();

        return X509CertificateLoader.LoadPkcs12Collection(
            certificateChain.ExportPkcs12(Pkcs12ExportPbeParameters.Default, password),
            password, EnvironmentCertificateConfiguration.KeyStorageFlags);
    }

    private static X509Certificate2Collection ExtractChain(X509Certificate2Collection storeCertificates, X509Certificate2 currentCertificate)
    {
        var chain = new X509Certificate2Collection();

        // Revocation is not checked, and trust rests on the supplied store certificates rather
        // than on the system roots.
        var policy = new X509ChainPolicy
        {
            RevocationMode = X509RevocationMode.NoCheck,
            TrustMode = X509ChainTrustMode.CustomRootTrust,
        };

        policy.CustomTrustStore.AddRange(storeCertificates);

        var x509Chain = new X509Chain(true)
        {
            ChainPolicy = policy
        };

        // The Build result is ignored, so ChainElements, ordered from this certificate toward the
        // root, are used even when validation fails.
        x509Chain.Build(currentCertificate);

        // The store's own copy is taken: on Linux a chain element's certificate comes without its
        // private key.
        foreach (var element in x509Chain.ChainElements)
        {
            chain.Add(storeCertificates.FirstOrDefault(c => c.Thumbprint == element.Certificate.Thumbprint) ?? element.Certificate);
        }

        return chain;
    }
}
