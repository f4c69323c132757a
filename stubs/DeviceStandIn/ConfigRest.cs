// Stand-in for a network camera: /config/discover, /vapix/call and the /config/rest certificate and 802.1X calls.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http.Features;

namespace DeviceStandIn;

public static class ConfigRest
{
    private const string CertRoot = "/config/rest/cert/v1";
    public const string EapTlsPath = "/config/rest/network-settings/v2/wired/auth/configs/eapTls";

    public static Task DiscoverAsync(HttpContext ctx, DeviceState s)
    {
        var apis = new JsonObject();
        foreach (var api in ApiCatalog.ConfigApis.Where(a => s.Firmware.AtLeast(a.MinimumFirmware)))
        {
            apis[api.Key] = new JsonObject
            {
                [api.VersionKey] = new JsonObject
                {
                    ["state"] = "released",
                    ["version"] = api.Version,
                    ["rest_api"] = $"/config/rest/{api.Key}/{api.VersionKey}",
                    ["model"] = $"/config/discover/{api.Key}/{api.VersionKey}/model",
                },
            };
        }
        return apis.Count == 0 ? Http.NotFound(ctx) : Http.Json(ctx, new JsonObject { ["apis"] = apis });
    }

    public static async Task CallServiceAsync(HttpContext ctx, DeviceState s)
    {
        // Only a device with SIP has the call service.
        if (!s.Options.Sip) { await Http.NotFound(ctx); return; }
        // One operation per request: {"axcall:<operation>": {parameters}}.
        var operation = (await Http.JsonAsync(ctx) as JsonObject)?.FirstOrDefault();
        int status;
        JsonNode body;
        lock (s.Lock) (status, body) = Call(s, operation?.Key ?? "", operation?.Value);
        await Http.Json(ctx, body, status);
    }

    private static (int, JsonNode) Call(DeviceState s, string operation, JsonNode? prm)
    {
        switch (operation)
        {
            case "axcall:GetServiceCapabilities":
                return (200, new JsonObject
                {
                    ["Capabilities"] = new JsonObject
                    {
                        ["SIP"] = true,
                    },
                });
            case "axcall:GetSIPConfiguration":
                return (200, new JsonObject { ["SIPConfiguration"] = s.SipConfiguration.DeepClone() });
            case "axcall:SetSIPConfiguration" when (prm?["SIPConfiguration"]) is JsonObject configuration:
                s.SipConfiguration = (JsonObject)configuration.DeepClone();
                Console.WriteLine($"[{s.Options.Name}] SIP configuration set: {configuration.ToJsonString()}");
                return (200, new JsonObject());
            case "axcall:GetSIPAccounts":
                return (200, new JsonObject { ["SIPAccounts"] = new JsonArray(s.SipAccounts.Values.Select(a => a.DeepClone()).ToArray()) });
            case "axcall:SetSIPAccount" when (prm?["SIPAccount"]) is JsonObject account:
                return Set(s, s.SipAccounts, "SIP account", account, "SIPAccountId");
            case "axcall:RemoveSIPAccount":
                return Remove(s, s.SipAccounts, "SIP account", prm.Str("SIPAccountId"));
            case "axcall:SetDTMFConfiguration" when (prm?["DTMFConfiguration"]) is JsonObject dtmfConfiguration:
                return Set(s, s.DtmfConfigurations, "DTMF configuration", dtmfConfiguration, "DTMFConfigurationId");
            case "axcall:RemoveDTMFConfiguration":
                return Remove(s, s.DtmfConfigurations, "DTMF configuration", prm.Str("DTMFConfigurationId"));
            default:
                return CallError("Unknown request");
        }
    }

    /// <summary>An item without an Id is added under a new one; one with an Id is added or changed under it.</summary>
    private static (int, JsonNode) Set(DeviceState s, Dictionary<string, JsonObject> items, string what, JsonObject item, string idName)
    {
        var id = item.Str("Id") is { Length: > 0 } given ? given : (++s.LastCallServiceId).ToString(System.Globalization.CultureInfo.InvariantCulture);
        var stored = (JsonObject)item.DeepClone();
        stored["Id"] = id;
        items[id] = stored;
        Console.WriteLine($"[{s.Options.Name}] {what} {id} set ({item.Str("Name")})");
        return (200, new JsonObject { [idName] = id });
    }

