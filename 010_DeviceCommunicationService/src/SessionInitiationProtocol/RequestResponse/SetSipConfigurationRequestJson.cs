/*
 * Request body for setting SIP configuration. The constructor nests the given settings so they
 * serialize as {"axcall:SetSIPConfiguration":{"SIPConfiguration":{...}}}.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Text.Json.Serialization;

public class SetSipConfigurationRequestJson
{
    public SetSipConfigurationRequestJson(SipConfigurationJson sipConfigurationJson)
    {
        SipConfiguration = new SipConfiguration
        {
            SipConfigurationJson = sipConfigurationJson
        };
    }

    [JsonPropertyName("axcall:SetSIPConfiguration")]
    public SipConfiguration SipConfiguration { get; set; }
}

/// <summary>
/// Inner wrapper that places the settings under "SIPConfiguration", the same key the read reply
/// uses.
/// </summary>
public class SipConfiguration
{
    [JsonPropertyName("SIPConfiguration")] public SipConfigurationJson SipConfigurationJson { get; set; }
}
