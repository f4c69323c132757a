/*
 * Reply to a SIP account change, holding only the returned account id as a string.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Text.Json.Serialization;

public class SetSipAccountResponseJson
{
    //Will deserialize "SIPAccountId": "1"
    [JsonPropertyName("SIPAccountId")] public string SipAccountId { get; set; }
}
