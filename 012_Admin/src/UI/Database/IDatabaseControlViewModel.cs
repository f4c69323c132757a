/*
 * View model contract for database backup settings. PopulateValues takes a backup folder and an
 * optional day count, and IsModificationsAllowed is the only settable member.
 */
using Axis.UI.Controls.Browse;
using Axis.UI.Mvvm;

namespace Admin.UI.Database
{
    public interface IDatabaseControlViewModel : IViewModelBase
    {
        FolderBrowserControlViewModel BrowseViewModel { get; }
        int? DaysToKeepBackup { get; }
        bool IsModificationsAllowed { get; set; }
        bool IsValid { get; }

        void PopulateValues(string backupDir, int? daysToKeepBackup);
    }
}
