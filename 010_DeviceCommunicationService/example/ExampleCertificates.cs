/*
 * Builds an RSA certificate authority held only in memory: the constructor makes a self-signed CA
 * certificate from a fresh key, and SignCsr and NewClientCertificate issue end certificates that
 * Issue signs with that same key. Every certificate goes through Issue, so all get the same
 * validity window, SHA-256 RSA signature and critical basic-constraints extension, and differ only
 * in subject, public key and the CA flag. ToPem turns the certificates and the client key into the
 * PEM text the device calls take.
 */
using System;
using System.IO;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace DeviceCommunicationExample
{
    /// <summary>
    /// The example's own certificate authority: it signs the device's CSR and makes a client
    /// certificate with its private key (PEM, PKCS#8).
    /// </summary>
    public class ExampleCertificates
    {
        /// <summary>
        /// One generator shared by key generation, serial numbers and signatures.
        /// </summary>
        private static readonly SecureRandom Random = new SecureRandom();
        /// <summary>
        /// The field initializer runs before the constructor body, so this key already exists when
        /// the constructor issues the CA certificate.
        /// </summary>
        private readonly AsymmetricCipherKeyPair caKey = NewKey();

        public ExampleCertificates(string caSubject)
        {
            // CaName must be set before Issue runs, because Issue reads it as the issuer of every
            // certificate, this one included.
            CaName = new X509Name(caSubject);
            // Subject and issuer are both CaName and the signer is caKey, so this certificate is
            // self-signed and flagged as a CA.
            Ca = Issue(CaName, caKey.Public, true);
        }

        public X509Name CaName { get; }
        public X509Certificate Ca { get; }
        public string CaPem => ToPem(Ca);

        /// <summary>Signs the CSR's public key and subject as an end certificate of this authority.</summary>
        public string SignCsr(string csrPem)
        {
            // PemReader yields the first PEM object in the text; anything other than a PKCS#10
            // request makes this cast throw.
            var csr = (Pkcs10CertificationRequest)new PemReader(new StringReader(csrPem)).ReadObject();
            var info = csr.GetCertificationRequestInfo();
            // The certificate takes the subject the CSR names, not one chosen here.
            return ToPem(Issue(info.Subject, csr.GetPublicKey(), false));
        }

        /// <summary>A new key and its certificate from this authority: (certificate PEM, private key PEM).</summary>
        public (string Certificate, string PrivateKey) NewClientCertificate(string subject)
        {
            var key = NewKey();
            var certificate = Issue(new X509Name(subject), key.Public, false);
            // The private key is written as PKCS#8 PEM with no password set on it.
            return (ToPem(certificate), ToPem(new Pkcs8Generator(key.Private).Generate()));
        }

        private X509Certificate Issue(X509Name subject, AsymmetricKeyParameter publicKey, bool isCa)
        {
            var generator = new X509V3CertificateGenerator();
            // A random 64-bit prime is positive and makes it unlikely that two certificates of
            // this authority share a serial.
            generator.SetSerialNumber(BigInteger.ProbablePrime(64, Random));
            generator.SetIssuerDN(CaName);
            generator.SetSubjectDN(subject);
            // Starting a day back lets a device whose clock lags this machine still accept the
            // certificate as valid.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(publicKey);
            generator.AddExtension(X509Extensions.BasicConstraints, true, new BasicConstraints(isCa));
            return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", caKey.Private, Random));
        }

        private static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, 2048));
            return generator.GenerateKeyPair();
        }

        private static string ToPem(object value)
        {
            var text = new StringWriter();
            var writer = new PemWriter(text);
            writer.WriteObject(value);
            writer.Writer.Flush();
            return text.ToString();
        }
    }
}
