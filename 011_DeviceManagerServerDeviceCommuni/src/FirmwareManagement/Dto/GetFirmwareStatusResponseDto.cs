/*
 * Maps the JSON reply of the firmware status call: a required "data" object whose five optional
 * string fields each bind to the camelCase key named in its attribute.
 */
using System.Text.Json.Serialization;

namespace DeviceManagerServer.DeviceCommunication.Service.FirmwareManagement.Dto;

public class GetFirmwareStatusResponseDto
{
    /// <summary>
    /// Marked required, so JSON without a data key fails deserialization with a JsonException,
    /// while an explicit "data": null still passes and leaves Data null.
    /// </summary>
    [JsonPropertyName("data")]
    public required GetFirmwareStatusResponseDataJson Data { get; set; }

    
    public class GetFirmwareStatusResponseDataJson
    {
        [JsonPropertyName("activeFirmwareVersion")]
        public string? ActiveFirmwareVersion { get; set; }
        
        [JsonPropertyName("activeFirmwarePart")]
        public string? ActiveFirmwarePart { get; set; }

        [JsonPropertyName("resetSource")]
        public string? ResetSource { get; set; }

        [JsonPropertyName("rollbackSource")]
        public string? RollbackSource { get; set; }

        [JsonPropertyName("rollbackReason")]
        public string? RollbackReason { get; set; }
    }
}
