/*
 * Wraps the DeviceWarranties set of the shared AdmDbContext with list, find, add, update and
 * delete operations. Reads, adds and updates go through the change tracker, while DeleteAsync
 * issues one direct database delete matched on DeviceId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class DeviceWarrantyRepository : IDeviceWarrantyRepository
{
    private readonly AdmDbContext _context;

    public DeviceWarrantyRepository (AdmDbContext dbContext)
    {
        _context = dbContext;
    }

    public async Task<ICollection<DeviceWarranty>> GetAsync ()
    {
        return await _context.DeviceWarranties.ToListAsync ();
    }

    public async Task<DeviceWarranty> FindAsync (int id)
    {
        return await _context.DeviceWarranties.FindAsync (id);
    }

    public async Task<DeviceWarranty> AddAsync (DeviceWarranty item)
    {
        _context.DeviceWarranties.Add (item);
        await _context.SaveChangesAsync ();
        return item;
    }

    public async Task<bool> UpdateAsync (int id, DeviceWarranty item)
    {
        // Marking the detached item Modified attaches it and makes the save write every one of its
        // columns.
        _context.Entry (item).State = EntityState.Modified;
        // A concurrency failure yields false only when no warranty with this DeviceId remains;
        // otherwise the exception filter lets it propagate.
        try
        {
            await _context.SaveChangesAsync ();
            return true;
        }
        catch (DbUpdateConcurrencyException) when (!Exists (id))
        {
            return false;
        }
    }

    public async Task<bool> DeleteAsync (int id)
    {
        // ExecuteDeleteAsync runs straight in the database without SaveChanges, so tracked
        // entities are not touched; true means at least one row matched.
        int deletedCount = await _context
            .DeviceWarranties
            .Where (item => item.DeviceId == id)
            .ExecuteDeleteAsync ();
        return (deletedCount > 0);
    }

    private bool Exists(int id) => _context.DeviceWarranties.Any (e => e.DeviceId == id);
}
