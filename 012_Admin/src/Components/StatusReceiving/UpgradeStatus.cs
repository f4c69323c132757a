/*
 * Describes one upgrade phase. Setters are private, so values come from the four static factories,
 * although a plain new UpgradeStatus leaves Mode at None. Each factory fills only the fields that
 * matter for its phase. The others keep their defaults: a null name, zero versions and zero
 * percent.
 */
namespace Admin.Components.StatusReceiving
{
    public class UpgradeStatus
    {
        public UpgradeMode Mode { get; private set; }

        public string DatabaseName { get; private set; }
        public int CurrentDatabaseVersion { get; private set; }
        public int UpgradeTargetVersion { get; private set; }
        public double ProgressPercent { get; private set; }

        /// <summary>
        /// Values are stored as given, with no range check on the versions or the percent.
        /// </summary>
        public static UpgradeStatus NewUpgradeStatus(
            string databaseName, int currentDatabaseVersion, int upgradeTargetVersion, double progressPercent)
        {
            return new UpgradeStatus
            {
                Mode = UpgradeMode.Upgrading,
                DatabaseName = databaseName,
                CurrentDatabaseVersion = currentDatabaseVersion,
                UpgradeTargetVersion = upgradeTargetVersion,
                ProgressPercent = progressPercent
            };
        }

        /// <summary>
        /// A backup status carries only the database name; versions and progress stay zero.
        /// </summary>
        public static UpgradeStatus NewBackupStatus(string databaseName)
        {
            return new UpgradeStatus
            {
                Mode = UpgradeMode.BackingUp,
                DatabaseName = databaseName
            };
        }

        /// <summary>
        /// Done and failed statuses carry no database name, so DatabaseName is null for them.
        /// </summary>
        public static UpgradeStatus NewDoneStatus()
        {
            return new UpgradeStatus
            {
                Mode = UpgradeMode.Done
            };
        }

        public static UpgradeStatus NewFailedStatus()
        {
            return new UpgradeStatus
            {
                Mode = UpgradeMode.DatabaseInitializationFailed
            };
        }
    }
}
