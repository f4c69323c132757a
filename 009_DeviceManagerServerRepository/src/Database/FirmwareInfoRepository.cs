/*
 * Stores and retrieves FirmwareInfo rows through one injected AdmDbContext, so all methods share
 * that context's change tracker and any changes still pending in it. Lookups and inserts go
 * through tracked entities and SaveChangesAsync, while deletion runs a set-based
 * ExecuteDeleteAsync that bypasses tracking. When an insert or update save fails, the private
 * Exists query decides whether the method returns null or false or rethrows the exception.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class FirmwareInfoRepository(AdmDbContext dbContext) : IFirmwareInfoRepository
{
    public async Task<IEnumerable<FirmwareInfo>> GetAsync()
    {
        return await dbContext.Firmwareinfos.ToListAsync<FirmwareInfo>();
    }

    public async Task<FirmwareInfo?> FindAsync(int id)
    {
        // FindAsync checks entities already tracked by this context before querying, so an item
        // added or attached here is returned without a database round trip.
        return await dbContext.Firmwareinfos.FindAsync(id);
    }

    public async Task<FirmwareInfo?> AddAsync(FirmwareInfo item)
    {
        dbContext.Firmwareinfos.Add(item);
        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            // A failed save is reported as null only when a row with this key already exists; any
            // other failure is rethrown.
            if (Exists(item.FirmwareInfoId))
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

    public async Task<IEnumerable<FirmwareInfo>> AddAsync(IEnumerable<FirmwareInfo> items)
    {
        // AddRangeAsync plus one SaveChangesAsync inserts all items in a single save, which EF
        // Core wraps in a transaction by default, so a failure writes none of them.
        await dbContext.Firmwareinfos.AddRangeAsync(items);
        await dbContext.SaveChangesAsync();

        // The DbSet is returned as an unexecuted query over the whole table, not just the inserted
        // items, and it runs against this context each time it is enumerated.
        return dbContext.Firmwareinfos;
    }

    public async Task<bool> UpdateAsync(int id, FirmwareInfo item)
    {
        // Setting Modified attaches the item and flags every property, so the UPDATE writes all
        // columns; the id argument is used only in the existence check after a concurrency
        // failure.
        dbContext.Entry(item).State = EntityState.Modified;

        try
        {
            await dbContext.SaveChangesAsync();
            return true;
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!Exists(id))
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
        // ExecuteDeleteAsync sends a DELETE straight to the database and does not change entities
        // this context already tracks; a count of zero means no row had that id.
        int deletedCount = await dbContext.Firmwareinfos.Where(item => item.FirmwareInfoId == id).ExecuteDeleteAsync();

        return deletedCount > 0;
    }

    private bool Exists(int id)
    {
        return dbContext.Firmwareinfos.Any(e => e.FirmwareInfoId == id);
    }
}
