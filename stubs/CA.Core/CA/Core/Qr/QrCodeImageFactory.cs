// Stand-in for the maker's CA.Core library: QrCodeImageFactory, handing on to the served QRCoder package for the QR code of an address.
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QRCoder;

namespace CA.Core.Qr
{
    public class QrCodeImageFactory : IQrCodeImageFactory
    {
        public ImageSource Generate(Uri uri)
        {
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(uri.AbsoluteUri, QRCodeGenerator.ECCLevel.M))
            {
                var png = new PngByteQRCode(data).GetGraphic(10);
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(png);
                image.EndInit();
                image.Freeze();
                return image;
            }
        }
    }
}
