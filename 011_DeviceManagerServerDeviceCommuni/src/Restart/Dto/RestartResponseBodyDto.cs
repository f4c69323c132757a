/*
 * JSON envelope of a firmware management reply, with every member nullable so that partial replies
 * still deserialize. FirmwareManagementCgiRestartClient inspects only Error: a non-null Error is
 * treated as failure, and its numeric Code is used as an HTTP status.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.Restart.Dto;

public class RestartResponseBodyDto
{
    [JsonPropertyName("apiVersion")] public string? ApiVersion { get; set; }

    [JsonPropertyName("context")] public string? Context { get; set; }

    [JsonPropertyName("method")] public string? Method { get; set; }

    [JsonPropertyName("data")] public RestartResponseDataDto? Data { get; set; }

    [JsonPropertyName("error")] public RestartResponseErrorDto? Error { get; set; }
}

public class RestartResponseDataDto
{
    [JsonPropertyName("apiVersions")] public List<string>? ApiVersions { get; set; }
}

public class RestartResponseErrorDto
{
    [JsonPropertyName("code")] public int Code { get; set; }

    [JsonPropertyName("message")] public string? Message { get; set; }
}
