/*
 * View model for the database backup settings. It holds the backup folder in a
 * FolderBrowserControlViewModel and the retention days as text bound to the UI, which
 * DaysToKeepBackupValidation checks. DaysToKeepBackup is a parsed view of that text.
 * PopulateValues loads both values from stored settings.
 */
using Admin.Data;
using Admin.UI.ValidationRules;
using Axis.UI.Controls.Browse;
using Axis.UI.Mvvm.Validation;

namespace Admin.UI.Database
{
    public class DatabaseControlViewModel : Axis.UI.Mvvm.ViewModelBase, IDatabaseControlViewModel
    {
        readonly IAdminConfiguration adminConfiguration;

        public DatabaseControlViewModel(IAdminConfiguration adminConfiguration)
        {
            this.adminConfiguration = adminConfiguration;

            BrowseViewModel = new FolderBrowserControlViewModel();
            // The validator is attached to the text property, so entries that are not valid are
            // flagged where the user types them.
            RegisterValidators(() => DaysToKeepBackupAsString, new DaysToKeepBackupValidation());
        }

        public FolderBrowserControlViewModel BrowseViewModel { get; private set; }

        public string DaysToKeepBackupAsString
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Parsed from the text on every read: "14" gives 14, while "abc" or an empty string gives
        /// null.
        /// </summary>
        public int? DaysToKeepBackup
        {
            get
            {
                int result;
                return int.TryParse(DaysToKeepBackupAsString, out result) ? result : default(int?);
            }
            set
            {
                Set(value);
                // Keeps the text in step with the number; a null value becomes an empty string,
                // because a Nullable with no value returns "" from ToString.
                DaysToKeepBackupAsString = value.ToString();
            }
        }

        public string BackupNote
        {
            get { return adminConfiguration.BackupNote; }
        }

        public bool IsModificationsAllowed
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        /// <summary>
        /// Order matters only for notifications: the days setter also rewrites
        /// DaysToKeepBackupAsString, which triggers its validation.
        /// </summary>
        public void PopulateValues(string backupDir, int? daysToKeepBackup)
        {
            DaysToKeepBackup = daysToKeepBackup;
            BrowseViewModel.Path = backupDir;
        }
    }
}
