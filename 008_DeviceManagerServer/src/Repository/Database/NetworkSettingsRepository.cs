/*
 * Persists per-device network settings, converting NetworkSettingDto values into
 * DeviceNetworkSetting entities on add and update. Reads return tracked entities from the
 * DeviceNetworksettings set. Add and update save through the change tracker and turn a failed save
 * into null or false when an existence check by DeviceId says so, while DeleteAsync removes
 * matching rows by DeviceId in one database statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class NetworkSettingsRepository : INetworkSettingsRepository
{
    private readonly AdmDbContext _context;

    public NetworkSettingsRepository (AdmDbContext dbContext)
    {
        _context = dbContext;
    }

    public async Task<IEnumerable<DeviceNetworkSetting>> GetAsync ()
    {
        return await _context.DeviceNetworksettings
            .ToListAsync ();
    }

    public async Task<DeviceNetworkSetting> FindAsync (int id)
    {
        return await _context.DeviceNetworksettings.FindAsync (id);
    }

    public async Task<DeviceNetworkSetting> AddAsync (NetworkSettingDto item)
    {
        // All eight fields are copied from the DTO; any other property of the new entity keeps its
        // default value.
        DeviceNetworkSetting networkSetting = new DeviceNetworkSetting ()
        {
            DeviceId                = item.DeviceId,
            IsUsingDhcp             = item.IsUsingDhcp,
            StaticIpAddress         = item.StaticIpAddress,
            StaticSubnetMask        = item.StaticSubnetMask,
            StaticDefaultRouter     = item.StaticDefaultRouter,
            CurrentIpAddress        = item.CurrentIpAddress,
            CurrentSubnetMask       = item.CurrentSubnetMask,
            CurrentDefaultRouter    = item.CurrentDefaultRouter
        };

        _context.DeviceNetworksettings.Add (networkSetting);
        // If the insert fails and a row for this DeviceId already exists, the duplicate is
        // reported as null; otherwise the error is rethrown.
        try
        {
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            if (Exists(item.DeviceId))
                return null;
            else
                throw;
        }

        return networkSetting;
    }

    public async Task<bool> UpdateAsync (int id, NetworkSettingDto item)
    {
        // The row is looked up by the DTO's DeviceId, not by the id argument, which is used only
        // in the concurrency check below.
        var networkSetting = await _context.DeviceNetworksettings
            .FindAsync (item.DeviceId);
        if (networkSetting == null)
            return false;

        networkSetting.DeviceId                 = item.DeviceId;
        networkSetting.IsUsingDhcp              = item.IsUsingDhcp;
        networkSetting.StaticIpAddress          = item.StaticIpAddress;
        networkSetting.StaticSubnetMask         = item.StaticSubnetMask;
        networkSetting.StaticDefaultRouter      = item.StaticDefaultRouter;
        networkSetting.CurrentIpAddress         = item.CurrentIpAddress;
        networkSetting.CurrentSubnetMask        = item.CurrentSubnetMask;
        networkSetting.CurrentDefaultRouter     = item.CurrentDefaultRouter;

        // FindAsync returned a tracked entity, so the assignments above are already detected;
        // forcing Modified additionally writes every column.
        _context.Entry (networkSetting).State = EntityState.Modified;
        // A concurrency failure gives false when no row with DeviceId equal to id remains and
        // rethrows otherwise.
        try
        {
            await _context.SaveChangesAsync ();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!Exists (id))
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
        int deletedCount = await _context
            .DeviceNetworksettings
            .Where (item => item.DeviceId == id)
            .ExecuteDeleteAsync ();
        return (deletedCount > 0);
    }

    private bool Exists (int id)
    {
        return _context.DeviceNetworksettings.Any(e => e.DeviceId == id);
    }
}
