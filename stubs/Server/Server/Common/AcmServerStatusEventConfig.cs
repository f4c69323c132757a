// Stand-in for the maker's Server library: AcmServerStatusEventConfig, the server status event settings; 001 only registers it in the container, so it has no members.
namespace Server.Common
{
    public class AcmServerStatusEventConfig
    {
    }
}
