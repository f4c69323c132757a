// Stand-in for the maker's Axis.UI library: the view-model base of a modal dialog, written from its callers.
namespace Axis.UI.Mvvm
{
    public class DialogViewModelBase : WindowViewModelBase
    {
    }
}
