/*
 * View model contract for the status view; it adds no members to IViewModelBase.
 */
using Axis.UI.Mvvm;

namespace Admin.UI.Status
{
    public interface IStatusControlViewModel : IViewModelBase
    {
    }
}
