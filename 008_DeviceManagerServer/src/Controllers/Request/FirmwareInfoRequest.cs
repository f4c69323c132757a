/*
 * Holds firmware metadata sent by a client and copies it onto a FirmwareInfo entity. Value-type
 * fields default to 0 or false and reference fields default to null, so an omitted field maps to
 * those defaults.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class FirmwareInfoRequest
{
    public int FirmwareInfoId { get; set; } = 0;
    public int? FirmwareId { get; set; } = null;
    public bool IsLocal { get; set; } = false;
    public string? Hash { get; set; } = null;
    public string? Track { get; set; } = null;
    public string? HardwareIds { get; set; } = null;
    public string? FirmwareVersion { get; set; } = null;
    public int FirmwareStatus { get; set; } = 0;
    public string? DownloadPath { get; set; } = null;
    public string? FilePath { get; set; } = null;
    public long? FileSize { get; set; } = null;
}

public static class FirmwareInfoRequestExtensions
{
    /// <summary>
    /// Field-for-field copy with no validation. FirmwareInfoId is passed as sent, so its default of
    /// 0 reaches the entity unchanged when the client leaves it out.
    /// </summary>
    public static FirmwareInfo ToFirmwareInfo(this FirmwareInfoRequest request)
    {
        return new FirmwareInfo
        {
            FirmwareInfoId = request.FirmwareInfoId,
            FirmwareId  = request.FirmwareId,
            IsLocal  = request.IsLocal,
            Hash = request.Hash,
            Track = request.Track,
            HardwareIds = request.HardwareIds,
            FirmwareVersion = request.FirmwareVersion,
            FirmwareStatus = request.FirmwareStatus,
            DownloadPath = request.DownloadPath,
            FilePath = request.FilePath,
            FileSize = request.FileSize,
        };
    }
}
