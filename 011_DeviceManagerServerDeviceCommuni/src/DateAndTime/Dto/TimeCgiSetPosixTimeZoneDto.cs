/*
 * Reply shape for setPosixTimeZone: an envelope that echoes the applied zone string and DST flag,
 * with optional error and context fields. TimeApiErrorDto mirrors TimeApiErrorJson field for
 * field.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime.Dto;

public class TimeCgiSetPosixTimeZoneResponseDto
{
    [JsonPropertyName("apiVersion")]
    public string ApiVersion { get; set; } = null!;

    [JsonPropertyName("method")]
    public string Method { get; set; } = null!;

    /// <summary>
    /// Initialised to null! only to satisfy nullability checks; a reply without "data" leaves it
    /// null after deserialisation.
    /// </summary>
    [JsonPropertyName("data")]
    public SetPosixTimeZoneResponseDataDto Data { get; set; } = null!;

    [JsonPropertyName("error")]
    public TimeApiErrorDto? Error { get; set; }

    [JsonPropertyName("context")]
    public string? Context { get; set; }
}

public class SetPosixTimeZoneResponseDataDto
{
    [JsonPropertyName("posixTimeZone")]
    public string PosixTimeZone { get; set; } = null!;

    /// <summary>
    /// The JSON key here is dstEnabled, while the request uses enableDst.
    /// </summary>
    [JsonPropertyName("dstEnabled")]
    public bool EnableDaylightSavingTime { get; set; }
}

public class TimeApiErrorDto
{
    [JsonPropertyName("code")]
    public int Code { get; set; }

    [JsonPropertyName("message")]
    public string Message { get; set; } = null!;
}
