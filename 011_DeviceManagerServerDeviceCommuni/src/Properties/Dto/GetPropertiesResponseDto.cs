/*
 * Describes the nested data.propertyList shape of a properties reply, with all six identity fields
 * required. Only HardwareId renames its key; the other five bind by property name, matched exactly
 * unless serializer options ignore case.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.Properties.Dto;

public record GetPropertiesResponseDto
{
    [JsonPropertyName("data")]
    public required Data Data { get; set; }
}

public record Data
{
    [JsonPropertyName("propertyList")]
    public required PropertyList PropertyList { get; set; }
}

public record PropertyList
{
    [JsonPropertyName("HardwareID")] public required string HardwareId { get; set; }
    public required string SerialNumber { get; set; }
    public required string Version { get; set; }
    public required string ProdShortName { get; set; }
    public required string ProdType { get; set; }
    public required string Brand { get; set; }    
}
