/*
 * Starts two device processes from the DeviceStandIn build, each on a free port of its own
 * loopback address, and keeps them until Dispose. Start picks the port, launches the dll with
 * dotnet and blocks until the process prints its first line. The tuples it returns are used by
 * AddToAsync to register each device with a server once, and by Direct to talk to a device without
 * the server.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Xunit;

namespace DeviceManagerServer.Tests;

/// <summary>
/// Two stand-in devices (stubs/DeviceStandIn) on their own loopback addresses: A (firmware 12.11, digest,
/// strict security mode on: time API, strict-mode query) and B (firmware 9.20, basic: date.cgi path, not asked for
/// strict mode). Both are added to the test server through api/devices with their credentials.
/// </summary>
public sealed class StandInDevices : IDisposable
{
    public const string User = "root", Password = "secret";
    private readonly List<Process> processes = [];

    public StandInDevices()
    {
        // A uses digest authentication plus the extra flag, which Start turns into SecurityMode 1.
        A = Start("127.0.0.21", "12.11.0", "digest", "--strict-security-mode");
        // B uses basic authentication, so its SecurityMode is 0.
        B = Start("127.0.0.22", "9.20.0", "basic");
    }

    public (string Ip, int Port, string Firmware, int SecurityMode) A { get; }
    public (string Ip, int Port, string Firmware, int SecurityMode) B { get; }

    /// <summary>Adds both devices to the server (once per server) and gives their ids.</summary>
    public async Task<(int A, int B)> AddToAsync(HttpClient client)
    {
        async Task<int> Add((string Ip, int Port, string Firmware, int SecurityMode) d)
        {
            // The device is looked up by address and port first, so a second call on the same
            // server returns the existing id instead of posting again.
            var listed = (await client.GetFromJsonAsync<JsonArray>($"api/devices?address={d.Ip}&port={d.Port}"))!;
            if (listed.Count > 0)
            {
                return listed[0]!["deviceId"]!.GetValue<int>();
            }
            var response = await client.PostAsJsonAsync("api/devices", new
            {
                macaddress = "ACCC8E" + d.Port.ToString("X6"), address = d.Ip, httpPort = d.Port, securityMode = d.SecurityMode,
                deviceUsername = User, devicePassword = Password, firmwareVersion = d.Firmware, model = "M1000",
            });
            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            return (await response.Content.ReadFromJsonAsync<JsonObject>())!["deviceId"]!.GetValue<int>();
        }
        return (await Add(A), await Add(B));
    }

    /// <summary>A client that asks the device itself (to see its state).</summary>
    public static HttpClient Direct((string Ip, int Port, string Firmware, int SecurityMode) d) =>
        new(new HttpClientHandler { Credentials = new NetworkCredential(User, Password) }) { BaseAddress = new Uri($"http://{d.Ip}:{d.Port}") };

    private (string, int, string, int) Start(string ip, string firmware, string auth, string extra = "")
    {
        // Port 0 lets the OS pick a free port on this address. It is read and then released so the
        // process can bind it.
        var listener = new TcpListener(IPAddress.Parse(ip), 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var process = Process.Start(new ProcessStartInfo("dotnet",
            $"\"{FindDeviceDll()}\" --ip {ip} --port {port} --firmware {firmware} --serial ACCC8E{port:X6} --model M1000 --name test-{port} --user {User} --password {Password} --auth {auth} --no-mdns {extra}")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        })!;
        processes.Add(process);
        var started = new TaskCompletionSource<string>();
        // Only the first output line counts, because TrySetResult ignores later ones. A null line
        // at the end of the stream becomes empty and fails the check.
        process.OutputDataReceived += (_, e) => started.TrySetResult(e.Data ?? "");
        // Standard error is read and discarded so its redirected pipe cannot fill up and block the
        // process.
        process.ErrorDataReceived += (_, _) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // The process gets 30 seconds, and its first line must contain the expected banner.
        // Otherwise the constructor throws.
        if (!started.Task.Wait(TimeSpan.FromSeconds(30)) || !started.Task.Result.Contains("Device stand-in"))
        {
            throw new InvalidOperationException("The stand-in device did not start.");
        }
        return (ip, port, firmware, auth == "digest" ? 1 : 0);
    }

    private static string FindDeviceDll()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test binaries until the folder holding Adm.slnx is found.
        while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Adm.slnx")))
        {
            dir = dir.Parent;
        }
        // Debug is tried before Release. If no root was found, the path is taken relative to the
        // current directory.
        return new[] { "Debug", "Release" }
            .Select(c => Path.Combine(dir?.FullName ?? ".", "stubs", "DeviceStandIn", "bin", c, "net10.0", "DeviceStandIn.dll"))
            .FirstOrDefault(File.Exists) ?? throw new FileNotFoundException("Build stubs/DeviceStandIn first.");
    }

    public void Dispose()
    {
        // Only processes still running are killed, and each gets up to 5 seconds to exit.
        foreach (var process in processes.Where(p => !p.HasExited))
        {
            process.Kill();
            process.WaitForExit(5000);
        }
    }
}
