namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// Reply to the accounts call: every account the device has, in the model SetSipAccountRequestJson sends.
/// </summary>
public class GetSipAccountsResponseJson
{
    [JsonPropertyName("SIPAccounts")] public List<SipAccountJson> SipAccounts { get; set; }
}
