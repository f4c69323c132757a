using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DeviceCommunication.DeviceInteraction;

namespace DeviceCommunication.Service.Certificate
{
    /// <summary>
    /// Interface for the CertificateSoapService
    /// </summary>
    public interface ICertificateSoapService
    {
        /// <summary>
        /// Method to set the Https status using SOAP
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="certificateIdentity">The certificate identity to use for HTTPS</param>
        /// <param name="ct">Called to cancel task</param>
        Task<CreateCertificateResponseInfo> SetHttpsStatusAsync(
            DeviceConnectInfo deviceConnectInfo,
            string certificateIdentity,
            CancellationToken ct);

        /// <summary>
        /// Task to set the Dot1X configuration using SOAP
        /// </summary>
        /// <param name="deviceConnectInfo">Device authentication</param>
        /// <param name="eapIdentity">The Identity to be used during EAP negotiations</param>
        /// <param name="caCertificateIdentities">Specification of the Device- / Authority (CA) certificates used by this Dot1X configuration.</param>
        /// <param name="clientCertificateIdentity">Specification of the device certificate used by this Dot1X configuration</param>
        /// <param name="ct">Called to cancel task</param>
        Task<UploadResponseInfo> SetDot1XConfigurationAsync(
            DeviceConnectInfo deviceConnectInfo,
            string eapIdentity,
            IReadOnlyList<string> caCertificateIdentities,
            string clientCertificateIdentity,
            CancellationToken ct);
    }
}