    private static (int, JsonNode) Remove(DeviceState s, Dictionary<string, JsonObject> items, string what, string? id)
    {
        if (id == null || !items.Remove(id)) return CallError($"no {what} {id}");
        Console.WriteLine($"[{s.Options.Name}] {what} {id} removed");
        return (200, new JsonObject());
    }

    private static (int, JsonNode) CallError(string message) =>
        (400, new JsonObject { ["error"] = new JsonObject { ["code"] = 400, ["message"] = message } });

    private static (int, JsonNode) Success(JsonNode? data = null) =>
        (200, new JsonObject { ["status"] = "success", ["data"] = data });

    private static (int, JsonNode) Error(int status, string message) =>
        (status, new JsonObject { ["status"] = "error", ["error"] = new JsonObject { ["code"] = status, ["message"] = message } });

    /// <summary>The REST APIs answer JSON even when their firmware does not have them.</summary>
    private static Task NotOnDevice(HttpContext ctx)
    {
        var (status, body) = Error(404, $"{ctx.Request.Path} is not on this device (firmware too old)");
        return Http.Json(ctx, body, status);
    }

    public static async Task CertAsync(HttpContext ctx, DeviceState s)
    {
        if (!ApiCatalog.HasConfig(s, "cert")) { await NotOnDevice(ctx); return; }
        // The alias is taken from the raw target, since the client form-encodes it ('+' for a space).
        var raw = ctx.Features.Get<IHttpRequestFeature>()!.RawTarget.Split('?')[0];
        var rest = raw.Length > CertRoot.Length ? raw[(CertRoot.Length + 1)..] : "";
        var parts = rest.Split('/').Select(WebUtility.UrlDecode).ToArray();
        var method = ctx.Request.Method;
        var data = (await Http.JsonAsync(ctx))?["data"];
        int status;
        JsonNode body;
        lock (s.Lock) (status, body) = Cert(s, parts, method, data, raw);
        await Http.Json(ctx, body, status);
    }

