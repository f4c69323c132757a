/*
 * Manages tags that group devices through a many-to-many Devices collection. Reads load tags with
 * their devices and flatten each tag into a DTO that carries device ids. Writes take entities
 * whose devices are marked Unchanged, so EF Core links existing device rows instead of inserting
 * them. Tag names are kept unique by a lookup before insert.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using DeviceManagerServer.Repository.Exceptions;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class DeviceTagRepository : IDeviceTagRepository
{
    private readonly AdmDbContext _dbContext;

    public DeviceTagRepository(AdmDbContext context)
    {
        _dbContext = context;
    }

    public async Task<IEnumerable<DeviceTagDto>> GetAllAsync()
    {
        var deviceTags = await this._dbContext.DeviceTags
            .Include(deviceTag => deviceTag.Devices)
            .ToListAsync();

        // Select is deferred. The projection runs over the already loaded list when the caller
        // enumerates it, with no further query.
        var result = deviceTags
            .Select(x => new DeviceTagDto
            {
                Id = x.Id,
                Name = x.Name,
                DeviceIds = x.Devices.Select(y => y.DeviceId).ToList(),
            });

        return result;
    }

    public async Task<IEnumerable<DeviceTagDto>> GetTagsByDeviceIdAsync(int deviceId)
    {
        // Where filters tags, not the included devices, so each DTO lists every device on the tag.
        // Example: a tag holding devices 1 and 2, found for deviceId 1, has DeviceIds [1, 2].
        var deviceTags = await this._dbContext.DeviceTags
            .Include(deviceTag => deviceTag.Devices)
            .Where(x => x.Devices.Any(device => device.DeviceId == deviceId))
            .ToListAsync();

        var result = deviceTags
            .Select(x => new DeviceTagDto
            {
                Id = x.Id,
                Name = x.Name,
                DeviceIds = x.Devices.Select(y => y.DeviceId).ToList(),
            });

        return result;
    }

    public async Task<DeviceTagDto?> GetAsync(int tagId)
    {
        var deviceTag = await this._dbContext.DeviceTags
            .Include(deviceTag => deviceTag.Devices)
            .FirstOrDefaultAsync(x => x.Id == tagId);

        if (deviceTag is null)
        {
            return null;
        }

        var result = new DeviceTagDto
        {
            Id = deviceTag.Id,
            Name = deviceTag.Name,
            DeviceIds = deviceTag.Devices.Select(x => x.DeviceId).ToList()
        };

        return result;
    }

    public async Task<DeviceTag> AddAsync(DeviceTag deviceTag)
    {
        // Checks names with a database query before inserting. Any match throws, and nothing is
        // added.
        var deviceTagWithSameName = await this._dbContext.DeviceTags
            .FirstOrDefaultAsync(x => x.Name == deviceTag.Name);
        if (deviceTagWithSameName is not null)
        {
            throw new EntityAlreadyExistsException("Unique constraint failed: " + deviceTag.Name);
        }

        foreach (var device in deviceTag.Devices)
        {
            // Marking devices Unchanged keeps their rows from being inserted or updated, so only
            // the join rows are written. Each device must therefore carry the key of an existing
            // row.
            this._dbContext.Entry(device).State = EntityState.Unchanged;
        }

        await this._dbContext.DeviceTags.AddAsync(deviceTag);
        await this._dbContext.SaveChangesAsync();

        return deviceTag;
    }

    public async Task<bool> UpdateAsync(DeviceTag deviceTag)
    {
        // Loads the tag tracked, so SaveChangesAsync detects the name change and the collection
        // edits below.
        var existingTag = await this._dbContext.DeviceTags
            .AsTracking()
            .Include(tag => tag.Devices)
            .FirstOrDefaultAsync(t => t.Id == deviceTag.Id);

        if (existingTag == null)
        {
            return false;
        }

        // Update the tag name
        existingTag.Name = deviceTag.Name;

        // Remove devices that are not in the updated list
        var newDeviceIds = deviceTag.Devices.Select(d => d.DeviceId).ToList();
        // ToList builds a separate list first, so the collection is not modified while it is being
        // enumerated.
        var devicesToRemove = existingTag.Devices.Where(d => !newDeviceIds.Contains(d.DeviceId)).ToList();
        foreach (var device in devicesToRemove)
        {
            existingTag.Devices.Remove(device);
        }

        // Add new devices
        var existingDeviceIds = existingTag.Devices.Select(d => d.DeviceId).ToList();
        var devicesToAdd = deviceTag.Devices.Where(d => !existingDeviceIds.Contains(d.DeviceId)).ToList();
        foreach (var device in devicesToAdd)
        {
            // Attached as Unchanged, as in AddAsync, so only the join row is inserted.
            this._dbContext.Entry(device).State = EntityState.Unchanged;
            existingTag.Devices.Add(device);
        }

        await this._dbContext.SaveChangesAsync();

        // True whenever the tag exists, even when nothing changed, such as the same name and
        // device set.
        return true;
    }

    public async Task<bool> DeleteAsync(int tagId)
    {
        // Deletes directly in the database without loading the tag, and returns false when no row
        // has that id.
        var deletedCount = await this._dbContext.DeviceTags
            .Where(item => item.Id == tagId)
            .ExecuteDeleteAsync();

        return deletedCount > 0;
    }
}
