// Stand-in for the maker's Axis.DeviceDiscovery.Bonjour library: DiscoverDevices, written from its callers.
// Browses by mDNS / DNS-SD (Makaretu.Dns.Multicast) for the devices' "_http._tcp.local" service on the loopback interface.
using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using Makaretu.Dns;

namespace Axis.DeviceDiscovery.Bonjour;

public class DiscoverDevices : IDiscoverDevices
{
    private static readonly DomainName ServiceName = new("_http._tcp.local");

    // Instance names already reported.
    private readonly HashSet<DomainName> reported = new();

    public event EventHandler<DeviceInfoEventArgs>? OnDeviceInfo;

    public async Task GetDevicesAsync(CancellationToken cancellationToken)
    {
        // Loopback only: the library leaves loopback out of its own interface list, so it is handed back here.
        using var mdns = new MulticastService(_ => NetworkInterface.GetAllNetworkInterfaces()
            .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback && n.OperationalStatus != OperationalStatus.Down))
        {
            UseIpv6 = false,
        };
        mdns.AnswerReceived += (_, e) => OnAnswer(mdns, e.Message);
        mdns.Start();
        try
        {
            // Asks again after 1, 2, 4, ... seconds (at most a minute apart) until the caller cancels.
            for (var wait = 1; ; wait = Math.Min(wait * 2, 60))
            {
                mdns.SendQuery(ServiceName, type: DnsType.PTR);
                await Task.Delay(TimeSpan.FromSeconds(wait), cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // discovery ends when the caller cancels
        }
        finally
        {
            mdns.Stop();
        }
    }

    private void OnAnswer(MulticastService mdns, Message message)
    {
        var records = message.Answers.Concat(message.AdditionalRecords).ToList();
        var texts = records.OfType<TXTRecord>().Where(t => t.Name!.IsSubdomainOf(ServiceName)).ToList();

        // An instance named without its TXT record is asked for it.
        foreach (var ptr in records.OfType<PTRRecord>().Where(p => p.Name == ServiceName))
        {
            if (!texts.Any(t => t.Name == ptr.DomainName))
            {
                mdns.SendQuery(ptr.DomainName, type: DnsType.TXT);
            }
        }

        foreach (var txt in texts)
        {
            var properties = txt.Strings
                .Select(s => s.Split('=', 2))
                .GroupBy(kv => kv[0].ToLowerInvariant())
                .ToDictionary(g => g.Key, g => g.First().ElementAtOrDefault(1) ?? string.Empty);
            if (!properties.ContainsKey("macaddress") && !properties.ContainsKey("serialnumber"))
            {
                continue;
            }

            lock (reported)
            {
                if (!reported.Add(txt.Name!))
                {
                    continue;
                }
            }

            var device = new DeviceInfo
            {
                MacAddress = properties.GetValueOrDefault("macaddress", string.Empty),
                SerialNumber = properties.GetValueOrDefault("serialnumber", string.Empty),
                NiceName = properties.GetValueOrDefault("nicename", string.Empty),
                IpV4Address = ParseAddress(properties.GetValueOrDefault("ipv4")),
                IpV4LinkLocalAddress = ParseAddress(properties.GetValueOrDefault("ipv4linklocal")),
                HttpPort = ParsePort(properties.GetValueOrDefault("httpport")),
                HttpsPort = ParsePort(properties.GetValueOrDefault("httpsport")),
            };
            OnDeviceInfo?.Invoke(this, new DeviceInfoEventArgs(device, true));
        }
    }

    private static IPAddress? ParseAddress(string? text) => IPAddress.TryParse(text, out var address) ? address : null;

    private static int ParsePort(string? text) => int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var port) ? port : 0;
}
