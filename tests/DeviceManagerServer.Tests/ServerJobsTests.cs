/*
 * Checks the server's own jobs through the shared ServerFactory: migration at start, sign-in on
 * endpoints, health, OpenAPI and the reference page. It also covers restore point groups and their
 * clean-up, the log clean-up job and shutdown. The tests share the collection's database with
 * RecordJobsTests and reuse its AddDeviceAsync with MACs of their own. Group builds the request
 * body for a restore point group. The shutdown test uses a factory of its own, so stopping it
 * leaves the shared server running.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using DeviceManagerServer.Models.Context;
using DeviceManagerServer.Service.Logs;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace DeviceManagerServer.Tests;

/// <summary>
/// The server's own jobs: schema at start, sign-in, restore points, health, API documents,
/// shutdown and the log clean-up worker.
/// </summary>
[Collection(ServerCollection.Name)]
public class ServerJobsTests(ServerFactory factory)
{
    private readonly HttpClient client = factory.SignedInClient();

    [Fact]
    public void Start_MigratesTheEmptyFileToTheWholeModel()
    {
        using var scope = factory.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AdmDbContext>();
        // The empty file must be migrated completely and the model must match the last migration.
        Assert.Empty(db.Database.GetPendingMigrations());
        Assert.False(db.Database.HasPendingModelChanges());
        // Exactly one Dot1X settings row and one TLS settings row exist after start.
        Assert.Equal((1, 1), (db.Dot1XSettings.Count(), db.TlsSettings.Count()));
    }

    [Theory]
    [InlineData("api/devices")]
    [InlineData("api/health")]
    public async Task RequestWithoutSignIn_IsUnauthorized(string path)
    {
        // An anonymous client sends no test header, so TestAuthHandler returns NoResult and even
        // the health endpoint answers 401.
        var response = await factory.AnonymousClient().GetAsync(path);
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }

    [Theory]
    [InlineData("api/health", "Healthy")]
    [InlineData("openapi/v1.json", "\"openapi\"")]
    [InlineData("scalar/", "Device Management Server API Reference")]
    public async Task HealthOpenApiAndReferencePage_AreServed(string path, string expected)
    {
        var response = await client.GetAsync(path);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The expected text only has to appear somewhere in the body.
        Assert.Contains(expected, await response.Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Lists deviceId first and then the other ids, each with the same model, firmware and one
    /// plugin entry. For example, Group(7, t, 1, 9) gives two device entries in the order 7, 9, and
    /// every call gets a new globalId.
    /// </summary>
    private static object Group(int deviceId, DateTime at, int type, params int[] otherDeviceIds) => new
    {
        globalId = Guid.NewGuid().ToString(),
        timestamp = at,
        type,
        description = "rp",
        restorePointDeviceDtos = otherDeviceIds.Prepend(deviceId)
            .Select(id => new { deviceId = id, deviceModel = "M1", firmwareVersion = "11.1", pluginData = new[] { new { pluginType = 1, data = "{}" } } })
            .ToArray(),
    };

    [Fact]
    public async Task RestorePoints_AreAddedAndReadForDevices()
    {
        var id = await RecordJobsTests.AddDeviceAsync(client, "AA:00:00:00:01:01");
        var added = await client.PostAsJsonAsync("api/restore-point/group/add", Group(id, DateTime.UtcNow, 0));
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);
        // This is the id of the restore point's device entry, not of the device. The device/get
        // request below takes this id.
        var rpDeviceId = (await added.Content.ReadFromJsonAsync<JsonObject>())!["restorePointDeviceDtos"]![0]!["id"]!.GetValue<int>();

        // The device ids travel in a POST body, even though this is a read.
        var groups = await (await client.PostAsJsonAsync("api/restore-point/group/get-for-devices", new[] { id })).Content.ReadFromJsonAsync<JsonArray>();
        Assert.Single(groups!);
        var devices = await (await client.PostAsJsonAsync("api/restore-point/device/get", new[] { rpDeviceId })).Content.ReadFromJsonAsync<JsonArray>();
        Assert.Equal("{}", devices![0]!["pluginData"]![0]!["data"]!.GetValue<string>());
    }

    [Fact]
    public async Task RestorePointCleanUp_KeepsTheNewestAutomaticPointsAndTheManualOnes()
    {
        var id = await RecordJobsTests.AddDeviceAsync(client, "AA:00:00:00:01:02");
        var other = await RecordJobsTests.AddDeviceAsync(client, "AA:00:00:00:01:04");
        var start = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);
        // Three type 1 groups on consecutive days each include the other device too.
        for (var day = 0; day < 3; day++)
        {
            await client.PostAsJsonAsync("api/restore-point/group/add", Group(id, start.AddDays(day), 1, other));
        }
        // A type 0 group five days before the first one.
        await client.PostAsJsonAsync("api/restore-point/group/add", Group(id, start.AddDays(-5), 0));

        // With a limit of 1 for this device, only the newest of the three type 1 groups should
        // remain. The type 0 group is untouched, which gives two groups.
        var cleanup = await client.PostAsJsonAsync("api/restore-point/cleanup", new { deviceIds = new[] { id }, maxNumberOfAutomaticRestorePoints = 1 });
        Assert.Equal(HttpStatusCode.OK, cleanup.StatusCode);

        var groups = (await (await client.PostAsJsonAsync("api/restore-point/group/get-for-devices", new[] { id })).Content.ReadFromJsonAsync<JsonArray>())!;
        Assert.Equal(2, groups.Count);
        // The surviving type 1 group is the one from day 2 after start. ToUniversalTime keeps the
        // comparison in UTC.
        Assert.Contains(groups, g => g!["type"]!.GetValue<int>() == 1 && g["timestamp"]!.GetValue<DateTime>().ToUniversalTime() == start.AddDays(2));
        Assert.Contains(groups, g => g!["type"]!.GetValue<int>() == 0);
    }

    [Fact]
    public async Task RestorePointGroups_LeaveOutAnAutomaticPointSameAsThePreviousAutomaticOne()
    {
        var id = await RecordJobsTests.AddDeviceAsync(client, "AA:00:00:00:01:03");
        var first = await (await client.PostAsJsonAsync("api/restore-point/group/add", Group(id, new DateTime(2026, 12, 1), 1))).Content.ReadFromJsonAsync<JsonObject>();
        // The second group below reuses this device entry as it was stored, id included, and has
        // no globalId or description.
        var snapshot = first!["restorePointDeviceDtos"]![0]!.DeepClone();
        var shared = await client.PostAsJsonAsync("api/restore-point/group/add", new { timestamp = new DateTime(2026, 12, 2), type = 1, restorePointDeviceDtos = new[] { snapshot } });
        Assert.Equal(HttpStatusCode.Created, shared.StatusCode);
        await client.PostAsJsonAsync("api/restore-point/group/add", Group(id, new DateTime(2026, 12, 3), 1));

        var groups = (await (await client.PostAsJsonAsync("api/restore-point/group/get-for-devices", new[] { id })).Content.ReadFromJsonAsync<JsonArray>())!;
        Assert.Equal(2, groups.Count);
        // The group whose only entry matches the earlier one is left out of the result. Only the
        // first and third groups remain.
        Assert.DoesNotContain(groups, g => g!["timestamp"]!.GetValue<DateTime>().Day == 2);
    }

    [Fact]
    public async Task LogCleanUp_ReadsTheLogSettingKeyForTheDaysToKeep()
    {
        // The setting keeps logs for 3 days. Its post status is not checked.
        await client.PostAsJsonAsync("api/key-value", new { key = "LogSetting", value = "{\"DaysToKeepLogs\":3}" });
        var old = await (await client.PostAsJsonAsync("api/logs", new { timeStamp = DateTime.UtcNow.AddDays(-5), logType = 2 })).Content.ReadFromJsonAsync<JsonObject>();
        var recent = await (await client.PostAsJsonAsync("api/logs", new { timeStamp = DateTime.UtcNow.AddDays(-1), logType = 2 })).Content.ReadFromJsonAsync<JsonObject>();

        using (var scope = factory.Services.CreateScope())
        {
            // The job is called directly with 30. Only the 3 days from LogSetting explain the
            // outcome: a log 5 days old is removed and one 1 day old is kept, whereas 30 would
            // keep both.
            await scope.ServiceProvider.GetRequiredService<IScopedLogCleanupJob>().CleanupLogDatabaseAsync(30);
        }

        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/logs/{old!["logId"]}")).StatusCode);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"api/logs/{recent!["logId"]}")).StatusCode);
    }

    [Fact]
    public async Task Shutdown_StopsTheServer()
    {
        // A factory of its own, with its own SQLite file, which is deleted when it is disposed.
        using var own = new ServerFactory();
        // The stopping token is taken before the request, so it is the token of this running host.
        var stopping = own.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping;
        var response = await own.SignedInClient().PostAsync("api/options/shutdown", null);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The token is already cancelled when the response arrives.
        Assert.True(stopping.IsCancellationRequested);
    }
}
