/*
 * Describes the CA list response: a "data" array of alias and certificate pairs, of which
 * CertificateService keeps only the aliases.
 */
using System.Text.Json.Serialization;

namespace DeviceCommunication.Service.Certificate.RequestResponse;

public class GetCaIdentitiesResponse
{
    [JsonPropertyName("data")]
    public CaInfoData[] Data { get; set; } = null!;
}

public class CaInfoData
{
    [JsonPropertyName("alias")]
    public string Alias { get; set; } = null!;
    [JsonPropertyName("certificate")]
    public string Certificate { get; set; } = null!;
}
