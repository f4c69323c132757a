/*
 * Defines the firmware info response and an extension method that copies a FirmwareInfo entity
 * into it one field at a time, with no conversion.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public class FirmwareInfoResponse
{
    public int FirmwareInfoId { get; set; }
    public int? FirmwareId { get; set; }
    public bool IsLocal { get; set; }
    public string? Hash { get; set; }
    public string? Track { get; set; }
    public string? HardwareIds { get; set; }
    public string? FirmwareVersion { get; set; }
    /// <summary>
    /// The status is passed as a raw int, exactly as it is stored on the entity.
    /// </summary>
    public int FirmwareStatus { get; set; }
    public string? DownloadPath { get; set; }
    public string? FilePath { get; set; }
    /// <summary>
    /// FileSize is a nullable long, so sizes too large for an int still fit, and an unknown size
    /// stays null.
    /// </summary>
    public long? FileSize { get; set; }
}

public static class FirmwareInfoResponseExtensions
{
    public static FirmwareInfoResponse ToFirmwareInfoResponse(this FirmwareInfo firmwareInfo)
    {
        // A property added to the response must also be assigned here, or it keeps its default
        // value.
        return new FirmwareInfoResponse
        {
            FirmwareInfoId = firmwareInfo.FirmwareInfoId,
            FirmwareId = firmwareInfo.FirmwareId,
            IsLocal = firmwareInfo.IsLocal,
            Hash = firmwareInfo.Hash,
            Track = firmwareInfo.Track,
            HardwareIds = firmwareInfo.HardwareIds,
            FirmwareVersion = firmwareInfo.FirmwareVersion,
            FirmwareStatus = firmwareInfo.FirmwareStatus,
            DownloadPath = firmwareInfo.DownloadPath,
            FilePath = firmwareInfo.FilePath,
            FileSize = firmwareInfo.FileSize,
        };
    }
}
