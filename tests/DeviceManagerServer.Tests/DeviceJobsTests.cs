/*
 * Runs the device job endpoints against the two device ids that the StandInDevices fixture's
 * AddToAsync returns, plus devices that tests add at loopback addresses which answer with an
 * error, never answer or are not listened on by the test. Every job is posted, must come back 201,
 * and is then polled through JobPoll until it settles. Results are picked out per device by
 * identifier. Some checks also read a device directly to confirm that the job changed it, and one
 * test drives JobService without the server.
 */
using System.Formats.Tar;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using DeviceManagerServer.Service.Job;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace DeviceManagerServer.Tests;

/// <summary>
/// The device jobs through the real Program against two stand-in devices: apps, date/time on both of the
/// code's paths, firmware status, strict security mode, and the errors of unknown and silent devices.
/// </summary>
[Collection(ServerCollection.Name)]
public class DeviceJobsTests(ServerFactory factory, StandInDevices devices) : IClassFixture<StandInDevices>
{
    private readonly HttpClient client = factory.SignedInClient();

    /// <summary>
    /// The status returned is that of the last poll. The tests expect OK when every device
    /// succeeded and MultiStatus when one failed.
    /// </summary>
    private async Task<(HttpStatusCode Status, JsonObject Body)> RunAsync(string path, HttpContent content)
    {
        var created = await client.PostAsync(path, content);
        Assert.Equal(HttpStatusCode.Created, created.StatusCode);
        return await JobPoll.UntilDoneAsync(client, created.Headers.Location!.ToString());
    }

    /// <summary>
    /// JSON overload of the same post-and-poll.
    /// </summary>
    private Task<(HttpStatusCode Status, JsonObject Body)> RunAsync(string path, object body) => RunAsync(path, JsonContent.Create(body));

    /// <summary>
    /// Single fails the test if the device id is missing from the results or appears twice.
    /// </summary>
    private static JsonNode ResultOf(JsonObject job, string identifier) =>
        job["results"]!.AsArray().Single(r => r!["identifier"]!.GetValue<string>() == identifier)!;

