/*
 * Backs a discount detail screen. The discount arrives through the "discount" navigation
 * parameter, and every command reads its ids, names and coordinates to build requests for
 * IDescuentoService. Opening the coupon first loads the user's stored rating, which decides
 * whether a later rating is sent as a new record or as an update. Two commands switch from the
 * coupon popup to the redeem popup with a yes or no flag. The report flow needs a camera photo
 * captured by TakePhoto and a comment before it sends. Service failures are caught and shown as
 * dialog alerts.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Services.DescuentosCategorias;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels;

/// <summary>
/// Shell fills Descuento from the "discount" query parameter; the commands dereference it without a
/// null check, so the page must be reached with that parameter.
/// </summary>
[QueryProperty(nameof(Descuento), "discount")]
public class RedDescuentoViewModel : ViewModelBase
{
    private Descuento descuento;
    private bool isCuponPopupOpen;
    private bool isCanjeCuponPopupOpen;
    private bool isCanjeSi;
    private bool isCanjeNo;
    private long rate;
    /// <summary>
    /// Id of the user's stored rating, set only by LoadRateAsync; zero means no stored rating has
    /// been seen, which makes SendRatingAsync create a record rather than update one.
    /// </summary>
    private long lastRate;
    /// <summary>
    /// Button caption, not a flag: it switches between "Tomar una foto" and "Actualizar foto"
    /// depending on whether TakePhoto got an image.
    /// </summary>
    private string isPhotoUploaded;
    private string comentario;
    /// <summary>
    /// Raw bytes of the captured image; SendReportAsync refuses to send while this is null or
    /// empty.
    /// </summary>
    private byte[] photo;

    public ICommand CuponCommand { get; }
    public ICommand CanjeSiCuponCommand { get; }
    public ICommand CanjeNoCuponCommand { get; }
    public ICommand TakePhotoCommand { get; }
    public ICommand SendRatingCommand { get; }
    public ICommand SendReportCommand { get; }
    public ICommand ShowImageCommand { get; }
    public ICommand LikeDiscountCommand { get; }

    private readonly IDescuentoService _descuentoService;

    public Descuento Descuento
    {
        get => descuento;
        set => SetProperty(ref descuento, value);
    }
    public bool IsCuponPopupOpen
    {
        get => isCuponPopupOpen;
        set => SetProperty(ref isCuponPopupOpen, value);
    }
    public bool IsCanjeCuponPopupOpen
    {
        get => isCanjeCuponPopupOpen;
        set => SetProperty(ref isCanjeCuponPopupOpen, value);
    }
    public bool IsCanjeSi
    {
        get => isCanjeSi;
        set => SetProperty(ref isCanjeSi, value);
    }
    public bool IsCanjeNo
    {
        get => isCanjeNo;
        set => SetProperty(ref isCanjeNo, value);
    }
    public long Rate
    {
        get => rate;
        set => SetProperty(ref rate, value);
    }
    public string IsPhotoUploaded
    {
        get => isPhotoUploaded;
        set => SetProperty(ref isPhotoUploaded, value);
    }
    public string Comentario
    {
        get => comentario;
        set => SetProperty(ref comentario, value);
    }

    public byte[] Photo
    {
        get => photo;
        set => SetProperty(ref photo, value);
    }

    public RedDescuentoViewModel(IDialogService dialogService, 
        INavigationService navigationService, 
        ISettingsService settingsService, 
        IDescuentoService descuentoService) 
        : base(dialogService, navigationService, settingsService)
    {
        _descuentoService = descuentoService;
        // Popups start closed and no redeem answer is selected.
        IsCanjeSi = false;
        IsCanjeNo = false;
        IsCanjeCuponPopupOpen = false;
        IsCuponPopupOpen = false;

        IsPhotoUploaded = "Tomar una foto";
        CuponCommand = new AsyncRelayCommand(OpenCuponAsync);
        CanjeSiCuponCommand = new AsyncRelayCommand(OpenCanjeSiCuponAsync);
        CanjeNoCuponCommand = new AsyncRelayCommand(OpenCanjeNoCuponAsync);
        SendRatingCommand = new AsyncRelayCommand(SendRatingAsync);
        SendReportCommand = new AsyncRelayCommand(SendReportAsync);
        TakePhotoCommand = new AsyncRelayCommand(TakePhoto);
        ShowImageCommand = new AsyncRelayCommand(ShowImageAsync);
        LikeDiscountCommand = new AsyncRelayCommand(LikeAsync);
    }

    /// <summary>
    /// Marks the discount as a favourite by posting an action with Like set; a missing category id
    /// is sent as 0.
    /// </summary>
    private async Task LikeAsync()
    {
        // The same guard opens most commands here: a tap while IsBusy is set is dropped, and
        // otherwise the work runs inside the base class's IsBusyFor.
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            try 
            {
                AccionDescuentoRequest request = new AccionDescuentoRequest 
                {
                    IdCliente = SettingsService.IdUser,
                    ComercioDescuento = Descuento.NombreComercio,
                    IdCategoria = Descuento.IdCategoria.GetValueOrDefault(0),
                    IdDescuento = Descuento.Id,
                    IdProveedor = Descuento.IdProveedor,
                    Like = true
                };
                await _descuentoService.PostAccion(request);
                await DialogService.ShowAlertAsync("Descuento guardado como favorito", "Información", "Ok");
            }
            catch (System.Exception ex)
            {
                await DialogService.ShowAlertAsync("Ocurrió un error al obtener la información", "Información", "Ok");
            }
        });
    }

    /// <summary>
    /// Opens ImagePage without animation, passing the coupon image under the "ImagePath" key.
    /// </summary>
    private async Task ShowImageAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            var data = new Dictionary<string, object>
            {
                { "ImagePath", Descuento.ImageCupon }
            };
            await Shell.Current.GoToAsync($"ImagePage", false, data);
        });
    }

    /// <summary>
    /// Validation runs inside the busy scope, so the early returns after a missing-photo or
    /// missing-comment alert still leave through IsBusyFor. Photo is checked before Comentario, so
    /// with both missing only the photo alert appears. The request carries the discount's
    /// coordinates, the comment and the image bytes, and no alert follows a successful send.
    /// </summary>
    private async Task SendReportAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            try
            {
                if(Photo == null || Photo.Length == 0)
                {
                    await DialogService.ShowAlertAsync("Suba la foto para continuar", "Información", "Ok");
                    return;
                }
                if (string.IsNullOrEmpty(Comentario))
                {
                    await DialogService.ShowAlertAsync("Escriba su comentario para continuar", "Información", "Ok");
                    return;
                }
                ReporteDescuento report = new ReporteDescuento
                {
                    IdCategoria = Descuento.IdCategoria.GetValueOrDefault(0),
                    IdDescuento = Descuento.Id,
                    IdProveedor = Descuento.IdProveedor,
                    IdCliente = SettingsService.IdUser,
                    ComercioDescuento = Descuento.NombreComercio,
                    Latitud = Descuento.Latitud,
                    Longitud = Descuento.Longitud,
                    ComentarioReporte = Comentario,
                    TipoReporte = "1",
                    Image = Photo
                };
                await _descuentoService.SendReporteAsync(report);
            }
            catch (System.Exception ex)
            {
                await DialogService.ShowAlertAsync("Ocurrió un error al obtener la información", "Información", "Ok");
            }
        });
    }

    /// <summary>
    /// Chooses the endpoint from lastRate. If LoadRateAsync found a rating with Id 42, the current
    /// Rate goes to SendUpdateCalificacionAsync with id_calificacion 42 and actualizar 1. With
    /// lastRate 0, a new CalificacionDescuento is posted instead.
    /// </summary>
    private async Task SendRatingAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            try
            {
                if (lastRate != 0)
                {
                    UpdateCalificacionDescuento cal = new UpdateCalificacionDescuento
                    {
                        idCategoria = Descuento.IdCategoria.GetValueOrDefault(0),
                        IdDescuento = Descuento.Id,
                        Calificacion = Rate,
                        IdCliente = SettingsService.IdUser,
                        Latitud = Descuento.Latitud,
                        Longitud = Descuento.Longitud,
                        NombreProveedor = Descuento.NombreProveedor,
                        actualizar = 1,
                        id_calificacion = lastRate
                    };
                    await _descuentoService.SendUpdateCalificacionAsync(cal);
                }
                else
                {
                    CalificacionDescuento cal = new CalificacionDescuento
                    {
                        idCategoria = Descuento.IdCategoria.GetValueOrDefault(0),
                        IdDescuento = Descuento.Id,
                        Calificacion = Rate,
                        IdCliente = SettingsService.IdUser,
                        Latitud = Descuento.Latitud,
                        Longitud = Descuento.Longitud,
                        NombreProveedor = Descuento.NombreProveedor
                    };
                    await _descuentoService.SendCalificacionAsync(cal);
                }
            }
            catch (System.Exception ex)
            {
                await DialogService.ShowAlertAsync("Ocurrió un error al obtener la información", "Información", "Ok");
            }
        });
    }

    /// <summary>
    /// A yes answer to redeeming sets IsCanjeSi and clears IsCanjeNo, so only one of the two is
    /// true, then swaps the coupon popup for the redeem popup.
    /// </summary>
    private async Task OpenCanjeSiCuponAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            IsCanjeNo = false;
            IsCanjeSi = true;
            IsCuponPopupOpen = false;
            IsCanjeCuponPopupOpen = true;
        });
    }
    /// <summary>
    /// Mirror of OpenCanjeSiCuponAsync with the two flags reversed.
    /// </summary>
    private async Task OpenCanjeNoCuponAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            IsCanjeNo = true;
            IsCanjeSi = false;
            IsCuponPopupOpen = false;
            IsCanjeCuponPopupOpen = true;
        });
    }

    /// <summary>
    /// The rating is loaded before the popup shows, so the popup opens with the stored value.
    /// LoadRateAsync catches its own errors, so the popup still opens after a failed load.
    /// </summary>
    private async Task OpenCuponAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () => 
        {
            await LoadRateAsync();
            IsCuponPopupOpen = true;
        });
    }

    /// <summary>
    /// Called only from OpenCuponAsync's busy scope, so it has no IsBusy guard of its own.
    /// </summary>
    private async Task LoadRateAsync()
    {
        try 
        {
            var rateding = await _descuentoService.GetCalificacionAsync(Descuento.Id, SettingsService.IdUser);
            if(rateding?.Count > 0)
            {
                // Calificacion is text, parsed as a double in the current culture and then
                // truncated. In a culture using a dot, "4.8" gives Rate 4, and unparsable text
                // gives 0. The record's Id is kept in lastRate.
                var x = double.TryParse(rateding[0].Calificacion, out double result);
                Rate = (long)result;
                lastRate = rateding[0].Id;
            }
            else
            {
                // With no stored rating, the rating value resets to 0.
                Rate = 0;
            }
        }
        catch (System.Exception ex)
        {
            await DialogService.ShowAlertAsync("Ocurrió un error al obtener la información", "Información", "Ok");
        }
    }

    /// <summary>
    /// Camera permission is requested only when it is not already granted. If it is still refused
    /// or capture is unsupported, the method returns without touching Photo. A cancelled capture
    /// returns null and sets Photo to an empty array, which SendReportAsync treats like no photo.
    /// </summary>
    public async Task TakePhoto()
    {
        try
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Camera>();
            }

            if (status == PermissionStatus.Granted && MediaPicker.Default.IsCaptureSupported)
            {
                var photo = await MediaPicker.Default.CapturePhotoAsync();

                if (photo != null)
                {
                    using Stream sourceStream = await photo.OpenReadAsync();
                    using MemoryStream memoryStream = new MemoryStream();
                    // The picker stream is copied whole into memory and turned into the byte array
                    // stored in Photo; both streams are disposed when the block ends.
                    await sourceStream.CopyToAsync(memoryStream);
                    var val = memoryStream.ToArray();
                    Photo = val;
                    IsPhotoUploaded = "Actualizar foto";
                }
                else
                {
                    Photo = new byte[] { };
                    IsPhotoUploaded = "Tomar una foto";
                }
            }
        }
        catch (System.Exception ex)
        {
            // Any exception, including one from capture or reading, ends here with the same
            // permissions message.
            await DialogService.ShowAlertAsync("Debe de conceder los permisos para poder enviar la foto.", "Información", "Ok");
        }
    }
}
