// Stand-in for the maker's CA.Core library: IServerStatusEventConfig, the UDP port the server's status messages go to, written from 012 that reads it.
namespace CA.Core.ApplicationSettings
{
    public interface IServerStatusEventConfig
    {
        int UdpPort { get; }
    }
}
