/*
 * Builds a new self-signed certificate authority. The key type picks a handler from the
 * certificate factory, a validity window is computed around the current local time, and the single
 * resulting certificate is wrapped as a one-element chain.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Repository.Database;
using Microsoft.Extensions.Logging;

namespace DeviceManagerServer.Service.Certificate.Generator;

public class CertificateAuthorityGeneratorService : ICertificateAuthorityGeneratorService
{
    private ICertificateFactory certificateFactory;

    public CertificateAuthorityGeneratorService(ICertificateFactory certificateFactory)
    {
        this.certificateFactory = certificateFactory;
    }

    public CertificateAuthorityChain GenerateCertificateAuthority(CertificateAuthorityGenerationSpecification specification)
    {
        var certificateHandler = certificateFactory.GenerateCertificateHandler(specification.KeyType);
        var now = DateTime.Now;
        // Validity starts 25 hours in the past: created at 15:30, the certificate is valid from
        // 14:30 the previous day.
        var notBefore = DateTimeOffset.Now.AddHours(-25).LocalDateTime;
        var expiryDay = now.AddYears(10);
        // Expiry is ten years ahead at 10:00 local time on that calendar day, so a run at 15:30
        // ends at 10:00 on the same date ten years later.
        var notAfter = new DateTime(expiryDay.Year, expiryDay.Month, expiryDay.Day, 10, 0, 0, DateTimeKind.Local);
        var certificateAuthority = certificateHandler.CreateSelfSignedCa(specification.DistinguishedName, specification.Extensions, notBefore, notAfter);
        return new CertificateAuthorityChain(new X509Certificate2Collection() { certificateAuthority });
    }
}
