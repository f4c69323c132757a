// Stand-in for the maker's CA.Core library: UdpReceiver over System.Net's UdpClient, each datagram one DataContract-serialized message, written from its callers.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;

namespace CA.Core.Udp
{
    public class UdpReceiver : IUdpReceiver
    {
        private UdpClient client;

        public void BindPort(int port)
        {
            client = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
        }

        public async Task<T> ReceiveAsync<T>() where T : class
        {
            var result = await client.ReceiveAsync().ConfigureAwait(false);
            try
            {
                using (var stream = new MemoryStream(result.Buffer))
                {
                    return new DataContractSerializer(typeof(T)).ReadObject(stream) as T;
                }
            }
            catch (SerializationException)
            {
                return null;
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
