/*
 * Reads device models with their replacements and upserts a batch of them by name through the EF
 * Core context. UpdateAsync loads every stored model as tracked entities into a name-keyed
 * dictionary, then merges each incoming model into it: known names get their fields overwritten,
 * unknown names are added to both the context and the dictionary, and replacement links are
 * rewired to tracked instances. A single SaveChangesAsync then persists the whole batch.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database
{
    public class DeviceModelRepository : IDeviceModelRepository
    {
        AdmDbContext _dbContext;

        public DeviceModelRepository(AdmDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public async Task<IEnumerable<DeviceModel>> GetAsync()
        {
            // Include loads each model's Replacements collection together with the model.
            return await _dbContext.DeviceModel.Include(d => d.Replacements).ToListAsync();
        }

        public async Task<List<DeviceModel>> UpdateAsync(List<DeviceModel> deviceModels)
        {
            // ToDictionary throws if two stored models share a Name, since Name is the key.
            Dictionary<string, DeviceModel> nameKeyedDict = await GetAllDeviceModelsFromDataBaseAsNameKeyedDictAsync();

            foreach (DeviceModel deviceModel in deviceModels)
            {
                // The same dictionary is passed through every merge, so a name added earlier in
                // the batch is found and updated rather than added twice.
                nameKeyedDict = UpdateNamedKeyDictWithDeviceModel(nameKeyedDict, deviceModel);
            }

            await _dbContext.SaveChangesAsync();
            // Each input name is looked up after saving, so the result holds tracked entities in
            // input order, and repeated input names map to the same entity.
            return deviceModels.Select(x => nameKeyedDict[x.Name]).ToList();
        }

        private async Task<Dictionary<string, DeviceModel>> GetAllDeviceModelsFromDataBaseAsNameKeyedDictAsync()
        {
            // AsTracking makes edits to these entities visible to SaveChangesAsync.
            return (await _dbContext.DeviceModel.AsTracking().Include(x => x.Replacements).ToListAsync()).ToDictionary(x => x.Name, x => x);
        }

        private Dictionary<string, DeviceModel> UpdateNamedKeyDictWithDeviceModel(Dictionary<string, DeviceModel> nameKeyedDict, DeviceModel deviceModel)
        {
            if (nameKeyedDict.TryGetValue(deviceModel.Name, out DeviceModel? existingDeviceModel))
            {
                existingDeviceModel.ApiProvidedId = deviceModel.ApiProvidedId;
                existingDeviceModel.IsSupportInfoSynced = deviceModel.IsSupportInfoSynced;
                existingDeviceModel.EndOfLife = deviceModel.EndOfLife;
                existingDeviceModel.EndOfSupport = deviceModel.EndOfSupport;
                existingDeviceModel.EndOfSoftwareSupport = deviceModel.EndOfSoftwareSupport;
            }
            else
            {
                existingDeviceModel = new DeviceModel
                {
                    Name = deviceModel.Name,
                    ApiProvidedId = deviceModel.ApiProvidedId,
                    IsSupportInfoSynced = deviceModel.IsSupportInfoSynced,
                    EndOfLife = deviceModel.EndOfLife,
                    EndOfSupport = deviceModel.EndOfSupport,
                    EndOfSoftwareSupport = deviceModel.EndOfSoftwareSupport,
                };
                _dbContext.DeviceModel.Add(existingDeviceModel);
                nameKeyedDict[existingDeviceModel.Name] = existingDeviceModel;
            }

            // Only ApiProvidedId is copied for replacements; other fields of an existing
            // replacement are kept.
            foreach (DeviceModel replacement in deviceModel.Replacements)
            {
                if (nameKeyedDict.TryGetValue(replacement.Name, out DeviceModel? existingReplacement))
                {
                    existingReplacement.ApiProvidedId = replacement.ApiProvidedId;
                }
                else
                {
                    existingReplacement = new DeviceModel
                    {
                        Name = replacement.Name,
                        ApiProvidedId = replacement.ApiProvidedId,
                    };
                    _dbContext.DeviceModel.Add(existingReplacement);
                    nameKeyedDict[replacement.Name] = existingReplacement;
                }
            }
            // The new list replaces the old one and is built from dictionary lookups, so the links
            // point at tracked entities rather than the incoming objects.
            existingDeviceModel.Replacements = deviceModel.Replacements.Select(x => nameKeyedDict[x.Name]).ToList();

            return nameKeyedDict;
        }
    }
}
