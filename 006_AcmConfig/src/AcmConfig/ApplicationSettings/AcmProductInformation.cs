using CA.Core;
using CA.Core.ApplicationSettings;

namespace AcmConfig.ApplicationSettings
{
    /// <summary>
    /// Every program kind of the product shares one display name, which is also the Windows service
    /// name that the service installs and the tools look up.
    /// </summary>
    public class AcmProductInformation : IProductInformation
    {
        public const string DisplayName = "AXIS Device Manager Pro";

        public AcmProductInformation(AxisProductType productType)
        {
        }

        /// <summary>The product whose databases are ADM.FDB, ADM_LOGS.FDB and ADM_RECORDINGS.FDB.</summary>
        public AxisProduct AxisProduct => AxisProduct.ExecutiveEdition;

        public string ProductDisplayName => DisplayName;

        public string ProductVersion => typeof(AcmProductInformation).Assembly.GetName().Version.ToString();
    }
}
