namespace DeviceManagerServer.DeviceCommunication.Infrastructure;

/// <summary>
/// Sends request bodies with a Content-Length instead of chunked transfer encoding.
/// </summary>
public class HttpMessageHandlerDisableChunkEncoding : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        if (request.Content != null)
        {
            await request.Content.LoadIntoBufferAsync(cancellationToken);
            request.Headers.TransferEncodingChunked = false;
        }
        return await base.SendAsync(request, cancellationToken);
    }
}
