using CA.Core.ApplicationSettings;

namespace Admin.Components.StatusReceiving.Private
{
    /// <summary>
    /// The loopback UDP port this program receives the server's status messages on.
    /// </summary>
    internal class ServerStatusEventConfig : IServerStatusEventConfig
    {
        public int UdpPort => 55770;
    }
}
