// Stand-in for a network camera: announces the device by mDNS / DNS-SD on the loopback interface (Makaretu.Dns.Multicast).
using System.Globalization;
using System.Net.NetworkInformation;
using Makaretu.Dns;

namespace DeviceStandIn;

/// <summary>
/// Service "_http._tcp.local", instance = the device's name, SRV port = its HTTP port, A record = its address,
/// TXT: macaddress, serialnumber, nicename, ipv4, ipv4linklocal, httpport, httpsport.
/// </summary>
public sealed class MdnsAnnouncer : IDisposable
{
    public const string ServiceType = "_http._tcp";

    private readonly MulticastService mdns;
    private readonly ServiceDiscovery discovery;
    private readonly ServiceProfile profile;

    public MdnsAnnouncer(DeviceOptions o)
    {
        // Loopback only: the library leaves loopback out of its own interface list, so it is handed back here.
        mdns = new MulticastService(_ => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down))
        {
            UseIpv6 = false,
        };
        discovery = new ServiceDiscovery(mdns);
        profile = new ServiceProfile(new DomainName(new[] { o.Name }), new DomainName(ServiceType), (ushort)o.Port, new[] { o.Address })
        {
            HostName = new DomainName($"{o.MacHex.ToLowerInvariant()}.local"),
        };
        // The A record follows the host name set above.
        foreach (var a in profile.Resources.OfType<ARecord>()) a.Name = profile.HostName;
        foreach (var srv in profile.Resources.OfType<SRVRecord>()) srv.Target = profile.HostName;
        profile.AddProperty("macaddress", o.MacHex);
        profile.AddProperty("serialnumber", o.Serial);
        profile.AddProperty("nicename", o.Name);
        profile.AddProperty("ipv4", o.Address.ToString());
        profile.AddProperty("ipv4linklocal", o.LinkLocal!.ToString());
        profile.AddProperty("httpport", o.Port.ToString(CultureInfo.InvariantCulture));
        profile.AddProperty("httpsport", o.HttpsPort.ToString(CultureInfo.InvariantCulture));
    }

    public void Start()
    {
        discovery.Advertise(profile);
        mdns.Start();
        discovery.Announce(profile);
        Console.WriteLine($"mDNS: announcing '{profile.FullyQualifiedName}' on loopback ({string.Join("; ", profile.Resources.OfType<TXTRecord>().SelectMany(t => t.Strings))})");
    }

    public void Dispose()
    {
        try { discovery.Unadvertise(profile); } catch (Exception e) { Console.WriteLine("mDNS: " + e.Message); }
        discovery.Dispose();
        mdns.Stop();
    }
}
