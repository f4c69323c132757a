/*
 * HTTP pipeline handler that, when a device answers 401, removes that host's cached credential and
 * resends the request once. Removing the entry makes the next credential lookup for the host
 * reload it from the repository.
 */
using System.Net;
using System.Net.Http;

namespace DeviceManagerServer.Service.Devices.Communication;

public class HttpMessageHandlerDiscardCredentialCacheOnUnauthorized(IDeviceCredentialMemoryCache deviceCredentialMemoryCache) : DelegatingHandler
{
    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        var response = await base.SendAsync(request, cancellationToken);
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            DiscardCachedCredential(request);
            // A second 401 is returned to the caller unchanged, with no further retry.
            response = await base.SendAsync(request, cancellationToken);
        }
        return response;
    }

    private void DiscardCachedCredential(HttpRequestMessage request)
    {
        string? host = request.RequestUri?.Host;
        if (host != null)
        {
            deviceCredentialMemoryCache.Remove(host);
        }
    }
}
