/*
 * Maps a job's last-run record, its key and timestamp, to a response one to one.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Response;

public class JobLastRunResponse
{
    /// <summary>
    /// Key is copied as stored, and nothing checks it for null.
    /// </summary>
    public string Key { get; set; }
    public DateTime Timestamp { get; set; }
}

public static class JobLastRunResponseExtensions
{
    public static JobLastRunResponse ToJobLastRunResponse(this JobLastRun jobLastRun)
    {
        return new JobLastRunResponse
        {
            Key = jobLastRun.Key,
            Timestamp = jobLastRun.Timestamp,
        };
    }
}
