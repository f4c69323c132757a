using System.Windows;

namespace Admin.Help.Private
{
    // All window code-behind interaction may be done by the UI framework.
    // ReSharper disable once UnusedMember.Global
    public partial class HelpQrDialog : Window
    {
        /// <summary>
        /// Layout lives in XAML. The view model comes from the view service.
        /// </summary>
        public HelpQrDialog()
        {
            InitializeComponent();
        }
    }
}
