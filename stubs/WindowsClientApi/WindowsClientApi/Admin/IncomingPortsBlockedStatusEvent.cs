// Stand-in for the maker's WindowsClientApi library: IncomingPortsBlockedStatusEvent, the message naming the server ports a firewall blocks, written from 012's callers.
using System.Runtime.Serialization;

namespace WindowsClientApi.Admin
{
    [DataContract]
    public class IncomingPortsBlockedStatusEvent : ServerStatusEvent
    {
        [DataMember]
        public int[] Ports { get; set; }
    }
}
