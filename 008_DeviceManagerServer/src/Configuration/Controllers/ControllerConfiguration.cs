/*
 * Registers the server's HTTP endpoints on the web application and can add a shutdown endpoint.
 * ConfigureControllers calls one Register extension per feature, first directly on the app and
 * then on a route group. It returns the app so startup code can keep chaining.
 */
using DeviceManagerServer.Controllers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

namespace DeviceManagerServer.Configuration.Controllers;

public static class ControllerConfiguration
{
    public static WebApplication ConfigureControllers(this WebApplication app)
    {
        app
            .RegisterDeviceApi()
            .RegisterAlarmApi()
            .RegisterCertificateSettingsApi()
            .RegisterVapixPropertiesApi()
            .RegisterRestorePointApi()
            .RegisterNetworkSettingsApi()
            .RegisterKeyValueApi()
            .RegisterFirmwareInfoApi()
            .RegisterDeviceTagApi()
            .RegisterJobLastRunApi()
            .RegisterPrincipalIdentityApi()
            .RegisterTriggerCapabilitiesApi()
            .RegisterAuthorizationApi()
            .RegisterLogApi()
            .RegisterDeviceModelApi()
            .RegisterDeviceWarrantyApi();

        // MapGroup prefixes every route these registrations add with "api". The chain above gets
        // no prefix here, so its paths are whatever each Register method maps.
        app.MapGroup("api")
            .RegisterAcapApi()
            .RegisterCertificateAuthorityApi()
            .RegisterDateTimeApi()
            .RegisterDeviceDiscoveryApi()
            .RegisterFirmwareManagementApi()
            .RegisterSettingsApi()
            .RegisterStrictModeApi();

        return app;
    }

    public static WebApplication UseShutdown(this WebApplication app)
    {
        // A POST here calls StopApplication, which asks the host to shut down.
        // ExcludeFromDescription keeps the route out of API descriptions such as OpenAPI output.
        app.MapPost("api/options/shutdown", (IHostApplicationLifetime host) => { host.StopApplication(); })
            .ExcludeFromDescription();

        return app;
    }
}
