/*
 * Exposes a stored key-value pair to clients as a response object; the extension copies Key and
 * Value unchanged into a new instance.
 */
namespace DeviceManagerServer.Controllers.Response
{
    public class KeyValueResponse
    {
        public string? Key { get; set; }
        public string? Value { get; set; }
    }

    public static class KeyValueResponseExtensions
    {
        public static KeyValueResponse ToKeyValueResponse(this Models.Entities.KeyValue kv)
        {
            return new KeyValueResponse
            {
                Key = kv.Key,
                Value = kv.Value
            };
        }
    }
}
