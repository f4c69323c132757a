using Axis.UI.Mvvm;

namespace Admin.UI
{
    /// <summary>
    /// The view model of the service control window.
    /// </summary>
    public interface IServiceControlDialogViewModel : IViewModelBase
    {
        bool IsLoaded { get; }
    }
}
