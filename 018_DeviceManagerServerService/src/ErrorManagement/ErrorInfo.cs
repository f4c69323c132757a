/*
 * Builds a dictionary of up to two entries from the header and detail pairs, adding each only when
 * its key is non-null. Equal keys make the second Add throw ArgumentException.
 */
namespace DeviceManagerServer.Service.ErrorManagement;

public class ErrorInfo
{
    public string? HeaderKey { get; init; }
    public string? HeaderText { get; init; }
    public string? DetailHeader { get; init; }
    public object? Detail { get; init; }

    public Dictionary<string, object?> ToDictionary()
    {
        var result = new Dictionary<string, object?>();
        if (HeaderKey is not null)
        {
            result.Add(HeaderKey, HeaderText);
        }
        if (DetailHeader is not null)
        {
            result.Add(DetailHeader, Detail);
        }

        return result;
    }
}
