/*
 * Reads and writes KeyValue rows by string key, creating a new AdmDbContext from the factory in
 * each public method and disposing it when the method returns, so calls share no tracking state.
 * The synchronous Find, Add and Delete follow the same steps as their async counterparts for
 * callers that cannot await. The existence helpers take the caller's context, so the check and the
 * write that follows it use the same context. Entities that are returned are no longer tracked
 * once their context has been disposed.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class KeyValueRepository(IDbContextFactory<AdmDbContext> dbContextFactory) : IKeyValueRepository
{
    public async Task<IEnumerable<KeyValue>> GetAsync()
    {
        await using var dbContext = await dbContextFactory.CreateDbContextAsync();
        return await dbContext.KeyValues.ToListAsync();
    }

    public async Task<KeyValue?> FindAsync(string key)
    {
        await using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // Returns null when no row has this key.
        return await dbContext.KeyValues.FirstOrDefaultAsync(k => k.Key == key);
    }

    public KeyValue? Find(string key)
    {
        using var dbContext = dbContextFactory.CreateDbContext();
        return dbContext.KeyValues.FirstOrDefault(k => k.Key == key);
    }


    public async Task<KeyValue?> AddAsync(KeyValue item)
    {
        await using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // A key that is already stored makes Add return null without attempting the insert.
        if (await ExistsAsync(item.Key, dbContext))
        {
            return null;
        }

        dbContext.KeyValues.Add(item);
        await dbContext.SaveChangesAsync();

        return item;
    }

    public KeyValue? Add(KeyValue item)
    {
        using var dbContext = dbContextFactory.CreateDbContext();
        if (Exists(item.Key, dbContext))
        {
            return null;
        }

        dbContext.KeyValues.Add(item);
        dbContext.SaveChanges();

        return item;

    }

    public async Task<bool> UpdateAsync(KeyValue item)
    {
        await using var dbContext = await dbContextFactory.CreateDbContextAsync();
        if (!await ExistsAsync(item.Key, dbContext))
        {
            return false;
        }

        // Update attaches the passed item as Modified in this new context; the AsNoTracking probe
        // above leaves no tracked instance with the same key that would conflict.
        dbContext.KeyValues.Update(item);
        await dbContext.SaveChangesAsync();

        return true;
    }

    public async Task<bool> DeleteAsync(string key)
    {
        await using var dbContext = await dbContextFactory.CreateDbContextAsync();
        // Deletes in one statement without loading the row; zero rows means the key was not
        // present.
        var deletedCount = await dbContext.KeyValues.Where(item => item.Key == key).ExecuteDeleteAsync();
        return deletedCount > 0;
    }

    public bool Delete(string key)
    {
        using var dbContext = dbContextFactory.CreateDbContext();
        int deletedCount = dbContext.KeyValues.Where(item => item.Key == key).ExecuteDelete();
        return deletedCount > 0;
    }

    private static async Task<bool> ExistsAsync(string key, AdmDbContext dbContext)
    {
        return await dbContext.KeyValues.AsNoTracking().FirstOrDefaultAsync(k => k.Key == key) is not null;
    }

    private static bool Exists(string key, AdmDbContext dbContext)
    {
        // Unlike ExistsAsync this probe tracks the row it finds, which does not affect Add,
        // because Add returns before adding anything when a row is found.
        return dbContext.KeyValues.FirstOrDefault(k => k.Key == key) is not null;
    }
}
