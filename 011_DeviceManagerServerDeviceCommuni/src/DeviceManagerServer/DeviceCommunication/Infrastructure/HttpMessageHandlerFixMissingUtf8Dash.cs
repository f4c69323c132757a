namespace DeviceManagerServer.DeviceCommunication.Infrastructure;

/// <summary>
/// Reads a response charset given as "utf8" as "utf-8", which .NET knows.
/// </summary>
public class HttpMessageHandlerFixMissingUtf8Dash : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var response = await base.SendAsync(request, cancellationToken);
        var contentType = response.Content?.Headers.ContentType;
        if (contentType != null && string.Equals(contentType.CharSet, "utf8", StringComparison.OrdinalIgnoreCase))
        {
            contentType.CharSet = "utf-8";
        }
        return response;
    }
}
