/*
 * Keeps string-keyed KeyValue entries in AdmDbContext. AddAsync and UpdateAsync check the key with
 * AnyAsync first, returning null or false for a duplicate or missing key, and otherwise save
 * through the change tracker; DeleteAsync deletes straight in the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class KeyValueRepository : IKeyValueRepository
{
    private readonly AdmDbContext _context;

    public KeyValueRepository (AdmDbContext dbContext)
    {
        _context = dbContext;
    }
    public async Task<IEnumerable<KeyValue>> GetAsync ()
    {
        return await _context.KeyValues.ToListAsync ();
    }

    public async Task<KeyValue> FindAsync (string key)
    {
        // Null when no entry has this key.
        return await _context.KeyValues
            .FirstOrDefaultAsync (k => k.Key == key);
    }

    public async Task<KeyValue> AddAsync (KeyValue item)
    {
        if (await ExistsAsync (item.Key))
            return null;

        _context.KeyValues.Add (item);
        await _context.SaveChangesAsync ();
        return item;
    }

    public async Task<bool> UpdateAsync (KeyValue item)
    {
        if (!await ExistsAsync(item.Key))
        {
            return false;
        }

        // Update attaches the passed item and marks all its properties modified, so every column
        // is overwritten; the AnyAsync probe loads no entity, so no tracked copy conflicts here.
        _context.KeyValues.Update (item);

        await _context.SaveChangesAsync ();

        return true;
    }

    public async Task<bool> DeleteAsync (string key)
    {
        int deletedCount = await _context
            .KeyValues
            .Where (item => item.Key == key)
            .ExecuteDeleteAsync ();
        return (deletedCount > 0);
    }

    private async Task<bool> ExistsAsync (string key)
    {
        return await _context.KeyValues
            .AnyAsync (k => k.Key == key);
    }
}
