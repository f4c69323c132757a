/*
 * JSON request envelope for setPosixTimeZone. All three members are required, so each must be set
 * when the object is created.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime.Dto;

// https://developer.axis.com/vapix/network-video/date-and-time#commonly-set-parameters
internal sealed class SetTimeZoneRequestDto
{
    [JsonPropertyName("apiVersion")]
    public required string ApiVersion { get; set; }

    [JsonPropertyName("method")]
    public required string Method { get; set; }

    /// <summary>
    /// Carries the POSIX zone string and the DST flag for the device.
    /// </summary>
    [JsonPropertyName("params")]
    public required SetPosixTimeZoneRequestParamDto Params { get; set; }
}
