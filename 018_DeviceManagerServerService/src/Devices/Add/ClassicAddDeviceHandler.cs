/*
 * Reads the properties AddDeviceService needs from a device. Basic properties come from an
 * anonymous request, the single auth-type parameter together with the URI scheme decides the
 * security mode, and network properties are passed through from their client.
 */
using System.Net;
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.DeviceCommunication.Service.Properties;
using DeviceManagerServer.DeviceCommunication.Service.Status;
using DeviceManagerServer.DeviceCommunication.Service.User;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.Service.Devices.Add;

public class ClassicAddDeviceHandler(IBasicPropertyClient basicPropertyClient, IParamCgiClient paramClient,
    INetworkPropertiesClient networkPropertiesClient, IDeviceResponseHeaderClient deviceResponseHeaderClient,
    IDeviceUserClient deviceUserClient)
    : AddDeviceHandler(deviceResponseHeaderClient, deviceUserClient), IAddDeviceHandler
{
    private IBasicPropertyClient basicProperties = basicPropertyClient;
    private IParamCgiClient paramCgiClient = paramClient;
    private INetworkPropertiesClient networkProperties = networkPropertiesClient;
    /// <summary>
    /// Built once per handler and reused for every auth-type parameter query.
    /// </summary>
    private readonly DeviceParameterGroupLabel authPolicyLabel =
        new(ParamLabel.AuthType);

    public async Task<DeviceProperties> GetDevicePropertiesAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        var basicProperties = await this.basicProperties.GetBasicAnonymousPropertiesAsync(connectInfo, ct);
        // A missing response becomes an ArgumentException, which AddDeviceService reports as an
        // unexpected device response.
        if (basicProperties == null)
        {
            throw new ArgumentException("Incorrect response from device when fetching basic device info.",
                nameof(connectInfo));
        }

        var authValues = (await paramCgiClient.GetParametersAsync(connectInfo, authPolicyLabel, ct)).ToList();
        // Any scheme other than http, not only https, counts as HTTPS.
        var httpScheme = connectInfo.Uri.Scheme == Uri.UriSchemeHttp ? HttpScheme.Http : HttpScheme.Https;
        // Exactly one returned value is required; none or several give AuthenticationSchemes.None.
        var authScheme = authValues.Count == 1
            ? authValues.First().Value.ToAuthenticationSchemes()
            : AuthenticationSchemes.None;
        var securityMode = SecurityModeUtils.Generate(httpScheme, authScheme);

        return new DeviceProperties(basicProperties, securityMode);
    }

    /// <summary>
    /// Passes straight through, so the client's exceptions reach the caller unchanged.
    /// </summary>
    public async Task<NetworkProperties> GetNetworkPropertiesAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        return await networkProperties.GetNetworkPropertiesAsync(connectInfo, ct);
    }
}
