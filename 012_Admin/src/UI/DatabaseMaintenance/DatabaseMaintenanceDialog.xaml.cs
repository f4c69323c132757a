/*
 * Code-behind for the maintenance dialog. It blocks closing until the view model reports
 * IsFinished, and keeps the output text box scrolled to its newest line.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Admin.UI.DatabaseMaintenance
{
    public partial class DatabaseMaintenanceDialog
    {
        public DatabaseMaintenanceDialog()
        {
            InitializeComponent();
        }

        void DatabaseMaintenanceDialog_OnClosing(object sender, CancelEventArgs e)
        {
            // Assumes the DataContext is a DatabaseMaintenanceDialogViewModel; any other type
            // makes the cast throw.
            var viewModel = (DatabaseMaintenanceDialogViewModel)DataContext;
            e.Cancel = !viewModel.IsFinished;
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            textBox.ScrollToEnd();
        }
    }
}
