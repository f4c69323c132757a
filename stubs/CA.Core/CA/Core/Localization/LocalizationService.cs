// Stand-in for the maker's CA.Core library: LocalizationService, the language setting read from the current UI culture.
using System.Globalization;

namespace CA.Core.Localization
{
    public class LocalizationService : ILocalizationService
    {
        public string GetLanguageCodeSetting()
        {
            var name = CultureInfo.CurrentUICulture.Name;
            return string.IsNullOrEmpty(name) ? "en-US" : name;
        }
    }
}
