/*
 * Declares async storage for AuthorizationRule entries with separate group and user listings.
 * Update takes the whole rule, while delete takes an int id.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IAuthorizationRuleRepository
{
    Task<IEnumerable<AuthorizationRule>> GetAllAsync();
    Task<AuthorizationRule> AddAsync(AuthorizationRule authorizationRule);
    Task<List<AuthorizationRule>> GetGroupsAsync();
    Task<List<AuthorizationRule>> GetUsersAsync();
    Task<bool> UpdateAsync(AuthorizationRule authorizationRule);
    Task<bool> DeleteAsync(int id);
}
