/*
 * Deserialisation target for the getDateTimeInfo reply: an envelope with required data and an
 * optional error object.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime.Dto;

public class GetDateTimeSettingsResponseDto
{
    /// <summary>
    /// System.Text.Json handles only instance properties, so these static values are neither read
    /// from nor written to JSON.
    /// </summary>
    [JsonPropertyName("apiVersion")]
    public static string ApiVersion => "1.0";

    [JsonPropertyName("method")]
    public static string Method => "getDateTimeInfo";

    /// <summary>
    /// Required, so a reply without "data" fails with JsonException, which the caller maps to an
    /// internal-server-error code.
    /// </summary>
    [JsonPropertyName("data")]
    public required GetDateTimeInfoResponseDataJson Data { get; set; }

    [JsonPropertyName("error")]
    public TimeApiErrorJson? Error { get; set; }
}

public class GetDateTimeInfoResponseDataJson
{
    [JsonPropertyName("dateTime")]
    public DateTime DateTime { get; set; }

    /// <summary>
    /// Kept as DateTimeOffset so the device's UTC offset survives parsing.
    /// </summary>
    [JsonPropertyName("localDateTime")]
    public DateTimeOffset LocalDateTime { get; set; }

    [JsonPropertyName("posixTimeZone")]
    public string PosixTimeZone { get; set; } = null!;

    [JsonPropertyName("timeZone")]
    public string? TimeZone { get; set; }

    [JsonPropertyName("dstEnabled")]
    public bool DstEnabled { get; set; }
}
