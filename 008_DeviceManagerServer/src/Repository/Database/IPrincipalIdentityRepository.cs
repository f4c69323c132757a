/*
 * Declares async PrincipalIdentity storage: list all, add, update with the whole record, and
 * delete by int id.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IPrincipalIdentityRepository
{
    public Task<IEnumerable<PrincipalIdentity>> GetAllAsync();
    public Task<PrincipalIdentity> AddAsync(PrincipalIdentity principalIdentity);
    public Task<bool> UpdateAsync(PrincipalIdentity principalIdentity);
    public Task<bool> DeleteAsync(int id);
}
