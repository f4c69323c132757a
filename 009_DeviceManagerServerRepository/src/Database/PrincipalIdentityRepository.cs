/*
 * Manages PrincipalIdentity rows through one injected AdmDbContext shared by all methods. Update
 * loads the stored row before applying the incoming values, so an id that is not stored returns
 * false before any write. Insert has no duplicate check, and deletion runs a direct DELETE that
 * reports whether any row matched.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class PrincipalIdentityRepository(AdmDbContext dbContext) : IPrincipalIdentityRepository
{
    public async Task<IEnumerable<PrincipalIdentity>> GetAllAsync()
    {
        return await dbContext.Principalidentities.ToListAsync();
    }

    public async Task<PrincipalIdentity?> AddAsync(PrincipalIdentity principalIdentity)
    {
        dbContext.Principalidentities.Add(principalIdentity);
        // Any DbUpdateException from this save propagates to the caller, because Add catches
        // nothing.
        await dbContext.SaveChangesAsync();
        return principalIdentity;
    }

    public async Task<bool> UpdateAsync(PrincipalIdentity principalIdentity)
    {
        // Loads the row first and attaches it (the context may not track queries) so SetValues
        // copies only changed scalar values onto it.
        var existing = await dbContext.Principalidentities.FindAsync(principalIdentity.PrincipalIdentityId);
        if (existing is null)
        {
            return false;
        }

        dbContext.Attach(existing).CurrentValues.SetValues(principalIdentity);
        try
        {
            await dbContext.SaveChangesAsync();
            return true;
        }
        catch (DbUpdateConcurrencyException) when (!Exists(existing.PrincipalIdentityId))
        {
            return false;
        }
    }

    public async Task<bool> DeleteAsync(int id)
    {
        // The DELETE runs without loading the row; zero means no identity had this id.
        int deletedCount = await dbContext.Principalidentities.Where(item => item.PrincipalIdentityId == id).ExecuteDeleteAsync();
        return deletedCount > 0;
    }

    private bool Exists(int id)
    {
        return dbContext.Principalidentities.Any(e => e.PrincipalIdentityId == id);
    }
}
