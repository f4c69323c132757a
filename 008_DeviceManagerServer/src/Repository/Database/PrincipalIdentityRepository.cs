/*
 * Reads, adds, updates and deletes PrincipalIdentity rows through one injected AdmDbContext; adds
 * and updates save tracked changes, while deletes run as one set-based statement.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database
{
	public class PrincipalIdentityRepository : IPrincipalIdentityRepository
	{
		private readonly AdmDbContext _context;

		public PrincipalIdentityRepository(AdmDbContext dbContext)
		{
			_context = dbContext;
		}

		public async Task<IEnumerable<PrincipalIdentity>> GetAllAsync()
		{
			var principalIdentity = await _context.Principalidentities.ToListAsync();
			return principalIdentity;
		}

		public async Task<PrincipalIdentity> AddAsync(PrincipalIdentity principalIdentity)
		{
			_context.Principalidentities.Add(principalIdentity);
			await _context.SaveChangesAsync();
			return principalIdentity;
		}

		public async Task<bool> UpdateAsync(PrincipalIdentity principalIdentity)
		{
			// Copies the incoming values onto the row tracked by its key; returns false when no
			// row has that key.
			var existing = await _context.Principalidentities.FindAsync(principalIdentity.PrincipalIdentityId);
			if (existing == null) return false;

			_context.Entry(existing).CurrentValues.SetValues(principalIdentity);
			try
			{
				await _context.SaveChangesAsync();
				return true;
			}
			catch (DbUpdateConcurrencyException) when (!Exists(existing.PrincipalIdentityId))
			{
				// Only a concurrency failure on a row that has since been deleted becomes false;
				// other failures propagate.
				return false;
			}
		}

		public async Task<bool> DeleteAsync(int id)
		{
			// Runs at once without change tracking or SaveChangesAsync; zero affected rows means
			// false.
			var affected = await _context.Principalidentities.Where(item => item.PrincipalIdentityId == id)
				.ExecuteDeleteAsync();
			return affected > 0;
		}

		/// <summary>
		/// Synchronous check used by the concurrency filter in UpdateAsync.
		/// </summary>
		private bool Exists(int id) =>
			_context.Principalidentities.Any(e => e.PrincipalIdentityId == id);
	}
}
