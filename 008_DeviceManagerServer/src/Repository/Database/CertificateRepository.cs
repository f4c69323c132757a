/*
 * Stores per-device certificate settings (the Dot1X and HTTPS flags, both certificate identities,
 * SoonestNotAfter and MaxEapolVersionSupported) in the DeviceCertificatesettings set of the
 * injected AdmDbContext. Callers pass a DeviceCertificateSettingDto, which AddAsync turns into a
 * new entity and UpdateAsync copies onto the stored one, field by field. FindAsync and UpdateAsync
 * look rows up by the key passed in, while DeleteAsync and the Exists helper match on DeviceId.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;
/// <summary>
/// Repository for managing certificate settings in the database.
/// Provides methods to retrieve, add, update, and delete certificate settings.
/// </summary>
public class CertificateRepository : ICertificateRepository
{
    private readonly AdmDbContext _dbContext;
    /// <summary>
    /// Constructor.
    /// </summary>
    public CertificateRepository(AdmDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    /// <inheritdoc/>
    public async Task<IEnumerable<DeviceCertificateSetting>> GetAsync()
    {
        List<DeviceCertificateSetting> settings = await _dbContext.DeviceCertificatesettings.ToListAsync();
        return settings;
    }

    /// <inheritdoc/>
    public async Task<DeviceCertificateSetting?> FindAsync(int id)
    {
        DeviceCertificateSetting? certificateSetting = await _dbContext.DeviceCertificatesettings.FindAsync(id);
        return certificateSetting;
    }


    /// <inheritdoc/>
    public async Task<DeviceCertificateSetting?> AddAsync(DeviceCertificateSettingDto deviceCertificateSetting)
    {
        // Only these DTO fields are mapped; no key is copied from the DTO.
        var certificateSetting = new DeviceCertificateSetting()
        {
            DeviceId = deviceCertificateSetting.DeviceId,
            IsDot1XEnabled = deviceCertificateSetting.IsDot1XEnabled,
            IsDot1XSupported = deviceCertificateSetting.IsDot1XSupported,
            IsHttpsEnabled = deviceCertificateSetting.IsHttpsEnabled,
            IsHttpsSupported = deviceCertificateSetting.IsHttpsSupported,
            Dot1XClientCertificateIdentity = deviceCertificateSetting.Dot1XClientCertificateIdentity,
            HttpsServerCertificateIdentity = deviceCertificateSetting.HttpsServerCertificateIdentity,
            SoonestNotAfter = deviceCertificateSetting.SoonestNotAfter,
            MaxEapolVersionSupported = deviceCertificateSetting.MaxEapolVersionSupported,
        };

        _dbContext.DeviceCertificatesettings.Add(certificateSetting);

        try
        {
            await _dbContext.SaveChangesAsync();
        }
        catch (DbUpdateException)
        {
            // A failed insert counts as a duplicate when a setting for the same DeviceId is
            // already stored, and null is returned; any other failure is rethrown.
            if (Exists(certificateSetting.DeviceId))
            {
                return null;
            }
            throw;
        }

        return certificateSetting;
    }

    /// <inheritdoc/>
    public async Task<bool> UpdateAsync(int id, DeviceCertificateSettingDto deviceCertificateSetting)
    {
        DeviceCertificateSetting? existing = await _dbContext.DeviceCertificatesettings.FindAsync(id);
        if (existing is null)
        {
            return false;
        }


        // DeviceId is not copied, so an update never moves a setting to another device.
        existing.IsDot1XEnabled = deviceCertificateSetting.IsDot1XEnabled;
        existing.IsDot1XSupported = deviceCertificateSetting.IsDot1XSupported;
        existing.IsHttpsEnabled = deviceCertificateSetting.IsHttpsEnabled;
        existing.IsHttpsSupported = deviceCertificateSetting.IsHttpsSupported;
        existing.Dot1XClientCertificateIdentity = deviceCertificateSetting.Dot1XClientCertificateIdentity;
        existing.HttpsServerCertificateIdentity = deviceCertificateSetting.HttpsServerCertificateIdentity;
        existing.SoonestNotAfter = deviceCertificateSetting.SoonestNotAfter;
        existing.MaxEapolVersionSupported = deviceCertificateSetting.MaxEapolVersionSupported;


        // Marks every property modified so all columns are written, not only those that changed.
        _dbContext.Entry(existing).State = EntityState.Modified;

        try
        {
            await _dbContext.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // The concurrency exception yields false only when no setting has DeviceId equal to
            // id; otherwise it is rethrown.
            if (!Exists(id))
            {
                return false;
            }
            throw;
        }
        catch (DbUpdateException)
        {
            await _dbContext.SaveChangesAsync();
        }

        return true;
    }

    /// <inheritdoc/>
    public async Task<bool> DeleteAsync(int id)
    {
        // Matches DeviceId in one set-based DELETE without loading entities; zero rows gives
        // false.
        int affectedRows = await _dbContext.DeviceCertificatesettings
                                           .Where(item => item.DeviceId == id)
                                           .ExecuteDeleteAsync();

        return affectedRows > 0;
    }

    /// <summary>
    /// Synchronous query on DeviceId, called from the catch blocks above.
    /// </summary>
    private bool Exists(int? id)
    {
        return _dbContext.DeviceCertificatesettings.Any(e => e.DeviceId == id);
    }
}
