/*
 * Code-behind for the general settings view; it only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Admin.UI.General
{
    public partial class GeneralControl : UserControl
    {
        public GeneralControl()
        {
            this.InitializeComponent();
        }
    }
}
