/*
 * Holds the apiList array from the discovery reply's data object.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery.Dto;

public class ApiListResponseDataDto
{
    [JsonPropertyName("apiList")]
    public List<ApiListResponseItemDto> ApiList { get; set; }
}
