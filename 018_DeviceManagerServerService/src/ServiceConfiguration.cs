/*
 * Registers the service layer's types in DI and starts the hosted workers. The job service is a
 * singleton, so every job consumer shares one queue. The log cleanup runs as a hosted service over
 * a scoped job. The number of parallel job consumers is set by the caller.
 */
using Axis.DeviceDiscovery.Bonjour;
using DeviceManagerServer.DeviceCommunication;
using DeviceManagerServer.Repository.CertificateStore;
using DeviceManagerServer.Service.Acap;
using DeviceManagerServer.Service.Certificate;
using DeviceManagerServer.Service.Certificate.Generator;
using DeviceManagerServer.Service.Devices.Add;
using DeviceManagerServer.Service.Devices.Discovery;
using DeviceManagerServer.Service.FirmwareManagement;
using DeviceManagerServer.Service.Job;
using DeviceManagerServer.Service.Logs;
using DeviceManagerServer.Service.Devices.Communication;
using DeviceManagerServer.Service.DateAndTime;
using Microsoft.Extensions.DependencyInjection;
using DeviceManagerServer.Service.StrictSecurityMode;

namespace DeviceManagerServer.Service;

public static class ServiceConfiguration
{
    public static IServiceCollection ConfigureService(this IServiceCollection serviceCollection, int maxParallelJobs)
    {
        // Lifetimes matter: the singletons hold state shared by all requests and workers, while
        // scoped services live for one request or one explicit scope.
        serviceCollection
            .AddSingleton<IJobService, JobService>()
            .AddTransient<IDateTimeService, DateTimeService>()
            .AddTransient<IFirmwareManagementService, FirmwareManagementService>()
            .AddTransient<IStrictSecurityModeService, StrictSecurityModeService>()
            .AddTransient<IDeviceDiscoverService, DeviceDiscoverService>()
            .AddTransient<IAddDeviceService, AddDeviceService>()
            .AddTransient<IAddDeviceHandlerFactory, AddDeviceHandlerFactory>()
            .AddTransient<IAcapService, AcapService>()
            .AddTransient<ICompressedArchiveService, CompressedArchiveService>()
            .AddTransient<IDiscoverDevices, DiscoverDevices>()
            .AddSingleton<INetworkInterfaceProvider, NetworkInterfaceProvider>()
            .AddSingleton<INetworkInterfaceService, NetworkInterfaceService>()
            .AddSingleton<ISubnetService, SubnetService>()
            .AddTransient<ICertificateFactory, CertificateFactory>()
            .AddTransient<ICertificateAuthorityGeneratorService, CertificateAuthorityGeneratorService>()
            .AddTransient<ICertificateAuthorityService, CertificateAuthorityService>()
            .AddScoped<IConnectValidationService, ConnectValidationService>()
            .AddScoped<IDeviceCredentialCache, DeviceCredentialCache>()
            .AddSingleton<IDeviceCredentialMemoryCache, DeviceCredentialMemoryCache>()
            .AddTransient<HttpMessageHandlerDiscardCredentialCacheOnUnauthorized>()
            .AddTransient<IOsCertificateStore, OsCertificateStore>()
            .AddTransient<ITlsSettingsService, TlsSettingsService>()
            .AddTransient<IDot1XSettingsService, Dot1XSettingsService>();

        // Scoped so LogCleanupBackgroundService can resolve it inside its own per-run scope.
        serviceCollection.AddScoped<IScopedLogCleanupJob, ScopedLogCleanupJob>();
        serviceCollection.AddHostedService<LogCleanupBackgroundService>();

        // Each pass adds a separate IHostedService registration, giving one BackgroundJobConsumer
        // per slot; for example 4 yields four loops dequeuing concurrently, and 0 or less yields
        // none. AddHostedService would register the same implementation type only once, so
        // AddSingleton is used here.
        for (var i = 0; i < maxParallelJobs; i++)
        {
            serviceCollection.AddSingleton<Microsoft.Extensions.Hosting.IHostedService, BackgroundJobConsumer>();
        }
        
        return serviceCollection;
    }
}