    private static (int, JsonNode) Cert(DeviceState s, string?[] parts, string method, JsonNode? data, string raw)
    {
        {
            switch (parts)
            {
                case ["create_certificate"] when method == "POST":
                {
                    var alias = data.Str("alias");
                    if (string.IsNullOrEmpty(alias)) return Error(400, "alias is required");
                    if (s.Certificates.ContainsKey(alias)) return Error(409, $"certificate {alias} exists");
                    long? from = data?["valid_from"]?.GetValue<long>(), to = data?["valid_to"]?.GetValue<long>();
                    var notBefore = from is { } f ? DateTimeOffset.FromUnixTimeSeconds(f) : DateTimeOffset.UtcNow;
                    var notAfter = to is { } t ? DateTimeOffset.FromUnixTimeSeconds(t) : notBefore.AddYears(1);
                    if (notAfter <= notBefore) return Error(400, "valid_to must be after valid_from");
                    var (cert, key) = Certificates.CreateSelfSigned(data.Str("subject") ?? alias, notBefore, notAfter);
                    s.Certificates[alias] = new StoredCertificate { Alias = alias, Certificate = cert, Key = key };
                    Console.WriteLine($"[{s.Options.Name}] certificate {alias} created ({cert.Subject})");
                    return Success();
                }
                case ["certificates", var alias, "get_csr"] when method == "POST":
                {
                    if (!s.Certificates.TryGetValue(alias!, out var stored)) return Error(404, $"no certificate {alias}");
                    if (stored.Key == null) return Error(400, $"certificate {alias} has no private key on the device");
                    var subject = data.Str("subject") ?? stored.Certificate?.Subject ?? alias!;
                    return Success(Certificates.CsrPem(stored.Key, subject));
                }
                case ["certificates", var alias] when method == "PATCH" && alias!.Length > 0:
                {
                    if (!s.Certificates.TryGetValue(alias, out var stored)) return Error(404, $"no certificate {alias}");
                    var cert = Certificates.Load(data.Str("certificate"));
                    if (cert == null) return Error(400, "certificate is not a certificate");
                    if (stored.Key != null && !Certificates.Matches(cert, stored.Key)) return Error(400, "certificate does not match the key of " + alias);
                    stored.Certificate = cert;
                    Console.WriteLine($"[{s.Options.Name}] certificate {alias} replaced ({cert.Subject})");
                    return Success();
                }
                case ["certificates"] when method == "POST":
                    return AddWithKey(s, data.Str("alias"), data.Str("certificate"), data.Str("private_key"));
                case ["ca_certificates"] when method == "POST":
                {
                    var alias = data.Str("alias");
                    var cert = Certificates.Load(data.Str("certificate"));
                    if (string.IsNullOrEmpty(alias)) return Error(400, "alias is required");
                    if (cert == null) return Error(400, "certificate is not a certificate");
                    if (s.CaCertificates.ContainsKey(alias)) return Error(409, $"CA certificate {alias} exists");
                    s.CaCertificates[alias] = cert.ExportCertificatePem();
                    Console.WriteLine($"[{s.Options.Name}] CA certificate {alias} added ({cert.Subject})");
                    return Success();
                }
                case ["ca_certificates"] when method == "GET":
                    return Success(new JsonArray(s.CaCertificates.Select(c => (JsonNode)new JsonObject
                        { ["alias"] = c.Key, ["certificate"] = c.Value }).ToArray()));
                default:
                    return Error(404, $"{method} {raw} is not on this device");
            }
        }
    }

    /// <summary>Shared by the REST upload and the SOAP LoadCertificateWithPrivateKey.</summary>
    public static string? AddCertificateWithKey(DeviceState s, string? alias, string? certificate, string? privateKey)
    {
        if (string.IsNullOrEmpty(alias)) return "alias is required";
        var cert = Certificates.Load(certificate);
        if (cert == null) return "certificate is not a certificate";
        var key = Certificates.LoadKey(privateKey);
        if (key == null) return "private key is not an RSA key";
        if (!Certificates.Matches(cert, key)) return "certificate and private key do not match";
        if (s.Certificates.ContainsKey(alias)) return $"certificate {alias} exists";
        s.Certificates[alias] = new StoredCertificate { Alias = alias, Certificate = cert, Key = key };
        Console.WriteLine($"[{s.Options.Name}] certificate {alias} uploaded with its key ({cert.Subject})");
        return null;
    }

    private static (int, JsonNode) AddWithKey(DeviceState s, string? alias, string? certificate, string? privateKey)
    {
        var error = AddCertificateWithKey(s, alias, certificate, privateKey);
        return error == null ? Success() : Error(error.EndsWith("exists") ? 409 : 400, error);
    }

    public static async Task EapTlsAsync(HttpContext ctx, DeviceState s)
    {
        if (!ApiCatalog.HasConfig(s, "network-settings")) { await NotOnDevice(ctx); return; }
        var method = ctx.Request.Method;
        var data = method == "PATCH" ? (await Http.JsonAsync(ctx))?["data"] : null;
        int status;
        JsonNode body;
        lock (s.Lock) (status, body) = EapTlsCall(s, method, data);
        await Http.Json(ctx, body, status);
    }

    private static (int, JsonNode) EapTlsCall(DeviceState s, string method, JsonNode? data)
    {
        if (method != "PATCH") return Error(405, "method not allowed");
        if (data?["trusted_ca_aliases"] is not JsonArray aliases) return Error(400, "trusted_ca_aliases is required");
        var names = aliases.Select(a => a?.GetValue<string>() ?? "").ToList();
        Console.WriteLine($"[{s.Options.Name}] 802.1X trusted CAs: {string.Join(", ", names)}");
        return Success();
    }
}
