// Stand-in for the maker's Axis.UI library: the view-model contract the views and the view service use, written from its callers.
using System.ComponentModel;
using System.Threading.Tasks;

namespace Axis.UI.Mvvm
{
    public interface IViewModelBase : INotifyPropertyChanged
    {
        void OnLoaded();

        Task OnLoadedAsync();
    }
}
