// Stand-in for a network camera: the state it keeps between calls (parameters, users, clock, apps, certificates, SIP).
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Security.Cryptography.X509Certificates;

namespace DeviceStandIn;

public sealed record InstalledApp(string Name, string NiceName, string Version, string ConfigurationPage);

public sealed class StoredCertificate
{
    public required string Alias { get; init; }
    public X509Certificate2? Certificate { get; set; }
    public RSA? Key { get; set; }
}

public sealed class Dot1XConfiguration
{
    public List<string> CaCertificateIds { get; set; } = new();
    public string ClientCertificateId { get; set; } = "";
}

/// <summary>One device's state; every handler reads and writes it under <see cref="Lock"/>.</summary>
public sealed class DeviceState
{
    public object Lock { get; } = new();
    public DeviceOptions Options { get; }
    public FirmwareNumber Firmware { get; }

    /// <summary>param.cgi parameters, full "root." keys.</summary>
    public Dictionary<string, string> Parameters { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>User name to password and groups; empty while the device waits for its first user.</summary>
    public Dictionary<string, (string Password, string Group, string SubGroups)> Users { get; } = new();

    public TimeSpan ClockOffset { get; set; }
    public List<InstalledApp> Apps { get; } = new();
    public Dictionary<string, StoredCertificate> Certificates { get; } = new();
    public Dictionary<string, string> CaCertificates { get; } = new();
    public string? TlsCertificateId { get; set; }
    public Dot1XConfiguration? Dot1X { get; set; }
    /// <summary>The call service's SIP configuration, SIP accounts and DTMF configurations (by id), on a device started with --sip.</summary>
    public JsonObject SipConfiguration { get; set; } = new() { ["SIPEnabled"] = false, ["SIPPort"] = 5060, ["SIPTLSPort"] = 5061 };
    public Dictionary<string, JsonObject> SipAccounts { get; } = new();
    public Dictionary<string, JsonObject> DtmfConfigurations { get; } = new();
    public int LastCallServiceId { get; set; }
    public int RestartCount { get; set; }
    public string ResetSource { get; set; } = "power";

    public DeviceState(DeviceOptions o)
    {
        Options = o;
        Firmware = FirmwareNumber.Parse(o.Firmware);
        if (!o.FactoryDefault) Users[o.User] = (o.Password, "root", "admin:operator:viewer:ptz");

        var hardwareId = Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(o.Model)), 0, 2);
        Set("root.Brand.Brand", o.Brand);
        Set("root.Brand.ProdFullName", $"{o.Brand} {o.Model} {o.ProductType}");
        Set("root.Brand.ProdShortName", $"{o.Brand} {o.Model}");
        Set("root.Brand.ProdNbr", o.Model);
        Set("root.Brand.ProdType", o.ProductType);
        Set("root.Properties.API.HTTP.Version", "3");
        Set("root.Properties.EmbeddedDevelopment.Version", o.EmbeddedDevelopmentVersion);
        Set("root.Properties.Firmware.Version", o.Firmware);
        Set("root.Properties.System.HardwareID", hardwareId);
        Set("root.Properties.System.SerialNumber", o.Serial);
        Set("root.Network.HTTP.AuthenticationPolicy", o.Auth);
        Set("root.Network.Resolver.ObtainFromDHCP", "no");
        Set("root.Network.IPAddress", o.Address.ToString());
        Set("root.Network.SubnetMask", "255.0.0.0");
        Set("root.Network.DefaultRouter", "0.0.0.0");
        Set("root.Network.eth0.IPAddress", o.Address.ToString());
        Set("root.Network.eth0.SubnetMask", "255.0.0.0");
        Set("root.Network.eth0.MACAddress", o.Mac);
        Set("root.Network.Routing.DefaultRouter", "0.0.0.0");
        Set("root.Network.HTTP.Port", o.Port.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Set("root.Network.HTTPS.Port", o.HttpsPort.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Set("root.Network.Bonjour.FriendlyName", o.Name);
        Set("root.Time.SyncSource", "None");
        Set("root.Time.ObtainFromDHCP", "no");
        Set("root.Time.NTP.Server", "0.0.0.0");
        Set("root.Time.DST.Enabled", "no");
        Set("root.Time.POSIXTimeZone", "UTC0");
    }

    private void Set(string key, string value) => Parameters[key] = value;

    public static string FullKey(string key) =>
        key.StartsWith("root.", StringComparison.OrdinalIgnoreCase) || key.Equals("root", StringComparison.OrdinalIgnoreCase)
            ? key : "root." + key;

    public bool SetupRequired => Users.Count == 0;

    public DateTime UtcNow => DateTime.UtcNow + ClockOffset;

    public PosixTimeZone TimeZone => PosixTimeZone.Parse(Parameters["root.Time.POSIXTimeZone"]);

    public bool DstEnabled => string.Equals(Parameters["root.Time.DST.Enabled"], "yes", StringComparison.OrdinalIgnoreCase);

    /// <summary>UTC offset of the device's local time at a UTC instant.</summary>
    public TimeSpan UtcOffsetAt(DateTime utc) => TimeZone.OffsetAt(utc, DstEnabled);

    /// <summary>
    /// Unlike a real camera, which sets its clock, this keeps only an offset from this machine's
    /// clock, and the offset is lost when the process ends.
    /// </summary>
    public void SetClockUtc(DateTime utc) => ClockOffset = utc - DateTime.UtcNow;

    /// <summary>
    /// Unlike a real camera, which reboots and drops its connections, this only counts the restart
    /// and records its source; the process keeps running and its state is kept.
    /// </summary>
    public void Restart(string source)
    {
        RestartCount++;
        ResetSource = source;
        Console.WriteLine($"[{Options.Name}] restarted ({source}), restart #{RestartCount}");
    }
}

/// <summary>A dotted firmware number compared part by part ("9.30.0" &lt; "10.12.1").</summary>
public readonly record struct FirmwareNumber(int[] Parts) : IComparable<FirmwareNumber>
{
    public static FirmwareNumber Parse(string s) =>
        new(s.Split('.', '-', '_').TakeWhile(p => p.Length > 0 && p.All(char.IsDigit)).Select(int.Parse).ToArray());

    public int CompareTo(FirmwareNumber other)
    {
        for (var i = 0; i < Math.Max(Parts.Length, other.Parts.Length); i++)
        {
            var c = (i < Parts.Length ? Parts[i] : 0).CompareTo(i < other.Parts.Length ? other.Parts[i] : 0);
            if (c != 0) return c;
        }
        return 0;
    }

    public bool AtLeast(string version) => CompareTo(Parse(version)) >= 0;
}
