using System;
using Axis.UI.Mvvm;

namespace Admin.Help.Private
{
    public interface IAdminHelpQrDialogViewModel : IViewModelBase
    {
        void Initialize(string productName, Uri helpUrl);
    }
}
