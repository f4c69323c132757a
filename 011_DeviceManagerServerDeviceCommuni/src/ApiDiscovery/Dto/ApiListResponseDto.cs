/*
 * System.Text.Json fills these properties by the JSON names in their attributes; a member missing
 * from the reply stays null.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery.Dto;

/// <summary>
/// getApiList reply of the device's API discovery service.
/// </summary>
public class ApiListResponseDto
{
    [JsonPropertyName("apiVersion")]
    public string? ApiVersion { get; set; }

    [JsonPropertyName("context")]
    public string? Context { get; set; }

    [JsonPropertyName("method")]
    public string? Method { get; set; }

    /// <summary>
    /// Null when the reply carries no data object, so callers check it before reading the API list.
    /// </summary>
    [JsonPropertyName("data")]
    public ApiListResponseDataDto? Data { get; set; }
}
