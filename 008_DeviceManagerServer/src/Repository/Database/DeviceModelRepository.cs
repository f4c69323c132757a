/*
 * Reads device models and upserts them by Name, along with their links to replacement models.
 * UpdateAsync loads every stored model, tracked, into one dictionary keyed by Name. It merges each
 * incoming model into that dictionary in order, creating entities for names it has not seen. It
 * then saves once and maps each input back to its stored entity by name. Replacements are resolved
 * through the same dictionary, so a model can be referenced as a replacement before or after its
 * own entry is merged.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class DeviceModelRepository : IDeviceModelRepository
{
    private readonly AdmDbContext _dbContext;

    public DeviceModelRepository(AdmDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <summary>
    /// Returns every stored model with its replacement list, without filtering.
    /// </summary>
    public async Task<IEnumerable<DeviceModel>> GetAsync()
    {
        var deviceModels = await this._dbContext.DeviceModel
            .Include(d => d.Replacements)
            .ToListAsync();

        return deviceModels;
    }

    public async Task<List<DeviceModel>> UpdateAsync(List<DeviceModel> deviceModels)
    {
        // These are tracked, so the property changes made in the helper are written by the single
        // SaveChangesAsync below.
        var currentDeviceModels = await this.GetAllDeviceModelsFromDataBaseAsNameKeyedDictAsync();

        // This is the same dictionary instance, not a copy. The helper mutates and returns it, so
        // names added for earlier inputs are found when later inputs are merged.
        var updatedDeviceModels = currentDeviceModels;
        foreach (var dm in deviceModels)
        {
            updatedDeviceModels = this.UpdateNamedKeyDictWithDeviceModel(updatedDeviceModels, dm);
        }

        await this._dbContext.SaveChangesAsync();

        // The loop put every input name in the dictionary, so the indexer always finds it. If two
        // inputs share a name, both map to one entity, which holds the last input's values.
        var result = deviceModels
            .Select(x => updatedDeviceModels[x.Name])
            .ToList();

        return result;
    }

    private async Task<Dictionary<string, DeviceModel>> GetAllDeviceModelsFromDataBaseAsNameKeyedDictAsync()
    {
        var deviceModels = await this._dbContext.DeviceModel
            .AsTracking()
            .Include(d => d.Replacements)
            .ToListAsync();

        // ToDictionary throws ArgumentException if two stored models share a Name.
        var deviceModelsAsDict = deviceModels.ToDictionary(x => x.Name, x => x);

        return deviceModelsAsDict;
    }

    private Dictionary<string, DeviceModel> UpdateNamedKeyDictWithDeviceModel(Dictionary<string, DeviceModel> nameKeyedDict, DeviceModel deviceModel)
    {
        DeviceModel dmToUse;
        
        if (nameKeyedDict.TryGetValue(deviceModel.Name, out var existingDm))
        {
            dmToUse = existingDm;
            dmToUse.ApiProvidedId = deviceModel.ApiProvidedId;
            dmToUse.IsSupportInfoSynced = deviceModel.IsSupportInfoSynced;
            dmToUse.EndOfLife = deviceModel.EndOfLife;
            dmToUse.EndOfSupport = deviceModel.EndOfSupport;
            dmToUse.EndOfSoftwareSupport = deviceModel.EndOfSoftwareSupport;
        }
        else
        {
            dmToUse = new DeviceModel
            {
                Name = deviceModel.Name,
                ApiProvidedId = deviceModel.ApiProvidedId,
                IsSupportInfoSynced = deviceModel.IsSupportInfoSynced,
                EndOfLife = deviceModel.EndOfLife,
                EndOfSupport = deviceModel.EndOfSupport,
                EndOfSoftwareSupport = deviceModel.EndOfSoftwareSupport
            };
            this._dbContext.DeviceModel.Add(dmToUse);
            nameKeyedDict[dmToUse.Name] = dmToUse;
        }

        // A replacement that is already known only gets its ApiProvidedId overwritten. An unknown
        // one is created with just Name and ApiProvidedId. Example: input A lists replacement B,
        // and B appears later in the input. B is created here, and its other fields are filled
        // when B itself is merged.
        foreach (var replacement in deviceModel.Replacements)
        {
            // If the replacement already exists in the dictionary, update its properties
            if (nameKeyedDict.TryGetValue(replacement.Name, out var existingReplacement))
            {
                existingReplacement.ApiProvidedId = replacement.ApiProvidedId;
            }
            else
            {
                var newReplacement = new DeviceModel
                {
                    Name = replacement.Name,
                    ApiProvidedId = replacement.ApiProvidedId
                };
                this._dbContext.DeviceModel.Add(newReplacement);
                nameKeyedDict[replacement.Name] = newReplacement;
            }
        }

        // Sync replacements with existing replacement objects
        dmToUse.Replacements = deviceModel.Replacements
            .Select(x => nameKeyedDict[x.Name])
            .ToList();

        return nameKeyedDict;
    }
}
