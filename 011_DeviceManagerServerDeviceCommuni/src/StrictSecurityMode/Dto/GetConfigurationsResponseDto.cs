/*
 * Mirrors the JSON reply of the getConfigurations call: an object with optional data and error
 * members, where data carries the strictSecurityMode string.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.StrictSecurityMode.Dto;

public class GetConfigurationsResponseDto
{
    [JsonPropertyName("data")]
    public GetConfigurationsResponseDataJson Data { get; set; }
    
    [JsonPropertyName("error")]
    public GetConfigurationsResponseErrorJson Error { get; set; }
}

public class GetConfigurationsResponseDataJson
{
    [JsonPropertyName("strictSecurityMode")]
    public string StrictSecurityMode { get; set; }
}
