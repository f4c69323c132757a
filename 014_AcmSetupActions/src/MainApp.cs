/*
 * Entry point: registers product information and locations in the settings service, configures
 * log4net to write the ADMSetup log into the installation debug folder, then runs the requested
 * action. The action's code becomes the process exit code, and any exception that escapes the
 * action is logged as fatal and turned into 1.
 */
namespace AcmSetupActions
{
    using AcmConfig.ApplicationSettings;
    using Axis.Log4NetLogger;
    using CA.Core;
    using CA.Core.ApplicationSettings;
    using CA.Core.Diagnostics;
    using CA.Core.Environments;
    using System;

    public static class MainApp
    {
        private static readonly string InstallLogFileName = "ADMSetup";

        /// <summary>
        /// Must run first, because the logging setup and every action read IProductInformation or
        /// ILocations from the settings service.
        /// </summary>
        private static void RegisterSettings()
        {
            SettingsService.Init();
            var productInformation = new AcmProductInformation(AxisProductType.AcmSetupActions);
            var locations = new AcmLocations(productInformation);

            SettingsService.Register<IProductInformation>(productInformation);
            SettingsService.Register<ILocations>(locations);
        }

        private static int Main(string[] args)
        {
            RegisterSettings();
            Log4NetConfigurationTemplate.GetConfigurationTemplate(
               "log4net.config",
               AxisEnvironment.ProductDataPath)
               .Resolve(InstallLogFileName, SettingsService.Get<ILocations>().InstallationDebugLogFolderPathCurrentVersion)
               .Activate();

            ExceptionHandler.ActivateExceptionListeners();
            try
            {
                return new ActionHandler(args).Run();
            }
            catch (Exception ex)
            {
                Axis.Core.Logging.Log.Fatal($"An unexpected error occured: {ex}");
                return 1;
            }
        }
    }
}
