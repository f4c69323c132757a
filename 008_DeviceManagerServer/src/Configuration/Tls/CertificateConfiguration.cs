/*
 * Makes sure a self-signed TLS certificate for localhost is in the operating system's certificate
 * store, and binds Kestrel's HTTPS listener on loopback to it. UseCertificateConfiguration takes
 * the stored certificate with the latest expiry that matches the fixed subject name. If there is
 * none, or it expires within 30 days, it removes stale copies, creates a one-year certificate and
 * adds it to the store before configuring Kestrel. GetStore chooses the store by platform, so
 * every store operation throws on anything other than Linux or Windows.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;

namespace DeviceManagerServer.Configuration.Tls;

public static class CertificateConfiguration
{
    /// <summary>
    /// Certificates are created and looked up under this same name, so changing it would leave
    /// earlier certificates unfound and never cleaned up.
    /// </summary>
    private const string CertificateCommonName = "AdmPro.Server";

    // Windows Certificate Store constants
    private const StoreName WindowsStoreName = StoreName.My;

    private const StoreLocation WindowsStoreLocation = StoreLocation.LocalMachine;

    // Linux Certificate Store constants
    private const StoreName LinuxStoreName = StoreName.Root;

    // CurrentUser is writable without root privileges and supported by .NET Core on Linux
    private const StoreLocation LinuxStoreLocation = StoreLocation.CurrentUser;

    public static IWebHostBuilder UseCertificateConfiguration(this IWebHostBuilder hostBuilder, IConfigurationManager config)
    {
        var selfSignedCertificate = GetTrustedCertificate();

        // A certificate that expires in 20 days is replaced here; one that is valid for 40 more
        // days is reused. Times are compared in local time.
        if (selfSignedCertificate == null || selfSignedCertificate.NotAfter < DateTime.Now.AddDays(30))
        {
            // Only certificates that expired more than 30 days ago are removed, so a
            // soon-to-expire certificate stays next to the new one. The lookup picks the latest
            // NotAfter, so the new certificate wins on later starts.
            CleanOldCertificates();
            selfSignedCertificate = CreateSelfSignedCertificate();
            SaveCertificateToTrustedStore(selfSignedCertificate);
        }

        hostBuilder.ConfigureKestrel(serverOptions =>
        {
            // The port comes from Kestrel:HttpsPort and defaults to 52365. Binding to localhost
            // only matches the loopback and "localhost" entries in the certificate's subject
            // alternative names.
            serverOptions.ListenLocalhost(config.GetValue<int>("Kestrel:HttpsPort", 52365), listenOptions =>
            {
                listenOptions.UseHttps(selfSignedCertificate);
            });
        });

        return hostBuilder;
    }

    private static void CleanOldCertificates()
    {
        using X509Store store = GetStore();
        store.Open(OpenFlags.ReadWrite);

        var found = store.Certificates.Find(X509FindType.FindBySubjectName, CertificateCommonName, validOnly: false);

        // Example: a certificate that expired 31 days ago is removed, while one that expired 10
        // days ago stays.
        foreach (var existingCert in found.Where(existingCert => existingCert.NotAfter < DateTime.Now.AddDays(-30)))
        {
            store.Remove(existingCert);
        }

        store.Close();
    }

    private static X509Certificate2 CreateSelfSignedCertificate()
    {
#pragma warning disable CA5381
        // The certificate uses an ECDSA key on the P-256 curve and is signed with SHA-256.
        var ecdsa = ECDsa.Create(ECCurve.NamedCurves.nistP256);
#pragma warning restore CA5381

        var request = new CertificateRequest($"CN={CertificateCommonName}", ecdsa, HashAlgorithmName.SHA256);

        // These extensions limit the certificate to TLS server authentication (the serverAuth
        // extended key usage) and mark it as not being a certificate authority.
        request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DigitalSignature, false));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1"), }, false));
        request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));

        var sanBuilder = new SubjectAlternativeNameBuilder();
        sanBuilder.AddIpAddress(IPAddress.Loopback);
        sanBuilder.AddDnsName("localhost");
        request.CertificateExtensions.Add(sanBuilder.Build(false));

        // Exporting to PFX and loading it back with PersistKeySet and MachineKeySet turns the
        // private key into a persisted machine key, so the certificate added to the store still
        // has a usable key on later starts. The same password is used for the export and the load.
        var certificate = request.CreateSelfSigned(DateTimeOffset.Now, DateTimeOffset.Now.AddYears(1));
        var pfxData = certificate.Export(X509ContentType.Pfx, string.Empty);

#pragma warning disable CA5359 // Do Not Disable Certificate Validation
        var cert = X509CertificateLoader.LoadPkcs12(pfxData, string.Empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);
#pragma warning restore CA5359 // Do Not Disable Certificate Validation

        return cert;
    }

    /// <summary>
    /// Returns the matching certificate with the latest expiry date.
    /// </summary>
    private static X509Certificate2? GetTrustedCertificate()
    {
        using X509Store store = GetStore();
        store.Open(OpenFlags.ReadOnly);

        var certificateCollection = store.Certificates.Find(X509FindType.FindBySubjectName, CertificateCommonName, validOnly: false);

        store.Close();

        // The store is closed before the collection is used. This returns null when nothing
        // matches; otherwise it returns the match with the latest NotAfter.
        return certificateCollection.OrderByDescending(c => c.NotAfter).FirstOrDefault();
    }

    private static void SaveCertificateToTrustedStore(X509Certificate2 cert)
    {
        using X509Store store = GetStore();
        store.Open(OpenFlags.ReadWrite);

        store.Add(cert);

        store.Close();
        store.Dispose();
    }

    /// <summary>
    /// On Linux the current user's Root store is used, and on Windows the local machine's My store.
    /// </summary>
    private static X509Store GetStore()
    {
        if (OperatingSystem.IsLinux())
        {
            return new X509Store(LinuxStoreName, LinuxStoreLocation);
        }
        else if (OperatingSystem.IsWindows())
        {
            return new X509Store(WindowsStoreName, WindowsStoreLocation);
        }
        else
        {
            throw new PlatformNotSupportedException("Unsupported OS platform");
        }
    }
}
