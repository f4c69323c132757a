// Stand-in for the maker's Server library: IpcChannelConfiguration, written from its callers: the port name the server's IPC channel listens on.
namespace Server.Common.IpcChannel
{
    public class IpcChannelConfiguration : IIpcChannelConfiguration
    {
        public IpcChannelConfiguration(string portName)
        {
            PortName = portName;
        }

        public string PortName { get; }
    }
}
