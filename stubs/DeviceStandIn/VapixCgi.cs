// Stand-in for a network camera: the /axis-cgi calls the server's device clients make, answered from its state.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace DeviceStandIn;

public static class VapixCgi
{
    public static async Task ParamAsync(HttpContext ctx, DeviceState s)
    {
        var form = await Http.FormAsync(ctx);
        var action = form.GetValueOrDefault("action");
        if (action == "list")
        {
            var groups = form.TryGetValue("group", out var g) && g.Length > 0 ? g.Split(',') : new[] { "root" };
            var sb = new StringBuilder();
            lock (s.Lock)
            {
                foreach (var group in groups.Select(x => DeviceState.FullKey(x.Trim())))
                {
                    var hits = s.Parameters.Where(p => group.Equals("root", StringComparison.OrdinalIgnoreCase) ||
                                                       p.Key.Equals(group, StringComparison.OrdinalIgnoreCase) ||
                                                       p.Key.StartsWith(group + ".", StringComparison.OrdinalIgnoreCase)).ToList();
                    if (hits.Count == 0) sb.Append($"# Error: Error -1 getting param in group '{group}'\n");
                    foreach (var p in hits) sb.Append(p.Key).Append('=').Append(p.Value).Append('\n');
                }
            }
            await Http.Text(ctx, sb.ToString());
            return;
        }

        if (action == "update")
        {
            var errors = new StringBuilder();
            lock (s.Lock)
            {
                foreach (var (key, value) in form.Where(p => p.Key is not ("action" or "usergroup")))
                {
                    var full = DeviceState.FullKey(key);
                    if (!s.Parameters.ContainsKey(full) ||
                        (full.Equals("root.Time.POSIXTimeZone", StringComparison.OrdinalIgnoreCase) && !PosixTimeZone.IsValid(value)))
                    {
                        errors.Append($"# Error: Error setting '{full}' to '{value}'!\n");
                        continue;
                    }
                    s.Parameters[full] = value;
                    Console.WriteLine($"[{s.Options.Name}] param {full}={value}");
                }
            }
            await Http.Text(ctx, errors.Length == 0 ? "OK" : errors.ToString());
            return;
        }

        await Http.Text(ctx, "# Error: unknown action\n", 400);
    }

    public static async Task BasicDeviceInfoAsync(HttpContext ctx, DeviceState s)
    {
        if (!ApiCatalog.Has(s, "basic-device-info")) { await Http.NotFound(ctx); return; }
        var req = await Http.JsonAsync(ctx);
        var method = req.Str("method") ?? "";
        if (method != "getAllUnrestrictedProperties")
        {
            await Http.Json(ctx, Http.Reply(req, method, errorCode: 2002, message: "Method not supported"));
            return;
        }
        JsonObject list;
        lock (s.Lock)
        {
            var p = s.Parameters;
            list = new JsonObject
            {
                ["Brand"] = p["root.Brand.Brand"],
                ["HardwareID"] = p["root.Properties.System.HardwareID"],
                ["ProdFullName"] = p["root.Brand.ProdFullName"],
                ["ProdNbr"] = p["root.Brand.ProdNbr"],
                ["ProdShortName"] = p["root.Brand.ProdShortName"],
                ["ProdType"] = p["root.Brand.ProdType"],
                ["SerialNumber"] = p["root.Properties.System.SerialNumber"],
                ["Version"] = p["root.Properties.Firmware.Version"],
            };
        }
        await Http.Json(ctx, Http.Reply(req, method, new JsonObject { ["propertyList"] = list }));
    }

