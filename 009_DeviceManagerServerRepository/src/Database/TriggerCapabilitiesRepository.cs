/*
 * Provides trigger capability persistence over one injected AdmDbContext, so tracked entities and
 * pending changes persist across calls on the same instance. FindAsync looks up by primary key,
 * while Exists and DeleteAsync filter by DeviceId.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Models.Entities;
using Microsoft.EntityFrameworkCore;

namespace DeviceManagerServer.Repository.Database;

public class TriggerCapabilitiesRepository : ITriggerCapabilitiesRepository
{
	private readonly AdmDbContext _dbContext;

	public TriggerCapabilitiesRepository(AdmDbContext dbContext)
	{
		_dbContext = dbContext;
	}

	public async Task<TriggerCapability?> FindAsync(int id)
	{
		return await _dbContext.TriggerCapabilities.FindAsync(id);
	}

	public async Task<TriggerCapability?> AddAsync(TriggerCapability item)
	{
		_dbContext.TriggerCapabilities.Add(item);

		await _dbContext.SaveChangesAsync();

		return item;
	}

	public async Task<bool> UpdateAsync(int id, TriggerCapability item)
	{
		// Marking the item Modified attaches it and writes all of its columns; the id argument is
		// used only by the failure check.
		_dbContext.Entry(item).State = EntityState.Modified;

		// A concurrency exception becomes false only when no capability has DeviceId equal to id;
		// otherwise it is rethrown.
		try
		{
			await _dbContext.SaveChangesAsync();
		}
		catch (DbUpdateConcurrencyException) when (!Exists(id))
		{
			return false;
		}

		return true;
	}

	public async Task<bool> DeleteAsync(int id)
	{
		// ExecuteDeleteAsync issues a set-based delete in the database without using the change
		// tracker. It removes every row for the device, so three matching rows give three deleted
		// rows and true.
		var rowsDeleted = await _dbContext.TriggerCapabilities
			.Where(item => item.DeviceId == id)
			.ExecuteDeleteAsync();
		return rowsDeleted > 0;
	}

	private bool Exists(int id)
	{
		return _dbContext.TriggerCapabilities.Any(e => e.DeviceId == id);
	}
}
