/*
 * Builds X.509 certificates in two ways: a self-signed certificate authority with a freshly
 * generated key, and an end-entity certificate signed by such a CA. The abstract base holds all
 * extension and signing logic, while key-type subclasses only create the CertificateRequest. For
 * signing, the request takes the public key from an existing unsigned certificate and a new
 * subject name. It then gets end-entity constraints, a purpose OID, key usage, a subject key
 * identifier and alternative names, and is signed with the CA's private key. Validity is copied
 * from the unsigned certificate, and the serial number is random.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Generator;

public interface ICertificateHandler
{
    X509Certificate2 CreateSelfSignedCa(X500DistinguishedName distinguishedName,
        ICollection<X509Extension> certExtensions, DateTime notBefore, DateTime notAfter);

    X509Certificate2 SignTlsCertificate(X509Certificate2 ca, X509Certificate2 unsignedCertificate,
        X500DistinguishedName distinguishedName, SubjectAlternateName subjectAlternateName);

    X509Certificate2 SignDot1XCertificate(X509Certificate2 ca, X509Certificate2 unsignedCertificate,
        X500DistinguishedName distinguishedName, SubjectAlternateName subjectAlternateName);
}

/// <summary>
/// Template base: the public methods fix which extensions are added and how signing happens, and
/// subclasses choose the key algorithm through the two abstract request factories.
/// </summary>
public abstract class CertificateHandler : ICertificateHandler
{
    // NOTE rfc5280 section 4.2.2.1 state that both id-kp-serverAuth and id-kp-clientAuth should always be present.
    //      rfc7030 section-3.2.1 also state that these are needed if EST services should be a trusted source
    // NOTE ... https://docs.microsoft.com/en-us/previous-versions/windows/desktop/seccrypto/certificate-extensions
    private const string ServerOid = "1.3.6.1.5.5.7.3.1"; // "id-kp-serverAuth",
    /// <summary>
    /// ServerOid is used only by SignTlsCertificate and ClientOid only by SignDot1XCertificate, so
    /// each signed certificate carries exactly one of the two purposes.
    /// </summary>
    private const string ClientOid = "1.3.6.1.5.5.7.3.2"; // "id-kp-clientAuth",

    /// <summary>
    /// Implementations key the request with the unsigned certificate's public key, so the signed
    /// result certifies that existing key under the given distinguished name.
    /// </summary>
    protected abstract CertificateRequest GetCertificateRequest(X500DistinguishedName distinguishedName,
        X509Certificate2 unsignedCertificate);

    /// <summary>
    /// Implementations generate a new key pair for the request; CreateSelfSigned needs the
    /// request's private key to sign the CA.
    /// </summary>
    protected abstract CertificateRequest GetCertificateAuthorityRequest(X500DistinguishedName distinguishedName);

    public X509Certificate2 CreateSelfSignedCa(X500DistinguishedName distinguishedName,
        ICollection<X509Extension> certExtensions, DateTime notBefore, DateTime notAfter)
    {
        var certificateRequest = GetCertificateAuthorityRequest(distinguishedName);

        // Marks the certificate as a CA with no path length limit, as a critical extension.
        certificateRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(
            certificateAuthority: true,
            hasPathLengthConstraint: false,
            pathLengthConstraint: 0,
            critical: true));

        certificateRequest.CertificateExtensions.Add(
            new X509SubjectKeyIdentifierExtension(certificateRequest.PublicKey, critical: false));

        // Caller-supplied extensions are appended as given after the two fixed ones, with no check
        // for duplicates.
        foreach (var certExtension in certExtensions)
        {
            certificateRequest.CertificateExtensions.Add(certExtension);
        }

        // Issuer and subject are the same name, and the returned certificate has the generated
        // private key attached, which is what later signing calls need through HasPrivateKey.
        return certificateRequest.CreateSelfSigned(notBefore, notAfter);
    }

    public X509Certificate2 SignTlsCertificate(X509Certificate2 ca, X509Certificate2 unsignedCertificate,
        X500DistinguishedName distinguishedName, SubjectAlternateName subjectAlternateName)
    {
        // Checked first, because signing needs the CA's private key and GetSignatureGenerator
        // would otherwise fail later.
        if (!ca.HasPrivateKey)
        {
            throw new ArgumentException("CA has no associated private key");
        }

        var certificateRequest = GetCertificateRequest(distinguishedName, unsignedCertificate);

        // Marks the signed certificate as not a CA.
        certificateRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(
            certificateAuthority: false,
            hasPathLengthConstraint: false,
            pathLengthConstraint: 0,
            critical: false));

        // Only server authentication is set as the extended key usage for TLS certificates.
        var ekuExtension = new X509EnhancedKeyUsageExtension(new OidCollection() { new(ServerOid) }, critical: false);
        certificateRequest.CertificateExtensions.Add(ekuExtension);

        certificateRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DataEncipherment |
                                                                               X509KeyUsageFlags.DigitalSignature,
            critical: false));

        // The subject key identifier is computed from the public key in the request.
        certificateRequest.CertificateExtensions.Add(
            new X509SubjectKeyIdentifierExtension(certificateRequest.PublicKey, critical: false));

        certificateRequest.CertificateExtensions.Add(GenerateAlternateNameExtension(subjectAlternateName));

        // The signer is chosen from the CA's key type, not from the key being certified.
        var generator = GetSignatureGenerator(ca);

        // The issuer name is the CA's subject and the validity window is copied unchanged from the
        // unsigned certificate. For example, an unsigned certificate valid for one year produces a
        // signed certificate valid over the same dates. The serial is 15 fresh random bytes.
        return certificateRequest.Create(ca.SubjectName, generator, unsignedCertificate.NotBefore,
            unsignedCertificate.NotAfter, GetRandomByteCode());
    }

    /// <summary>
    /// Same steps as SignTlsCertificate except that the extended key usage is client authentication
    /// and the alternative names are added before the subject key identifier.
    /// </summary>
    public X509Certificate2 SignDot1XCertificate(X509Certificate2 ca, X509Certificate2 unsignedCertificate,
        X500DistinguishedName distinguishedName, SubjectAlternateName subjectAlternateName)
    {
        if (!ca.HasPrivateKey)
        {
            throw new ArgumentException("CA has no associated private key");
        }

        var certificateRequest = GetCertificateRequest(distinguishedName, unsignedCertificate);

        certificateRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(
            certificateAuthority: false,
            hasPathLengthConstraint: false,
            pathLengthConstraint: 0,
            critical: false));

        var ekuExtension = new X509EnhancedKeyUsageExtension(new OidCollection() { new(ClientOid) }, critical: false);
        certificateRequest.CertificateExtensions.Add(ekuExtension);

        certificateRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DataEncipherment |
                                                                               X509KeyUsageFlags.DigitalSignature,
            critical: false));

        certificateRequest.CertificateExtensions.Add(GenerateAlternateNameExtension(subjectAlternateName));

        certificateRequest.CertificateExtensions.Add(
            new X509SubjectKeyIdentifierExtension(certificateRequest.PublicKey, critical: false));

        var generator = GetSignatureGenerator(ca);

        return certificateRequest.Create(ca.SubjectName, generator, unsignedCertificate.NotBefore,
            unsignedCertificate.NotAfter, GetRandomByteCode());
    }

    /// <summary>
    /// Prefers an ECDSA private key and falls back to RSA with PKCS#1 padding; a CA with neither
    /// throws InvalidOperationException. For example, an RSA CA signing an ECDSA device key yields
    /// an RSA signer, because only the CA key matters here.
    /// </summary>
    private static X509SignatureGenerator GetSignatureGenerator(X509Certificate2 caCert)
    {
        var caKeyEcdsa = caCert.GetECDsaPrivateKey();
        if (caKeyEcdsa is not null)
        {
            return X509SignatureGenerator.CreateForECDsa(caKeyEcdsa);
        }

        var caKeyRsa = caCert.GetRSAPrivateKey() ?? throw new InvalidOperationException();
        return X509SignatureGenerator.CreateForRSA(caKeyRsa, RSASignaturePadding.Pkcs1);
    }

    /// <summary>
    /// Adds each alternative name only when that field is set: strings must be non-empty and Uri
    /// and Ip non-null. Build is called even if nothing was added, so an extension with no names is
    /// still returned.
    /// </summary>
    private static X509Extension GenerateAlternateNameExtension(SubjectAlternateName alternateName)
    {
        var sanBuilder = new SubjectAlternativeNameBuilder();
        if (!string.IsNullOrEmpty(alternateName.UserPrincipal))
        {
            sanBuilder.AddUserPrincipalName(alternateName.UserPrincipal);
        }

        if (alternateName.Uri != null)
        {
            sanBuilder.AddUri(alternateName.Uri);
        }

        if (!string.IsNullOrEmpty(alternateName.Dns))
        {
            sanBuilder.AddDnsName(alternateName.Dns);
        }

        if (!string.IsNullOrEmpty(alternateName.Email))
        {
            sanBuilder.AddEmailAddress(alternateName.Email);
        }

        if (alternateName.Ip != null)
        {
            sanBuilder.AddIpAddress(alternateName.Ip);
        }

        return sanBuilder.Build();
    }

    /// <summary>
    /// Fills 15 bytes from the cryptographic random generator for use as the certificate serial
    /// number; each call produces a new value.
    /// </summary>
    private static byte[] GetRandomByteCode()
    {
        var noBits = new byte[15];
        RandomNumberGenerator.Fill(noBits);

        return noBits;
    }
}
