/*
 * Builds the JSON body for uploading a CA certificate under a name. The constructor's identity
 * parameter is serialized as "alias", wrapped in "data" with the certificate.
 */
using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.Certificate.RequestResponse;

public class UploadCaRequest(UploadCaData data)
{
    [JsonPropertyName("data")]
    public UploadCaData Data { get; } = data;
}

public class UploadCaData(string identity, string certificate)
{
    [JsonPropertyName("alias")]
    public string Alias { get; } = identity;
    [JsonPropertyName("certificate")]
    public string Certificate { get; } = certificate;
}
