/*
 * Reads, adds, updates and deletes AuthorizationRule rows through the injected AdmDbContext. Rules
 * are split by their IsUser flag into users and groups. Updates load the stored row and copy the
 * new values onto it, and the delete removes rows by Id in one set-based statement without loading
 * them.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;
/// <summary>
/// Repository for managing Authorization entities in the database.
/// </summary>
public class AuthorizationRuleRepository : IAuthorizationRuleRepository
{
    private readonly AdmDbContext _dbContext;
    /// <summary>
    /// Constructor.
    /// </summary>
    public AuthorizationRuleRepository(AdmDbContext dbContext)
    {
        _dbContext = dbContext;
    }


    /// <inheritdoc/>
    public async Task<IEnumerable<AuthorizationRule>> GetAllAsync()
    {
        List<AuthorizationRule> list = await _dbContext.AuthorizationRules.ToListAsync();
        return list;
    }

    /// <inheritdoc/>
    public async Task<AuthorizationRule?> AddAsync(AuthorizationRule authorizationRule)
    {
        _dbContext.AuthorizationRules.Add(authorizationRule);
        await _dbContext.SaveChangesAsync();
        return authorizationRule;
    }

    /// <inheritdoc/>
    public async Task<List<AuthorizationRule>> GetGroupsAsync()
    {
        // Groups are the rules whose IsUser flag is false; GetUsersAsync selects those where it is
        // true.
        var authorizationRules = await _dbContext.AuthorizationRules.Where(auth => auth.IsUser == false).ToListAsync();
        return authorizationRules;
    }
    /// <inheritdoc/>
    public async Task<List<AuthorizationRule>> GetUsersAsync()
    {
        var authorizationRules = await _dbContext.AuthorizationRules.Where(auth => auth.IsUser == true).ToListAsync();
        return authorizationRules;
    }

    /// <inheritdoc/>
    public async Task<bool> UpdateAsync(AuthorizationRule authorizationRule)
    {
        // FindAsync returns an already tracked entity if there is one and otherwise queries by
        // key; an unknown Id yields false without saving.
        var existing = await _dbContext.AuthorizationRules.FindAsync(authorizationRule.Id);
        if (existing is null)
        {
            return false;
        }
        // SetValues copies the incoming property values onto the tracked entity, so only values
        // that differ are marked modified and written.
        _dbContext.Entry(existing).CurrentValues.SetValues(authorizationRule);
        try
        {
            await _dbContext.SaveChangesAsync();
            return true;
        }
        catch (DbUpdateConcurrencyException) when (!Exists(existing.Id))
        {
            return false;
        }
    }

    /// <inheritdoc/>
    public async Task<bool> DeleteAsync(int id)
    {
        int affectedRows = await _dbContext.AuthorizationRules
                                           .Where(item => item.Id == id)
                                           .ExecuteDeleteAsync();

        // Zero affected rows means no rule had that Id, reported as false.
        return affectedRows > 0;
    }



    /// <summary>
    /// Runs synchronously; it is called from an exception filter, which cannot contain await.
    /// </summary>
    private bool Exists(int id)
    {
        return _dbContext.AuthorizationRules.Any(e => e.Id == id);
    }
}
