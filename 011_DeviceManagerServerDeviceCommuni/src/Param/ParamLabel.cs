/*
 * Gathers the fixed parameter key strings used with the param.cgi client, each exposed as a
 * read-only static property returning a constant path. Most keys carry the root. prefix. The
 * unprefixed time keys and the embedded development version omit it. The Root* time entries repeat
 * three of those time keys with the prefix, so a caller must pick the form its request expects.
 */
namespace DeviceManagerServer.DeviceCommunication.Service.Param;

public static class ParamLabel
{
    public static string SerialNumber
    {
        get => "root.Properties.System.SerialNumber";
    }
    
    // Firmware version
    public static string Firmware
    {
        get => "root.Properties.Firmware.Version";
    }
    
    // Product name of the device (Q3538)
    public static string ProductName
    {
        get => "root.Brand.ProdShortName";
    }

    // Product type of the device (Network Camera)
    public static string ProductType
    {
        get => "root.Brand.ProdType";
    }
    
    // Authentication type (basic/digest)
    public static string AuthType
    {
        get => "root.Network.HTTP.AuthenticationPolicy";
    }
    
    // HTTP/HTTPS Configuration
    public static string HttpVersion
    {
        get => "root.Properties.API.HTTP.Version";
    }
    
    // Time
    public static string SyncSource
    {
        get => "Time.SyncSource";
    }

    public static string TimeDhcp
    {
        get => "Time.ObtainFromDHCP";
    }

    public static string NtpServer
    {
        get => "Time.NTP.Server";
    }

    public static string DstEnabled
    {
        get => "Time.DST.Enabled";
    }

    public static string PosixTimeZone
    {
        get => "Time.POSIXTimeZone";
    }
    
    /// <summary>
    /// Prefixed twins of DstEnabled, SyncSource and NtpServer above: the same parameter names with
    /// root. in front.
    /// </summary>
    public static string RootDstEnabled
    {
        get => "root.Time.DST.Enabled";
    }
    
    public static string RootSyncSource
    {
        get => "root.Time.SyncSource";
    }
    
    public static string RootNtpServer
    {
        get => "root.Time.NTP.Server";
    }
    
    //  HardwareID
    public static string HardwareId
    {
        get => "root.Properties.System.HardwareID";
    }

    // Network
    public static string IsUsingDhcp
    {
        get => "root.Network.Resolver.ObtainFromDHCP";
    }
    
    /// <summary>
    /// The Static* keys name the configured addresses directly under root.Network, a different set
    /// of parameters from the Current* keys below.
    /// </summary>
    public static string StaticIpAddress
    {
        get => "root.Network.IPAddress";
    }
    
    public static string StaticSubnetMask
    {
        get => "root.Network.SubnetMask";
    }
    
    public static string StaticDefaultRouter
    {
        get => "root.Network.DefaultRouter";
    }

    /// <summary>
    /// Current values are read from the eth0 interface group rather than the root.Network entries
    /// used by the Static* keys.
    /// </summary>
    public static string CurrentIpAddress
    {
        get => "root.Network.eth0.IPAddress";
    }

    public static string CurrentSubnetMask
    {
        get => "root.Network.eth0.SubnetMask";
    }

    public static string CurrentDefaultRouter
    {
        // Unlike the other two Current* keys, the router comes from root.Network.Routing and not
        // from eth0.
        get => "root.Network.Routing.DefaultRouter";
    }

    /// <summary>
    /// Has no root. prefix, unlike Firmware and the other Properties keys above.
    /// </summary>
    public static string EmbeddedDevelopmentVersion
    {
        get => "Properties.EmbeddedDevelopment.Version";
    }
}
