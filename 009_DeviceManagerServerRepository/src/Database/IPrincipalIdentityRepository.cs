/*
 * Declares asynchronous listing, adding, updating and deleting by id for PrincipalIdentity
 * records; it has no single-record lookup.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IPrincipalIdentityRepository
{
    Task<IEnumerable<PrincipalIdentity>> GetAllAsync();

    Task<PrincipalIdentity?> AddAsync(PrincipalIdentity principalIdentity);

    Task<bool> UpdateAsync(PrincipalIdentity principalIdentity);

    Task<bool> DeleteAsync(int id);
}
