/*
 * Keeps device certificate settings through one injected context. A setting is looked up for add,
 * update and delete by its DeviceId. Failed adds and updates are checked against the database to
 * tell a missing or duplicate device apart from other errors. Deletes run as direct statements.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class CertificateRepository(AdmDbContext dbContext) : ICertificateRepository
{
    /// <inheritdoc />
    public async Task<IEnumerable<DeviceCertificateSetting>> GetAsync()
    {
        return await dbContext.DeviceCertificatesettings.ToListAsync();
    }

    /// <inheritdoc />
    public async Task<DeviceCertificateSetting?> FindAsync(int id)
    {
        // FindAsync looks first in the context's tracked entities and only queries the database
        // when the entity is not already tracked.
        return await dbContext.DeviceCertificatesettings.FindAsync(id);
    }

    /// <inheritdoc />
    public async Task<DeviceCertificateSetting?> AddAsync(DeviceCertificateSetting deviceCertificateSetting)
    {
        dbContext.DeviceCertificatesettings.Add(deviceCertificateSetting);
        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            if (Exists(deviceCertificateSetting.DeviceId))
            {
                return null;
            }

            throw;
        }

        return deviceCertificateSetting;
    }

    /// <inheritdoc />
    public async Task<bool> UpdateAsync(DeviceCertificateSetting deviceCertificateSetting)
    {
        // The existence check up front returns false for an unknown DeviceId before anything is
        // attached.
        if (!Exists(deviceCertificateSetting.DeviceId))
        {
            return false;
        }
        // Setting the state to Modified attaches the instance and marks every property for update.
        dbContext.Entry(deviceCertificateSetting).State = EntityState.Modified;
        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            if (!Exists(deviceCertificateSetting.DeviceId))
            {
                return false;
            }

            throw;
        }
        catch (DbUpdateException)
        {
            await dbContext.SaveChangesAsync();
        }
        return true;
    }

    /// <inheritdoc />
    public async Task<bool> DeleteAsync(int id)
    {
        // The delete matches on DeviceId and returns true when at least one row was removed.
        return await dbContext.DeviceCertificatesettings.Where(item => item.DeviceId == id).ExecuteDeleteAsync() > 0;
    }

    private bool Exists(int? id)
    {
        // The id is nullable, so this check is also valid for a setting whose DeviceId is null.
        return dbContext.DeviceCertificatesettings.Any(e => e.DeviceId == id);
    }
}
