/*
 * Builds the JSON body that uploads a certificate with its private key under an alias in one POST,
 * as {"data":{"alias","certificate","private_key"}}. Both strings are sent exactly as the caller
 * encoded them.
 */
using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.Certificate.RequestResponse;

public class UploadCertificateWithPrivateKeyRequest(UploadCertificateWithPrivateKeyData data)
{
    [JsonPropertyName("data")]
    public UploadCertificateWithPrivateKeyData Data { get; } = data;
}

public class UploadCertificateWithPrivateKeyData
    (string alias, string certificate, string privateKey)
{
    [JsonPropertyName("alias")]
    public string Alias { get; } = alias;
    [JsonPropertyName("certificate")]
    public string Certificate { get; } = certificate;
    [JsonPropertyName("private_key")]
    public string PrivateKey { get; } = privateKey;
}
