/*
 * Reply to a SIP configuration read, mapping the top-level "SIPConfiguration" object onto
 * SipConfigurationJson.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Text.Json.Serialization;

public class GetSipConfigurationResponseJson
{
    [JsonPropertyName("SIPConfiguration")] public SipConfigurationJson SipConfiguration { get; set; }
}
