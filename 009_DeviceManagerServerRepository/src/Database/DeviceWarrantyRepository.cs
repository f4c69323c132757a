/*
 * Reads, adds or updates, and deletes device warranty rows through the AdmDbContext. The existence
 * check and the delete both match warranties by DeviceId. AddOrUpdateAsync first asks ExistsAsync
 * whether a row exists for the given id, then marks the passed entity as Modified or Added and
 * saves it.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceManagerServer.Repository.Database
{
    public class DeviceWarrantyRepository : IDeviceWarrantyRepository
    {
        private readonly AdmDbContext _dbContext;
        public DeviceWarrantyRepository(AdmDbContext dbContext) => _dbContext = dbContext;

        public async Task<ICollection<DeviceWarranty>> GetAsync() => await _dbContext.DeviceWarranties.ToListAsync();


        public async Task<DeviceWarranty?> FindAsync(int id) => await _dbContext.DeviceWarranties.FindAsync(id);

        public async Task<bool> AddOrUpdateAsync(int id, DeviceWarranty item)
        {
            var entry = _dbContext.Entry(item);
            // The check uses the id argument, not a key on item, so the two must match or the
            // wrong state is chosen.
            var exist = await ExistsAsync(id);
            entry.State = exist
                    ? EntityState.Modified // It is to update
                    : EntityState.Added; // It is a create
            try
            {
                await _dbContext.SaveChangesAsync();
                return true;
            }
            catch (DbUpdateException)
            {
                // Only DbUpdateException becomes false; any other exception still propagates to
                // the caller.
                return false;
            }
        }

        /// <summary>
        /// ExecuteDeleteAsync deletes in the database without loading or tracking entities, so the
        /// result is true when at least one row was removed.
        /// </summary>
        public async Task<bool> DeleteAsync(int id) =>
            await _dbContext.DeviceWarranties.Where(item => item.DeviceId == id).ExecuteDeleteAsync() > 0;

        #region Private Methods
        private async Task<bool> ExistsAsync(int id) => await _dbContext.DeviceWarranties.AnyAsync(e => e.DeviceId == id);
        #endregion
    }
}
