// Stand-in for the maker's CA.Core library: LanguageCodeHelper, written from its callers.
using System.Globalization;

namespace CA.Core.Localization
{
    public static class LanguageCodeHelper
    {
        /// <summary>
        /// The five-letter language-region code of a language code: "de" gives "de-DE", "en-US" stays.
        /// </summary>
        public static string GetFiveLetterLanguageCode(string languageCode)
        {
            return CultureInfo.CreateSpecificCulture(languageCode).Name;
        }
    }
}
