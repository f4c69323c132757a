/*
 * View model contract for developer API settings, with the port held as text. PopulateValues loads
 * the settings from WebServiceSettings, and IsModificationsAllowed is the only settable member.
 */
using Admin.Data;
using Axis.UI.Mvvm;

namespace Admin.UI.Developer
{
    public interface IDeveloperControlViewModel : IViewModelBase
    {
        string DeveloperApiPort { get; }
        bool IsMetadataExchangeEnabled { get; }
        bool IsSslEnabled { get; }
        bool IsDeveloperApiEnabled { get; }
        bool IsModificationsAllowed { get; set; }
        bool IsValid { get; }

        void PopulateValues(WebServiceSettings webServiceSettings);
    }
}
