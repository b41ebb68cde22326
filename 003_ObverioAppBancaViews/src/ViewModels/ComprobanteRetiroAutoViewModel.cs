/*
 * Shows the receipt of a cardless cash withdrawal. Navigation hands in the account and the
 * server's answer through ApplyQueryAttributes, which also turns the answer's withdrawal code into
 * a Code 128 PNG held in CodeImage. The support popup has a chat link and a phone call; each one
 * closes the popup first and reads its number from the settings service. CompartirAsync writes a
 * screenshot taken by the page to a file and offers that file to the system share sheet.
 */
using System.Runtime.InteropServices;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace Obverio.App.Banca.Views.ViewModels;

/// <summary>
/// The receipt of a cash withdrawal without card: the account ("account") and the server's answer
/// ("dappResponse"), whose withdrawal code is shown as a Code 128 barcode to present at the store.
/// </summary>
public class ComprobanteRetiroAutoViewModel : ViewModelBase, IQueryAttributable
{
    private CuentaAhorro _cuentaAhorro;
    public CuentaAhorro CuentaAhorro
    {
        get => _cuentaAhorro;
        set => SetProperty(ref _cuentaAhorro, value);
    }

    private SpeiDappResponse _speiDappResponse;
    public SpeiDappResponse SpeiDappResponse
    {
        get => _speiDappResponse;
        set => SetProperty(ref _speiDappResponse, value);
    }

    private ImageSource _codeImage;
    public ImageSource CodeImage
    {
        get => _codeImage;
        set => SetProperty(ref _codeImage, value);
    }

    /// <summary>
    /// Computed from SpeiDappResponse, so it raises no change notice of its own.
    /// ApplyQueryAttributes raises it, and UrlNegocioImage, after setting the response.
    /// </summary>
    public string InfoCashout => SpeiDappResponse?.Result?.InfoCashout;

    public string UrlNegocioImage => SpeiDappResponse?.Result?.UrlNegocio;

    private bool _isSoportePopupOpen;
    public bool IsSoportePopupOpen
    {
        get => _isSoportePopupOpen;
        set => SetProperty(ref _isSoportePopupOpen, value);
    }

    public ICommand SoporteCommand { get; }
    public ICommand WhatsappCommand { get; }
    public ICommand TelefonoCommand { get; }

    public ComprobanteRetiroAutoViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService)
        : base(dialogService, navigationService, settingsService)
    {
        SoporteCommand = new RelayCommand(() => IsSoportePopupOpen = true);
        WhatsappCommand = new AsyncRelayCommand(OpenWhatsappAsync);
        TelefonoCommand = new AsyncRelayCommand(OpenTelefonoAsync);
    }

    private async Task OpenWhatsappAsync()
    {
        if (IsBusy) { return; }

        await IsBusyFor(async () =>
        {
            IsSoportePopupOpen = false;

            if (!string.IsNullOrEmpty(SettingsService.TelefonoWhatsapp))
            {
                // The text is percent-encoded before it goes into the query string, so the space
                // becomes %20 and the comma %2C. The phone number goes in exactly as stored.
                string mensaje = "Hola, necesito ayuda";
                await Launcher.OpenAsync(new Uri($"https://api.whatsapp.com/send?phone={SettingsService.TelefonoWhatsapp}&text={Uri.EscapeDataString(mensaje)}"));
            }
        });
    }

    private async Task OpenTelefonoAsync()
    {
        if (IsBusy) { return; }

        await IsBusyFor(async () =>
        {
            IsSoportePopupOpen = false;

            if (!string.IsNullOrEmpty(SettingsService.TelefonoSoporte))
            {
                PhoneDialer.Open(SettingsService.TelefonoSoporte);
            }
        });
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Both keys must be present, because the dictionary indexer throws on a missing key. A
        // value of another type becomes null through as.
        CuentaAhorro = query["account"] as CuentaAhorro;
        SpeiDappResponse = query["dappResponse"] as SpeiDappResponse;
        OnPropertyChanged(nameof(InfoCashout));
        OnPropertyChanged(nameof(UrlNegocioImage));

        // If there is no code, CodeImage keeps whatever an earlier call set.
        var codigo = SpeiDappResponse?.Result?.Codigo;
        if (!string.IsNullOrEmpty(codigo))
        {
            var png = CodigoBarras(codigo);
            // The factory builds a fresh stream over the same bytes each time the image loads, so
            // a stream that has already been read is never reused.
            CodeImage = ImageSource.FromStream(() => new MemoryStream(png));
        }
    }

    /// <summary>
    /// Shares the captured receipt as a PNG image.
    /// </summary>
    public async Task CompartirAsync(IScreenshotResult image)
    {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "comprobante.png");
        using (var stream = await image.OpenReadAsync(ScreenshotFormat.Png))
        using (var file = File.Create(path))
        {
            // The using blocks close the file before sharing, so the shared file holds the whole
            // PNG. The fixed name means each share overwrites the last one.
            await stream.CopyToAsync(file);
        }

        await Share.Default.RequestAsync(new ShareFileRequest
        {
            Title = "Comprobante",
            File = new ShareFile(path)
        });
    }

    /// <summary>
    /// Renders the code at a requested 600 by 150 with a margin of 10, copies the pixel bytes into
    /// a bitmap of the same size and encodes that bitmap as PNG.
    /// </summary>
    private static byte[] CodigoBarras(string codigo)
    {
        var writer = new BarcodeWriterPixelData
        {
            Format = BarcodeFormat.CODE_128,
            Options = new EncodingOptions { Width = 600, Height = 150, Margin = 10 }
        };
        var pixels = writer.Write(codigo);

        using var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888, SKAlphaType.Premul));
        // The copy relies on the pixel array holding four bytes a pixel in Bgra8888 order. At 600
        // by 150 that is 360,000 bytes.
        Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }
}
