/*
 * Declares a certificate validation callback whose parameters match HttpClientHandler's server
 * certificate callback, returning whether to accept the connection.
 */
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;

namespace DeviceManagerServer.Service.Devices.Communication;

public interface IConnectValidationService
{
    bool ValidateCertificate(HttpRequestMessage httpRequestMessage, X509Certificate2 x509Certificate2,
        X509Chain x509Chain, System.Net.Security.SslPolicyErrors sslPolicyErrors);
}
