using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery.Dto;

/// <summary>
/// One API of the device's getApiList reply.
/// </summary>
public class ApiListResponseItemDto
{
    /// <summary>
    /// null! only silences the nullable warning. A reply without this member still leaves the
    /// property null.
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; set; } = null!;

    [JsonPropertyName("version")]
    public string Version { get; set; } = null!;

    /// <summary>
    /// Status is the only member declared nullable.
    /// </summary>
    [JsonPropertyName("status")]
    public string? Status { get; set; }

    [JsonPropertyName("docLink")]
    public string DocLink { get; set; } = null!;

    [JsonPropertyName("name")]
    public string Name { get; set; } = null!;
}
