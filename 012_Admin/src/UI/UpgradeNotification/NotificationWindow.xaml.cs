/*
 * Places a notification window at the bottom-right corner of the working area of the screen that
 * holds the application's main window, and lets the user drag it with a mouse press. Positioning
 * is redone both on load and whenever the window's size changes, so a window whose content grows
 * stays anchored to that corner. The screen's working area is in device pixels, so the corner is
 * converted to WPF units through the main window's presentation source before the window's actual
 * size is subtracted.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Admin.UI.UpgradeNotification
{
    /// <summary>
    /// Window for upgrade notifications. Positioned in the bottom right corner of the screen of the main window.
    /// </summary>
    public partial class NotificationWindow : Window
    {
        public NotificationWindow()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            RepositionWindow();
        }

        private void RepositionWindow()
        {
            var mainWindow = Application.Current.MainWindow;
            // Without a main window there is no screen to anchor to, so the current position is
            // kept.
            if (mainWindow is null)
            {
                return;
            }

            var mainWindowWorkArea = System.Windows.Forms.Screen.FromHandle(
                new System.Windows.Interop.WindowInteropHelper(mainWindow).Handle).WorkingArea;
            var pointOfMainWindow = RealPixelsToWpf(mainWindow,
                new Point(mainWindowWorkArea.Right, mainWindowWorkArea.Bottom));
            // Example: a corner at (1920, 1040) in WPF units and a 300 by 100 window give Left
            // 1620 and Top 940.
            Left = pointOfMainWindow.X - ActualWidth;
            Top = pointOfMainWindow.Y - ActualHeight;
        }

        private static Point RealPixelsToWpf(Visual visual, Point point)
        {
            var presentationSource = PresentationSource.FromVisual(visual);
            // Without a composition target the point is returned unchanged, that is, device pixels
            // are used as WPF units.
            if (presentationSource?.CompositionTarget is null)
            {
                return point;
            }
            else
            {
                return presentationSource.CompositionTarget.TransformFromDevice.Transform(point);
            }
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RepositionWindow();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e) => DragMove();
    }
}
