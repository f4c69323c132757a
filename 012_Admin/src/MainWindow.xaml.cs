using System.Windows;
using Axis.UI.Mvvm;

namespace Admin
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forwards Loaded to the view model. MainWindowViewModel fills its tabs from the stored
        /// settings at this point.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            (DataContext as IViewModelBase)?.OnLoaded();
        }
    }
}
