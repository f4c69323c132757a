/*
 * Wraps the Devices set for filtered listing, single and bulk lookup, insert, full update and
 * delete. Each write commits within its own call. The reads load different related data: the list
 * query loads only the warranty, and the single lookup also loads network, certificate and
 * property data.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class DeviceRepository : IDeviceRepository
{
    private readonly AdmDbContext _dbContext;

    public DeviceRepository(AdmDbContext dbContext)
    {
        this._dbContext = dbContext;
    }

    /// <summary>
    /// Filters combine with AND, and a null or empty argument skips its filter. The port matches
    /// either port. For example, port 443 returns a device whose HttpPort is 80 and HttpsPort is
    /// 443.
    /// </summary>
    public async Task<IEnumerable<Device>> GetAsync(string? macAddress, string? address, int? port)
    {
        var query = this._dbContext.Devices.AsQueryable();

        if (!string.IsNullOrEmpty(macAddress))
        {
            query = query.Where(x => x.Macaddress == macAddress);
        }

        if (!string.IsNullOrEmpty(address))
        {
            query = query.Where(x => x.Address == address);
        }

        if (port.HasValue)
        {
            query = query.Where(x => x.HttpPort == port || x.HttpsPort == port);
        }

        var devices = await query.Include(d => d.DeviceWarranty).ToListAsync();

        return devices;
    }

    public async Task<Device?> FindAsync(int id)
    {
        var device = await this._dbContext.Devices
            .Where(d => d.DeviceId == id)
            .Include(d => d.DeviceNetworkSetting)
            .Include(d => d.DeviceCertificateSetting)
            .Include(d => d.VapixProperty)
            .Include(d => d.DeviceWarranty)
            .FirstOrDefaultAsync();

        return device;
    }

    /// <summary>
    /// Ids with no row are absent from the result, and no related entities are loaded.
    /// </summary>
    public async Task<ICollection<Device>> FindRangeAsync(IEnumerable<int> deviceIds)
    {
        var devices = await this._dbContext.Devices
            .Where(d => deviceIds.Contains(d.DeviceId))
            .ToListAsync();

        return devices;
    }

    public async Task<Device> AddAsync(Device item)
    {
        this._dbContext.Devices.Add(item);
        await this._dbContext.SaveChangesAsync();

        return item;
    }

    public async Task<bool> UpdateAsync(int id, Device item)
    {
        // Marks every property as modified, so all columns are written from item whatever is
        // stored. The id argument is used only in the concurrency check below.
        this._dbContext.Entry(item).State = EntityState.Modified;
        try
        {
            await this._dbContext.SaveChangesAsync();
            return true;
        }
        catch (DbUpdateConcurrencyException) when (!this.Exists(id))
        {
            return false;
        }
    }

    public async Task<bool> DeleteAsync(int id)
    {
        // ExecuteDeleteAsync sends the DELETE straight to the database, without SaveChangesAsync,
        // and leaves any tracked instance untouched.
        var deletedCount = await this._dbContext.Devices
            .Where(item => item.DeviceId == id)
            .ExecuteDeleteAsync();

        return deletedCount > 0;
    }

    private bool Exists(int id)
    {
        return this._dbContext.Devices.Any(e => e.DeviceId == id);
    }
}
