/*
 * Stores one strict security mode row per device. Each call creates and disposes its own context
 * from the factory, so no tracked entities are shared between calls. Add returns null when saving
 * fails and a row for the device already exists. Update returns false when no row exists. Exists
 * runs a synchronous query on the caller's context.
 */
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace DeviceManagerServer.Repository.Database;

public class StrictSecurityModeRepository : IStrictSecurityModeRepository
{
	private readonly IDbContextFactory<AdmDbContext> _dbContextFactory;

	public StrictSecurityModeRepository(IDbContextFactory<AdmDbContext> dbContextFactory)
	{
		_dbContextFactory = dbContextFactory;
	}

	public async Task<DeviceStrictSecurityMode?> FindAsync(int deviceId)
	{
		await using var dbContext = await _dbContextFactory.CreateDbContextAsync();
		return await dbContext.DeviceStrictSecurityModes.FindAsync(deviceId);
	}

	public async Task<DeviceStrictSecurityMode?> AddAsync(DeviceStrictSecurityMode strictSecurityMode)
	{
		await using var dbContext = await _dbContextFactory.CreateDbContextAsync();
		dbContext.DeviceStrictSecurityModes.Add(strictSecurityMode);
		try
		{
			await dbContext.SaveChangesAsync();
			return strictSecurityMode;
		}
		catch (DbUpdateException) when (Exists(strictSecurityMode.DeviceId, dbContext))
		{
			return null;
		}
	}

	public async Task<bool> UpdateAsync(DeviceStrictSecurityMode strictSecurityMode)
	{
		await using var dbContext = await _dbContextFactory.CreateDbContextAsync();
		if (!Exists(strictSecurityMode.DeviceId, dbContext))
		{
			return false;
		}
		// Setting the state to Modified attaches the detached entity so that every property is
		// written, without first loading the current row.
		dbContext.Entry(strictSecurityMode).State = EntityState.Modified;
		try
		{
			var changedEntities = await dbContext.SaveChangesAsync();
			// True only when the save affected at least one row.
			return changedEntities > 0;
		}
		catch (DbUpdateConcurrencyException) when (!Exists(strictSecurityMode.DeviceId, dbContext))
		{
			return false;
		}
	}

	private static bool Exists(int deviceId, AdmDbContext dbContext)
	{
		return dbContext.DeviceStrictSecurityModes.Any(e => e.DeviceId == deviceId);
	}
}
