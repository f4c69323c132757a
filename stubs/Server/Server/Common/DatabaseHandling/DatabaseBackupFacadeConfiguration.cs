// Stand-in for the maker's Server library: DatabaseBackupFacadeConfiguration, written from its callers: the name the backup facade is published under.
namespace Server.Common.DatabaseHandling
{
    public class DatabaseBackupFacadeConfiguration : IDatabaseBackupFacadeConfiguration
    {
        public DatabaseBackupFacadeConfiguration(string interfaceName)
        {
            InterfaceName = interfaceName;
        }

        public string InterfaceName { get; }
    }
}
