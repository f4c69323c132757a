/*
 * Parameter object for setDateTime; the caller fills DateTime with preformatted UTC text.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.DateAndTime.Dto;

public class SetDateTimeRequestParamDto
{
    [JsonPropertyName("dateTime")]
    public required string DateTime { get; init; }
}
