/*
 * Declares asynchronous storage operations for JobLastRun records, which are found and deleted by
 * a string key.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IJobLastRunRepository
{
    Task<IEnumerable<JobLastRun>?> GetAsync();

    Task<JobLastRun?> FindAsync(string key);

    Task<JobLastRun?> AddAsync(JobLastRun item);

    Task<bool> UpdateAsync(JobLastRun item);

    Task<bool> DeleteAsync(string key);
}
