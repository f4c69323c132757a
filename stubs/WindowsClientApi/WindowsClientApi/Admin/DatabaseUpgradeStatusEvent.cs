// Stand-in for the maker's WindowsClientApi library: DatabaseUpgradeStatusEvent, the database backup/upgrade progress message, written from 012's callers.
using System.Runtime.Serialization;

namespace WindowsClientApi.Admin
{
    [DataContract]
    public class DatabaseUpgradeStatusEvent : ServerStatusEvent
    {
        [DataMember]
        public DatabaseUpgradeMode Mode { get; set; }

        [DataMember]
        public string DatabaseName { get; set; }

        [DataMember]
        public int CurrentVersion { get; set; }

        [DataMember]
        public int TargetVersion { get; set; }

        [DataMember]
        public double CurrentProgressPercent { get; set; }
    }
}
