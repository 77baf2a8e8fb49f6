// Stand-in for ZXing.Net.Mobile.Forms (not served): the scanner page, fed camera frames through OnFrame and decoding them with ZXing.Net.
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; } = true;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            Content = new Grid { Children = { customOverlay ?? new StackLayout() } };
        }

        /// <summary>One camera frame as RGB bytes; a decoded code is raised while scanning.</summary>
        public void OnFrame(byte[] rgb, int width, int height)
        {
            var result = new BarcodeReaderGeneric().Decode(new RGBLuminanceSource(rgb, width, height, RGBLuminanceSource.BitmapFormat.RGB24));
            if (result != null && IsScanning)
                OnScanResult?.Invoke(result);
        }
    }
}