    /// <summary>
    /// Builds an app package in memory: a gzip-compressed tar whose only entry is a manifest.json
    /// naming the app.
    /// </summary>
    private static byte[] EapPackage(string appName)
    {
        using var tar = new MemoryStream();
        // The writer is disposed before the tar bytes are copied, so its end-of-archive blocks are
        // written. leaveOpen keeps the stream usable after that.
        using (var writer = new TarWriter(tar, leaveOpen: true))
        {
            var manifest = $"{{\"acapPackageConf\":{{\"setup\":{{\"appName\":\"{appName}\",\"friendlyName\":\"Test App\",\"version\":\"1.2.3\",\"vendor\":\"Test\"}}}}}}";
            writer.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, "manifest.json") { DataStream = new MemoryStream(Encoding.UTF8.GetBytes(manifest)) });
        }
        using var gz = new MemoryStream();
        // The gzip stream must likewise be closed before gz.ToArray, so the compressed data is
        // flushed.
        using (var gzip = new GZipStream(gz, CompressionLevel.Fastest))
        {
            gzip.Write(tar.ToArray());
        }
        return gz.ToArray();
    }

    /// <summary>
    /// Adds one deviceIds part for each id next to the package part acapData.
    /// </summary>
    private static MultipartFormDataContent InstallForm(byte[] package, string fileName, params int[] ids)
    {
        var form = new MultipartFormDataContent { { new ByteArrayContent(package), "acapData", fileName } };
        foreach (var id in ids)
        {
            form.Add(new StringContent(id.ToString()), "deviceIds");
        }
        return form;
    }

    [Fact]
    public async Task Apps_AreInstalledListedAndUninstalledOnBothDevices()
    {
        var (a, b) = await devices.AddToAsync(client);

        // OK here means the install succeeded on both devices.
        var install = await RunAsync("api/jobs/devices/acap/install", InstallForm(EapPackage("test_app"), "test.eap", a, b));
        Assert.Equal(HttpStatusCode.OK, install.Status);
        var listed = await RunAsync("api/jobs/devices/acap", new[] { a, b });
        Assert.All(listed.Body["results"]!.AsArray(), r => Assert.Contains(r!["result"]!.AsArray(), app => app!["name"]!.GetValue<string>() == "test_app"));
        // This read goes to the device itself rather than the server, confirming that the install
        // reached it.
        Assert.Contains("test_app", await StandInDevices.Direct(devices.B).GetStringAsync("axis-cgi/applications/list.cgi"));

        var uninstall = await RunAsync("api/jobs/devices/acap/uninstall", new { acapName = "test_app", deviceIds = new[] { a, b } });
        Assert.Equal(HttpStatusCode.OK, uninstall.Status);
        Assert.DoesNotContain("test_app", await StandInDevices.Direct(devices.A).GetStringAsync("axis-cgi/applications/list.cgi"));
    }

    [Theory]
    [InlineData("acap/install", "InvalidFileType")]
    [InlineData("acap/uninstall", "AcapNameRequiredError")]
    [InlineData("acap/uninstall-no-devices", "DeviceIdRequiredError")]
    public async Task Apps_RefuseOtherFileTypesAndMissingFields(string job, string error)
    {
        // The zip case sends a valid package under a .zip name and is still refused as
        // InvalidFileType, so the file name is what fails. A whitespace-only app name counts as
        // missing. An empty id list gives DeviceIdRequiredError.
        var response = job switch
        {
            "acap/install" => await client.PostAsync("api/jobs/devices/acap/install", InstallForm(EapPackage("x"), "app.zip", 1)),
            "acap/uninstall" => await client.PostAsJsonAsync("api/jobs/devices/acap/uninstall", new { acapName = " ", deviceIds = new[] { 1 } }),
            _ => await client.PostAsJsonAsync("api/jobs/devices/acap/uninstall", new { acapName = "x", deviceIds = Array.Empty<int>() }),
        };
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.NotNull((await response.Content.ReadFromJsonAsync<JsonObject>())!["errors"]![error]);
    }

    [Fact]
    public async Task DateTime_IsSetAndReadOnTheTimeApiAndTheDateCgiPath()
    {
        var (a, b) = await devices.AddToAsync(client);
        // A fixed UTC+2 zone with no daylight saving, sent in TimeZoneInfo's serialized form.
        var zone = TimeZoneInfo.CreateCustomTimeZone("Test+2", TimeSpan.FromHours(2), "Test+2", "Test+2").ToSerializedString();

        // 10:00 UTC in that zone is 12:00 local, which both devices must report below.
        var set = await RunAsync("api/jobs/devices/date-time", new { deviceIds = new[] { a, b }, dateTime = new DateTime(2025, 6, 1, 10, 0, 0, DateTimeKind.Utc), timeZoneInfo = zone });
        Assert.Equal(HttpStatusCode.OK, set.Status);
        var read = await RunAsync("api/jobs/devices/date-time/settings", new { deviceIds = new[] { a, b } });
        // The time API gives the zone's offset; date.cgi gives the device's wall clock without one.
        Assert.StartsWith("2025-06-01T12:00", ResultOf(read.Body, a.ToString())["result"]!["dateTime"]!.GetValue<string>());
        Assert.StartsWith("2025-06-01T12:00", ResultOf(read.Body, b.ToString())["result"]!["dateTime"]!.GetValue<string>());
        // Device a's value carries its offset, so as an instant it must equal 10:00 UTC to within
        // a minute.
        Assert.Equal(DateTimeOffset.Parse("2025-06-01T10:00Z"), ResultOf(read.Body, a.ToString())["result"]!["dateTime"]!.GetValue<DateTimeOffset>(), TimeSpan.FromMinutes(1));

        // A zone whose daylight-saving rules changed: the device gets the rule in force, so 20 March is summer time.
        TimeZoneInfo.TransitionTime Sunday(int month, int week) => TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), month, week, DayOfWeek.Sunday);
        // The first rule runs summer time from the first Sunday of April to the last Sunday of
        // October, where week 5 means the last. The second runs it from the second Sunday of March
        // to the first Sunday of November, with transitions at 02:00. In 2025 the second Sunday of
        // March is 9 March, so 20 March has offset -4 and 12:00 UTC reads 08:00. Under the old
        // rule it would read 07:00.
        var changedRules = TimeZoneInfo.CreateCustomTimeZone("Test-5", TimeSpan.FromHours(-5), "Test-5", "Test-5", "Test-4", [
            TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(1990, 1, 1), new DateTime(2006, 12, 31), TimeSpan.FromHours(1), Sunday(4, 1), Sunday(10, 5)),
            TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(new DateTime(2007, 1, 1), DateTime.MaxValue.Date, TimeSpan.FromHours(1), Sunday(3, 2), Sunday(11, 1))]);
        await RunAsync("api/jobs/devices/date-time", new { deviceIds = new[] { a }, dateTime = new DateTime(2025, 3, 20, 12, 0, 0, DateTimeKind.Utc), timeZoneInfo = changedRules.ToSerializedString() });
        read = await RunAsync("api/jobs/devices/date-time/settings", new { deviceIds = new[] { a } });
        Assert.StartsWith("2025-03-20T08:00", ResultOf(read.Body, a.ToString())["result"]!["dateTime"]!.GetValue<string>());

        // Switches both devices to NTP with the same zone. The settings read next must show
        // ntp.test on each device.
        var ntp = await RunAsync("api/jobs/devices/date-time/ntp-date-time", new { deviceIds = new[] { a, b }, ntpServerAddress = "ntp.test", timeZoneInfo = zone });
        Assert.Equal(HttpStatusCode.OK, ntp.Status);
        read = await RunAsync("api/jobs/devices/date-time/settings", new { deviceIds = new[] { a, b } });
        Assert.All(read.Body["results"]!.AsArray(), r => Assert.Equal("ntp.test", r!["result"]!["ntpServerAddress"]!["value"]!.GetValue<string>()));

        // The current-date-time job must leave device a within a minute of the test's clock.
        var now = await RunAsync("api/jobs/devices/date-time/current-date-time", new { deviceIds = new[] { a, b } });
        Assert.Equal(HttpStatusCode.OK, now.Status);
        read = await RunAsync("api/jobs/devices/date-time/settings", new { deviceIds = new[] { a } });
        Assert.Equal(DateTimeOffset.UtcNow, ResultOf(read.Body, a.ToString())["result"]!["dateTime"]!.GetValue<DateTimeOffset>(), TimeSpan.FromMinutes(1));
        // An empty id list is refused with 400 at creation. RunAsync, which requires 201,
        // therefore cannot be used for this request.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("api/jobs/devices/date-time/settings", new { deviceIds = Array.Empty<int>() })).StatusCode);
    }

    [Fact]
    public async Task FirmwareStatus_IsReadFromBothDevices()
    {
        var (a, b) = await devices.AddToAsync(client);
        var job = await RunAsync("api/jobs/devices/firmware/status", new { deviceIds = new[] { a, b } });
        Assert.Equal(HttpStatusCode.OK, job.Status);
        // Only the presence of resetSource in each device's result is checked, not its value.
        Assert.All(job.Body["results"]!.AsArray(), r => Assert.NotNull(r!["result"]!["resetSource"]));
    }

    [Fact]
    public async Task Job_OverSeveralDevices_KeepsTheResultOfEach()
    {
        // More devices than job workers (5), so containers of the job are still queued while others finish.
        var ids = Enumerable.Range(98761, 12).ToArray();
        // The job is repeated 20 times because results lost while containers are still queued may
        // show only on some runs. Identifiers are sorted before comparing since results need not
        // come back in id order. All twelve ids have five digits, so string order matches numeric
        // order.
        for (var run = 0; run < 20; run++)
        {
            var job = await RunAsync("api/jobs/devices/firmware/status", new { deviceIds = ids });
            Assert.Equal(ids.Select(id => id.ToString()), job.Body["Results"]!.AsArray().Select(r => r!["Identifier"]!.GetValue<string>()).Order());
        }
    }

    [Fact]
    public async Task Queue_OfMoreContainersThanTenThousand_IsStillDequeued()
    {
        // Queues 10001 no-op specifications, one more than ten thousand. The first dequeue must
        // return container 0, and the 5-second token turns a hang into a failed test.
        using var jobs = new JobService(NullLogger<JobService>.Instance);
        jobs.QueueJob(Enumerable.Range(0, 10001).Select(i => new JobSpecification((_, _) => ValueTask.CompletedTask, i.ToString())));
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        Assert.Equal("0", (await jobs.DequeueAsync(timeout.Token)).Identifier);
    }

    [Fact]
    public async Task DateTime_OfADeviceAnsweringWithAnError_IsADeviceCommunicationError()
    {
        // A raw listener on its own loopback address plays a device. It reads each request once,
        // up to 8192 bytes, then replies 500 with no body and closes.
        using var listener = new System.Net.Sockets.TcpListener(IPAddress.Parse("127.0.0.38"), 0);
        listener.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                using var socket = await listener.AcceptSocketAsync();
                await socket.ReceiveAsync(new byte[8192]);
                await socket.SendAsync("HTTP/1.1 500 Internal Server Error\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"u8.ToArray());
            }
        });
        // securityMode, credentials and firmware are the same for every hand-added device in this
        // class. Only the MAC, address and port vary.
        var added = await client.PostAsJsonAsync("api/devices", new
        {
            macaddress = "ACCC8E00FFF8", address = "127.0.0.38", httpPort = ((IPEndPoint)listener.LocalEndpoint).Port, securityMode = 1,
            deviceUsername = "root", devicePassword = "secret", firmwareVersion = "12.11.0",
        });
        var id = (await added.Content.ReadFromJsonAsync<JsonObject>())!["deviceId"]!.GetValue<int>();

        var job = await RunAsync("api/jobs/devices/date-time/settings", new { deviceIds = new[] { id } });

        // Problems is keyed by error name. The whole job body is the failure message, so a
        // mismatch shows every result.
        Assert.True(job.Body["Results"]![0]!["Problems"]!["DeviceCommunicationError"] != null, job.Body.ToJsonString());
        await client.DeleteAsync($"api/devices/{id}");
    }

    [Fact]
    public async Task StrictMode_IsAskedOfNewerFirmwareOnlyAndStored()
    {
        var (a, b) = await devices.AddToAsync(client);
        var job = await RunAsync("api/jobs/devices/strict-mode", new { deviceIds = new[] { a, b } });
        Assert.Equal(HttpStatusCode.OK, job.Status);
        // The job reports strict mode enabled on device a and not on device b.
        Assert.True(ResultOf(job.Body, a.ToString())["result"]!["isEnabled"]!.GetValue<bool>());
        Assert.False(ResultOf(job.Body, b.ToString())["result"]!["isEnabled"]!.GetValue<bool>());

        var storedA = (await client.GetFromJsonAsync<JsonObject>($"api/devices/{a}/strict-mode"))!;
        var storedB = (await client.GetFromJsonAsync<JsonObject>($"api/devices/{b}/strict-mode"))!;
        // The stored record marks a as supported and enabled and b as unsupported. An id that was
        // never added gives 404.
        Assert.Equal((true, true), (storedA["isSupported"]!.GetValue<bool>(), storedA["isEnabled"]!.GetValue<bool>()));
        Assert.False(storedB["isSupported"]!.GetValue<bool>());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/devices/98765/strict-mode")).StatusCode);
    }

    [Theory]
    [InlineData("api/jobs/devices/firmware/status", "GeneralJobError", 1)]
    [InlineData("api/jobs/devices/strict-mode", "DeviceCommunicationError", 2)]
    [InlineData("api/jobs/devices/date-time/settings", "GeneralJobError", 3)]
    public async Task UnknownAndSilentDevices_EndInTheirJobErrors(string path, string silentError, int n)
    {
        // n gives each case its own MAC and address, so the three cases do not clash in the
        // inventory. For example, n = 2 gives ACCC8E00FFF2 at 127.0.0.32.
        var silent = await client.PostAsJsonAsync("api/devices", new
        {
            macaddress = $"ACCC8E00FFF{n}", address = $"127.0.0.3{n}", httpPort = 9, securityMode = 1,
            deviceUsername = "root", devicePassword = "secret", firmwareVersion = "12.11.0",
        });
        Assert.True(silent.StatusCode == HttpStatusCode.Created, await silent.Content.ReadAsStringAsync());
        var silentId = (await silent.Content.ReadFromJsonAsync<JsonObject>())!["deviceId"]!.GetValue<int>();

        // 98765 is never added, so its result must carry DeviceNotAddedToInventoryError. The
        // silent device's error depends on the job: DeviceCommunicationError for strict mode and
        // GeneralJobError for the other two.
        var job = await RunAsync(path, new { deviceIds = new[] { silentId, 98765 } });

        // MultiStatus is expected because at least one device failed.
        Assert.True(HttpStatusCode.MultiStatus == job.Status, job.Body.ToJsonString());
        var results = job.Body["Results"]!.AsArray();
        Assert.NotNull(results.Single(r => r!["Identifier"]!.GetValue<string>() == "98765")!["Problems"]!["DeviceNotAddedToInventoryError"]);
        Assert.True(results.Single(r => r!["Identifier"]!.GetValue<string>() == silentId.ToString())!["Problems"]![silentError] != null, job.Body.ToJsonString());
        await client.DeleteAsync($"api/devices/{silentId}");
    }
    [Fact]
    public async Task Job_OfADeviceThatNeverAnswers_IsRunningUntilCancelled()
    {
        // The listener is started but never accepts or answers, so connections complete while the
        // device's request waits for a reply that never comes.
        using var listener = new System.Net.Sockets.TcpListener(IPAddress.Parse("127.0.0.39"), 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var added = await client.PostAsJsonAsync("api/devices", new
        {
            macaddress = "ACCC8E00FFF9", address = "127.0.0.39", httpPort = port, securityMode = 1,
            deviceUsername = "root", devicePassword = "secret", firmwareVersion = "12.11.0",
        });
        var id = (await added.Content.ReadFromJsonAsync<JsonObject>())!["deviceId"]!.GetValue<int>();
        var created = await client.PostAsJsonAsync("api/jobs/devices/firmware/status", new { deviceIds = new[] { id } });
        var location = created.Headers.Location!.ToString();
        // After half a second the status must be 202 Accepted, meaning the job is still running.
        await Task.Delay(500);

        Assert.Equal(HttpStatusCode.Accepted, (await client.GetAsync(location)).StatusCode);
        // Deleting the job location cancels it with 204. Reading it again gives 207, with the
        // device in the state Canceled.
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync(location)).StatusCode);
        var cancelled = await client.GetAsync(location);
        Assert.Equal(HttpStatusCode.MultiStatus, cancelled.StatusCode);
        Assert.Equal("Canceled", (await cancelled.Content.ReadFromJsonAsync<JsonObject>())!["Results"]![0]!["State"]!.GetValue<string>());
        await client.DeleteAsync($"api/devices/{id}");
    }
}
