/*
 * Builds a dependency container from all types in the CA.Core and AdmConfig assemblies, resolves
 * the registry upgrade service and upgrades the server's registry data. Returns 0 on success and 2
 * on any exception that IsNotFatal accepts.
 */
namespace AcmSetupActions
{
    using Axis.DependencyInjection;
    using CA.Core.ApplicationSettings;
    using CA.Core.RegistryUpgrade;
    using CA.Core.Threading;
    using System;

    public static class RegistryService
    {
        public static int InstallOrUpgradeServerRegistry()
        {
            try
            {
                var containerBuilder = new ContainerBuilder();

                // The open generic IStoppablePartialResult<> is left out of the automatic
                // registration.
                containerBuilder.ExcludedTypes(new[] { typeof(IStoppablePartialResult<>) });
                containerBuilder.RegisterAllTypesInAssemblies(
                    "CA.Core",
                    "AdmConfig");

                // Disposing the container releases the resolved services once the upgrade ends.
                using (var container = containerBuilder.Build())
                {
                    container.Resolve<IRegistryUpgradeService>().UpgradeServer();
                }
            }
            catch (Exception ex) when (ex.IsNotFatal())
            {
                Axis.Core.Logging.Log.Error("Unable to complete all actions. {0}", ex);
                return 2;
            }

            return 0;
        }
    }
}
