using System.Windows;
using Admin.Process;

namespace Admin
{
    /// <summary>
    /// The WPF application; a further copy of the program activates it through SingleInstanceApplication.
    /// </summary>
    public partial class App : Application, IActivateApplication
    {
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Brings the main window back from the taskbar and to the front.
        /// </summary>
        public void Activate()
        {
            Dispatcher.Invoke(() =>
            {
                var window = MainWindow;
                if (window == null)
                {
                    return;
                }

                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Show();
                window.Activate();
            });
        }
    }
}
