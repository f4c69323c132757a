/*
 * Advertises test devices by mDNS on the loopback interface and runs the server's discovery job
 * against them. The job runs through a derived host whose DiscoverTimeout is 2 seconds, so each
 * discovery ends sooner. Announce registers the profiles and starts the multicast service.
 * DiscoverAsync posts filters and polls the job down to its single list of found devices. Dispose
 * shuts down the host, the advertisements and the multicast service in that order.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Text.Json.Nodes;
using Makaretu.Dns;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace DeviceManagerServer.Tests;

/// <summary>
/// The device discovery job through the real Program: devices announced here by mDNS on loopback, as the
/// stand-in device announces itself, are found by POST api/jobs/discovery/devices and read with GET of the job.
/// </summary>
[Collection(ServerCollection.Name)]
public sealed class DiscoveryTests(ServerFactory factory) : IDisposable
{
    /// <summary>
    /// Only loopback interfaces and IPv4 are used, so the announcements stay on this machine and
    /// match the 127.0.0.x addresses below.
    /// </summary>
    private readonly MulticastService mdns = new(_ => NetworkInterface.GetAllNetworkInterfaces()
        .Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback)) { UseIpv6 = false };

    private ServiceDiscovery? discovery;

    // Discovery ends once no device has been found for DiscoverTimeout seconds (5 by default).
    private readonly WebApplicationFactory<Program> server = factory.WithWebHostBuilder(b => b.UseSetting("DiscoverTimeout", "2"));

    /// <summary>
    /// Each device becomes an _http._tcp profile on port 80, with text properties for MAC, serial,
    /// name, addresses and ports. The multicast service starts only after every profile is
    /// advertised.
    /// </summary>
    private void Announce(params (string Name, string Mac, string Ip)[] devices)
    {
        discovery = new ServiceDiscovery(mdns);
        foreach (var (name, mac, ip) in devices)
        {
            var profile = new ServiceProfile(name, "_http._tcp", 80, [IPAddress.Parse(ip)]);
            profile.AddProperty("macaddress", mac);
            profile.AddProperty("serialnumber", mac);
            profile.AddProperty("nicename", name);
            profile.AddProperty("ipv4", ip);
            profile.AddProperty("ipv4linklocal", "169.254.1.2");
            profile.AddProperty("httpport", "80");
            profile.AddProperty("httpsport", "443");
            discovery.Advertise(profile);
        }
        mdns.Start();
    }

    private async Task<JsonArray> DiscoverAsync(object filters)
    {
        // The client comes from the derived host, not from SignedInClient, so it gets the test
        // auth header by hand and posts to an absolute https URL.
        var client = server.CreateClient();
        client.DefaultRequestHeaders.Add(TestAuthHandler.Header, "tester");
        var posted = await client.PostAsJsonAsync("https://localhost/api/jobs/discovery/devices", filters);
        Assert.Equal(HttpStatusCode.Created, posted.StatusCode);
        var (status, job) = await JobPoll.UntilDoneAsync(client, posted.Headers.Location!.ToString());
        Assert.Equal(HttpStatusCode.OK, status);
        // The discovery job has one result, and its result is the array of found devices.
        return job["results"]![0]!["result"]!.AsArray();
    }

    [Fact]
    public async Task Discovery_FindsTheAnnouncedDevices_ByRangeAndMac()
    {
        Announce(("Test Cam D1", "ACCC8E00D101", "127.0.0.91"), ("Test Cam D2", "ACCC8E00D102", "127.0.0.92"));

        var all = await DiscoverAsync(new { });
        var ranged = await DiscoverAsync(new { ipAddressLower = "127.0.0.92", ipAddressUpper = "127.0.0.99" });
        var byMac = await DiscoverAsync(new { macAddress = "ACCC8E00D101" });

        var d1 = Assert.Single(all, d => d!["macAddress"]!.GetValue<string>() == "ACCC8E00D101")!;
        Assert.Equal("Test Cam D1", d1["modelName"]!.GetValue<string>());
        Assert.Equal("127.0.0.91", d1["ipAddress"]!.GetValue<string>());
        Assert.Equal("169.254.1.2", d1["linkLocalAddress"]!.GetValue<string>());
        // The port read back is 443 from the httpsport property, not the 80 of the service record.
        Assert.Equal(443, d1["port"]!.GetValue<int>());
        Assert.Contains(all, d => d!["macAddress"]!.GetValue<string>() == "ACCC8E00D102");
        // Only MACs starting ACCC8E00D are compared, so devices from other announcers on loopback
        // cannot change the result.
        Assert.Equal(["ACCC8E00D102"], ranged.Select(d => d!["macAddress"]!.GetValue<string>()).Where(m => m.StartsWith("ACCC8E00D")));
        Assert.Equal("ACCC8E00D101", Assert.Single(byMac)!["macAddress"]!.GetValue<string>());
    }

    [Fact]
    public async Task Discovery_TwoDevicesAtTheFactoryDefaultAddress_LoseTheAddress()
    {
        // Both devices announce 192.168.0.90. The job must report each one with an empty address
        // rather than give the same address to two devices.
        Announce(("Test Cam F1", "ACCC8E00F101", "192.168.0.90"), ("Test Cam F2", "ACCC8E00F102", "192.168.0.90"));

        var found = await DiscoverAsync(new { ipAddressLower = "192.168.0.90", ipAddressUpper = "192.168.0.90" });

        Assert.Equal(2, found.Count);
        Assert.All(found, d => Assert.Equal(string.Empty, d!["ipAddress"]!.GetValue<string>()));
    }

    [Theory]
    [InlineData("{\"ipAddressLower\":\"127.0.0.256\"}")]
    [InlineData("{\"ipAddressUpper\":\"camera.local\"}")]
    public async Task Discovery_UnparsableAddress_IsBadRequest(string filters)
    {
        var response = await factory.SignedInClient().PostAsync("api/jobs/discovery/devices",
            new StringContent(filters, System.Text.Encoding.UTF8, "application/json"));
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    /// <summary>
    /// The host goes first, then the advertisements, then the multicast service they use.
    /// </summary>
    public void Dispose()
    {
        server.Dispose();
        discovery?.Dispose();
        mdns.Dispose();
    }
}
