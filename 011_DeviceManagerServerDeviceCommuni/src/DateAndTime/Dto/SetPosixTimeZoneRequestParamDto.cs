/*
 * Parameter object for setPosixTimeZone, pairing the POSIX zone string with the DST flag sent
 * under the key enableDst.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime.Dto;

public class SetPosixTimeZoneRequestParamDto
{
    [JsonPropertyName("posixTimeZone")]
    public required string PosixTimeZone { get; init; }

    [JsonPropertyName("enableDst")]
    public required bool EnableDaylightSavingTime { get; init; }
}
