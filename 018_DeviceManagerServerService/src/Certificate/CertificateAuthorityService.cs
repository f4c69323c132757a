/*
 * Manages the stored certificate authority chains: it lists and looks them up through the
 * repository, creates new self-signed authorities through the generator service, imports them from
 * uploaded files and exports them in a chosen format. Import and export both get a format handler
 * from CertificateAuthorityFormatHandlerFactory. On import the handler is picked by probing the
 * file bytes, and on export by the requested format. A chain is identified throughout by the
 * thumbprint of its first certificate.
 */
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Service.Certificate.Generator;
using DeviceManagerServer.Service.Certificate.Handlers;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Service.Certificate;

public class CertificateAuthorityService : ICertificateAuthorityService
{
    private ICertificateAuthorityRepository certificateAuthorityRepository;
    private ICertificateAuthorityGeneratorService certificateAuthorityGeneratorService;

    public CertificateAuthorityService(ICertificateAuthorityRepository certificateAuthorityRepository, ICertificateAuthorityGeneratorService generatorService)
    {
        this.certificateAuthorityRepository = certificateAuthorityRepository;
        this.certificateAuthorityGeneratorService = generatorService;
    }

    public IEnumerable<CertificateAuthorityChain> GetAll()
    {
        return certificateAuthorityRepository.GetChains().Select((certificateChain) => new CertificateAuthorityChain(certificateChain));
    }

    public CertificateAuthorityChain? GetChain(CertificateThumbprint thumbprint)
    {
        // Scans every stored chain in turn, comparing the first certificate's thumbprint with the
        // requested value as an exact string match. The first matching chain wins, and no match
        // gives null.
        var certificates = certificateAuthorityRepository.GetChains().FirstOrDefault((certificateChain) => certificateChain[0].Thumbprint == thumbprint.Value);
        if (certificates is null)
        {
            return null;
        }

        return new CertificateAuthorityChain(certificates);
    }

    public CertificateAuthorityChain GenerateCertificateAuthority(CertificateAuthorityGenerationSpecification specification)
    {
        var certificateAuthority = certificateAuthorityGeneratorService.GenerateCertificateAuthority(specification);
        // The caller gets the chain as the generator produced it, not whatever AddChain returns.
        certificateAuthorityRepository.AddChain(certificateAuthority.Certificates);
        return certificateAuthority;
    }

    public CertificateAuthorityChain? AddFromFile(byte[] fileContent, string passPhrase)
    {
        // Format detection sits outside the try block, so an unrecognised file surfaces as the
        // factory's ArgumentException, not as a CertificateAuthorityCreateErrorException.
        var formatHandler = CertificateAuthorityFormatHandlerFactory.Create(fileContent);
        try
        {
            var certificateAuthorityChain = formatHandler.Import(fileContent, passPhrase);
            if (certificateAuthorityChain.Certificates.Count == 0)
            {
                throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.InvalidFileFormat);
            }

            // A private key is demanded only when a pass phrase was supplied; with an empty pass
            // phrase a certificate-only file is accepted.
            if (!string.IsNullOrEmpty(passPhrase) && !certificateAuthorityChain.ChainEndpoint.HasPrivateKey)
            {
                throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.HasNoPrivateKey);
            }

            // The endpoint must carry a basic constraints extension with the CA flag set; a
            // missing extension fails the same way as a flag of false.
            if (certificateAuthorityChain.ChainEndpoint.Extensions.OfType<X509BasicConstraintsExtension>().FirstOrDefault() is not { CertificateAuthority: true })
            {
                throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.InvalidCertificateAuthority);
            }

            var added = certificateAuthorityRepository.AddChain(certificateAuthorityChain.Certificates);

            // When AddChain returns null, no chain is built and the caller receives null.
            return added is not null ? new CertificateAuthorityChain(added) : null;
        }
        catch (CryptographicException exception)
        {
            // The library's message text is the only signal used to tell a bad password from a
            // malformed file; any other cryptographic failure is reported as InvalidFileFormat.
            if (exception.Message.Contains("password may be incorrect", StringComparison.OrdinalIgnoreCase))
            {
                throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.WrongPassword);
            }
            else
            {
                throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.InvalidFileFormat);
            }
        }
    }

    public string Export(CertificateAuthorityChain certificateChain, CertificateAuthorityFormat format, bool withPrivateKey)
    {
        var formatHandler = CertificateAuthorityFormatHandlerFactory.Create(format);
        return formatHandler.Export(certificateChain, withPrivateKey);
    }

    public bool Delete(CertificateThumbprint thumbprint)
    {
        // Any DeleteChain result of zero or more counts as success; only a negative result gives
        // false.
        return certificateAuthorityRepository.DeleteChain(thumbprint) >= 0;
    }
}
