/*
 * Stores VapixProperty rows through the injected AdmDbContext, using DeviceId as the identity for
 * existence checks and deletes. Add returns null when the insert fails and a row with that
 * DeviceId already exists. Update returns false when no such row exists. Any other database
 * failure is rethrown.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class VapixPropertiesRepository(AdmDbContext dbContext) : IVapixPropertiesRepository
{
    private readonly AdmDbContext _context = dbContext;

    public async Task<IEnumerable<VapixProperty>> GetAsync() => await _context.Vapixproperties.ToListAsync();

    public async Task<VapixProperty?> FindAsync(int id) => await _context.Vapixproperties.FindAsync(id);

    public async Task<VapixProperty?> AddAsync(VapixProperty item)
    {
        _context.Vapixproperties.Add(item);
        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            if (Exists(item.DeviceId))
            {
                // Detaching stops this context from retrying the failed insert on its next
                // SaveChangesAsync call.
                _context.Entry(item).State = EntityState.Detached;
                return null;
            }
            else
            {
                throw;
            }
        }

        return item;
    }

    public async Task<bool> UpdateAsync(VapixProperty item)
    {
        // We need to check if the entity exists
        if (!Exists(item.DeviceId))
        {
            return false;
        }

        // Setting the state to Modified attaches the entity if it is untracked and writes every
        // property, not only the changed ones.
        _context.Entry(item).State = EntityState.Modified;

        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!Exists(item.DeviceId))
            {
                return false;
            }

            throw;
        }
        return true;
    }

    /// <summary>
    /// ExecuteDeleteAsync runs a direct DELETE without loading or tracking rows; true means at
    /// least one row matched.
    /// </summary>
    public async Task<bool> DeleteAsync(int id) =>
        await _context.Vapixproperties
            .Where(item => item.DeviceId == id)
            .ExecuteDeleteAsync() > 0;

    private bool Exists(int? id) => _context.Vapixproperties.Any(e => e.DeviceId == id);
}
