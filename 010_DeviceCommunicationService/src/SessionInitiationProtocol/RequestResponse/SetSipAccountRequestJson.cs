/*
 * Request body for setting a SIP account. The constructor wraps the given account so it serializes
 * as {"axcall:SetSIPAccount":{"SIPAccount":{...}}}.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Text.Json.Serialization;

public class SetSipAccountRequestJson
{
    public SetSipAccountRequestJson(SipAccountJson sipAccountJson)
    {
        SipAccount = new SipAccount
        {
            SipAccountJson = sipAccountJson
        };
    }

    [JsonPropertyName("axcall:SetSIPAccount")]
    public SipAccount SipAccount { get; set; }
}

/// <summary>
/// Inner wrapper whose only role is to put the account under the "SIPAccount" key.
/// </summary>
public class SipAccount
{
    [JsonPropertyName("SIPAccount")] public SipAccountJson SipAccountJson { get; set; }
}
