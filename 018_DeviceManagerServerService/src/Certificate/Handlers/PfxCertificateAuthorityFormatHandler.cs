/*
 * Reads and writes PKCS#12 bundles. Import checks the MAC against the pass phrase when the file is
 * password-protected and loads every certificate with persistent, exportable machine key storage.
 * It then reorders them endpoint first: it finds the deepest certificate issued within the bundle
 * and builds an X509 chain from it that trusts only the bundle's own certificates. The endpoint
 * must carry a private key. Export bundles the chain, with or without keys, as Base64.
 */
using System.Linq;
using DeviceManagerServer.Domain.Certificate;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Service.Certificate.Handlers;

public class PfxCertificateAuthorityFormatHandler : ICertificateAuthorityFormatHandler
{
    public CertificateAuthorityChain Import(byte[] fileContent, string passPhrase)
    {
        var decodedInfo = Pkcs12Info.Decode(fileContent, out _, true);
        // Checking the MAC up front turns a bad pass phrase into WrongPassword before any
        // certificate is loaded; bundles without password integrity skip the check.
        if (decodedInfo.IntegrityMode == Pkcs12IntegrityMode.Password)
        {
            if (!decodedInfo.VerifyMac(passPhrase))
            {
                throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.WrongPassword);
            }
        }

        X509Certificate2Collection certificateChain = OrderChainByEndpointFirst(X509CertificateLoader.LoadPkcs12Collection(fileContent, passPhrase, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet));
        // After ordering, the first entry is the endpoint, and it alone must have a private key.
        if (!certificateChain.First().HasPrivateKey)
        {
            throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.HasNoPrivateKey);
        }

        return new CertificateAuthorityChain(certificateChain);
    }

    public string Export(CertificateAuthorityChain certificateContainer, bool withPrivateKey)
    {
        var collection = new X509Certificate2Collection();
        foreach (var certificate in certificateContainer.Certificates)
        {
            // Reloading from RawData gives a copy with no private key attached.
            collection.Add(withPrivateKey ? certificate : X509CertificateLoader.LoadCertificate(certificate.RawData));
        }

        // Exported with an empty password, and private keys present are included only when
        // withPrivateKey is set.
        var encodedDerBytes = collection.ExportPkcs12(Pkcs12ExportPbeParameters.Default, string.Empty);
        // The bundle is returned as one Base64 string without line breaks.
        var base64 = Convert.ToBase64String(encodedDerBytes, Base64FormattingOptions.None);
        return base64;
    }

    private static X509Certificate2Collection OrderChainByEndpointFirst(X509Certificate2Collection collection)
    {
        var probableEndpointCertificate = GetProbableEndpointCertificate(collection);
        var certificateChain = BuildCertificateChain(collection, probableEndpointCertificate);
        // This will also enforce order of endpoint, ..., root along the way
        X509Certificate2Collection orderedChain = [];
        // The file's own copy is taken: on Linux a chain element's certificate comes without its
        // private key.
        foreach (var element in certificateChain.ChainElements)
        {
            orderedChain.Add(collection.FirstOrDefault(c => c.Thumbprint == element.Certificate.Thumbprint) ?? element.Certificate);
        }

        return orderedChain;
    }

    private static X509Chain BuildCertificateChain(X509Certificate2Collection collection, X509Certificate2 probableEndpointCertificate)
    {
        // Revocation is not checked and only the bundle's certificates act as roots, so the chain
        // links up the bundle without consulting system stores; the Build result is not inspected.
        X509ChainPolicy chainPolicy = new()
        {
            RevocationMode = X509RevocationMode.NoCheck,
            TrustMode = X509ChainTrustMode.CustomRootTrust,
        };
        chainPolicy.CustomTrustStore.AddRange(collection);

        X509Chain certificateChain = new(true) { ChainPolicy = chainPolicy };
        certificateChain.Build(probableEndpointCertificate);
        return certificateChain;
    }

    private static X509Certificate2 GetProbableEndpointCertificate(X509Certificate2Collection collection)
    {
        // Walks from the first certificate down to one issued by the current subject until none
        // remains, excluding only the starting certificate's thumbprint. Example: the bundle
        // [root, intermediate, leaf] moves from root to intermediate to leaf, and the leaf, which
        // issued nothing, is returned.
        var endpoint = collection[0];
        var intermediateSubject = endpoint.Subject;
        var currentThumbprint = endpoint.Thumbprint;
        while (collection.Any((x) => x.Issuer == intermediateSubject && x.Thumbprint != currentThumbprint))
        {
            // We assume that any chain has not more than one common non-root certificate
            endpoint = collection.First((x) => x.Issuer == intermediateSubject && x.Thumbprint != currentThumbprint);
            intermediateSubject = endpoint.Subject;
        }
        return endpoint;
    }

    public static bool CheckIfPfxFormat(byte[] fileContents)
    {
        try
        {
            // Any CryptographicException while decoding means the bytes are not PKCS#12.
            _ = Pkcs12Info.Decode(fileContents, out _, true);
            return true;
        }
        catch (CryptographicException)
        {
            return false;
        }
    }
}
