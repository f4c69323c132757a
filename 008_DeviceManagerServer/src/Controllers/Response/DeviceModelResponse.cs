/*
 * Holds the two-part device model response and the mapping back from it to a DeviceModel entity,
 * which mirrors ToDeviceModelResponse.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public class DeviceModelResponse
{
    /// <summary>
    /// Contains information synced from the support API.
    /// </summary>
    public DeviceModelSupportInfo? SupportInfo { get; set; }

    /// <summary>
    /// Contains information directly from network cameras.
    /// </summary>
    public DeviceModelCoreInfo CoreInfo { get; set; } = new();
}
/// <summary>
/// The fields shared by a model and each of its replacements.
/// </summary>
public class DeviceModelCoreInfo
{
    public int Id { get; set; }
    public int? ApiProvidedId { get; set; }
    public string Name { get; set; } = "";
}

public class DeviceModelSupportInfo
{
    public DateTime? EndOfLife { get; set; }
    public DateTime? EndOfSupport { get; set; }
    public DateTime? EndOfSoftwareSupport { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can enumerate it without a null check.
    /// </summary>
    public List<DeviceModelCoreInfo> Replacements { get; set; } = new();
}

public static class DeviceModelResponseExtensions
{
    /// <summary>
    /// IsSupportInfoSynced comes from whether SupportInfo is present. A missing SupportInfo leaves
    /// the three dates null and gives an empty Replacements list. Replacements come back as
    /// DeviceModel objects with only Id, Name and ApiProvidedId set.
    /// </summary>
    public static DeviceModel ToDeviceModel(this DeviceModelResponse response)
    {
        return new DeviceModel
        {
            Id = response.CoreInfo.Id,
            Name = response.CoreInfo.Name,
            ApiProvidedId = response.CoreInfo.ApiProvidedId,
            IsSupportInfoSynced = response.SupportInfo != null,
            EndOfLife = response.SupportInfo?.EndOfLife,
            EndOfSupport = response.SupportInfo?.EndOfSupport,
            EndOfSoftwareSupport = response.SupportInfo?.EndOfSoftwareSupport,
            Replacements = response.SupportInfo?.Replacements.Select(x => new DeviceModel
            {
                Id = x.Id,
                Name = x.Name,
                ApiProvidedId = x.ApiProvidedId,
            }).ToList() ?? new(),
        };
    }
}
