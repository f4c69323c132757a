/*
 * Carries warranty fields for one device from a request and turns them into a DeviceWarranty
 * entity. Every property is nullable and defaults to null, so a field the client omits stays null
 * through the mapping rather than becoming zero or false.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class DeviceWarrantyRequest
{
    public int? DeviceId { get; set; } = null;
    public DateTime? StartDate { get; set; } = null;
    public DateTime? ExpireDate { get; set; } = null;
    public bool? ExpireDateExtended { get; set; } = null;
    public DateTime? LastSync { get; set; } = null;
    public DateTime? PendingReadyTime { get; set; } = null;
    public int? WarrantyYears { get; set; } = null;
    public bool? RmaReplacement { get; set; } = null;
    public bool? NoWarrantyInfo { get; set; } = null;

}


public static class DeviceWarrantyRequestExtensions
{
    /// <summary>
    /// Copies all nine fields one to one onto a new entity with no checks or conversion, so nulls
    /// and any date values pass through exactly as received.
    /// </summary>
    public static DeviceWarranty ToDeviceWarranty(this DeviceWarrantyRequest request)
    {
        return new DeviceWarranty
        {
            DeviceId = request.DeviceId,
            StartDate = request.StartDate,
            ExpireDate = request.ExpireDate,
            ExpireDateExtended = request.ExpireDateExtended,
            LastSync = request.LastSync,
            PendingReadyTime = request.PendingReadyTime,
            WarrantyYears = request.WarrantyYears,
            RmaReplacement = request.RmaReplacement,
            NoWarrantyInfo = request.NoWarrantyInfo,
        };
    }
}
