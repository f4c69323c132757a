/*
 * Code-behind for a WPF user control; its constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace Admin.UI.Database
{
    public partial class DatabaseControl : UserControl
    {
        public DatabaseControl()
        {
            this.InitializeComponent();
        }
    }
}
