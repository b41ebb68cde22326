/*
 * Backs the work screen. RefreshAsync loads a TrabajoResponse whose Entrada flag picks the clock
 * icon and whose categories set HasCategorias. Picking a category fetches its documents into a
 * popup list, and picking a document opens that document's first URL. The clock command checks
 * facial enrollment, then pushes a new RetosFacialesCameraPage and wires its result event to
 * either the enrollment handler or the clock-in handler. The clock-in handler needs
 * validatePermission to fill the shared location and address fields before it builds its request,
 * and it flips Entrada after a successful post. Each command and handler returns early while
 * IsBusy is true and does its work inside IsBusyFor.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.RelojChecador;
using Obverio.App.Banca.Models.Entities.Trabajo;
using Obverio.App.Banca.Models.Services.RelojChecador;
using Obverio.App.Banca.Models.Services.Trabajo;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.Enrolamiento;
using Obverio.App.Banca.Views.Views.PopUps;
using Obverio.App.Banca.Models.Services.Settings;
using Mopups.Interfaces;
 using Microsoft.Maui.Devices.Sensors;
using Mopups.Pages;

namespace Obverio.App.Banca.Views.ViewModels.Trabajo;

public class TrabajoViewModel : ViewModelBase
{
    private readonly ITrabajoService _trabajoService;
    private readonly IRelojChecadorService _relojChecadorService;
    /// <summary>
    /// Popup stack used for every informational message here and by closePopUps to remove the top
    /// popup.
    /// </summary>
    private IPopupNavigation popupNavigation;
    /// <summary>
    /// Holds the last loaded work state; its Entrada flag is read and flipped by the clock-in flow,
    /// so it must be loaded by RefreshAsync before the clock command is used.
    /// </summary>
    private TrabajoResponse _trabajoResponse;
    private CategoriasRh _selectedCategoria;
    private bool _isPopupOpen;
    private List<DocumentoRh> _documentos;
    private DocumentoRh _selectedDocumento;
    private string _iconoRelojChecador;
    private string _drawerTitle;
    private bool _hasCategorias;
    /// <summary>
    /// Replaced with a new source on each validatePermission call and cancelled only through
    /// CancelRequest.
    /// </summary>
    private CancellationTokenSource cts1;

    public TrabajoResponse TrabajoResponse
    {
        get => _trabajoResponse;
        set => SetProperty(ref _trabajoResponse, value);
    }

    public CategoriasRh SelectedCategoria
    {
        get => _selectedCategoria;
        set
        {
            // Setting the value and then setting it back to null leaves nothing selected, so the
            // same category can be picked again and still trigger a new search. The nested null
            // assignment skips the if block, so it does not recurse further.
            SetProperty(ref _selectedCategoria, value);


            if (value is not null)
            {
                DrawerTitle = value.Nombre;
                // This call is not awaited, so the setter returns before the documents arrive. The
                // search skips itself if IsBusy is already true.
                BuscarDocumentosAsync(value.Id);
                
                SelectedCategoria = null;
            }
        }
    }

    public bool IsPopupOpen
    {
        get => _isPopupOpen;
        set => SetProperty(ref _isPopupOpen, value);
    }

    public List<DocumentoRh> Documentos
    {
        get => _documentos;
        set => SetProperty(ref _documentos, value);
    }

    public DocumentoRh SelectedDocumento
    {
        get => _selectedDocumento;
        set
        {
            SetProperty(ref _selectedDocumento, value);

            if (value is not null)
            {
                // The selection is cleared before the document opens, so tapping the same document
                // twice still reaches the setter each time.
                SelectedDocumento = null;
                OpenDocumentoAsync(value);
            }
        }
    }

    public string IconoRelojChecador
    {
        get => _iconoRelojChecador;
        set => SetProperty(ref _iconoRelojChecador, value);
    }

    public string DrawerTitle
    {
        get => _drawerTitle;
        set => SetProperty(ref _drawerTitle, value);
    }

    public bool HasCategorias
    {
        get => _hasCategorias;
        set => SetProperty(ref _hasCategorias, value);
    }
    
    /// <summary>
    /// Built from the first geocoding placemark, or set to "" when geocoding throws. It is sent as
    /// Ubicacion in the clock request.
    /// </summary>
    private string address;
    
    /// <summary>
    /// Set by validatePermission; null means no usable fix, and the clock-in handler stops without
    /// posting in that case.
    /// </summary>
    private Location location;
    
    /// <summary>
    /// True only while validatePermission is awaiting a location, which is the window in which
    /// CancelRequest will cancel.
    /// </summary>
    private bool _isCheckingLocation;

    public ICommand RefreshCommand { get; }
    public ICommand ClosePopupCommand { get; }
    public ICommand OpenRelojChecadorCommand { get; }

    public TrabajoViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService,
        ISettingsService settingsService, ITrabajoService trabajoService, IRelojChecadorService relojChecadorService)
        : base(dialogService, navigationService, settingsService)
    {
        _trabajoService = trabajoService;
        _relojChecadorService = relojChecadorService;
        // AsyncRelayCommand wraps each task-returning method. ClosePopupAsync takes a
        // CancellationToken, so it binds to the token-accepting overload.
        RefreshCommand = new AsyncRelayCommand(RefreshAsync);
        ClosePopupCommand = new AsyncRelayCommand(ClosePopupAsync);
        OpenRelojChecadorCommand = new AsyncRelayCommand(RelojChecadorAsync);
        this.popupNavigation = popupNavigation;

    }

    /// <summary>
    /// Removes whatever popup is currently on top of the popup stack.
    /// </summary>
    public  async  Task closePopUps()
    {

        await popupNavigation.PopAsync();
    }
    private async Task RelojChecadorAsync()
    {
        // Reset before the busy check, so it changes even when the command then returns early.
        App.IsOnboarding = false;
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {

            //Busca si ya hizo su enrolamiento
            var respEnrolamiento = await _relojChecadorService.RevisaEnrolamiento();
            // A new camera page is created on every call, so handlers subscribed here do not pile
            // up on a shared page instance.
            var cameraPage = new RetosFacialesCameraPage();
            //Si no han hecho su enrolamiento, lo mandamos a hacerlo
            if (respEnrolamiento.Error)
            {
                //Si es entrada
                var tipoChecada = TrabajoResponse.Entrada ? "entrada" : "salida";

                string mensaje = $"Antes de registrar tu {tipoChecada}, es necesario que completes el enrolamiento.";
                //Ventanita antes
                await popupNavigation.PushAsync(new PopUpPage("Información", $"-{mensaje}-"));
                //traemos la cámara facial
                cameraPage.OnRetosFacialesResult += EnrolamientoPageOnOnRetosFacialesResult;

                // Returns after showing the enrollment camera; the clock-in camera is only reached
                // when the enrollment check reports no error.
                await Shell.Current.Navigation.PushModalAsync(cameraPage);
                return;

            }
            // The clock-in camera is pushed on the main thread because it navigates the Shell from
            // inside the busy wrapper.
            MainThread.BeginInvokeOnMainThread(async () =>
            {

                cameraPage.OnRetosFacialesResult += RelojPageOnOnRetosFacialesResult;
                await Shell.Current.Navigation.PushModalAsync(cameraPage);
            });


        });
    }


    /// <summary>
    /// Cuando terminamos el enrolamiento lo mandamos al reloj chequeador para que haga su entrada o salida
    /// </summary>
    /// <param name="result"></param>
    private async void EnrolamientoPageOnOnRetosFacialesResult(RetosFacialesCameraPage.RetosFacialesResultEventArgs result)
    {
        // Runs as an async void event handler, so exceptions outside the try block below are not
        // observed by any caller.
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {

            //cerramos modal para regresar a ver el chequeador
            await Shell.Current.Navigation.PopModalAsync();
            GetDeviceInfo deviceInfo = new GetDeviceInfo();

            //Enviamos el request para completar el enrolamiento
            var requestEnrolamiento = new CompletaEnrolamientoRequest
            {
                IdUser = SettingsService.IdUser,
                Selfie = result.Fotos[0],
                IdDispositivo = deviceInfo.GetDeviceId()
            };

            try
            {
                var resp = await _relojChecadorService.CompletaEnrolamiento(requestEnrolamiento);

                //Verificamos si la respuesta del servicio no fue exitosa, muestra el mensaje y detiene la ejecución
                if (resp.Error)
                {
                    // Service errors are shown wrapped in dashes, as are gateway messages
                    // elsewhere in this class, while connection failures get a plain fixed
                    // message.
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{resp.Message}-"));
                    return;
                }

                // After a successful enrollment only this confirmation is shown; no check-in or
                // check-out is posted in this handler.
                await popupNavigation.PushAsync(new PopUpPage("Información", "Enrolamiento completado exitosamente."));
            }
            catch (Exception)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información, verifica tu conexión a internet"));
            }
        });
    }

    private async void RelojPageOnOnRetosFacialesResult(RetosFacialesCameraPage.RetosFacialesResultEventArgs result)
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            await Shell.Current.Navigation.PopModalAsync();

                // Fills the location and address fields, or shows its own popup and leaves
                // location null, which the next check turns into a silent return.
                await validatePermission();

            if (location == null)
            {
                return;
            }

            GetDeviceInfo deviceInfo = new GetDeviceInfo();

            try
            {
                var chequeoRequest = new RelojChecadorRequest
                {
                    EmpresaId = SettingsService.IdEmpresa,
                    Selfie = result.Fotos[0],
                    App = GlobalSetting.AppTitleShort,
                    SistemaOperativo = $"{DeviceInfo.Platform.ToString()} {DeviceInfo.VersionString}",
                    OperacionChecador = TrabajoResponse.Entrada ? "1" : "2",
                    Latitud = location.Latitude.ToString(),
                    Longitud = location.Longitude.ToString(),
                   Ubicacion = address,
                    Dispositivo = deviceInfo.GetDeviceId()
                };

                var resp = await _relojChecadorService.PostAsync(chequeoRequest);


                if (resp.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{resp.Message}-"));
                    return;
                }
                var operacion = TrabajoResponse.Entrada
                    ? $"Entrada registrada."
                    : $"Salida registrada";

                var horas = resp.Result.Horas;
                //Invertimos el status de la entrada/salida
                TrabajoResponse.Entrada = !TrabajoResponse.Entrada;
                // The icon is recomputed from the flipped flag, using the same two glyph strings
                // as RefreshAsync.
                IconoRelojChecador = TrabajoResponse.Entrada ? "\ue998" : "\ue999";

                // Hours are appended when the response carries them; otherwise only the operation
                // text is shown.
                if (horas != null)
                {
                    var strMessage = $"{operacion} {horas}";
                    await popupNavigation.PushAsync(new PopUpPage("Información", strMessage));
                }
                else
                {

                    await popupNavigation.PushAsync(new PopUpPage("Información", operacion));

                }
            }
            catch (Exception e)
            {
                // IndexOf greater than 0 means the marker text appears after the first character.
                // A message that starts with it returns 0 and gets the generic connection message
                // instead.
                if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{e.Message}-"));

                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información, verifica tu conexión a internet"));

                }
            }

           

        });
    }


    /// <summary>
    /// The token from the command is accepted but not used; closing only clears IsPopupOpen, which
    /// the view binds to.
    /// </summary>
    private async Task ClosePopupAsync(CancellationToken arg)
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () => { IsPopupOpen = false; });
    }

    private async Task RefreshAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            try
            {
                TrabajoResponse = await _trabajoService.GetAsync();
                // Same glyph choice as after a check, so the icon matches the Entrada state the
                // server returned.
                IconoRelojChecador = TrabajoResponse.Entrada ? "\ue998" : "\ue999";
                // Any() needs CategoriasRh to be non-null; an empty list sets HasCategorias to
                // false.
                HasCategorias =  TrabajoResponse.CategoriasRh.Any();

                
            }
            catch (Exception e)
            {
                if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));

                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"));

                }
            }
            
        });
    }

    private async Task BuscarDocumentosAsync(long idCategoria)
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            try
            {
                var docs = await _trabajoService.GetDocumentosRh(idCategoria);
                Documentos = docs;

                // An empty result still replaces Documentos but leaves the popup closed; only a
                // list with at least one item opens it.
                if (Documentos.Any())
                {
                    IsPopupOpen = true;
                }
            }
            catch (Exception e)
            {
                if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));

                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"));

                }
            }
            
        });
    }
      
    private async Task OpenDocumentoAsync(DocumentoRh documento)
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
         
            // Only the first URL entry is used. A document with no entries or an empty UrlUrl
            // opens nothing.
            var url = documento.Urls.FirstOrDefault()?.UrlUrl;
            if (!string.IsNullOrEmpty(url))
            {
                 await Launcher.OpenAsync(url);
            }
        });
    }

    /// <summary>
    /// Gets the current device location with address
    /// </summary>
    /// <returns></returns>
    private async Task<Tuple<decimal, decimal, string>> GetGpsLocation()
    {
        try
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
            }

            if (status == PermissionStatus.Granted)
            {

                var request = new GeolocationRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(10));

                var location = await Geolocation.Default.GetLocationAsync(request);

                if (location != null)
                {
                    string latitud = location.Latitude.ToString();
                    string longitud = location.Longitude.ToString();

                    try
                    {
                        var placemarks =  await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);

                        var placemark = placemarks?.FirstOrDefault();

                        // Placemark fields are joined with spaces, so missing parts leave extra
                        // blanks; any exception here becomes an empty address rather than failing
                        // the lookup.
                        address = $"{placemark.SubLocality} {placemark.Thoroughfare} " +
                                         $"{placemark.SubThoroughfare} {placemark.Locality}";
                    }
                    catch
                    {
                        // Unable to get address for location
                        address = "";
                    }

                    System.Console.WriteLine($"Latitude: {latitud}, Longitude: {longitud}, address: {address}");

                    // Coordinates are turned into strings and parsed back into decimals, both
                    // using the current culture.
                    return new Tuple<decimal, decimal, string>(decimal.Parse(latitud), decimal.Parse(longitud),address);
                }

              
            }
            else
            {
                 return new Tuple<decimal, decimal, string>(0, 0,"");
            }
        }
        catch (Exception ex)
        {
            // Exceptions not listed here are caught as well and fall through to the final (0, 0,
            // "") return.
            if (ex is FeatureNotEnabledException ||
                ex is FeatureNotEnabledException || ex is PermissionException)
            {
                // Handle not enabled on device exception
                return new Tuple<decimal, decimal, string>(0, 0,"");
            }
        }
        return new Tuple<decimal, decimal, string>(0, 0,"");
    }

    /// <summary>
    /// Comprueba si se encuentra activo el sensor de gps
    /// </summary>
    public async Task  validatePermission()
    {
        try
        {
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

            // A new token source is made for each lookup, so CancelRequest only ever cancels the
            // current request.
            cts1 = new CancellationTokenSource();

            try
            {
                _isCheckingLocation = true;
                location =
                    await Geolocation.Default.GetLocationAsync(request, cts1.Token);
                if (location != null)

                {
                    Console.WriteLine(
                        $"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");

                    try
                    {
                        var placemarks = await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);

                        var placemark = placemarks?.FirstOrDefault();

                        address = $"{placemark.SubLocality} {placemark.Thoroughfare} " +
                                         $"{placemark.SubThoroughfare} {placemark.Locality}";
                    }
                    catch
                    {
                        // Unable to get address for location
                        address = "";
                    }
                }
                else
                {

                    // A null fix shows this popup but leaves location null, which also stops the
                    // clock-in handler.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Error al obtener la ubicación del dispositivo"));

                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                //evitamos duplicidad en las alertas
                var popUp = new PopUpPage("Información", "Error al obtener la ubicación.");


                await popupNavigation.PushAsync(popUp);

                // Waits until the user closes the popup before choosing whether to navigate back.
                var result = await popUp.PopupClosedTask;

                if (result is not null)
                {
                    await Shell.Current.GoToAsync("..");

                }

                location = null;


            }
            catch (FeatureNotEnabledException fneEx)
            {

                //evitamos duplicidad en las alertas

                var popUp = new PopUpPage("Información","Error al obtener la ubicación, verifique que tenga el sensor de ubicación activo.");


                await popupNavigation.PushAsync(popUp);

                var result = await popUp.PopupClosedTask;

                if (result is not null)
                {
                    await Shell.Current.GoToAsync("..");

                }
                location = null;
            }
            catch (PermissionException pEx)
            {


                //evitamos duplicidad en las alertas

                var popUp = new PopUpPage("Información","Permiso denegado, verifique que haya otorgado el permiso de localización.");

                await popupNavigation.PushAsync(popUp);

                var result = await popUp.PopupClosedTask;

                if (result is not null)
                {
                    // A denied permission sends the user to the app's system settings instead of
                    // navigating back.
                    AppInfo.Current.ShowSettingsUI();
                }

                location = null;


            }
            catch (Exception ex)
            {


                //evitamos duplicidad en las alertas

                var popUp = new PopUpPage("Información","Error al obtener la ubicación, intente más tarde.");
                await popupNavigation.PushAsync(popUp);
                var result = await popUp.PopupClosedTask;

                if (result is not null)
                {

                    await Shell.Current.GoToAsync("..");


                }

                location = null;
            }
        }
        finally
        {
            // The flag is cleared in finally, so it resets on success, on a handled failure, and
            // on any exception that escapes.
            _isCheckingLocation = false;
            CancelRequest();
        }
    }

    /// <summary>
    /// Cancels only while a lookup is marked in progress, a token source exists, and it has not
    /// already been cancelled. Calling it any other time does nothing.
    /// </summary>
    public void CancelRequest()
    {
        if (_isCheckingLocation && cts1 != null && !cts1.IsCancellationRequested)
            cts1.Cancel();
    }
}
