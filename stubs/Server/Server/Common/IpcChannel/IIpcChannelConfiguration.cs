// Stand-in for the maker's Server library: IIpcChannelConfiguration, written from its callers.
namespace Server.Common.IpcChannel
{
    public interface IIpcChannelConfiguration
    {
        string PortName { get; }
    }
}
