/*
 * Reads and writes PEM text. Import loads every certificate section into the collection. When the
 * file opens with a key section, it pairs the first certificate with that key, decrypting it with
 * the pass phrase if the label says so, and re-imports the pair with persistent, exportable
 * machine key storage. Export writes an optional private key section followed by every certificate
 * in chain order.
 */
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Text;
using DeviceManagerServer.Domain.Certificate;

namespace DeviceManagerServer.Service.Certificate.Handlers;

public class PemCertificateAuthorityFormatHandler : ICertificateAuthorityFormatHandler
{
    public CertificateAuthorityChain Import(byte[] fileContent, string passPhrase)
    {
        X509Certificate2Collection collection = [];
        var certContents = Encoding.UTF8.GetString(fileContent);
        collection.ImportFromPem(certContents);
        // Only the first PEM section's label is inspected, so a key is attached only when the file
        // begins with a key section; a key placed after the certificates is left out.
        var fields = PemEncoding.Find(certContents);
        var sectionLabel = certContents[fields.Label];
        if (sectionLabel.Contains("KEY", StringComparison.OrdinalIgnoreCase))
        {
            X509Certificate2 certWithKey;
            if (sectionLabel.Contains("ENCRYPTED", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    // The whole text is passed as both certificate and key PEM, and the call reads
                    // both sections from it. Any decryption failure is reported as WrongPassword.
                    certWithKey = X509Certificate2.CreateFromEncryptedPem(certContents, certContents, passPhrase);
                }
                catch (CryptographicException)
                {
                    throw new CertificateAuthorityCreateErrorException(CertificateAuthorityErrorTag.WrongPassword);
                }
            }
            else
            {
                certWithKey = X509Certificate2.CreateFromPem(certContents, certContents);
            }

            // The copy gives the key persisted, exportable machine storage, and it replaces the
            // key-less first certificate that ImportFromPem loaded.
            certWithKey = certWithKey.CopyWithKeyStorageFlags(X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
            collection[0] = certWithKey;
        }

        return new CertificateAuthorityChain(collection);
    }

    public string Export(CertificateAuthorityChain certificateContainer, bool withPrivateKey)
    {
        var stringBuilder = new StringBuilder();
        // The key is written only when requested and present, and it always comes before the
        // certificates.
        if (withPrivateKey && certificateContainer.ChainEndpoint.HasPrivateKey)
        {
            stringBuilder.AppendLine(MakePrivateKeySection(certificateContainer.ChainEndpoint));
        }

        foreach (var certificate in certificateContainer.Certificates)
        {
            stringBuilder.AppendLine(certificate.ExportCertificatePem());
        }

        return stringBuilder.ToString();
    }

    public static bool CheckIfPemFormat(byte[] fileContent)
    {
        try
        {
            _ = PemEncoding.FindUtf8(fileContent);
            return true;
        }
        catch (ArgumentException)
        {
            return false;
        }
    }

    private static string MakePrivateKeySection(X509Certificate2 certificate)
    {
        // Tries RSA, then ECDSA, then DSA. RSA is written as PKCS#1, EC in its SEC1 form and DSA
        // as PKCS#8, and any other algorithm throws.
        if (certificate.GetRSAPrivateKey() is { } privateKey)
        {
            return privateKey.ExportRSAPrivateKeyPem();
        }

        if (certificate.GetECDsaPrivateKey() is { } ecKey)
        {
            return ecKey.ExportECPrivateKeyPem();
        }

        if (certificate.GetDSAPrivateKey() is { } dsaKey)
        {
            return dsaKey.ExportPkcs8PrivateKeyPem();
        }

        throw new CryptographicException("Unknown certificate algorithm");
    }
}
