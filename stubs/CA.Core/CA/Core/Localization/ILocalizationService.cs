// Stand-in for the maker's CA.Core library: ILocalizationService, written from its callers.
namespace CA.Core.Localization
{
    public interface ILocalizationService
    {
        /// <summary>
        /// The language the user interface is set to, as a culture name such as "en-US".
        /// </summary>
        string GetLanguageCodeSetting();
    }
}
