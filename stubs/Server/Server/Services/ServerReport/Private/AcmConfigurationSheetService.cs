// Stand-in for the maker's Server library: AcmConfigurationSheetService, the service that writes the configuration sheet; 001 only registers it in the container, so it has no members.
namespace Server.Services.ServerReport.Private
{
    public class AcmConfigurationSheetService
    {
    }
}
