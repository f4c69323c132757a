/*
 * Provides list, find, add, bulk add, update and delete over the Firmwareinfos set of
 * AdmDbContext. A failed save is turned into null or false by re-checking with Exists, which tests
 * FirmwareInfoId, while DeleteAsync matches rows on FirmwareId instead. Reads and writes other
 * than delete go through the change tracker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class FirmwareInfoRepository : IFirmwareInfoRepository
{
    private readonly AdmDbContext _context;

    public FirmwareInfoRepository (AdmDbContext dbContext)
    {
        _context = dbContext;
    }

    public async Task<IEnumerable<FirmwareInfo>> GetAsync ()
    {
        return await _context.Firmwareinfos.ToListAsync ();
    }

    public async Task<FirmwareInfo> FindAsync (int id)
    {
        return await _context.Firmwareinfos.FindAsync (id);
    }

    public async Task<FirmwareInfo> AddAsync (FirmwareInfo item)
    {
        // A failed insert returns null when a record with this FirmwareInfoId already exists; any
        // other failure is rethrown.
        _context.Firmwareinfos.Add (item);
        try
        {
            await _context.SaveChangesAsync ();
        }
        catch (DbUpdateException)
        {
            if (Exists (item.FirmwareInfoId))
                return null;
            else
                throw;
        }

        return item;
    }

    public async Task<IEnumerable<FirmwareInfo>> AddAsync (
            IEnumerable<FirmwareInfo> items)
    {
        await _context.Firmwareinfos.AddRangeAsync (items);
        await _context.SaveChangesAsync ();
        // The DbSet itself is returned rather than a materialized list, so each enumeration by the
        // caller queries the whole table again.
        return _context.Firmwareinfos;
    }

    public async Task<bool> UpdateAsync (int id, FirmwareInfo item)
    {
        _context.Entry (item).State = EntityState.Modified;
        // A concurrency failure returns false when no row has FirmwareInfoId equal to id, and
        // rethrows when one still does.
        try
        {
            await _context.SaveChangesAsync ();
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
            await _context.SaveChangesAsync ();
        }

        return true;
    }

    public async Task<bool> DeleteAsync (int id)
    {
        // Deletes every row whose FirmwareId equals id directly in the database, bypassing the
        // change tracker; the count tells whether any row matched.
        int deletedCount = await _context
            .Firmwareinfos
            .Where (item => item.FirmwareId == id)
            .ExecuteDeleteAsync ();
        return (deletedCount > 0);
    }

    private bool Exists (int id)
    {
        return _context.Firmwareinfos.Any (e => e.FirmwareInfoId == id);
    }
}
