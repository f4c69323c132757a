/*
 * Stores job records keyed by a string Key in the JobLastRuns set. Add and update first probe for
 * the key with a non-tracking query, so a duplicate or missing key comes back as null or false
 * instead of a database error. Both then confirm success by the number of rows the save reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class JobLastRunRepository : IJobLastRunRepository
{
    private readonly AdmDbContext _context;

    public JobLastRunRepository (AdmDbContext dbContext)
    {
        _context = dbContext;
    }
    public async Task<IEnumerable<JobLastRun>> GetAsync ()
    {
        return await _context.JobLastRuns.ToListAsync ();
    }

    public async Task<JobLastRun> FindAsync (string key)
    {
        return await _context.JobLastRuns
            .FirstOrDefaultAsync (x => x.Key == key);
    }

    public async Task<JobLastRun> AddAsync (JobLastRun item)
    {
        if (await ExistsAsync (item.Key))
            return null;

        _context.JobLastRuns.Add (item);
        var result = await _context.SaveChangesAsync ();
        // Exactly one written row counts as success; any other count gives null.
        return (result == 1 ? item : null);
    }

    public async Task<bool> UpdateAsync (JobLastRun item)
    {
        if (!await ExistsAsync (item.Key))
            return false;

        _context.JobLastRuns.Update (item);
        var result = await _context.SaveChangesAsync ();
        return (result == 1);
    }

    public async Task<bool> DeleteAsync (string key)
    {
        int deletedCount = await _context
            .JobLastRuns
            .Where (item => item.Key == key)
            .ExecuteDeleteAsync ();
        return (deletedCount > 0);
    }

    private async Task<bool> ExistsAsync (string key)
    {
        // AsNoTracking keeps the probe from attaching an instance, which would otherwise clash
        // with the item UpdateAsync hands to Update under the same key.
        return (await _context.JobLastRuns
            .AsNoTracking ()
            .FirstOrDefaultAsync (k => k.Key == key))
            != null;
    }
}
