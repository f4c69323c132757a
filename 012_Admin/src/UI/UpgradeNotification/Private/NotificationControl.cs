using System.Windows;
using System.Windows.Controls;

namespace Admin.UI.UpgradeNotification.Private
{
    /// <summary>
    /// Control with title, progress bar and progress text.
    /// </summary>
    public class NotificationControl : Control
    {
        /// <summary>
        /// Identifies the <see cref="Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title),
            typeof(string),
            typeof(NotificationControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ProgressText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressTextProperty = DependencyProperty.Register(
            nameof(ProgressText),
            typeof(string),
            typeof(NotificationControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Progress"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            nameof(Progress),
            typeof(double),
            typeof(NotificationControl),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the <see cref="IsIndeterminedProgress"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsIndeterminedProgressProperty = DependencyProperty.Register(
            nameof(IsIndeterminedProgress),
            typeof(bool),
            typeof(NotificationControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="ProgressValueText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ProgressValueTextProperty = DependencyProperty.Register(
            nameof(ProgressValueText),
            typeof(string),
            typeof(NotificationControl),
            new PropertyMetadata(null));

        static NotificationControl()
        {
            // Without this override the control gets no default template from the theme and
            // renders nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NotificationControl),
                new FrameworkPropertyMetadata(typeof(NotificationControl)));
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the progress text.
        /// </summary>
        public string ProgressText
        {
            get { return (string)GetValue(ProgressTextProperty); }
            set { SetValue(ProgressTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the progress. Valid values are in range [0,1].
        /// </summary>
        public double Progress
        {
            // The dependency property itself does not clamp or coerce, so values outside [0,1] are
            // stored as given.
            get { return (double)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether progress is indetermined (unsteady). The default value is false.
        /// </summary>
        public bool IsIndeterminedProgress
        {
            get { return (bool)GetValue(IsIndeterminedProgressProperty); }
            set { SetValue(IsIndeterminedProgressProperty, value); }
        }

        /// <summary>
        /// Gets or sets the progress value text. Used only when <see cref="IsIndeterminedProgress"/> property is false.
        /// </summary>
        public string ProgressValueText
        {
            get { return (string)GetValue(ProgressValueTextProperty); }
            set { SetValue(ProgressValueTextProperty, value); }
        }
    }
}