    public static async Task NetworkSettingsAsync(HttpContext ctx, DeviceState s)
    {
        if (!ApiCatalog.Has(s, "network-settings")) { await Http.NotFound(ctx); return; }
        var req = await Http.JsonAsync(ctx);
        var method = req.Str("method") ?? "";
        if (method != "getNetworkInfo")
        {
            await Http.Json(ctx, Http.Reply(req, method, errorCode: 2002, message: "Method not supported"));
            return;
        }
        JsonObject data;
        lock (s.Lock)
        {
            var p = s.Parameters;
            var prefix = PrefixLength(p["root.Network.SubnetMask"]);
            var mode = p["root.Network.Resolver.ObtainFromDHCP"] == "yes" ? "dhcp" : "static";
            var ipv4 = new JsonObject
            {
                ["enabled"] = true,
                ["configurationMode"] = mode,
                ["addresses"] = new JsonArray(
                    new JsonObject { ["address"] = p["root.Network.eth0.IPAddress"], ["prefixLength"] = PrefixLength(p["root.Network.eth0.SubnetMask"]), ["origin"] = mode },
                    new JsonObject { ["address"] = s.Options.LinkLocal!.ToString(), ["prefixLength"] = 16, ["origin"] = "linkLocal" }),
                ["staticAddressConfigurations"] = new JsonArray(new JsonObject { ["address"] = p["root.Network.IPAddress"], ["prefixLength"] = prefix }),
                ["defaultRouter"] = p["root.Network.Routing.DefaultRouter"],
                ["staticDefaultRouter"] = p["root.Network.DefaultRouter"],
            };
            // IPv6 is always reported as disabled, with no addresses or routers, whatever the
            // parameters hold; a real device reports its own IPv6 configuration here.
            var ipv6 = new JsonObject
            {
                ["enabled"] = false, ["configurationMode"] = "auto", ["addresses"] = new JsonArray(),
                ["staticAddressConfigurations"] = new JsonArray(), ["defaultRouter"] = "", ["staticDefaultRouter"] = "",
            };
            data = new JsonObject
            {
                ["devices"] = new JsonArray(new JsonObject
                {
                    ["name"] = "eth0", ["macAddress"] = s.Options.Mac.ToLowerInvariant(), ["state"] = "up", ["IPv4"] = ipv4, ["IPv6"] = ipv6,
                }),
            };
        }
        await Http.Json(ctx, Http.Reply(req, method, data));
    }

    private static int PrefixLength(string mask) =>
        System.Net.IPAddress.TryParse(mask, out var ip)
            ? ip.GetAddressBytes().Sum(b => System.Numerics.BitOperations.PopCount(b))
            : 0;

    public static async Task PwdGrpAsync(HttpContext ctx, DeviceState s)
    {
        var form = await Http.FormAsync(ctx);
        if (form.GetValueOrDefault("action") != "add")
        {
            await Http.Text(ctx, "Error: unsupported action\n");
            return;
        }
        var user = form.GetValueOrDefault("user") ?? "";
        var pwd = form.GetValueOrDefault("pwd") ?? "";
        string answer;
        lock (s.Lock)
        {
            if (user.Length == 0 || pwd.Length == 0) answer = "Error: user and pwd are needed\n";
            else if (s.Users.ContainsKey(user)) answer = "Error: this user name already exists\n";
            // The first user of a device in setup must be an administrator in group root.
            else if (s.SetupRequired && (form.GetValueOrDefault("grp") != "root" || !(form.GetValueOrDefault("sgrp") ?? "").Split(':').Contains("admin")))
                answer = "Error: the first user must be an administrator\n";
            else
            {
                s.Users[user] = (pwd, form.GetValueOrDefault("grp") ?? "", form.GetValueOrDefault("sgrp") ?? "");
                answer = $"Created account {user}.\n";
                Console.WriteLine($"[{s.Options.Name}] user {user} added");
            }
        }
        await Http.Text(ctx, answer);
    }

    public static async Task ApiDiscoveryAsync(HttpContext ctx, DeviceState s)
    {
        if (!ApiCatalog.Has(s, "api-discovery")) { await Http.NotFound(ctx); return; }
        var req = await Http.JsonAsync(ctx);
        var method = req.Str("method") ?? "";
        if (method != "getApiList")
        {
            await Http.Json(ctx, Http.Reply(req, method, errorCode: 2002, message: "Method not supported"));
            return;
        }
        var list = new JsonArray(ApiCatalog.Apis.Where(a => s.Firmware.AtLeast(a.MinimumFirmware)).Select(a => (JsonNode)new JsonObject
        {
            ["id"] = a.Id, ["version"] = a.Version, ["name"] = a.Name, ["docLink"] = a.DocLink, ["status"] = "released",
        }).ToArray());
        await Http.Json(ctx, Http.Reply(req, method, new JsonObject { ["apiList"] = list }));
    }

