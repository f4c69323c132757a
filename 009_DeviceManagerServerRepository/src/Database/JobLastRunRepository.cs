/*
 * Keeps JobLastRun rows keyed by a string Key through one injected AdmDbContext shared by every
 * method. Add and Update first query ExistsAsync, so Add returns null for a key that is already
 * stored and Update returns false for a missing key. Both report success from the row count that
 * SaveChangesAsync returns, and deletion runs a direct DELETE by key.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class JobLastRunRepository(AdmDbContext dbContext) : IJobLastRunRepository
{
    public async Task<IEnumerable<JobLastRun>> GetAsync()
    {
        return await dbContext.JobLastRuns.ToListAsync();
    }

    public async Task<JobLastRun?> FindAsync(string key)
    {
        return await dbContext.JobLastRuns.FirstOrDefaultAsync(x => x.Key == key);
    }

    public async Task<JobLastRun?> AddAsync(JobLastRun item)
    {
        if (await ExistsAsync(item.Key))
        {
            return null;
        }

        dbContext.JobLastRuns.Add(item);
        int savedCount = await dbContext.SaveChangesAsync();
        // savedCount covers every change pending in the shared context, so any count other than
        // exactly one makes Add return null even though the item may have been written.
        return savedCount == 1 ? item : null;
    }

    public async Task<bool> UpdateAsync(JobLastRun item)
    {
        if (!await ExistsAsync(item.Key))
        {
            return false;
        }

        dbContext.JobLastRuns.Update(item);
        int savedCount = await dbContext.SaveChangesAsync();
        return savedCount == 1;
    }

    public async Task<bool> DeleteAsync(string key)
    {
        int deletedCount = await dbContext.JobLastRuns.Where(item => item.Key == key).ExecuteDeleteAsync();
        return deletedCount > 0;
    }

    private async Task<bool> ExistsAsync(string key)
    {
        // AsNoTracking keeps this probe from tracking the row it loads, so the later Update of the
        // passed item does not meet a second instance with the same key that the probe put there.
        return await dbContext.JobLastRuns.AsNoTracking().FirstOrDefaultAsync(k => k.Key == key) is not null;
    }
}
