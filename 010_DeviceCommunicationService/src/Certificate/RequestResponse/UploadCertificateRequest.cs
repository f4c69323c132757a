/*
 * Builds the JSON body for the PATCH certificate upload. Only the certificate is sent, since the
 * alias is URL-encoded into the request path.
 */
using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.Certificate.RequestResponse;

public class UploadCertificateRequest(UploadCertificateData data)
{
    [JsonPropertyName("data")]
    public UploadCertificateData Data { get; } = data;
}

public class UploadCertificateData(string certificate)
{
    [JsonPropertyName("certificate")]
    public string Certificate { get; } = certificate;
}
