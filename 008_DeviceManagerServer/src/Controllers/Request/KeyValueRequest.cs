/*
 * Carries one optional key and value and copies both onto a KeyValue entity; nulls pass through
 * unchanged.
 */
using DeviceManagerServer.Models.Entities;

namespace DeviceManagerServer.Controllers.Request;

public class KeyValueRequest
{
    public string? Key { get; set; }
    public string? Value { get; set; }
}

public static class KeyValueRequestExtensions
{
    public static KeyValue ToKeyValue(this KeyValueRequest request)
    {
        return new KeyValue
        {
            Key = request.Key,
            Value = request.Value
        };
    }
}
