// Stand-in for the maker's CA.Core library: IUdpReceiver, written from its callers.
using System.Threading.Tasks;

namespace CA.Core.Udp
{
    public interface IUdpReceiver
    {
        void BindPort(int port);

        /// <summary>
        /// Waits for the next datagram; one that cannot be read as a T gives null.
        /// </summary>
        Task<T> ReceiveAsync<T>() where T : class;
    }
}
