/*
 * Declares certificate and TLS operations against a device, each taking ConnectInfo and a
 * CancellationToken. Certificates are addressed by an identity string shared across the upload,
 * create, activate and delete calls. Creation returns the new certificate as X509Certificate2,
 * while the active TLS certificate comes back as a string.
 */
using System.Security.Cryptography.X509Certificates;
using DeviceManagerServer.Domain.Certificate;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Certificate;

public interface ICertificateOnvifClient
{
    Task ActivateTlsAsync(ConnectInfo connectInfo, string certificateIdentity, CancellationToken ct);
    Task<String> GetActiveTlsCertificateAsync(ConnectInfo connectInfo, CancellationToken ct);
    Task UploadCaCertificatesAsync(ConnectInfo connectInfo, string identity, CertificateAuthorityChain certificates, CancellationToken ct);
    Task UploadCertificateWithPrivateKeyAsync(ConnectInfo connectInfo, string identity, string certificate, string privateKey, CancellationToken ct);
    Task<X509Certificate2> CreateSelfSignedCertificateAsync(ConnectInfo connectInfo, string identity, string commonName, string notBefore, string notAfter, CancellationToken ct);
    Task DeleteCertificateAsync(ConnectInfo connectInfo, string identity, CancellationToken ct);
}
