// Stand-in for a network camera: makes, reads and matches the certificates and keys it is given.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DeviceStandIn;

public static class Certificates
{
    public static (X509Certificate2 Certificate, RSA Key) CreateSelfSigned(string subject, DateTimeOffset notBefore, DateTimeOffset notAfter)
    {
        var key = RSA.Create(2048);
        var request = new CertificateRequest(Subject(subject), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
        using var cert = request.CreateSelfSigned(notBefore, notAfter);
        return (X509CertificateLoader.LoadCertificate(cert.RawData), key);
    }

    public static string CsrPem(RSA key, string subject) =>
        new CertificateRequest(Subject(subject), key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSigningRequestPem();

    /// <summary>"CN=x, O=y" as it stands; a bare name becomes the common name.</summary>
    public static X500DistinguishedName Subject(string subject)
    {
        if (subject.Contains('='))
        {
            try { return new X500DistinguishedName(subject); }
            catch (CryptographicException) { }
        }
        return new X500DistinguishedName("CN=" + subject.Replace(",", "\\,"));
    }

    /// <summary>A certificate as PEM or base64 DER; null when it is neither.</summary>
    public static X509Certificate2? Load(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        try
        {
            return text.Contains("-----BEGIN", StringComparison.Ordinal)
                ? X509Certificate2.CreateFromPem(text)
                : X509CertificateLoader.LoadCertificate(Convert.FromBase64String(text.Trim()));
        }
        catch (Exception e) when (e is CryptographicException or FormatException or ArgumentException)
        {
            return null;
        }
    }

    /// <summary>An RSA private key as PEM or base64 PKCS#8/PKCS#1 DER; null when it is none.</summary>
    public static RSA? LoadKey(string? text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var rsa = RSA.Create();
        try
        {
            if (text.Contains("-----BEGIN", StringComparison.Ordinal)) rsa.ImportFromPem(text);
            else
            {
                var der = Convert.FromBase64String(text.Trim());
                try { rsa.ImportPkcs8PrivateKey(der, out _); }
                catch (CryptographicException) { rsa.ImportRSAPrivateKey(der, out _); }
            }
            return rsa;
        }
        catch (Exception e) when (e is CryptographicException or FormatException or ArgumentException)
        {
            rsa.Dispose();
            return null;
        }
    }

    public static bool Matches(X509Certificate2 cert, RSA key) =>
        cert.GetRSAPublicKey()?.ExportSubjectPublicKeyInfo().AsSpan().SequenceEqual(key.ExportSubjectPublicKeyInfo()) == true;
}
