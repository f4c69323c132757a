// Stand-in for the maker's CA.Core library: RegistryUpgradeService, written from its callers: records the installed product version under the product's registry key.
using Axis.Core.Logging;
using CA.Core.ApplicationSettings;
using Microsoft.Win32;

namespace CA.Core.RegistryUpgrade
{
    public class RegistryUpgradeService : IRegistryUpgradeService
    {
        private const string ProductsKeyPath = @"SOFTWARE\Axis Communications\";
        private const string VersionValueName = "Version";

        /// <summary>
        /// A first install writes the registered product's version, an upgrade from another version
        /// overwrites it, and the same version is left as it is.
        /// </summary>
        public void UpgradeServer()
        {
            var product = SettingsService.Get<IProductInformation>();
            using (var key = Registry.LocalMachine.CreateSubKey(ProductsKeyPath + product.ProductDisplayName))
            {
                var installed = key.GetValue(VersionValueName) as string;
                if (installed == product.ProductVersion)
                {
                    Log.Info("The server registry is up to date, version {0}", installed);
                    return;
                }

                key.SetValue(VersionValueName, product.ProductVersion);
                Log.Info("The server registry is {0} version {1}", installed == null ? "installed at" : "upgraded from " + installed + " to", product.ProductVersion);
            }
        }
    }
}
