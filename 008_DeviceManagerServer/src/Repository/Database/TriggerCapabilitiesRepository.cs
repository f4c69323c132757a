/*
 * Entity Framework repository for trigger capabilities over AdmDbContext. Lookups go through the
 * context's key, while deletion and the existence check match on DeviceId.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class TriggerCapabilitiesRepository : ITriggerCapabilitiesRepository
{
    private readonly AdmDbContext _context;

    public TriggerCapabilitiesRepository(AdmDbContext dbContext)
    {
        _context = dbContext;
    }

    public async Task<TriggerCapability?> FindAsync(int id)
    {
        var capabilities = await _context.TriggerCapabilities.FindAsync(id);

        return capabilities;
    }

    public async Task<TriggerCapability?> AddAsync(TriggerCapability item)
    {
        _context.TriggerCapabilities.Add(item);
        await _context.SaveChangesAsync();

        return item;
    }

    public async Task<bool> UpdateAsync(int id, TriggerCapability item)
    {
        // Marking the whole entity Modified makes SaveChanges write every column without loading
        // the row first.
        _context.Entry(item).State = EntityState.Modified;

        // A concurrency failure becomes false only when no row with that DeviceId remains;
        // otherwise the exception propagates to the caller.
        try
        {
            await _context.SaveChangesAsync();
            return true;
        }
        catch (DbUpdateConcurrencyException) when (!Exists(id))
        {
            return false;
        }
    }

    public async Task<bool> DeleteAsync(int id)
    {
        // ExecuteDeleteAsync runs a set-based delete in the database at once, bypassing tracked
        // entities and SaveChanges; zero affected rows is reported as not found.
        var numberAffected = await _context.TriggerCapabilities
            .Where(item => item.DeviceId == id).ExecuteDeleteAsync();
        return numberAffected > 0;
    }

    private bool Exists(int id)
    {
        return _context.TriggerCapabilities.Any(e => e.DeviceId == id);
    }
}
