/*
 * Shows a service payment receipt received through Shell navigation and lets the user either
 * return to the home tab or share a screenshot of it. ApplyQueryAttributes fills the two bound
 * properties from the query. Both commands check IsBusy and run inside IsBusyFor, so a second tap
 * while one is running is ignored.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.PagoServicios;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels.PagoServicios;

public class ComprobanteServicioViewModel : ViewModelBase, IQueryAttributable
{
    #region Propiedades
    private ComprobanteServicio _comprobanteServicio;
    private PagoFrecuente _pagoFrecuente;

    public ComprobanteServicio ComprobanteServicio
    {
        get => _comprobanteServicio;
        set => SetProperty(ref _comprobanteServicio, value);
    }

    public PagoFrecuente PagoFrecuente
    {
        get => _pagoFrecuente;
        set => SetProperty(ref _pagoFrecuente, value);
    }
    #endregion
    #region Commands
    public ICommand FinalizarCommand { get; }
    public ICommand CompartirCommand { get; }

    #endregion

    public ComprobanteServicioViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService)
    : base(dialogService, navigationService, settingsService)
    {
        FinalizarCommand = new AsyncRelayCommand(FinalizarAsync);
        CompartirCommand = new AsyncRelayCommand(CompartirAsync);
    }

    private async Task FinalizarAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            // The absolute route replaces the navigation stack, so the receipt page is not left
            // behind to go back to; newLogin=false is passed to the home page as a query value.
            await Shell.Current.GoToAsync($"//Main/Inicio?newLogin=false");
        });
    }
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Both keys must be present, because the dictionary indexer throws when one is missing. A
        // value of another type becomes null through the as cast.
        ComprobanteServicio = query["ComprobantePago"] as ComprobanteServicio;
        PagoFrecuente = query["PagoFrecuente"] as PagoFrecuente;
    }

    private async Task CompartirAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            // On devices without screenshot support, nothing is captured or shared and the command
            // ends without a message.
            if (Screenshot.Default.IsCaptureSupported)
            {
                var capturedImageStream = await Screenshot.Default.CaptureAsync();

                Stream stream = await capturedImageStream.OpenReadAsync(ScreenshotFormat.Png);

                byte[] ImageAsByte = new byte[stream.Length];
                stream.Read(ImageAsByte, 0, ImageAsByte.Length);

                string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // The same file name is used each time, so every share overwrites the previous
                // capture before its path is handed to the share sheet.
                string path = Path.Combine(docsPath, "comprobante.png");

                File.WriteAllBytes(path, ImageAsByte);

                await Share.Default.RequestAsync(new ShareFileRequest
                {
                    Title = "Comprobante",
                    File = new ShareFile(path)
                });
            }
        });
    }
}
