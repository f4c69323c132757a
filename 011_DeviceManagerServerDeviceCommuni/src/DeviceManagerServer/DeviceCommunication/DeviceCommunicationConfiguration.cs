/*
 * Registers the device-communication module with dependency injection.
 * ConfigureDeviceCommunication is the public entry point and runs infrastructure registration
 * before service registration. Infrastructure adds three HTTP message handler types by their
 * concrete type. Service registration maps each client interface to its implementation, including
 * factories for restart and date-time clients. Every registration is transient.
 */
using DeviceManagerServer.DeviceCommunication.Infrastructure;
using DeviceManagerServer.DeviceCommunication.Service.ApiDiscovery;
using DeviceManagerServer.DeviceCommunication.Service.Acap;
using DeviceManagerServer.DeviceCommunication.Service.DateAndTime;
using DeviceManagerServer.DeviceCommunication.Service.Param;
using DeviceManagerServer.DeviceCommunication.Service.Properties;
using DeviceManagerServer.DeviceCommunication.Service.Restart;
using DeviceManagerServer.DeviceCommunication.Service.Status;
using DeviceManagerServer.DeviceCommunication.Service.StrictSecurityMode;
using DeviceManagerServer.DeviceCommunication.Service.User;
using DeviceManagerServer.DeviceCommunication.Service.FirmwareManagement;
using Microsoft.Extensions.DependencyInjection;

namespace DeviceManagerServer.DeviceCommunication;

public static class DeviceCommunicationConfiguration
{
    /// <summary>
    /// Returns the same collection, so the caller can keep chaining registrations.
    /// </summary>
    public static IServiceCollection ConfigureDeviceCommunication(this IServiceCollection serviceCollection)
    {
        return serviceCollection
            .ConfigureInfrastructure()
            .ConfigureService();
    }

    private static IServiceCollection ConfigureInfrastructure(this IServiceCollection serviceCollection)
    {
        return serviceCollection
            .AddTransient<HttpMessageHandlerDisableChunkEncoding>()
            .AddTransient<HttpMessageHandlerDisableExpectContinue>()
            .AddTransient<HttpMessageHandlerFixMissingUtf8Dash>();
    }

    private static IServiceCollection ConfigureService(this IServiceCollection serviceCollection)
    {
        // With transient lifetime, each resolution gets a new client instance. The two clients
        // shown, DeviceUserClient and StrictSecurityModeClient, keep only the injected
        // IHttpClientFactory and create an HttpClient on each call.
        return serviceCollection
            .AddTransient<IDeviceUserClient, DeviceUserClient>()
            .AddTransient<IStrictSecurityModeClient, StrictSecurityModeClient>()
            .AddTransient<IDeviceResponseHeaderClient, DeviceResponseHeaderClient>()
            .AddTransient<INetworkPropertiesClient, NetworkPropertiesClient>()
            .AddTransient<IAcapClient, AcapClient>()
            .AddTransient<IBasicPropertyClient, BasicPropertyClient>()
            .AddTransient<IFirmwareManagementClient, FirmwareManagementClient>()
            .AddTransient<IRestartClientFactory, RestartClientFactory>()
            .AddTransient<IApiDiscoveryClient, ApiDiscoveryClient>()
            .AddTransient<IDateTimeDeviceClientFactory, DateTimeDeviceClientFactory>()
            .AddTransient<IParamCgiClient, ParamCgiClient>();
    }
}
