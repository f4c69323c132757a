// Stand-in for a network camera: an HTTP device on this machine that answers the server's device calls from its state.
using System.Security.Cryptography.X509Certificates;
using DeviceStandIn;

DeviceOptions options;
try
{
    options = DeviceOptions.Parse(args);
}
catch (Exception e) when (e is ArgumentException or FormatException)
{
    Console.Error.WriteLine(e.Message);
    Console.Error.WriteLine("usage: DeviceStandIn --port N [--ip 127.0.0.1] [--https-port N] [--serial HEX12] [--mac HEX12] " +
                            "[--model M] [--product-type T] [--brand B] [--firmware X.Y.Z] [--name NAME] [--user U] [--password P] " +
                            "[--auth digest|basic] [--factory-default] [--strict-security-mode] [--sip] " +
                            "[--embedded-development-version V] [--link-local IP] [--no-mdns]");
    return 2;
}

var state = new DeviceState(options);
var builder = WebApplication.CreateSlimBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(k =>
{
    k.Listen(options.Address, options.Port);
    if (options.HttpsPort != 0)
    {
        // HTTPS shows the certificate set by SetWebServerTlsConfiguration, else one made at start.
        var (fallbackCert, fallbackKey) = Certificates.CreateSelfSigned("CN=" + options.Address, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
        var fallback = fallbackCert.CopyWithPrivateKey(fallbackKey);
        k.Listen(options.Address, options.HttpsPort, l => l.UseHttps(h => h.ServerCertificateSelector = (_, _) =>
        {
            lock (state.Lock)
                return state.TlsCertificateId is { } id && state.Certificates.TryGetValue(id, out var c) && c.Certificate != null && c.Key != null
                    ? c.Certificate.CopyWithPrivateKey(c.Key) : fallback;
        }));
    }
});
var app = builder.Build();

app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"[{options.Name}] {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});

app.Run(async ctx =>
{
    if (!await DeviceAuth.CheckAsync(ctx, state)) return;
    var path = ctx.Request.Path.Value ?? "";
    var method = ctx.Request.Method;
    Task handled = (path, method) switch
    {
        ("/axis-cgi/param.cgi", "GET" or "POST") => VapixCgi.ParamAsync(ctx, state),
        ("/axis-cgi/basicdeviceinfo.cgi", "POST") => VapixCgi.BasicDeviceInfoAsync(ctx, state),
        ("/axis-cgi/network_settings.cgi", "POST") => VapixCgi.NetworkSettingsAsync(ctx, state),
        ("/axis-cgi/pwdgrp.cgi", "GET" or "POST") => VapixCgi.PwdGrpAsync(ctx, state),
        ("/axis-cgi/apidiscovery.cgi", "POST") => VapixCgi.ApiDiscoveryAsync(ctx, state),
        ("/axis-cgi/time.cgi", "POST") => VapixCgi.TimeAsync(ctx, state),
        ("/axis-cgi/admin/date.cgi", "GET" or "POST") => VapixCgi.DateAsync(ctx, state),
        ("/axis-cgi/admin/restart.cgi", "GET" or "POST") => VapixCgi.RestartAsync(ctx, state),
        ("/axis-cgi/firmwaremanagement.cgi", "POST") => VapixCgi.FirmwareManagementAsync(ctx, state),
        ("/axis-cgi/applications/list.cgi", "GET" or "POST") => VapixCgi.AppListAsync(ctx, state),
        ("/axis-cgi/applications/upload.cgi", "POST") => VapixCgi.AppUploadAsync(ctx, state),
        ("/axis-cgi/applications/control.cgi", "GET" or "POST") => VapixCgi.AppControlAsync(ctx, state),
        ("/config/discover", "GET") => ConfigRest.DiscoverAsync(ctx, state),
        ("/vapix/call", "POST") => ConfigRest.CallServiceAsync(ctx, state),
        ("/vapix/services", "POST") => SoapServices.HandleAsync(ctx, state),
        (ConfigRest.EapTlsPath, _) => ConfigRest.EapTlsAsync(ctx, state),
        _ when path.StartsWith("/config/rest/cert/v1/", StringComparison.Ordinal) => ConfigRest.CertAsync(ctx, state),
        _ => Http.NotFound(ctx),
    };
    await handled;
});

MdnsAnnouncer? announcer = null;
if (options.Mdns)
{
    announcer = new MdnsAnnouncer(options);
    app.Lifetime.ApplicationStarted.Register(announcer.Start);
}

Console.WriteLine($"Device stand-in '{options.Name}' ({options.Brand} {options.Model}, firmware {options.Firmware}, serial {options.Serial}, " +
                  $"MAC {options.Mac}) on http://{options.Address}:{options.Port}" +
                  (options.HttpsPort != 0 ? $" and https://{options.Address}:{options.HttpsPort}" : "") +
                  (options.FactoryDefault ? ", factory default (no users)" : $", {options.Auth} auth as {options.User}"));
await app.RunAsync();
announcer?.Dispose();
return 0;