    public static async Task TimeAsync(HttpContext ctx, DeviceState s)
    {
        if (!ApiCatalog.Has(s, "time-service")) { await Http.NotFound(ctx); return; }
        var req = await Http.JsonAsync(ctx);
        var method = req.Str("method") ?? "";
        var prm = req?["params"];
        JsonObject reply;
        lock (s.Lock)
        {
            switch (method)
            {
                case "getDateTimeInfo":
                {
                    var utc = s.UtcNow;
                    var offset = s.UtcOffsetAt(utc);
                    reply = Http.Reply(req, method, new JsonObject
                    {
                        ["dateTime"] = utc.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                        ["localDateTime"] = new DateTimeOffset(DateTime.SpecifyKind(utc + offset, DateTimeKind.Unspecified), offset)
                            .ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture),
                        ["posixTimeZone"] = s.Parameters["root.Time.POSIXTimeZone"],
                        ["dstEnabled"] = s.DstEnabled,
                    });
                    break;
                }
                case "setDateTime":
                    if (DateTimeOffset.TryParse(prm.Str("dateTime"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var set))
                    {
                        s.SetClockUtc(set.UtcDateTime);
                        Console.WriteLine($"[{s.Options.Name}] clock set to {set.UtcDateTime:O}");
                        reply = Http.Reply(req, method);
                    }
                    else reply = Http.Reply(req, method, errorCode: 2104, message: "Invalid dateTime");
                    break;
                case "setPosixTimeZone":
                {
                    var tz = prm.Str("posixTimeZone");
                    if (tz == null || !PosixTimeZone.IsValid(tz))
                    {
                        reply = Http.Reply(req, method, errorCode: 2104, message: "Invalid posixTimeZone");
                        break;
                    }
                    var dst = prm?["enableDst"] is JsonValue v && v.TryGetValue<bool>(out var b) && b;
                    s.Parameters["root.Time.POSIXTimeZone"] = tz;
                    s.Parameters["root.Time.DST.Enabled"] = dst ? "yes" : "no";
                    reply = Http.Reply(req, method, new JsonObject { ["posixTimeZone"] = tz, ["dstEnabled"] = dst });
                    break;
                }
                default:
                    reply = Http.Reply(req, method, errorCode: 2002, message: "Method not supported");
                    break;
            }
        }
        await Http.Json(ctx, reply);
    }

