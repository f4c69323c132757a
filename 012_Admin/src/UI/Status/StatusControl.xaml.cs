/*
 * Loads the XAML layout, then labels the start, stop and restart shield buttons from localized
 * resources. The captions are set after InitializeComponent because the buttons exist only once it
 * has run.
 */
using Admin.Properties;
using Axis.UI.Modules.Uac;
using System.Windows.Controls;

namespace Admin.UI.Status
{
    public partial class StatusControl : UserControl
    {
        public StatusControl()
        {
            this.InitializeComponent();
            this.StartShieldButton.Content = Admin.Properties.Resources.StatusControl_Start;
            this.StopShieldButton.Content = Admin.Properties.Resources.StatusControl_Stop;
            this.RestartShieldButton.Content = Admin.Properties.Resources.StatusControl_Restart;
        }
    }
}
