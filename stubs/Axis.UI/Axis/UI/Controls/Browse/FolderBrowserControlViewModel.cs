// Stand-in for the maker's Axis.UI library: the browse control's view model (the chosen folder), written from its callers.
using Axis.UI.Mvvm;

namespace Axis.UI.Controls.Browse
{
    public class FolderBrowserControlViewModel : ViewModelBase
    {
        public string Path
        {
            get { return Get<string>(); }
            set { Set(value); }
        }
    }
}
