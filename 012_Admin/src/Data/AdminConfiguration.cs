using Axis.Core.DependencyInjection;
using CA.Core.ApplicationSettings;

namespace Admin.Data
{
    [SingleInstance]
    public class AdminConfiguration : IAdminConfiguration
    {
        private readonly IProductInformation productInformation;

        public AdminConfiguration(IProductInformation productInformation)
        {
            this.productInformation = productInformation;
        }

        public string ApplicationTitle => productInformation.ProductDisplayName;

        public ConsoleConfiguration ConsoleConfiguration { get; } = new ConsoleConfiguration();

        /// <summary>
        /// The console helper has no web service options, so the developer settings are not offered.
        /// </summary>
        public bool IsSupportingDeveloperApi => false;

        public string BackupNote => null;
    }
}
