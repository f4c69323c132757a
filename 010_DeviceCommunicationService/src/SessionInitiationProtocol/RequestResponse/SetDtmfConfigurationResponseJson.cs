/*
 * Reply to a DTMF configuration change, holding only the returned configuration id as a string.
 */
namespace DeviceCommunication.Service.SessionInitiationProtocol.RequestResponse;

using System.Text.Json.Serialization;

public class SetDtmfConfigurationResponseJson
{
    //Will deserialize "DTMFConfigurationId": "1"
    [JsonPropertyName("DTMFConfigurationId")] public string DtmfConfigurationId { get; set; }
}
