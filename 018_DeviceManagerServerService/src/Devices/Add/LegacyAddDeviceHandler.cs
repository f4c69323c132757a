/*
 * Reads device settings through a parameter client and turns them into domain objects used when
 * adding a device. The constructor builds two fixed label lists. Each Get method asks for one list
 * in a single call, then picks each value by a case-insensitive key match. Device properties
 * combine identity fields with a security mode built from the URI scheme and the
 * authentication-type parameter. Network properties parse the DHCP flag, addresses and prefix
 * lengths. The header and user clients are passed straight to the base class.
 */
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.DeviceCommunication.Service.Status;
using DeviceManagerServer.DeviceCommunication.Service.User;
using DeviceManagerServer.Domain.Device;

namespace DeviceManagerServer.Service.Devices.Add;

public class LegacyAddDeviceHandler : AddDeviceHandler, IAddDeviceHandler
{
    /// <summary>
    /// Source of every parameter value read by both Get methods; set only in the constructor.
    /// </summary>
    private IParamCgiClient paramClient;
    private readonly List<DeviceParameterGroupLabel> basicPropertiesLabels;
    private readonly List<DeviceParameterGroupLabel> networkPropertiesLabels;

    public LegacyAddDeviceHandler(IParamCgiClient paramClient, IDeviceResponseHeaderClient deviceResponseHeaderClient, IDeviceUserClient deviceUserClient) : base(deviceResponseHeaderClient, deviceUserClient)
    {
        this.paramClient = paramClient;

        // Labels requested by GetDevicePropertiesAsync. Every label except AuthType is looked up
        // with First, so a response missing one of them throws InvalidOperationException.
        basicPropertiesLabels =
        [
            new DeviceParameterGroupLabel(ParamLabel.SerialNumber),
            new DeviceParameterGroupLabel(ParamLabel.Firmware),
            new DeviceParameterGroupLabel(ParamLabel.ProductName),
            new DeviceParameterGroupLabel(ParamLabel.ProductType),
            new DeviceParameterGroupLabel(ParamLabel.AuthType),
            new DeviceParameterGroupLabel(ParamLabel.HardwareId)
        ];

        // Labels requested by GetNetworkPropertiesAsync. All of them are looked up with First, so
        // any missing key throws InvalidOperationException.
        networkPropertiesLabels =
        [
            new DeviceParameterGroupLabel(ParamLabel.IsUsingDhcp),
            new DeviceParameterGroupLabel(ParamLabel.StaticIpAddress),
            new DeviceParameterGroupLabel(ParamLabel.StaticSubnetMask),
            new DeviceParameterGroupLabel(ParamLabel.StaticDefaultRouter),
            new DeviceParameterGroupLabel(ParamLabel.CurrentIpAddress),
            new DeviceParameterGroupLabel(ParamLabel.CurrentSubnetMask),
            new DeviceParameterGroupLabel(ParamLabel.CurrentDefaultRouter)
        ];
    }

    public async Task<DeviceProperties> GetDevicePropertiesAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        // ToList materializes the response once, so the lookups below scan a list instead of
        // enumerating the returned sequence again.
        var parameters = (await paramClient.GetParametersAsync(connectInfo, basicPropertiesLabels, ct)).ToList();

        // Assume the keys are set correctly
        var basicProperties = new BasicProperties(
            parameters.First(p => p.Key.Equals(ParamLabel.SerialNumber, StringComparison.OrdinalIgnoreCase)).Value,
            new FirmwareVersion(parameters.First(p => p.Key.Equals(ParamLabel.Firmware, StringComparison.OrdinalIgnoreCase)).Value),
            parameters.First(p => p.Key.Equals(ParamLabel.ProductName, StringComparison.OrdinalIgnoreCase)).Value,
            "Axis",
            parameters.First(p => p.Key.Equals(ParamLabel.ProductType, StringComparison.OrdinalIgnoreCase)).Value,
            parameters.First(p => p.Key.Equals(ParamLabel.HardwareId, StringComparison.OrdinalIgnoreCase)).Value);

        var httpScheme = connectInfo.Uri.Scheme == Uri.UriSchemeHttp ? HttpScheme.Http : HttpScheme.Https;
        var authType = parameters
            .FirstOrDefault(p => p.Key.Equals(ParamLabel.AuthType, StringComparison.OrdinalIgnoreCase));
        // When the AuthType parameter is absent, the literal 0 gives the enum value with no flags
        // set. Otherwise the parameter string is converted by ToAuthenticationSchemes.
        var authenticationSchemes = authType is null ? 0 : authType.Value.ToAuthenticationSchemes();
        
        
        // The security mode needs both the transport scheme and the authentication schemes, so it
        // is computed only after both are known.
        var securityMode = SecurityModeUtils.Generate(httpScheme, authenticationSchemes);

        return new DeviceProperties(basicProperties, securityMode);
    }

    public async Task<NetworkProperties> GetNetworkPropertiesAsync(ConnectInfo connectInfo, CancellationToken ct)
    {
        // Follows the same single-request pattern, using the network label list. The DHCP flag
        // becomes true only for the exact lowercase string yes, because == compares ordinally; Yes
        // or true give false.
        var parameters = (await paramClient.GetParametersAsync(connectInfo, networkPropertiesLabels, ct)).ToList();

        // Assume the keys are set correctly
        var isUsingDhcp = parameters.First(p => p.Key.Equals(ParamLabel.IsUsingDhcp, StringComparison.OrdinalIgnoreCase)).Value == "yes";
        var staticIpAddress = parameters.First(p => p.Key.Equals(ParamLabel.StaticIpAddress, StringComparison.OrdinalIgnoreCase)).Value;
        // Subnet masks are wrapped in PrefixLength straight from the raw parameter string, and the
        // same is done for the current mask below.
        var staticSubnetMask = new PrefixLength(parameters.First(p => p.Key.Equals(ParamLabel.StaticSubnetMask, StringComparison.OrdinalIgnoreCase)).Value);
        var staticDefaultRouter = parameters.First(p => p.Key.Equals(ParamLabel.StaticDefaultRouter, StringComparison.OrdinalIgnoreCase)).Value;
        var currentIpAddress = parameters.First(p => p.Key.Equals(ParamLabel.CurrentIpAddress, StringComparison.OrdinalIgnoreCase)).Value;
        var currentSubnetMask = new PrefixLength(parameters.First(p => p.Key.Equals(ParamLabel.CurrentSubnetMask, StringComparison.OrdinalIgnoreCase)).Value);
        var currentDefaultRouter = parameters.First(p => p.Key.Equals(ParamLabel.CurrentDefaultRouter, StringComparison.OrdinalIgnoreCase)).Value;

        // Static and current values are returned side by side. Nothing here checks that they agree
        // or that the static ones apply when DHCP is on.
        return new NetworkProperties(
            isUsingDhcp,
            staticIpAddress,
            staticSubnetMask,
            staticDefaultRouter,
            currentIpAddress,
            currentSubnetMask,
            currentDefaultRouter);
    }
}
