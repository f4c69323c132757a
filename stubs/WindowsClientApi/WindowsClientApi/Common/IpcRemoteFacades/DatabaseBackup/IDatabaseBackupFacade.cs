// Stand-in for the maker's WindowsClientApi library: IDatabaseBackupFacade, written from its callers.
namespace WindowsClientApi.Common.IpcRemoteFacades.DatabaseBackup
{
    public interface IDatabaseBackupFacade
    {
        /// <summary>Copies the server's database files into the backup folder.</summary>
        void BackupDatabases();
    }
}
