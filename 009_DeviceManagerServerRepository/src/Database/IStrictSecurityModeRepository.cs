using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IStrictSecurityModeRepository
{
    /// <summary>
    /// Null when the device has no strict security mode row yet.
    /// </summary>
    Task<DeviceStrictSecurityMode?> FindAsync(int deviceId);

    /// <summary>
    /// Add enforce tls 1.2 to device
    /// </summary>
    /// <param name="strictSecurityMode"></param>
    /// <returns></returns>
    Task<DeviceStrictSecurityMode?> AddAsync(DeviceStrictSecurityMode strictSecurityMode);

    Task<bool> UpdateAsync(DeviceStrictSecurityMode strictSecurityMode);
}
