// Stand-in for a network camera: which of its APIs its firmware version offers.
namespace DeviceStandIn;

public sealed record DeviceApi(string Id, string Name, string Version, string MinimumFirmware, string DocLink);

public sealed record ConfigApi(string Key, string VersionKey, string Version, string MinimumFirmware);

/// <summary>The APIs the stand-in knows; a device lists (and answers) those its firmware reaches.</summary>
public static class ApiCatalog
{
    public static readonly DeviceApi[] Apis =
    {
        new("api-discovery", "API Discovery Service", "1.0", "8.50", "/apidiscovery"),
        new("basic-device-info", "Basic Device Information", "1.1", "8.40", "/basicdeviceinfo"),
        new("network-settings", "Network Settings", "1.0", "9.10", "/network_settings"),
        new("fwmgmt", "Firmware Management", "1.10", "7.40", "/firmwaremanagement"),
        new("time-service", "Time API", "1.0", "9.30", "/time"),
    };

    public static readonly ConfigApi[] ConfigApis =
    {
        new("cert", "v1", "1.0", "11.0"),
        new("ssh", "v1", "1.0", "11.5"),
        new("network-settings", "v2", "2.0", "11.6"),
        new("oidcsetup", "v1", "1.0", "11.9"),
    };

    public static bool Has(DeviceState state, string id) =>
        Apis.Any(a => a.Id == id && state.Firmware.AtLeast(a.MinimumFirmware));

    public static bool HasConfig(DeviceState state, string key) =>
        ConfigApis.Any(a => a.Key == key && state.Firmware.AtLeast(a.MinimumFirmware));
}
