/*
 * One SIP account in the JSON shape carried by the set-account request. Attributes fix every key,
 * and each key matches its property name except for two.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Text.Json.Serialization;

public class SipAccountJson
{
    [JsonPropertyName("Id")] public string Id { get; set; }

    [JsonPropertyName("Enabled")] public bool Enabled { get; set; }

    [JsonPropertyName("Name")] public string Name { get; set; }

    [JsonPropertyName("CallerId")] public string CallerId { get; set; }

    [JsonPropertyName("UserId")] public string UserId { get; set; }

    [JsonPropertyName("AuthenticationId")] public string AuthenticationId { get; set; }

    [JsonPropertyName("Password")] public string Password { get; set; }

    [JsonPropertyName("Registrar")] public string Registrar { get; set; }

    /// <summary>
    /// Held in Domain but read and written under the key "PublicDomain".
    /// </summary>
    [JsonPropertyName("PublicDomain")] public string Domain { get; set; }

    /// <summary>
    /// Boolean keys missing from the JSON leave their properties false.
    /// </summary>
    [JsonPropertyName("IsDefault")] public bool IsDefault { get; set; }

    [JsonPropertyName("AutoAnswerEnabled")]
    public bool AutoAnswerEnabled { get; set; }

    /// <summary>
    /// Read and written under the key "Transport", not "TransportMode".
    /// </summary>
    [JsonPropertyName("Transport")] public string TransportMode { get; set; }

    /// <summary>
    /// Uses the same key name as the id returned by a DTMF configuration change.
    /// </summary>
    [JsonPropertyName("DTMFConfigurationId")]
    public string DtmfConfigurationId { get; set; }

    [JsonPropertyName("Certificate")] public string Certificate { get; set; }
}
