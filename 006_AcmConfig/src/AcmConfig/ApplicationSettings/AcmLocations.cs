/*
 * Builds the server's folder paths under the shared product data folder: an unversioned server
 * folder holding the firmware folder, a versioned Logs folder below it, and a separate versioned
 * Setup folder for installation logs. The versioned paths ask the injected product information for
 * its version string on each access, so nothing is cached.
 */
using System;
using System.IO;
using CA.Core.ApplicationSettings;
using CA.Core.Environments;

namespace AcmConfig.ApplicationSettings
{
    /// <summary>
    /// The server's files lie in the common application data folder, the debug logs in a folder per
    /// product version.
    /// </summary>
    public class AcmLocations : ILocations
    {
        private readonly IProductInformation productInformation;

        public AcmLocations(IProductInformation productInformation)
        {
            this.productInformation = productInformation;
        }

        /// <summary>
        /// The application base directory of the current domain, not the data folder the other
        /// paths use.
        /// </summary>
        public string ApplicationAssemblyDirectory => AppDomain.CurrentDomain.BaseDirectory;

        public string UnversionedServerApplicationPath => Path.Combine(AxisEnvironment.ProductDataPath, "AXIS Device Manager Server");

        public string ServerDebugLogFolderPathCurrentVersion =>
            Path.Combine(UnversionedServerApplicationPath, productInformation.ProductVersion, "Logs");

        public string InstallationDebugLogFolderPathCurrentVersion =>
            Path.Combine(AxisEnvironment.ProductDataPath, "AXIS Device Manager", productInformation.ProductVersion, "Setup");

        public string FirmwareFilesFolderPath => Path.Combine(UnversionedServerApplicationPath, "Firmware");
    }
}
