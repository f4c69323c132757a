// Stand-in for the maker's Server library: AdmServerReportService, the server report service; 001 only registers it in the container, so it has no members.
namespace Server.Services.ServerReport
{
    public class AdmServerReportService
    {
    }
}
