// Stand-in for the maker's WindowsClientApi library: DatabaseUpgradeMode, the database upgrade stages a status message reports, written from 012's callers.
namespace WindowsClientApi.Admin
{
    public enum DatabaseUpgradeMode
    {
        BackupDatabase,
        Upgrading,
        Done,
        DatabaseInitializationFailed
    }
}
