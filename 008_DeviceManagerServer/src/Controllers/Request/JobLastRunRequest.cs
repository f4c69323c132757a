/*
 * Carries a key and a timestamp from a client and copies both onto a JobLastRun entity without
 * checks.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class JobLastRunRequest
{
    public string? Key { get; set; }
    public DateTime Timestamp { get; set; }
}

public static class JobLastRunRequestExtensions
{
    public static JobLastRun ToJobLastRun(this JobLastRunRequest request)
    {
        return new JobLastRun
        {
            Key = request.Key,
            Timestamp = request.Timestamp
        };
    }
}
