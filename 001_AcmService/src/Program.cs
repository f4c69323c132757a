/*
 * Starts the service host by passing ServerInitializer.StartServer the product, two registration
 * callbacks and a factory that wraps a server controller in the Windows service. RegisterSettings
 * fills the static SettingsService with product information, locations, defaults, WCF and IPC
 * settings. RegisterTypes configures the dependency container: it sets exclusion rules, scans the
 * listed assemblies, and then adds explicit registrations. Service's constructor reads
 * IProductInformation from SettingsService, so RegisterSettings must have run before the factory
 * builds a Service.
 */
using System.ServiceModel;
using AcmConfig.ApplicationSettings;
using AcmConfig.RegistryAccess;
using Axis.DependencyInjection;
using CA.Core.ApplicationSettings;
using CA.Core.Reflection;
using CA.Core.Threading;
using Microsoft.Extensions.Caching.Memory;
using Server.Common;
using Server.Common.DatabaseHandling;
using Server.Common.IpcChannel;
using Server.Services.ServerReport;
using Server.Services.ServerReport.Private;
using WindowsClientApi.Common;
using WindowsClientApi.Common.IpcRemoteFacades.Acm;

namespace AcmService
{
    static class Program
    {
        /// <summary>
        /// Every type in these assemblies is registered by the bulk scan in RegisterTypes unless an
        /// exclusion rule rejects it, so adding a name here pulls in all of that assembly's types.
        /// </summary>
        private static readonly string[] UsedAssemblyNames = new string[]
        {
            "Axis.Remoting",
            "Axis.MediaStreaming",
            "Axis.Net",
            "Axis.Vapix",
            "Axis.Onvif",
            "Axis.Telemetry",
            "Axis.SystemReport",
            "CA.Core",
            "Server",
            "WindowsClientApi",
            "DeviceCommunication",
            "HttpClientManagement",
            "AdmConfig",
            "AdmService"
        };

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServerInitializer.StartServer(AxisProduct.Acm, RegisterSettings, RegisterTypes, s => new Service(s));
        }

        private static void RegisterSettings()
        {
            // Init is called before any Register call.
            SettingsService.Init();
            IProductInformation productInformation = new AcmProductInformation(CA.Core.AxisProductType.Acm);
            // Locations are built from the product information, and the default values from the
            // locations, so these constructions must stay in this order.
            ILocations locations = new AcmLocations(productInformation);

            SettingsService.Register<IProductInformation>(productInformation);
            SettingsService.Register<IServerAdminSettings>(new ServerRegistryAccessor(true));
            SettingsService.Register<ILocations>(locations);
            SettingsService.Register<IServerDefaultValues>(new AcmServerDefaultValues(locations));
            SettingsService.Register<IWcfSettings>(new AcmWcfSettings());

            // The IPC channel uses the port name of the ACM interface set, and the backup facade
            // uses its backup interface name.
            IIpcChannelConfiguration channelConfig = new IpcChannelConfiguration(new AcmServerIpcInterfaces().PortName);
            IDatabaseBackupFacadeConfiguration databaseBackupConfig = new DatabaseBackupFacadeConfiguration(AcmServerIpcInterfaces.BackupInterfaceName);
            SettingsService.Register(channelConfig);
            SettingsService.Register(databaseBackupConfig);
        }

        private static void RegisterTypes(ContainerBuilder builder)
        {
            // The exclusion rules are added before RegisterAllTypesInAssemblies so that the
            // assembly scan can apply them.
            builder.ExcludedTypes(typeof(IStoppablePartialResult<>));
            builder.AddIsExcluded(t => t.HasAttribute(typeof(CA.Core.FeatureToggling.AcsOnlyAttribute)));
            // This rule drops only service contracts declared in the assembly that defines
            // AcmAttribute and not marked with it; contracts from other assemblies pass this rule.
            builder.AddIsExcluded(t => 
                t.HasAttribute(typeof(ServiceContractAttribute)) &&
                !t.HasAttribute(typeof(AcmAttribute)) &&
                t.Assembly == typeof(AcmAttribute).Assembly);
            builder.RegisterAllTypesInAssemblies(UsedAssemblyNames);
            builder.Register<AcmServerConfigurationSheet>();
            builder.Register<AdmServerReportService>();
            builder.Register<AcmConfigurationSheetService>();
            builder.Register<AcmServerStatusEventConfig>();
            builder.Register<MemoryCacheOptions>();
            // MemoryCache is shared as one instance, and MemoryCacheOptions is registered so the
            // container has options to give its constructor.
            builder.RegisterAsSingleInstance<MemoryCache>();
            // This is a separate AcmProductInformation object from the one placed in
            // SettingsService, held by the container as a single instance.
            IProductInformation productInformation = new AcmProductInformation(CA.Core.AxisProductType.Acm);
            builder.RegisterAsSingleInstance(productInformation);
        }
    }
}
