// Stand-in for the maker's Server library: AcmServerConfigurationSheet, the server configuration sheet of a report; 001 only registers it in the container, so it has no members.
namespace Server.Services.ServerReport
{
    public class AcmServerConfigurationSheet
    {
    }
}
