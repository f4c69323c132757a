/*
 * Registers each database repository interface with its implementation as a scoped service, so all
 * services resolved within one scope share a single instance of each repository. The same
 * collection is returned so that further registrations can be chained.
 */
using DeviceManagerServer.Repository.Database;
using Microsoft.Extensions.DependencyInjection;

namespace DeviceManagerServer.Configuration.Repository;

public static class RepositoryConfiguration
{
    /// <summary>
    /// The order of these registrations does not matter. If this method runs twice, every interface
    /// is added twice, and resolving a single service returns the last registration.
    /// </summary>
    public static IServiceCollection ConfigureRepository(this IServiceCollection serviceCollection)
    {
        // Scoped services have to be resolved inside a scope; a singleton that depended on one of
        // them would keep that instance beyond its scope.
        serviceCollection.AddScoped<IDeviceRepository, DeviceRepository>();
        serviceCollection.AddScoped<IAlarmRepository, AlarmRepository>();
        serviceCollection.AddScoped<ICertificateRepository, CertificateRepository>();
        serviceCollection.AddScoped<IKeyValueRepository, KeyValueRepository>();
        serviceCollection.AddScoped<INetworkSettingsRepository, NetworkSettingsRepository>();
        serviceCollection.AddScoped<IRestorePointRepository, RestorePointRepository>();
        serviceCollection.AddScoped<IVapixPropertiesRepository, VapixPropertiesRepository>();
        serviceCollection.AddScoped<IFirmwareInfoRepository, FirmwareInfoRepository>();
        serviceCollection.AddScoped<IDeviceTagRepository, DeviceTagRepository>();
        serviceCollection.AddScoped<IJobLastRunRepository, JobLastRunRepository>();
        serviceCollection.AddScoped<ITriggerCapabilitiesRepository, TriggerCapabilitiesRepository>();
        serviceCollection.AddScoped<ILogRepository, LogRepository>();
        serviceCollection.AddScoped<IDeviceModelRepository, DeviceModelRepository>();
        serviceCollection.AddScoped<IDeviceWarrantyRepository, DeviceWarrantyRepository>();
        serviceCollection.AddScoped<IAuthorizationRuleRepository, AuthorizationRuleRepository>();
        serviceCollection.AddScoped<IPrincipalIdentityRepository, PrincipalIdentityRepository>();

        return serviceCollection;
    }
}
