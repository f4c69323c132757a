/*
 * Stores authorization rules, each marked by IsUser as either a user rule or a group rule, through
 * one injected context. Reads either return all rules or filter on that flag. Adds save at once.
 * Updates copy the incoming values onto the stored row and save. Deletes run as direct database
 * statements.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class AuthorizationRuleRepository(AdmDbContext dbContext) : IAuthorizationRuleRepository
{
    /// <inheritdoc />
    public async Task<IEnumerable<AuthorizationRule>> GetAllAsync()
    {
        return await dbContext.AuthorizationRules.ToListAsync();
    }

    /// <inheritdoc />
    public async Task<AuthorizationRule> AddAsync(AuthorizationRule authorizationRule)
    {
        // The same instance that was passed in is returned after the save, so any values the save
        // wrote into it are visible to the caller.
        dbContext.AuthorizationRules.Add(authorizationRule);
        await dbContext.SaveChangesAsync();
        return authorizationRule;
    }
    /// <inheritdoc />
    public async Task<List<AuthorizationRule>> GetGroupsAsync()
    {
        // Rules whose IsUser flag is false count as groups; GetUsersAsync returns the rest.
        return await dbContext.AuthorizationRules.Where(auth => auth.IsUser == false).ToListAsync();
    }

    /// <inheritdoc />
    public async Task<List<AuthorizationRule>> GetUsersAsync()
    {
        return await dbContext.AuthorizationRules.Where(auth => auth.IsUser).ToListAsync();
    }

    /// <inheritdoc />
    public async Task<bool> UpdateAsync(AuthorizationRule authorizationRule)
    {
        // Loading the row first and attaching it (the context may not track queries) means
        // SetValues marks only changed properties, unlike overwriting the whole entity.
        var existing = await dbContext.AuthorizationRules.FindAsync(authorizationRule.Id);
        // No row with this Id leaves nothing to update, so false is returned before any save.
        if (existing is null)
        {
            return false;
        }
        dbContext.Attach(existing).CurrentValues.SetValues(authorizationRule);

        try
        {
            await dbContext.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException) when (!Exists(existing.Id))
        {
            return false;
        }

        return true;
    }

    /// <inheritdoc />
    public async Task<bool> DeleteAsync(int id)
    {
        // This runs a direct DELETE and returns true only when at least one row matched the id.
        return await dbContext.AuthorizationRules.Where(item => item.Id == id).ExecuteDeleteAsync() > 0;
    }

    private bool Exists(int id)
    {
        return dbContext.AuthorizationRules.Any(e => e.Id == id);
    }
}
