/*
 * Groups restore point device entries under one id, timestamp, global id, description and group
 * type.
 */
using DeviceManagerServer.Repository.Entity;

using System.Text.Json.Serialization;

namespace DeviceManagerServer.Repository.Dto;

public class RestorePointGroupDto
{
    public int Id { get; set; }
    public DateTime Timestamp { get; set; }
    public string GlobalId { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// System.Text.Json writes and reads Type as its numeric value rather than its name.
    /// </summary>
    [JsonConverter(typeof(JsonNumberEnumConverter<RestorePointGroupType>))]
    public RestorePointGroupType Type { get; set; }
    public List<RestorePointDeviceDto> RestorePointDeviceDtos { get; set; } = [];
}
