/*
 * Shows one movement's receipt. Shell hands in a ComprobanteModel under the "Comprobante" query
 * key. RefreshAsync then asks the movement service for the full receipt by account and transaction
 * id and stores it in ComprobanteSpei. Every IsVisible property is computed from ComprobanteSpei,
 * so until a receipt arrives every section is hidden and sharing is off. Failures show as popups
 * through the popup navigation, and closePopUps uses the same navigation to pop the top one.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Mopups.Interfaces;
using Obverio.App.Banca.Models.Entities.Movimientos;
using Obverio.App.Banca.Models.Services.Movimientos;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;

namespace Obverio.App.Banca.Views.ViewModels;

/// <summary>
/// The receipt of one movement ("Comprobante"), loaded from the server. Each optional section
/// shows only when the receipt carries it.
/// </summary>
[QueryProperty(nameof(Comprobante), "Comprobante")]
public class ComprobanteViewModel : ViewModelBase
{
    private readonly IMovimientoService _movimientoService;
    private IPopupNavigation popupNavigation;

    private ComprobanteModel _comprobante;
    public ComprobanteModel Comprobante
    {
        get => _comprobante;
        set => SetProperty(ref _comprobante, value);
    }

    private ComprobanteResponse.Comprobante _comprobanteSpei;
    public ComprobanteResponse.Comprobante ComprobanteSpei
    {
        get => _comprobanteSpei;
        set
        {
            // The IsVisible properties have no backing fields, so without these notices the view
            // would keep their old values.
            SetProperty(ref _comprobanteSpei, value);
            OnPropertyChanged(nameof(IsVisibleBeneficiario));
            OnPropertyChanged(nameof(IsVisibleCategoria));
            OnPropertyChanged(nameof(IsVisibleNegocio));
            OnPropertyChanged(nameof(IsVisibleCuentaDestino));
            OnPropertyChanged(nameof(IsVisibleReferencia));
            OnPropertyChanged(nameof(IsVisibleFolio));
            OnPropertyChanged(nameof(IsVisibleValidarTransferencia));
            OnPropertyChanged(nameof(IsVisibleShareCommnad));
        }
    }

    /// <summary>
    /// Each section shows only when its text is non-empty, and a null anywhere in the chain counts
    /// as empty.
    /// </summary>
    public bool IsVisibleBeneficiario => !string.IsNullOrEmpty(ComprobanteSpei?.Beneficiario?.Nombre);
    public bool IsVisibleCategoria => !string.IsNullOrEmpty(ComprobanteSpei?.Ordenante?.Categoria);
    public bool IsVisibleNegocio => !string.IsNullOrEmpty(ComprobanteSpei?.Ordenante?.Comercio);
    public bool IsVisibleCuentaDestino => !string.IsNullOrEmpty(ComprobanteSpei?.Beneficiario?.CuentaDestino);
    public bool IsVisibleReferencia => !string.IsNullOrEmpty(ComprobanteSpei?.Resumen?.NoReferencia);
    public bool IsVisibleFolio => !string.IsNullOrEmpty(ComprobanteSpei?.Resumen?.FolioAutorizacion);
    public bool IsVisibleValidarTransferencia => !string.IsNullOrEmpty(ComprobanteSpei?.Resumen?.ValidarTransferencia);
    /// <summary>
    /// Sharing is offered for any loaded receipt, even one whose sections are all empty.
    /// </summary>
    public bool IsVisibleShareCommnad => ComprobanteSpei != null;

    public ICommand RefreshCommand { get; }
    public ICommand SendComprobantePdfCommand { get; }
    public ICommand ValidarTransferenciaCommand { get; }

    public ComprobanteViewModel(IPopupNavigation popupNavigation, IMovimientoService movimientoService, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService)
        : base(dialogService, navigationService, settingsService)
    {
        _movimientoService = movimientoService;
        this.popupNavigation = popupNavigation;
        RefreshCommand = new AsyncRelayCommand(RefreshAsync);
        SendComprobantePdfCommand = new AsyncRelayCommand(SendComprobanteAsync);
        // The URL comes in as the command parameter from the view.
        ValidarTransferenciaCommand = new AsyncRelayCommand<string>(ValidarTransferenciaAsync);
    }

    public async Task closePopUps()
    {
        await popupNavigation.PopAsync();
    }

    private async Task RefreshAsync()
    {
        // Without a ComprobanteModel there are no ids to ask for, so the refresh does nothing.
        if (IsBusy || Comprobante == null) return;

        await IsBusyFor(async () =>
        {
            try
            {
                var comprobante = await _movimientoService.ComprobanteAsync(Comprobante.IdCuenta, Comprobante.IdTransaccion);
                // A null answer leaves ComprobanteSpei as it was and only shows the error popup.
                if (comprobante == null)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener el comprobante"));
                    return;
                }
                ComprobanteSpei = comprobante;
            }
            catch (Exception ex)
            {
                // The two texts differ only by the dashes. The dashed one shows when the exception
                // message contains the gateway name at any position after the first character.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener el comprobante-"));
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener el comprobante"));
                }
            }
        });
    }

    /// <summary>
    /// Shares the receipt on screen as an image.
    /// </summary>
    private async Task SendComprobanteAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            // Where capturing is not supported, the command ends without doing anything.
            if (Screenshot.Default.IsCaptureSupported)
            {
                var capture = await Screenshot.Default.CaptureAsync();
                // This is the same fixed path the withdrawal receipt uses, so each share
                // overwrites the last image. The file is closed before sharing so that it is
                // complete.
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "comprobante.png");
                using (var stream = await capture.OpenReadAsync(ScreenshotFormat.Png))
                using (var file = File.Create(path))
                {
                    await stream.CopyToAsync(file);
                }

                await Share.Default.RequestAsync(new ShareFileRequest
                {
                    Title = "Comprobante",
                    File = new ShareFile(path)
                });
            }
        });
    }

    /// <summary>
    /// Opens the address where the transfer can be checked with the bank.
    /// </summary>
    private async Task ValidarTransferenciaAsync(string url)
    {
        // An empty or missing parameter opens nothing.
        if (!string.IsNullOrEmpty(url))
        {
            await Launcher.OpenAsync(url);
        }
    }
}
