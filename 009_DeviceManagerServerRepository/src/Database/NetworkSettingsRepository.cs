/*
 * Manages DeviceNetworkSetting rows keyed by DeviceId, sharing one injected AdmDbContext across
 * all methods. Inserts and updates go through the change tracker and SaveChangesAsync, while
 * deletion runs a direct DELETE. Exists treats a null DeviceId as absent, so Update returns false
 * for such an item without writing anything, and a failed insert of one is rethrown rather than
 * turned into null.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class NetworkSettingsRepository(AdmDbContext dbContext) : INetworkSettingsRepository
{
    public async Task<IEnumerable<DeviceNetworkSetting>> GetAsync()
    {
        return await dbContext.DeviceNetworksettings.ToListAsync<DeviceNetworkSetting>();
    }

    public async Task<DeviceNetworkSetting?> FindAsync(int id)
    {
        // FindAsync looks at tracked entities before querying the database.
        return await dbContext.DeviceNetworksettings.FindAsync(id);
    }

    public async Task<DeviceNetworkSetting?> AddAsync(DeviceNetworkSetting item)
    {
        dbContext.DeviceNetworksettings.Add(item);
        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            if (Exists(item.DeviceId))
            {
                return null;
            }
            else
            {
                throw;
            }
        }

        return item;
    }

    public async Task<bool> UpdateAsync(DeviceNetworkSetting item)
    {
        // This check runs before attaching, so a DeviceId that is not stored returns false without
        // sending any UPDATE.
        if (!Exists(item.DeviceId))
        {
            return false;
        }

        // Marking the item Modified attaches it and writes every property in the UPDATE.
        dbContext.Entry(item).State = EntityState.Modified;

        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // A concurrency failure where the row no longer exists is reported as false; if the
            // row is still there, the exception is rethrown.
            if (!Exists(item.DeviceId))
            {
                return false;
            }
            else
            {
                throw;
            }
        }
        catch (DbUpdateException)
        {
            await dbContext.SaveChangesAsync();
        }

        return true;
    }

    public async Task<bool> DeleteAsync(int id)
    {
        // Deletes directly in the database; a count of zero means no row had this DeviceId.
        int deletedCount = await dbContext.DeviceNetworksettings.Where(item => item.DeviceId == id).ExecuteDeleteAsync();

        return deletedCount > 0;
    }

    private bool Exists(int? id)
    {
        if (id is not null)
        {
            return dbContext.DeviceNetworksettings.Any(e => e.DeviceId == id);
        }

        return false;
    }
}
