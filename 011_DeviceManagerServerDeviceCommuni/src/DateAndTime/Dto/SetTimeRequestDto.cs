/*
 * JSON request envelope for setDateTime. All three members are required, so each must be set when
 * the object is created.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime.Dto;

// https://developer.axis.com/vapix/network-video/date-and-time#commonly-set-parameters
internal sealed class SetTimeRequestDto
{
    [JsonPropertyName("apiVersion")]
    public required string ApiVersion { get; set; }

    /// <summary>
    /// TimeCgiClient sets this to setDateTime and sets ApiVersion to 1.0.
    /// </summary>
    [JsonPropertyName("method")]
    public required string Method { get; set; }

    [JsonPropertyName("params")]
    public required SetDateTimeRequestParamDto Params { get; set; }
}
