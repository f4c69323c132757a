/*
 * Declares async storage for DeviceCertificateSetting records keyed by int. Reads return entities,
 * but add and update take a DeviceCertificateSettingDto, so implementations build the entity from
 * the DTO.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface ICertificateRepository
{
    public Task<IEnumerable<DeviceCertificateSetting>> GetAsync();
    public Task<DeviceCertificateSetting> FindAsync(int id);
    public Task<DeviceCertificateSetting> AddAsync(DeviceCertificateSettingDto deviceCertificateSetting);
    public Task<bool> UpdateAsync(int id, DeviceCertificateSettingDto deviceCertificateSetting);
    public Task<bool> DeleteAsync(int id);
}
