/*
 * Backs the fallback help dialog with three bindable values: the product name, the help URL and a
 * QR code image of that URL. The setters are private, so Initialize is the only way to change
 * them. Each call to Initialize replaces all three values, so one instance can be reused for every
 * dialog that is shown.
 */
using System;
using System.Windows.Media;
using Axis.UI.Mvvm;
using CA.Core.Qr;

namespace Admin.Help.Private
{
    public class AdminHelpQrDialogViewModel : DialogViewModelBase, IAdminHelpQrDialogViewModel
    {
        private readonly IQrCodeImageFactory qrCodeImageFactory;

        public AdminHelpQrDialogViewModel(IQrCodeImageFactory qrCodeImageFactory)
        {
            this.qrCodeImageFactory = qrCodeImageFactory;
        }

        public string ProductName
        {
            get { return Get<string>(); }
            private set { Set(value); }
        }

        public Uri HelpUrl
        {
            get { return Get<Uri>(); }
            private set { Set(value); }
        }

        public ImageSource QrCodeImage
        {
            get { return Get<ImageSource>(); }
            private set { Set(value); }
        }

        public void Initialize(string productName, Uri helpUrl)
        {
            ProductName = productName;
            HelpUrl = helpUrl;

            // Regenerated from the URL on every call, so the image always matches HelpUrl.
            QrCodeImage = qrCodeImageFactory.Generate(helpUrl);
        }
    }
}
