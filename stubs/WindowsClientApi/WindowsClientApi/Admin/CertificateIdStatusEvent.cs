// Stand-in for the maker's WindowsClientApi library: CertificateIdStatusEvent, the message carrying the server certificate's id, written from 012's callers.
using System.Runtime.Serialization;

namespace WindowsClientApi.Admin
{
    [DataContract]
    public class CertificateIdStatusEvent : ServerStatusEvent
    {
        [DataMember]
        public string CertificateId { get; set; }
    }
}
