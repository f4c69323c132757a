/*
 * View model contract for the tools view; it adds no members to IViewModelBase.
 */
using Axis.UI.Mvvm;

namespace Admin.UI.Tools
{
    public interface IToolsControlViewModel : IViewModelBase
    {
    }
}
