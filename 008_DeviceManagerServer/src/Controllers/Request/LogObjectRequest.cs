/*
 * Carries a log entry with its key/value lines and maps the whole tree onto LogObject and
 * LogKeyValue entities. ToLogObject copies the top-level fields and turns each LogKeyValueRequest
 * into a new LogKeyValue, gathered into a list. With the default empty collection, the entity gets
 * an empty list. Each line's LogId is copied as sent rather than taken from the parent.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class LogObjectRequest
{
    public int LogId { get; set; }
    public DateTime? TimeStamp { get; set; }
    public int? LogType { get; set; }
    public ICollection<LogKeyValueRequest> LogKeyValues { get; set; } = new List<LogKeyValueRequest>();
}

public class LogKeyValueRequest
{
    public int KeyValueId { get; set; }
    public int? Key { get; set; }
    public string? Value { get; set; }
    public int? LogId { get; set; }
}

public static class LogObjectRequestExtensions
{
    public static LogObject ToLogObject(this LogObjectRequest request)
    {
        return new LogObject
        {
            LogId = request.LogId,
            TimeStamp = request.TimeStamp,
            LogType = request.LogType,
            LogKeyValues = request.LogKeyValues.Select(kv => new LogKeyValue
            {
                KeyValueId = kv.KeyValueId,
                Key = kv.Key,
                Value = kv.Value,
                LogId = kv.LogId,
            }).ToList()
        };
    }
}
