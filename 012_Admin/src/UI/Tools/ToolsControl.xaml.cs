using Axis.UI.Controls.Numeric;
using System.Windows.Controls;

namespace Admin.UI.Tools
{
    /// <summary>
    /// Control for the troubleshooting tools.
    /// </summary>
    public partial class ToolsControl : UserControl
    {
        public ToolsControl()
        {
            InitializeComponent();
        }
    }
}
