/*
 * Declares async VapixProperty storage keyed by int. Add takes a VapixPropertyDto, while update
 * takes the entity itself.
 */
using DeviceManagerServer.Controllers.Dtos;
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IVapixPropertiesRepository
{
    public Task<IEnumerable<VapixProperty>> GetAsync();
    public Task<VapixProperty> FindAsync(int id);
    public Task<VapixProperty> AddAsync(VapixPropertyDto item);
    public Task<bool> UpdateAsync(int id, VapixProperty item);
    public Task<bool> DeleteAsync(int id);
}
