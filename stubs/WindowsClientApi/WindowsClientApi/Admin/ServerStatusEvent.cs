// Stand-in for the maker's WindowsClientApi library: ServerStatusEvent, the base of the status messages the server sends to the admin tool over UDP, written from 012's callers.
using System;
using System.Runtime.Serialization;

namespace WindowsClientApi.Admin
{
    [DataContract]
    [KnownType(typeof(DatabaseUpgradeStatusEvent))]
    [KnownType(typeof(IncomingPortsBlockedStatusEvent))]
    [KnownType(typeof(CertificateIdStatusEvent))]
    public class ServerStatusEvent
    {
        [DataMember]
        public DateTime TimestampUtc { get; set; }
    }
}
