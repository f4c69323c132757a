/*
 * Deserialization target that maps a JSON reply's "data" field to the Data string.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.Certificate.Dto;

public class CreateCsrResponse
{
    [JsonPropertyName("data")] public string Data { get; set; } = null!;
}
