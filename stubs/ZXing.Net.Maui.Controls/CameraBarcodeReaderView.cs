// Stand-in for ZXing.Net.Maui / ZXing.Net.Maui.Controls (CameraBarcodeReaderView, BarcodeDetectionEventArgs,
// BarcodeResult, UseBarcodeReader). The camera is the device's: the host hands the reader the text it
// decoded with CameraBarcodeReaderView.Detect(text), which raises BarcodesDetected while IsDetecting.
using ZXing.Net.Maui;

namespace ZXing.Net.Maui
{
    public class BarcodeResult
    {
        public string Value { get; init; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        public bool IsDetecting { get; set; } = true;

        public bool IsTorchOn { get; set; }

        // Host: the camera decoded this text. Returns false when the reader is not detecting.
        public bool Detect(string text)
        {
            if (!IsDetecting)
                return false;
            BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(new[] { new BarcodeResult { Value = text } }));
            return true;
        }
    }

    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
