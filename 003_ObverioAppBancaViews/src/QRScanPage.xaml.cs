/*
 * Shows a camera barcode reader and passes the first scanned value to the view model's command.
 * The reader is created only after camera permission is granted, and it is added to ReaderGrid
 * each time the page appears. A read stops detection and clears the view model's Reading flag.
 * Detection resumes only when Reading is true again.
 */
using Obverio.App.Banca.Views.ViewModels;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;

namespace Obverio.App.Banca.Views;

public partial class QRScanPage : ContentPage
{
    private readonly ScanQrViewModel _viewModel;
    CameraBarcodeReaderView _reader;
    public QRScanPage(ScanQrViewModel viewModel)
    {
        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();
        _viewModel = viewModel;
        _viewModel.PropertyChanged += ViewModelOnPropertyChanged;
        BindingContext = _viewModel;
    }

    private void ViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        try
        {
            // Any property change re-enables detection while Reading is true; exceptions are
            // swallowed.
            if (_viewModel.Reading)
            {
                if (_reader != null)
                    _reader.IsDetecting = true;
            }
        }
        catch (Exception)
        {
        }
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();
        // This call is not awaited, so the reader is added after OnAppearing returns.
        CheckCameraPermission();
    }

    private async Task OpenAppSettings()
    {
        await Launcher.OpenAsync("app-settings:");
    }

    private async void CheckCameraPermission()
    {
        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
        if (status != PermissionStatus.Granted)
        {
            // If permission is still refused after asking, the user is sent to settings and no
            // reader is made.
            status = await Permissions.RequestAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
            {
                // Notificar al usuario que necesita habilitar los permisos
                await DisplayAlert("Permisos necesarios", "Para usar la cámara, necesitas habilitar los permisos. Por favor, ve a la configuración de la aplicación y habilita los permisos de la cámara.",
                    "Ir a configuración");
                await OpenAppSettings();
            }
        }
        if (status == PermissionStatus.Granted)
        {
            // A fresh reader is built on every appearance and replaces the field.
            _reader = new CameraBarcodeReaderView();
            _reader.IsDetecting = true;
            _reader.IsTorchOn = false;
            _reader.BarcodesDetected += CameraBarcodeReaderView_OnBarcodesDetected;
            ReaderGrid.Children.Add(_reader);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // This assumes the reader is the grid's first child.
        if (ReaderGrid.Children.Count > 0)
            ReaderGrid.Children.RemoveAt(0);
    }

    private void CameraBarcodeReaderView_OnBarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        // Only the first result is used when several barcodes arrive together.
        string code = e.Results[0].Value;
        // Detection is stopped here so the same code is not reported again and again.
        _reader.IsDetecting = false;
        lectorQR(code);
    }

    public async void lectorQR(string code)
    {
        // Reading is cleared before the command runs, so the property handler leaves detection
        // off.
        _viewModel.Reading = false;
        _viewModel.LeidoCommand.Execute(code);
    }
}
