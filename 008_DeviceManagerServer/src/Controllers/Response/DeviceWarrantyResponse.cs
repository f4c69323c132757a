/*
 * Defines the warranty response and an extension method that copies each DeviceWarranty field into
 * it unchanged.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public class DeviceWarrantyResponse
{
    /// <summary>
    /// Every field is nullable, so a warranty with missing dates or flags passes through as null
    /// instead of a default date or false.
    /// </summary>
    public int? DeviceId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? ExpireDate { get; set; }
    public bool? ExpireDateExtended { get; set; }
    public DateTime? LastSync { get; set; }
    public DateTime? PendingReadyTime { get; set; }
    public int? WarrantyYears { get; set; }
    public bool? RmaReplacement { get; set; }
    public bool? NoWarrantyInfo { get; set; }
}

public static class DeviceWarrantyResponseExtensions
{
    public static DeviceWarrantyResponse ToDeviceWarrantyResponse(this DeviceWarranty deviceWarranty)
    {
        // Nothing is computed or checked here. For example, ExpireDate is not derived from
        // StartDate and WarrantyYears but copied as stored.
        return new DeviceWarrantyResponse
        {
            DeviceId = deviceWarranty.DeviceId,
            StartDate = deviceWarranty.StartDate,
            ExpireDate = deviceWarranty.ExpireDate,
            ExpireDateExtended = deviceWarranty.ExpireDateExtended,
            LastSync = deviceWarranty.LastSync,
            PendingReadyTime = deviceWarranty.PendingReadyTime,
            WarrantyYears = deviceWarranty.WarrantyYears,
            RmaReplacement = deviceWarranty.RmaReplacement,
            NoWarrantyInfo = deviceWarranty.NoWarrantyInfo,
        };
    }
}
