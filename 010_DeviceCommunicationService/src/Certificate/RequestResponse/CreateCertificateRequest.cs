/*
 * Builds the JSON body for certificate creation: a "data" wrapper around alias, subject and a
 * validity window. CertificateService fills valid_from and valid_to with Unix seconds.
 */
using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.Certificate.RequestResponse;

public class CreateCertificateRequest(CreateCertificateData data)
{
    [JsonPropertyName("data")]
    public CreateCertificateData Data { get; } = data;
}

public class CreateCertificateData(string alias, string subject, long validFrom, long validTo)
{
    [JsonPropertyName("alias")]
    public string Alias { get; } = alias;
    [JsonPropertyName("subject")]
    public string Subject { get; } = subject;
    [JsonPropertyName("valid_from")]
    public long ValidFrom { get; } = validFrom;
    [JsonPropertyName("valid_to")]
    public long ValidTo { get; } = validTo;
}
