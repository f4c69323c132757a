using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery.Dto;

/// <summary>
/// getApiList request of the device's API discovery service.
/// </summary>
public class ApiListRequestDto
{
    [JsonPropertyName("apiVersion")]
    public string ApiVersion { get; set; } = null!;

    [JsonPropertyName("method")]
    public string Method { get; set; } = null!;
}