    public static async Task DateAsync(HttpContext ctx, DeviceState s)
    {
        var form = await Http.FormAsync(ctx);
        string answer;
        lock (s.Lock)
        {
            switch (form.GetValueOrDefault("action"))
            {
                case "get":
                    var utc = s.UtcNow;
                    answer = (utc + s.UtcOffsetAt(utc)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                    break;
                case "set":
                    try
                    {
                        int F(string k) => int.Parse(form[k], CultureInfo.InvariantCulture);
                        var local = new DateTime(F("year"), F("month"), F("day"), F("hour"), F("minute"), F("second"));
                        // Local wall time of the device's zone back to UTC.
                        var utcGuess = local - s.UtcOffsetAt(local);
                        s.SetClockUtc(local - s.UtcOffsetAt(utcGuess));
                        answer = "OK";
                        Console.WriteLine($"[{s.Options.Name}] clock set to local {local:O}");
                    }
                    catch (Exception e) when (e is KeyNotFoundException or FormatException or ArgumentOutOfRangeException)
                    {
                        answer = "Request failed: " + e.Message;
                    }
                    break;
                default:
                    answer = "Error: unknown action";
                    break;
            }
        }
        await Http.Text(ctx, answer);
    }

    public static Task RestartAsync(HttpContext ctx, DeviceState s)
    {
        lock (s.Lock) s.Restart("restart.cgi");
        return Http.Text(ctx, $"{s.Options.Name} is restarting.\n");
    }

    public static async Task FirmwareManagementAsync(HttpContext ctx, DeviceState s)
    {
        if (!ApiCatalog.Has(s, "fwmgmt")) { await Http.NotFound(ctx); return; }
        var req = await Http.JsonAsync(ctx);
        var method = req.Str("method") ?? "";
        if (!(req.Str("apiVersion") ?? "").StartsWith("1.", StringComparison.Ordinal))
        {
            await Http.Json(ctx, Http.Reply(req, method, errorCode: 2001, message: "Unsupported API version"));
            return;
        }
        JsonObject reply;
        lock (s.Lock)
        {
            reply = method switch
            {
                "status" => Http.Reply(req, method, new JsonObject
                {
                    ["resetSource"] = s.ResetSource,
                    ["rollbackSource"] = "",
                    ["rollbackReason"] = "",
                }),
                "reboot" => Reboot(s, req, method),
                "getConfigurations" => Http.Reply(req, method, new JsonObject
                {
                    ["strictSecurityMode"] = s.Options.StrictSecurityMode ? "yes" : "no",
                }),
                _ => Http.Reply(req, method, errorCode: 2002, message: "Method not supported"),
            };
        }
        await Http.Json(ctx, reply);
    }

    private static JsonObject Reboot(DeviceState s, JsonNode? req, string method)
    {
        s.Restart("reboot");
        return Http.Reply(req, method);
    }

    public static async Task AppListAsync(HttpContext ctx, DeviceState s)
    {
        XElement reply;
        lock (s.Lock)
        {
            reply = new XElement("reply", new XAttribute("result", "ok"),
                s.Apps.Select(a => new XElement("application",
                    new XAttribute("Name", a.Name), new XAttribute("NiceName", a.NiceName),
                    new XAttribute("Version", a.Version),
                    new XAttribute("ConfigurationPage", a.ConfigurationPage))));
        }
        await Http.Text(ctx, reply.ToString(), type: "text/xml");
    }

    public static async Task AppUploadAsync(HttpContext ctx, DeviceState s)
    {
        if (!ctx.Request.HasFormContentType) { await Http.Text(ctx, "Error: 1"); return; }
        var form = await ctx.Request.ReadFormAsync();
        var file = form.Files.GetFile("file") ?? form.Files.FirstOrDefault();
        if (file == null) { await Http.Text(ctx, "Error: 1"); return; }
        EapPackage? package;
        await using (var stream = file.OpenReadStream()) package = EapPackage.Read(stream);
        if (package == null) { await Http.Text(ctx, "Error: 1"); return; }
        string answer;
        lock (s.Lock)
        {
            if (package.EmbeddedSdkVersion is { } sdk &&
                FirmwareNumber.Parse(sdk).CompareTo(FirmwareNumber.Parse(s.Parameters["root.Properties.EmbeddedDevelopment.Version"])) > 0)
                answer = "Error: 13";
            else if (s.Apps.Any(a => a.Name == package.Name && a.Version == package.Version))
                answer = "Error: 27";
            else
            {
                s.Apps.RemoveAll(a => a.Name == package.Name);
                s.Apps.Add(new InstalledApp(package.Name, package.NiceName, package.Version,
                    package.SettingsPage is { } page ? $"local/{package.Name}/{page}" : ""));
                Console.WriteLine($"[{s.Options.Name}] app {package.Name} {package.Version} installed from {file.FileName}");
                answer = "OK";
            }
        }
        await Http.Text(ctx, answer);
    }

    public static async Task AppControlAsync(HttpContext ctx, DeviceState s)
    {
        var form = await Http.FormAsync(ctx);
        var name = form.GetValueOrDefault("package") ?? "";
        string answer;
        lock (s.Lock)
        {
            if (form.GetValueOrDefault("action") != "remove") answer = "Error: 10";
            else if (s.Apps.RemoveAll(a => a.Name == name) == 0) answer = "Error: 1";
            else
            {
                answer = "OK";
                Console.WriteLine($"[{s.Options.Name}] app {name} removed");
            }
        }
        await Http.Text(ctx, answer);
    }
}
