// Stand-in for the maker's CA.Core library: IIncomingPortsSettings, the server's incoming ports, written from 012 that reads it.
namespace CA.Core.ApplicationSettings
{
    public interface IIncomingPortsSettings
    {
        int MainHttpPort { get; }
    }
}
