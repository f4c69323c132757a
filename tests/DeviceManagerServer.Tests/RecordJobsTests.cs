/*
 * Sends one request per record-keeping endpoint through the real Program and reads each record
 * back. Every test class instance gets a signed-in client from the collection's shared
 * ServerFactory, so all tests in the collection write to one SQLite database. For that reason each
 * test uses its own MAC addresses, keys and names. AddDeviceAsync creates a device and returns the
 * id the server assigned, and ServerJobsTests uses it as well. Records tied to a device are read
 * back by the device id rather than by an id of their own.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace DeviceManagerServer.Tests;

/// <summary>
/// One request per record-keeping job of ControllerConfiguration, through the real Program.
/// </summary>
[Collection(ServerCollection.Name)]
public class RecordJobsTests(ServerFactory factory)
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a new client. The server behind
    /// the clients is the same one.
    /// </summary>
    private readonly HttpClient client = factory.SignedInClient();

    /// <summary>
    /// The address has a default, so callers only need a MAC that no other test uses. Created is
    /// asserted here so a failed insert shows up at the point of creation.
    /// </summary>
    internal static async Task<int> AddDeviceAsync(HttpClient client, string mac, string address = "127.0.0.1")
    {
        var response = await client.PostAsJsonAsync("api/devices", new { macaddress = mac, address, model = "M1", httpPort = 80 });
        Assert.Equal(HttpStatusCode.Created, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonObject>())!["deviceId"]!.GetValue<int>();
    }

    [Fact]
    public async Task Devices_AreAddedListedByFilterUpdatedAndDeleted()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:01", "127.0.0.11");

        // Assert.Single shows that the macAddress filter narrows the list to this device. It holds
        // because no other test reuses this MAC.
        var listed = await client.GetFromJsonAsync<JsonArray>("api/devices?macAddress=AA:00:00:00:00:01");
        Assert.Equal(id, Assert.Single(listed!)!["deviceId"]!.GetValue<int>());
        // No device in the shared database has this address, so the filtered list must be empty
        // rather than the full list.
        Assert.Empty((await client.GetFromJsonAsync<JsonArray>("api/devices?address=127.0.0.99"))!);

        // The body's deviceId matches the route id, which is the case the next test breaks.
        var update = await client.PutAsJsonAsync($"api/devices/{id}", new { deviceId = id, macaddress = "AA:00:00:00:00:01", address = "127.0.0.12" });
        Assert.Equal(HttpStatusCode.NoContent, update.StatusCode);
        Assert.Equal("127.0.0.12", (await client.GetFromJsonAsync<JsonObject>($"api/devices/{id}"))!["address"]!.GetValue<string>());

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"api/devices/{id}")).StatusCode);
        // Reading the id after the delete gives NotFound, which shows the row is gone.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/devices/{id}")).StatusCode);
    }

    [Fact]
    public async Task DeviceUpdate_WithAnotherIdInTheBody_IsBadRequest()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:02");
        // The body id differs from the route id by 1000. For example, route 5 with body 1005 is
        // rejected with BadRequest before any update.
        var response = await client.PutAsJsonAsync($"api/devices/{id}", new { deviceId = id + 1000, address = "127.0.0.1" });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task DeviceTags_AreAddedAndListedForTheirDevice()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:03");
        // The tag is created with the device ids it belongs to, so one request makes both the tag
        // and its link.
        var added = await client.PostAsJsonAsync("api/device-tag", new { name = "floor-1", deviceIds = new[] { id } });
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);

        // The nested route lists only this device's tags. Single holds because the device was
        // created just above.
        var tags = await client.GetFromJsonAsync<JsonArray>($"api/devices/{id}/device-tag");
        Assert.Equal("floor-1", Assert.Single(tags!)!["name"]!.GetValue<string>());
    }

    [Theory]
    [InlineData("", "Name is required")]
    [InlineData("dup-tag", "Name need to be unique")]
    public async Task DeviceTag_WithoutNameOrWithATakenName_IsBadRequest(string name, string message)
    {
        // This ensures "dup-tag" exists for the duplicate case. Its status is not checked because
        // every theory case after the first gets BadRequest on this same post.
        await client.PostAsJsonAsync("api/device-tag", new { name = "dup-tag" });
        var response = await client.PostAsJsonAsync("api/device-tag", new { name });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // The message is matched as a substring of the response body, with the server's exact
        // wording.
        Assert.Contains(message, await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Alarms_AreAddedSinglyAndInBatches()
    {
        var id = Guid.NewGuid();
        var single = await client.PostAsJsonAsync("api/alarm", new { alarmId = id, title = "t", description = "d", ruleName = "r", timeStamp = DateTime.UtcNow });
        Assert.Equal(HttpStatusCode.Created, single.StatusCode);
        // A batch answers NoContent, not Created. Its items carry only an id and a title.
        var batch = await client.PostAsJsonAsync("api/alarm/batch", new[] { new { alarmId = Guid.NewGuid(), title = "b1" }, new { alarmId = Guid.NewGuid(), title = "b2" } });
        Assert.Equal(HttpStatusCode.NoContent, batch.StatusCode);

        // Only the single alarm is read back, by the GUID the client chose.
        Assert.Equal("t", (await client.GetFromJsonAsync<JsonObject>($"api/alarm/{id}"))!["title"]!.GetValue<string>());
    }

    [Fact]
    public async Task CertificateSettings_AreStoredPerDevice()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:04");
        var added = await client.PostAsJsonAsync("api/certificate-settings", new { deviceId = id, isHttpsEnabled = true, maxEapolVersionSupported = 3 });
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);
        // The settings are looked up by the device id, because they are stored per device.
        var read = await client.GetFromJsonAsync<JsonObject>($"api/certificate-settings/{id}");
        Assert.Equal(3, read!["maxEapolVersionSupported"]!.GetValue<int>());
    }

    [Fact]
    public async Task VapixProperties_AreStoredPerDevice()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:05");
        var added = await client.PostAsJsonAsync("api/vapix-property", new { deviceId = id, architecture = "armv7hf" });
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);
        Assert.Equal("armv7hf", (await client.GetFromJsonAsync<JsonObject>($"api/vapix-property/{id}"))!["architecture"]!.GetValue<string>());
    }

    [Fact]
    public async Task NetworkSetting_IsPostedAsAForm()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:06");
        // The fields are sent as form data with PascalCase keys, not as JSON.
        var form = new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["DeviceId"] = id.ToString(), ["IsUsingDhcp"] = "true", ["StaticIpAddress"] = "127.0.0.5",
        });
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsync("api/network-setting", form)).StatusCode);
        // The record is read back as JSON, so the same field appears in camelCase.
        Assert.Equal("127.0.0.5", (await client.GetFromJsonAsync<JsonObject>($"api/network-setting/{id}"))!["staticIpAddress"]!.GetValue<string>());
    }

    [Fact]
    public async Task KeyValue_WithAKeyThatExists_IsConflict()
    {
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/key-value", new { key = "k1", value = "v1" })).StatusCode);
        // A second post with an existing key gives Conflict. The next line shows the stored value
        // is still v1, so the conflicting post changed nothing.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsJsonAsync("api/key-value", new { key = "k1", value = "v2" })).StatusCode);
        Assert.Equal("v1", (await client.GetFromJsonAsync<JsonObject>("api/key-value/k1"))!["value"]!.GetValue<string>());
    }

    [Fact]
    public async Task FirmwareInfo_IsAddedSinglyAndInBatchesAndDeletedById()
    {
        var single = await client.PostAsJsonAsync("api/firmware-info", new { firmwareVersion = "11.1", hardwareIds = "7a1" });
        Assert.Equal(HttpStatusCode.Created, single.StatusCode);
        var batch = await client.PostAsJsonAsync("api/firmware-info/batch", new[] { new { firmwareVersion = "11.2", hardwareIds = "7a1" }, new { firmwareVersion = "11.3", hardwareIds = "7a2" } });
        var all = (await batch.Content.ReadFromJsonAsync<JsonArray>())!;
        // Contains is used instead of a count, so the check holds whatever else the returned array
        // lists.
        Assert.Contains(all, f => f!["firmwareVersion"]!.GetValue<string>() == "11.3");

        // The id is kept as a JsonNode. Interpolating it writes its JSON text, which for a number
        // is the digits.
        var id = (await single.Content.ReadFromJsonAsync<JsonObject>())!["firmwareInfoId"];
        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"api/firmware-info/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/firmware-info/{id}")).StatusCode);
    }

    [Fact]
    public async Task JobLastRun_StampIsStoredByKey()
    {
        var stamp = new DateTime(2026, 12, 1, 8, 0, 0, DateTimeKind.Utc);
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/job-last-run", new { key = "warranty-sync", timestamp = stamp })).StatusCode);
        var read = await client.GetFromJsonAsync<JsonObject>("api/job-last-run/warranty-sync");
        // The value read back is converted to UTC so both sides are compared in UTC. DateTime
        // equality compares ticks only, not Kind.
        Assert.Equal(stamp, read!["timestamp"]!.GetValue<DateTime>().ToUniversalTime());
    }

    [Fact]
    public async Task PrincipalIdentity_IsAddedListedAndUpdated()
    {
        var added = await client.PostAsJsonAsync("api/principal-identity", new { username = "u1", longName = "User One", domain = "ADM", sid = "S-1-5-21-1" });
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);
        var list = await client.GetFromJsonAsync<JsonArray>("api/principal-identity");
        Assert.Contains(list!, p => p!["sid"]!.GetValue<string>() == "S-1-5-21-1");

        var identity = (await added.Content.ReadFromJsonAsync<JsonObject>())!;
        // The whole object the server returned is sent back with one field changed, so the route
        // id and the body id always agree.
        identity["longName"] = "User Uno";
        Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsJsonAsync($"api/principal-identity/{identity["principalIdentityId"]}", identity)).StatusCode);
        list = await client.GetFromJsonAsync<JsonArray>("api/principal-identity");
        Assert.Contains(list!, p => p!["longName"]!.GetValue<string>() == "User Uno");
    }

    [Fact]
    public async Task AuthorizationRule_IsAddedListedAndUpdated()
    {
        var added = await client.PostAsJsonAsync("api/authorization", new { name = "operators", sid = "S-1-5-32-99", isProtected = false });
        Assert.Equal(HttpStatusCode.Created, added.StatusCode);
        var list = await client.GetFromJsonAsync<JsonArray>("api/authorization");
        Assert.Contains(list!, p => p!["name"]!.GetValue<string>() == "operators");

        var rule = (await added.Content.ReadFromJsonAsync<JsonObject>())!;
        rule["name"] = "viewers";
        // An authorization rule's key is in "id", not in a name-prefixed field as with the other
        // records.
        Assert.Equal(HttpStatusCode.NoContent, (await client.PutAsJsonAsync($"api/authorization/{rule["id"]}", rule)).StatusCode);
        list = await client.GetFromJsonAsync<JsonArray>("api/authorization");
        Assert.Contains(list!, p => p!["name"]!.GetValue<string>() == "viewers");
    }

    [Fact]
    public async Task TriggerCapabilities_AreStoredPerDevice()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:07");
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/trigger-capabilities", new { deviceId = id, hasTampering = true })).StatusCode);
        Assert.True((await client.GetFromJsonAsync<JsonObject>($"api/trigger-capabilities/{id}"))!["hasTampering"]!.GetValue<bool>());
    }

    [Fact]
    public async Task Logs_AreReadByDateRange()
    {
        // This timestamp has no Kind. The query below spans the whole day that contains it.
        var at = new DateTime(2026, 11, 20, 12, 0, 0);
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/logs", new { timeStamp = at, logType = 1, logKeyValues = new[] { new { key = 1, value = "x" } } })).StatusCode);
        var inRange = await client.GetFromJsonAsync<JsonArray>("api/logs?startDate=2026-11-20T00:00:00&endDate=2026-11-21T00:00:00");
        // Single relies on no other test in the collection writing a log inside that day.
        Assert.Single(inRange!);
    }

    [Fact]
    public async Task Logs_WithTheEndBeforeTheStart_AreBadRequest()
    {
        // The end date lies one day before the start, which the server rejects instead of
        // returning an empty list.
        var response = await client.GetAsync("api/logs?startDate=2026-11-21&endDate=2026-11-20");
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
    }

    [Fact]
    public async Task DeviceModels_PutAddsThenUpdatesByName()
    {
        // The PUT takes an array and matches models by coreInfo.name.
        var first = await client.PutAsJsonAsync("api/device-model", new[] { new { coreInfo = new { name = "P3245" } } });
        var firstId = (await first.Content.ReadFromJsonAsync<JsonArray>())![0]!["coreInfo"]!["id"]!.GetValue<int>();
        var second = await client.PutAsJsonAsync("api/device-model", new[] { new { coreInfo = new { name = "P3245", apiProvidedId = 42 } } });
        var updated = (await second.Content.ReadFromJsonAsync<JsonArray>())![0]!["coreInfo"]!;
        // The second PUT with the same name keeps the id from the first and applies apiProvidedId
        // 42. So it updates the model instead of inserting a second one.
        Assert.Equal(firstId, updated["id"]!.GetValue<int>());
        Assert.Equal(42, updated["apiProvidedId"]!.GetValue<int>());
    }

    [Fact]
    public async Task DeviceWarranty_IsStoredPerDevice()
    {
        var id = await AddDeviceAsync(client, "AA:00:00:00:00:08");
        // The warranty is keyed by the device id, like the other per-device records.
        Assert.Equal(HttpStatusCode.Created, (await client.PostAsJsonAsync("api/device-warranty", new { deviceId = id, warrantyYears = 3 })).StatusCode);
        Assert.Equal(3, (await client.GetFromJsonAsync<JsonObject>($"api/device-warranty/{id}"))!["warrantyYears"]!.GetValue<int>());
    }
}
