using DeviceManagerServer.Domain.Device;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceManagerServer.Repository.Database
{
    /// <summary>
    /// Entity Framework tag based repository
    /// </summary>
    public class DeviceTagRepository : IDeviceTagRepository
    {
        /// <summary>
        /// Access to the database
        /// </summary>
        private readonly AdmDbContext _context;

        /// <summary>
        /// Starts a new repository
        /// </summary>
        /// <param name="context">An instance class that have access to the database</param>
        public DeviceTagRepository(AdmDbContext context) =>
            _context = context;

        /// <summary>
        /// Returns a collection of tags
        /// </summary>
        /// <returns>A collection of tags</returns>
        public async Task<IEnumerable<DeviceTag>> GetAllAsync() =>
            await _context.DeviceTags.Include(deviceTag => deviceTag.Devices).ToListAsync();

        /// <summary>
        /// Returns a collection of tags assigned to a device
        /// </summary>
        /// <param name="deviceId">The DeviceId</param>
        /// <returns>A collection of tags assigned to a device</returns>
        public async Task<IEnumerable<DeviceTag>> GetTagsByDeviceIdAsync(DeviceId deviceId) =>
            await _context.DeviceTags
                .Include(deviceTag => deviceTag.Devices)
                .Where(x => x.Devices.Any(device => device.DeviceId == deviceId.Value))
                .ToListAsync();

        /// <summary>
        /// Gets a tag
        /// </summary>
        /// <param name="tagId">The id of the tag</param>
        /// <returns>The tag object with the given id if it exists</returns>
        public async Task<DeviceTag?> GetAsync(int tagId) =>
            await _context.DeviceTags.Include(deviceTag => deviceTag.Devices).FirstOrDefaultAsync(x => x.Id == tagId);

        /// <summary>
        /// Inserts a new tag into the Entity Framework Database
        /// </summary>
        /// <param name="deviceTag">The tag which will be added to the database</param>
        public async Task<DeviceTag?> AddAsync(DeviceTag deviceTag)
        {
            // Tag names are treated as unique here: a name already in the table makes the call
            // return null without writing anything.
            var existingDeviceTag = await _context.DeviceTags.FirstOrDefaultAsync(x => x.Name == deviceTag.Name);
            if (existingDeviceTag != null)
            {
                return null;
            }

            // The linked devices already exist, so marking them Unchanged stops AddAsync from
            // cascading Added state onto them and inserting duplicate device rows; only the tag
            // and its join rows are written.
            foreach (var device in deviceTag.Devices)
            {
                _context.Entry(device).State = EntityState.Unchanged;
            }

            await _context.DeviceTags.AddAsync(deviceTag);
            await _context.SaveChangesAsync();
            return deviceTag;
        }

        /// <summary>
        /// Updates the Entity Framework Database with the provided tag
        /// </summary>
        /// <param name="deviceTag">The tag with modifications that will be updated into the database</param>
        /// <returns>The updated tag</returns>
        public async Task<DeviceTag?> UpdateAsync(DeviceTag deviceTag)
        {
            // The query is forced to track so the edits to Name and the Devices collection below
            // are picked up by SaveChangesAsync.
            var existingDeviceTag = await _context.DeviceTags
                .AsTracking()
                .Include(tag => tag.Devices)
                .FirstOrDefaultAsync(t => t.Id == deviceTag.Id);
            if (existingDeviceTag != null)
            {
                existingDeviceTag.Name = deviceTag.Name;

                // Links are synced by DeviceId, not by object reference, because the incoming
                // devices are separate instances from the loaded ones.
                var newDeviceIds = deviceTag.Devices.Select(d => d.DeviceId).ToList();
                // ToList copies the matches first so removing from Devices does not change the
                // collection being enumerated.
                foreach (var device in existingDeviceTag.Devices.Where(d => !newDeviceIds.Contains(d.DeviceId)).ToList())
                {
                    existingDeviceTag.Devices.Remove(device);
                }

                // The ids are taken after removal, so the remaining set holds only devices kept
                // from both lists and the loop below adds only new links.
                var existingDeviceIds = existingDeviceTag.Devices.Select(d => d.DeviceId).ToList();
                foreach (var device in deviceTag.Devices.Where(d => !existingDeviceIds.Contains(d.DeviceId)).ToList())
                {
                    // Attaching as Unchanged makes the new device count only as a link; without it
                    // the device would be inserted as a new row.
                    _context.Entry(device).State = EntityState.Unchanged;
                    existingDeviceTag.Devices.Add(device);
                }

                await _context.SaveChangesAsync();
            }


            // Returns null when no tag has the given id, and nothing is saved in that case.
            return existingDeviceTag;
        }

        /// <summary>
        /// Deletes an existing tag from the Entity Framework database
        /// </summary>
        /// <param name="tagId">The id of tag to delete</param>
        /// <returns>Returns true if the tag was deleted, otherwise false</returns>
        public async Task<bool> DeleteAsync(int tagId) =>
            await _context.DeviceTags.Where(item => item.Id == tagId).ExecuteDeleteAsync() > 0;

    }
}
