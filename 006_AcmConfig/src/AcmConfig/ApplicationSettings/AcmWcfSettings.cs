/*
 * Supplies the fixed product suffix "ACM" to any code that consumes IWcfSettings.
 */
using CA.Core.ApplicationSettings;

namespace AcmConfig.ApplicationSettings
{
    public class AcmWcfSettings : IWcfSettings
    {
        public string ProductSuffix
        {
            get
            {
                return "ACM";
            }
        }
    }
}
