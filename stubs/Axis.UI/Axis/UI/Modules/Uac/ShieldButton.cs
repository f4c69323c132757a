// Stand-in for the maker's Axis.UI library: the UAC module's shield button (a button for an action that needs elevation), written from its callers.
using System.Windows.Controls;

namespace Axis.UI.Modules.Uac
{
    public class ShieldButton : Button
    {
    }
}
