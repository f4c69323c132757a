using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;

namespace DeviceCommunication.Service.Certificate
{
    /// <summary>
    /// Interface for the CertificateService
    /// </summary>
    public interface ICertificateService
    {
        /// <summary>
        /// Method to create a new certificate
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="subjectName">A subject name in RFC4514 format, for example "CN=foo,O=bar"</param>
        /// <param name="identity">The identity is defined by the issuer (see chapter "Certificate Identity" in the API docs).</param>
        /// <param name="notBefore">Time when the certificate shall not be valid before.</param>
        /// <param name="notAfter">Time when the certificate shall not be valid after.</param>
        /// <param name="ct">Called to cancel task</param>
        Task<CreateCertificateResponseInfo> CreateCertificateAsync(
            DeviceConnectInfo deviceConnectInfo,
            string subjectName,
            string identity,
            DateTimeOffset notBefore,
            DateTimeOffset notAfter,
            CancellationToken ct);

        /// <summary>
        /// Task to create a csr. This method is typically used together with CreateCertificateAsync
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="identity">The identity is defined by the issuer (see chapter "Certificate Identity" in the API docs).</param>
        /// <param name="subjectName">A subject name in RFC4514 format, for example "CN=foo,O=bar"</param>
        /// <param name="ct">Called to cancel task</param>
        Task<CreateCsrResponseInfo> GetCsrAsync(
            DeviceConnectInfo deviceConnectInfo,
            string identity,
            string subjectName,
            CancellationToken ct);

        /// <summary>
        /// Task to upload a certificate. This method is typically used together with GetCsrAsync
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="encodedCertificate">Base64 encoded certificate, DER-encoded and PEM wrapped.</param>
        /// <param name="identity">The identity is defined by the issuer (see chapter "Certificate Identity" in the API docs).</param>
        /// <param name="ct">Called to cancel task</param>
        Task<UploadResponseInfo> UploadCertificateAsync(
            DeviceConnectInfo deviceConnectInfo,
            string encodedCertificate,
            string identity,
            CancellationToken ct);

        /// <summary>
        /// Task to upload a certificate authority certificate.
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="encodedCa">Base64 encoded certificate authority certificate, DER-encoded and PEM wrapped.</param>
        /// <param name="identity">The certificate identity is defined by the issuer (see chapter "Certificate Identity" in the API docs).</param>
        /// <param name="ct">Called to cancel task</param>
        Task<UploadResponseInfo> UploadCaAsync(
            DeviceConnectInfo deviceConnectInfo,
            string encodedCa,
            string identity,
            CancellationToken ct);

        /// <summary>
        /// Task to upload a certificate with a corresponding private key. These keys will be
        /// stored in Suites keystore.
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="encodedCertificate">Base64 encoded certificate, DER-encoded and PEM wrapped.</param>
        /// <param name="identity">The identity is defined by the issuer (see chapter "Certificate Identity" in the API docs).</param>
        /// <param name="encodedPrivateKey">Base64 encoded private key in PKCS#8 PEM format.</param>
        /// <param name="ct">Called to cancel task</param>
        Task<UploadResponseInfo> UploadCertificateWithPrivateKeyAsync(
            DeviceConnectInfo deviceConnectInfo,
            string encodedCertificate,
            string identity,
            string encodedPrivateKey,
            CancellationToken ct);

        /// <summary>
        /// Method to collect the CA identities
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="ct">Called to cancel task</param>
        /// <returns>CaIdentityResponseInfo</returns>
        Task<CaIdentityResponseInfo> GetCaIdentitiesAsync(DeviceConnectInfo deviceConnectInfo, CancellationToken ct);
        
        /// <summary>
        /// Task to set the Dot1X configuration
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="caCertificateIdentities">The UID of CA certificates used by this Dot1X configuration.</param>
        /// <param name="ct">Called to cancel task</param>
        Task<UploadResponseInfo> SetDot1XTrustedCaCertificatesAsync(
            DeviceConnectInfo deviceConnectInfo,
            IReadOnlyList<string> caCertificateIdentities,
            CancellationToken ct);
    }
}
