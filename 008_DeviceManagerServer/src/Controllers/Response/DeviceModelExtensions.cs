/*
 * Builds a DeviceModelResponse from a DeviceModel entity, splitting it into core info that is
 * always present and support info that appears only once the model has been synced.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public static class DeviceModelExtensions
{
    public static DeviceModelResponse ToDeviceModelResponse(this DeviceModel deviceModel)
    {
        var coreInfo = new DeviceModelCoreInfo
        {
            Id = deviceModel.Id,
            Name = deviceModel.Name,
            ApiProvidedId = deviceModel.ApiProvidedId,
        };

        // When IsSupportInfoSynced is false, SupportInfo is null. Otherwise each replacement is
        // reduced to its id, name and API id, so replacements of replacements are not carried.
        var supportInfo = deviceModel.IsSupportInfoSynced ? new DeviceModelSupportInfo
        {
            EndOfLife = deviceModel.EndOfLife,
            EndOfSupport = deviceModel.EndOfSupport,
            EndOfSoftwareSupport = deviceModel.EndOfSoftwareSupport,
            Replacements = deviceModel.Replacements.Select(r => new DeviceModelCoreInfo
            {
                Id = r.Id,
                Name = r.Name,
                ApiProvidedId = r.ApiProvidedId,
            }).ToList(),
        } : null;

        var res = new DeviceModelResponse { CoreInfo = coreInfo, SupportInfo = supportInfo };
        return res;
    }
}
