/*
 * View model contract for a notification window: a settable title, progress text and progress
 * value, plus a close command.
 */
using System.Windows.Input;
using Axis.UI.Mvvm;

namespace Admin.UI.UpgradeNotification.Private
{
    public interface INotificationWindowViewModel : IViewModelBase
    {
        string Title { get; set; }

        string ProgressText { get; set; }

        double Progress { get; set; }

        ICommand CloseCommand { get; }
    }
}
