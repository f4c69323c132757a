/*
 * Registers each repository implementation against its interface in the dependency injection
 * container and returns the same collection so calls can be chained. The repositories are scoped,
 * one instance per scope, while the string encryption is a singleton. A new repository has to be
 * added here before it can be injected.
 */
using DeviceManagerServer.Repository.Database;
using DeviceManagerServer.Repository.Encryption;

using Microsoft.Extensions.DependencyInjection;

namespace DeviceManagerServer.Repository;

public static class RepositoryConfiguration
{
    public static IServiceCollection ConfigureRepository(this IServiceCollection serviceCollection)
    {
        // If the same interface is registered twice, the last registration wins when a single
        // service is resolved.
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
        
        // Singleton, so its constructor, which sets the static key folder path, runs once per
        // container instead of once per scope.
        serviceCollection.AddSingleton<IStringEncryption, SymmetricStringEncryption>();
        
        serviceCollection.AddScoped<ICertificateAuthorityRepository, CertificateAuthorityRepository>();
        serviceCollection.AddScoped<IStrictSecurityModeRepository, StrictSecurityModeRepository>();
        serviceCollection.AddScoped<ITlsSettingRepository, TlsSettingRepository>();
        
        serviceCollection.AddScoped<IDot1XSettingRepository, Dot1XSettingRepository>();

        return serviceCollection;
    }
}
