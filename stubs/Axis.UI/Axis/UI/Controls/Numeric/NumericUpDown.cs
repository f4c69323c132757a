// Stand-in for the maker's Axis.UI library: the NumericUpDown control, written from its callers.
using System.Windows.Controls;

namespace Axis.UI.Controls.Numeric
{
    public class NumericUpDown : TextBox
    {
    }
}
