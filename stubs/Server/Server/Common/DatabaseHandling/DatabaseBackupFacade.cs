// Stand-in for the maker's Server library: the database backup facade the server publishes over IPC, written from its callers (015's backup command).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Axis.Core.Logging;
using CA.Core.ApplicationSettings;
using WindowsClientApi.Common.IpcRemoteFacades.DatabaseBackup;

namespace Server.Common.DatabaseHandling
{
    public class DatabaseBackupFacade : MarshalByRefObject, IDatabaseBackupFacade
    {
        private const string BackupFolderPrefix = "Backup-";

        /// <summary>
        /// Copies the database files that exist among the server defaults' paths into a new dated folder in
        /// the backup folder (the admin setting, else the default).
        /// </summary>
        public void BackupDatabases()
        {
            var defaults = SettingsService.Get<IServerDefaultValues>();
            var admin = SettingsService.Get<IServerAdminSettings>();
            var backupRoot = admin.GetBackupDirectory() ?? defaults.DefaultDatabaseBackupDir;

            var target = Path.Combine(backupRoot, BackupFolderPrefix + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture));
            Directory.CreateDirectory(target);
            var databases = new[] { defaults.DefaultMainDatabasePath, defaults.DefaultLogDatabasePath, defaults.DefaultRecordingDatabasePath, defaults.DefaultDatabasePath };
            foreach (var database in databases.Where(File.Exists))
            {
                File.Copy(database, Path.Combine(target, Path.GetFileName(database)));
                Log.Info("Backed up {0} to {1}", database, target);
            }
        }

        /// <summary>Published for the server's lifetime, not for a lease.</summary>
        public override object InitializeLifetimeService() => null;
    }
}
