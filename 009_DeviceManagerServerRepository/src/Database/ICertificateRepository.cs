using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

/// <summary>
/// Certificate settings per device, guarded by a unique constraint.
/// </summary>
public interface ICertificateRepository
{
    Task<IEnumerable<DeviceCertificateSetting>> GetAsync();

    Task<DeviceCertificateSetting?> FindAsync(int id);

    /// <summary>
    /// Add setting so not to disrupt Unique constraint
    /// </summary>
    /// <param name="deviceCertificateSetting"></param>
    /// <returns></returns>
    Task<DeviceCertificateSetting?> AddAsync(DeviceCertificateSetting deviceCertificateSetting);

    /// <summary>
    /// False signals that no matching setting was found to update.
    /// </summary>
    Task<bool> UpdateAsync(DeviceCertificateSetting deviceCertificateSetting);

    Task<bool> DeleteAsync(int id);
}
