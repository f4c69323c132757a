// Stand-in for the maker's CA.Core library: IQrCodeImageFactory, written from its callers.
using System;
using System.Windows.Media;

namespace CA.Core.Qr
{
    public interface IQrCodeImageFactory
    {
        ImageSource Generate(Uri uri);
    }
}
