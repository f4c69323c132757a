/*
 * Reads a device's network settings by posting a JSON request to a fixed CGI path and reducing the
 * reply to one NetworkProperties value. The reply is checked in stages: HTTP status, then whether
 * data or an error object is present, then the choice of one network interface, then IPv4 before
 * IPv6. Each failure shown surfaces as a DeviceCommunicationException carrying an HTTP status, so
 * the method throws rather than returning null. The two private mappers pick the current address
 * by the configuration mode and fall back to a link-local one.
 */
using System.Net;
using System.Net.Http.Json;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Properties.Dto;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.DeviceCommunication.Service.Properties;

public class NetworkPropertiesClient : INetworkPropertiesClient
{
    private readonly IHttpClientFactory _httpClientFactory;
    private static readonly Uri GetNetworkPropertiesUri = new Uri("/axis-cgi/network_settings.cgi", UriKind.Relative);

    // Errors that require their own handling
    private const int InternalErrorCode = 1000;
    private const int UnauthorizedErrorCode = 4002;

    public NetworkPropertiesClient(IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
    }

    public async Task<NetworkProperties?> GetNetworkPropertiesAsync(ConnectInfo connectInfo, CancellationToken cancellationToken )
    {
        var client = _httpClientFactory.CreateClient(HttpClientIds.Device);
        var requestBody = new GetNetworkPropertiesRequestDto("1.0", "adm", "getNetworkInfo");

        var response = await client.PostAsJsonAsync(new Uri(connectInfo.Uri, GetNetworkPropertiesUri), requestBody, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(response.StatusCode));
        }

        var responseContent = await response.Content.ReadFromJsonAsync<GetNetworkPropertiesResponseDto>(cancellationToken);

        // With no data, the error object decides the status: no error object or code 1000 gives
        // InternalServerError, code 4002 gives Unauthorized, and any other code gives BadRequest.
        // A body that deserializes to null also lands here and gives InternalServerError.
        if (responseContent?.Data == null)
        {

            if(responseContent?.NetworkError == null)
            {
                throw new DeviceCommunicationException(
                    new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
            }
            if (responseContent.NetworkError.Error == InternalErrorCode)
            {
                throw new DeviceCommunicationException(
                    new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
            }
            if (responseContent.NetworkError.Error == UnauthorizedErrorCode)
            {
                throw new DeviceCommunicationException(
                    new DeviceCommunicationErrorCode(HttpStatusCode.Unauthorized));
            }
            
            throw new DeviceCommunicationException(
                new DeviceCommunicationErrorCode(HttpStatusCode.BadRequest));
        }

        // IPv4 is preferred: an enabled IPv4 configuration is returned even when IPv6 is also
        // enabled, and an interface with both disabled gives InternalServerError.
        var networkInterface = GetActiveNetworkInterface(responseContent.Data);

        if (networkInterface.Ipv4.Enabled)
        {
            return GetIpv4NetworkProperties(networkInterface.Ipv4);
        }

        if (networkInterface.Ipv6.Enabled)
        {
            return GetIpv6NetworkProperties(networkInterface.Ipv6);
        }

        throw new DeviceCommunicationException(
            new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
    }

    /// <summary>
    /// Picks the interface to report. A single interface is used whatever its state. With several,
    /// the first whose state is exactly "up" is taken, so with states "down" and "up" the second
    /// one wins. An empty list, or one where none is up, throws InternalServerError.
    /// </summary>
    private static NetworkInterface GetActiveNetworkInterface(NetworkData data)
    {
        if (data.NetworkInterfaces.Length == 1)
        {
            return data.NetworkInterfaces.First();
        }

        return data.NetworkInterfaces.FirstOrDefault(d => d.State == "up") ??
               throw new DeviceCommunicationException(
                   new DeviceCommunicationErrorCode(HttpStatusCode.InternalServerError));
    }

    /// <summary>
    /// Separates the configured static values from the address currently in use. Missing routers
    /// and static entries become empty strings or a prefix length of 0, and DHCP is reported only
    /// when the mode string is exactly "dhcp".
    /// </summary>
    private static NetworkProperties GetIpv4NetworkProperties(Ipv4 ipv4Config)
    {
        var defaultRouter = ipv4Config.DefaultRouter ?? string.Empty;
        // Only the first static configuration is read; a missing or empty list gives empty values.
        var staticConfigIpv4Address = ipv4Config.StaticAddressConfigurations?.FirstOrDefault()?.Address ?? string.Empty;
        var staticConfigIpv4PrefixLength = ipv4Config.StaticAddressConfigurations?.FirstOrDefault()?.PrefixLength ?? 0;
        var ipv4StaticDefaultRouter = ipv4Config.StaticDefaultRouter ?? string.Empty;
        var configMode = ipv4Config.ConfigurationMode;

        // The current address is the first whose origin equals the mode, else the first link-local
        // one. In mode "dhcp" with link-local and dhcp entries, the dhcp entry wins; with only a
        // link-local entry, that one is used. No match gives an empty address and prefix 0.
        var address = ipv4Config.Addresses.FirstOrDefault(o => o.Origin == configMode) ??
                      ipv4Config.Addresses.FirstOrDefault(o => o.Origin.Equals("linkLocal", StringComparison.Ordinal));
        var ipv4Address = address?.Address ?? string.Empty;
        var ipv4PrefixLength = address?.PrefixLength ?? 0;

        return new NetworkProperties(
            IsUsingDhcp: configMode == "dhcp",
            StaticIpAddress: staticConfigIpv4Address,
            StaticPrefixLength: new PrefixLength(staticConfigIpv4PrefixLength),
            StaticDefaultRouter: ipv4StaticDefaultRouter,
            CurrentIpAddress: ipv4Address,
            CurrentPrefixLength: new PrefixLength(ipv4PrefixLength),
            CurrentDefaultRouter: defaultRouter
        );
    }

    /// <summary>
    /// IPv6 values go into the same NetworkProperties fields as the IPv4 ones.
    /// </summary>
    private static NetworkProperties GetIpv6NetworkProperties(Ipv6 ipv6Config)
    {
        var defaultRouter = ipv6Config.DefaultRouter;
        var staticConfigIpv6Address = ipv6Config.StaticAddressConfigurations?.FirstOrDefault()?.Address ?? string.Empty;
        var staticConfigIpv6PrefixLength = ipv6Config.StaticAddressConfigurations?.FirstOrDefault()?.PrefixLength ?? 0;
        var ipv6StaticDefaultRouter = ipv6Config.StaticDefaultRouter;
        // A missing mode becomes an empty string, so the first match can only be an address with
        // an empty origin before the link-local fallback applies.
        var configMode = ipv6Config.ConfigurationMode ?? string.Empty;
        var address = ipv6Config.Addresses.FirstOrDefault(o => o.Origin == configMode) ??
                      ipv6Config.Addresses.FirstOrDefault(o => o.Origin.Equals("linkLocal", StringComparison.Ordinal));
        // Unlike the IPv4 path, the current address and both routers are passed on without an
        // empty-string fallback.
        var ipv6Address = address?.Address;
        var ipv6PrefixLength = address?.PrefixLength ?? 0;
        return new NetworkProperties(
            IsUsingDhcp: configMode == "dhcp",
            StaticIpAddress: staticConfigIpv6Address,
            StaticPrefixLength: new PrefixLength(staticConfigIpv6PrefixLength),
            StaticDefaultRouter: ipv6StaticDefaultRouter,
            CurrentIpAddress: ipv6Address,
            CurrentPrefixLength: new PrefixLength(ipv6PrefixLength),
            CurrentDefaultRouter: defaultRouter
        );
    }
}
