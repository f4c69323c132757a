using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.StrictSecurityMode.Dto;

/// <summary>
/// Error object of a getConfigurations reply.
/// </summary>
public class GetConfigurationsResponseErrorJson
{
    [JsonPropertyName("code")]
    public int Code { get; set; }

    [JsonPropertyName("message")]
    public string? Message { get; set; }
}
