using System.Globalization;

namespace Admin.UI.UpgradeNotification.Private
{
    /// <summary>
    /// View model for database upgrade notifications.
    /// </summary>
    public class NotificationWindowViewModel : Axis.UI.Mvvm.WindowViewModelBase, INotificationWindowViewModel
    {
        private readonly ProgressFormatter progressFormatter = new ProgressFormatter();

        /// <summary>
        /// Gets or sets the notification title. Nullable.
        /// </summary>
        public string Title
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the progress text. Nullable.
        /// </summary>
        public string ProgressText
        {
            get => Get<string>();
            set => Set(value);
        }

        /// <summary>
        /// Gets or sets the progress. Valid values are in range [0,1].
        /// </summary>
        public double Progress
        {
            get => Get<double>();
            set
            {
                Set(value);
                // The formatter works in percent, so 0.425 is passed as 42.5.
                progressFormatter.NewProgress(value * 100);
                // Raises change notification for every property because ProgressValueText and
                // IsIndeterminedProgress are derived from Progress and have no setters.
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets the progress value text when <see cref="IsIndeterminedProgress"/> is false.
        /// </summary>
        public string ProgressValueText
        {
            get
            {
                if (IsIndeterminedProgress)
                {
                    // No percent text is shown while the bar is indeterminate.
                    return string.Empty;
                }
                return GetProgressValueText(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Gets whether progress is indetermined (unsteady) or determined (steady).
        /// </summary>
        public bool IsIndeterminedProgress => !(Progress > 0);

        internal string GetProgressValueText(CultureInfo cultureInfo) => progressFormatter.ToString(cultureInfo);
    }
}
