using System.Drawing;

namespace Admin.UI.Status
{
    /// <summary>
    /// The tray icons and texts of each service state.
    /// </summary>
    public interface IStatusResourceProvider
    {
        Icon ServiceRunningIcon { get; }
        Icon ServiceStartPendingIcon { get; }
        Icon ServiceStoppedIcon { get; }
        Icon ServiceIcon { get; }
        Icon[] ServiceMaintenanceIcons { get; }
        string RunningText { get; }
        string StartingText { get; }
        string StoppingText { get; }
        string StoppedText { get; }
    }
}
