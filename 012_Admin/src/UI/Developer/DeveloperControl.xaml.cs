/*
 * Code-behind for the developer settings view; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Admin.UI.Developer
{
    public partial class DeveloperControl : UserControl
    {
        public DeveloperControl()
        {
            this.InitializeComponent();
        }
    }
}
