/*
 * Declares async JobLastRun storage keyed by string. Update takes only the record, with no
 * separate key argument.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Repository.Database;

public interface IJobLastRunRepository
{
    public Task<IEnumerable<JobLastRun>> GetAsync();
    public Task<JobLastRun> FindAsync(string key);
    public Task<JobLastRun> AddAsync(JobLastRun item);
    public Task<bool> UpdateAsync(JobLastRun item);
    public Task<bool> DeleteAsync(string key);
}
