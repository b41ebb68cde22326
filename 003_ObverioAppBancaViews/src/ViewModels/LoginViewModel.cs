/*
 * Drives the sign-in screen of the banking app: the user picks email or phone (EmailSelection),
 * enters the identifier, then a password, and, when the device has changed, a 4-character code
 * before reaching the main page. AccederAsync checks the identifier and opens the password step,
 * LoginPassword authenticates and reads back the flags left in SettingsService, and either
 * Validacion (after a device change) or LoginPassword itself calls GetGeolocalizacion, which reads
 * the device location, posts it, saves the remembered user, starts session expiry and navigates to
 * //Main/Inicio. The commands share the IsBusy flag from the base class, and the dialog steps are
 * shown and hidden through the IsOpenEnterPassword and IsOpenEnterSMS properties. Errors surface
 * as PopUpPage messages pushed on the Mopups stack.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Geolocalizacion;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Authenticate;
using Obverio.App.Banca.Models.Services.Geolocalizacion;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.RecuperarPassword;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using Microsoft.Maui.Devices.Sensors;
using Mopups.Interfaces;
using System.Text.RegularExpressions;

using Obverio.App.Banca.Views.Views.PopUps;

namespace Obverio.App.Banca.Views.ViewModels
{
    /// <summary>
    /// Bindable state and commands for the sign-in page; every property setter goes through
    /// SetProperty so the view is notified of each change.
    /// </summary>
    public class LoginViewModel : ViewModelBase
    {
        private readonly IAuthenticateService _authenticateService;
        private readonly IRecuperaPasswordService _recuperaPasswordService;
        private readonly IGeolocalizacionService _geolocalizacionService;
        private readonly IOnBoardingService _onBoardingService;


        /// <summary>
        /// Mopups stack that every message popup in this class is pushed onto; closePopUps pops
        /// from the same stack.
        /// </summary>
        private IPopupNavigation popupNavigation;

        private string _email;
        private string _phone;
        private string _password;
        private string _idDispositivo;
        private string _modeloDispositivo;
        private bool _drawerIsOpen;
        private bool _passwordIsOpen;
        private bool _isOpenEnterPassword;
        private bool _isOpenEnterSms;
        /// <summary>
        /// When true, the identifier is remembered both in Preferences (by AccederAsync) and in
        /// SettingsService (by GetGeolocalizacion after a successful login).
        /// </summary>
        private bool _recordarUsuario;
        private string _appVersion;

        //Propiedades para obtener geolocalizacion 
        private string address;
        /// <summary>
        /// Code typed in the SMS step; Validacion accepts it only when it is exactly 4 characters
        /// long.
        /// </summary>
        private string _codigoValidacion;
        /// <summary>
        /// Token source for the location request; validatePermission replaces it with a new one on
        /// each call.
        /// </summary>
        private CancellationTokenSource cts;
        #region Metodos
        public string Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }
        public string Phone
        {
            get { return _phone; }
            set { SetProperty(ref _phone, value); }
        }
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }
       
        public string IdDispositivo
        {
            get { return _idDispositivo; }
            set { SetProperty(ref _idDispositivo, value); }
        }
        public string ModeloDispositivo
        {
            get { return _modeloDispositivo; }
            set { SetProperty(ref _modeloDispositivo, value); }
        }
        public string CodigoValidacion
        {
            get { return _codigoValidacion; }
            set { SetProperty(ref _codigoValidacion, value); }
        }
        public bool DrawerIsOpen
        {
            get { return _drawerIsOpen; }
            set { SetProperty(ref _drawerIsOpen, value); }
        }
        public bool PasswordIsOpen
        {
            get { return _passwordIsOpen; }
            set { SetProperty(ref _passwordIsOpen, value); }
        }
        public bool IsOpenEnterPassword
        {
            get { return _isOpenEnterPassword; }
            set { SetProperty(ref _isOpenEnterPassword, value); }
        }
        public bool IsOpenEnterSMS
        {
            get { return _isOpenEnterSms; }
            set { SetProperty(ref _isOpenEnterSms, value); }
        }

        public bool RecordarUsuario
        {
            get { return _recordarUsuario; }
            set { SetProperty(ref _recordarUsuario, value); }
        }

        public string AppVersion
        {
             get { return _appVersion; }
             set { SetProperty(ref _appVersion , value); }
        }

        /// <summary>
        /// Chooses which identifier the commands use: true means Email, false means Phone. It is a
        /// plain property, so changing it raises no change notification.
        /// </summary>
        public bool EmailSelection { get; set; }

        /// <summary>
        /// The dialog, navigation and settings services go to the base class; the rest are kept
        /// here for the login, password recovery, device-code and geolocation calls.
        /// </summary>
        public LoginViewModel(
            IPopupNavigation popupNavigation,
            IAuthenticateService authenticateService,
            IDialogService dialogService,
            INavigationService navigationService,
            ISettingsService settingsService,
             IGeolocalizacionService geolocalizacionService,
             IRecuperaPasswordService recuperaPasswordService,
             IOnBoardingService onBoardingService) : base(dialogService, navigationService, settingsService)
        {
            _authenticateService = authenticateService;
            _recuperaPasswordService = recuperaPasswordService;     
            _geolocalizacionService = geolocalizacionService;

            _onBoardingService = onBoardingService;

            // Every command is async, so the view binds to these properties while the methods stay
            // private.
            AccederCommand = new AsyncRelayCommand(AccederAsync);
            RegistrateTappedCommand = new AsyncRelayCommand(RegistrateTappedAsync);
            RecuperarContrasenaCommand = new AsyncRelayCommand(RecuperarContrasenaTapped);
            LoginPasswordCommand = new AsyncRelayCommand(LoginPassword);
            ClosePasswordPopupCommand = new AsyncRelayCommand(ClosePasswordPopupAsync);
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            ValidarCommand = new AsyncRelayCommand(Validacion);
            ReenviarCommand = new AsyncRelayCommand(ReenviarCodigo);

            // Starts in email mode with both the password and code steps hidden.
            EmailSelection = true;
            IsOpenEnterPassword = false;
            IsOpenEnterSMS = false;

            // For example, an Ambiente of "QA" and a version string of "1.2.0" show as "QA-1.2.0".
            AppVersion = GlobalSetting.Ambiente +"-"+ AppInfo.Current.VersionString;
            
            this.popupNavigation = popupNavigation;
        }
        #endregion

        //si presiona back en el popup de ingreso de password este metodo cierra correctamente los popups. 
        public async Task closePopUps()
        {
            // Pops only the topmost popup, so a back press closes one level of the stack.
            await this.popupNavigation.PopAsync(animate: true);
        }

        public ICommand AccederCommand { get; }
        public ICommand RegistrateTappedCommand { get; }
        public ICommand RecuperarContrasenaCommand { get; }
        public ICommand LoginPasswordCommand { get; }
        public ICommand ClosePasswordPopupCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand ValidarCommand { get; }
        public ICommand ReenviarCommand { get; }
        /// <summary>
        /// Reloads the identifier saved by GetGeolocalizacion and sets the remember checkbox to
        /// match; it returns at once if another command is busy.
        /// </summary>
        private async Task RefreshAsync()
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                // Session expiry is stopped whenever the login page refreshes, so a timer left
                // over from a previous session cannot fire here.
                SessionExpiredManager.StopSessionExpire();
                await Task.Delay(500);

                // Both the type and the value must be non-empty; if either is missing the checkbox
                // is cleared and the fields are left as they are.
                if (!string.IsNullOrEmpty(SettingsService.TipoUsuarioRecordado) && !string.IsNullOrEmpty(SettingsService.UsuarioRecordado))
                {
                    RecordarUsuario = true;
                    if (SettingsService.TipoUsuarioRecordado == "Email")
                    {
                        Email = SettingsService.UsuarioRecordado;
                    }
                    else
                    {
                        Phone = SettingsService.UsuarioRecordado;

                    }
                }
                else
                {
                    RecordarUsuario = false;
                }
            });
        }

        /// <summary>
        /// Hides the password step and clears the typed password so it is not kept after the dialog
        /// closes.
        /// </summary>
        private async Task ClosePasswordPopupAsync()
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                    IsOpenEnterPassword = false;
                    Password = "";
            });
        }

        /// <summary>
        /// Sends a password recovery request for the current identifier; unlike most commands it
        /// does not check IsBusy first, and every outcome ends in a popup.
        /// </summary>
        private async Task RecuperarContrasenaTapped()
        {
            await IsBusyFor(async () =>
            {



            try
            {
                if (EmailSelection)
                {

                    // Email is trimmed before sending; a null Email throws here and is reported by
                    // the catch below.
                    var rspPass = await _recuperaPasswordService.RecuperaPasswordCorreo(Email.Trim());

                    if (!rspPass.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Se ha enviado un correo para recuperar su contraseña"), true);
                    }
                    else
                    {
                        // Server-supplied messages are wrapped in dashes, the same form used for
                        // the other service errors in this class.
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + rspPass.Message + "-"), true);
                    }
                }
                else
                {
                    var rspPass = await _recuperaPasswordService.RecuperaPasswordSms(Phone.Trim());

                    if (!rspPass.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Se ha enviado un SMS para recuperar su contraseña"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información","-"+rspPass.Message+"-"), true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null identifier, shows one generic message and is not
                // rethrown.
                await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
            }

            });

        }

        private async Task RegistrateTappedAsync()
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                // Goes to the registration route without animation.
                await Shell.Current.GoToAsync("RegistroPage", false);
            });
        }

        private bool IsValidEmail(string text)
        {
            string regexPattern = @"^[a-zA-Z0-9_\-\.\+]+@[a-zA-Z0-9_\-\.\+]+\.[a-zA-Z]{2,16}$";

            return !string.IsNullOrEmpty(text) && Regex.IsMatch(text, regexPattern);
        }
        /// <summary>
        /// First step of sign-in: it checks only the identifier for the current mode and then opens
        /// the password dialog, so nothing is sent to the server here.
        /// </summary>
        private async Task AccederAsync()
        {
            if (IsBusy)
                return;

            if (EmailSelection && string.IsNullOrWhiteSpace(_email))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Debe ingresar un correo electrónico."), true);
                return;
            }

            // The regex result is computed in both modes but only blocks the flow in email mode.
            var checkEmail = IsValidEmail(_email);
            if (EmailSelection && !checkEmail)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Debe ingresar un correo electrónico válido."), true);
                return;
            }

            if (!EmailSelection && string.IsNullOrWhiteSpace(_phone))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Debe ingresar un número telefónico."), true);
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    // Opening the password dialog is what moves the user to the next step;
                    // LoginPassword runs from that dialog.
                    IsOpenEnterPassword = true;

                    // Only the identifier for the current mode is stored, so the other mode's
                    // saved value stays as it was.
                    if (RecordarUsuario)
                    {
                        if (EmailSelection)
                            Preferences.Set("NombreEmail", Email);
                        else
                            Preferences.Set("NombrePhone", Phone);

                    }
                    else
                    {
                        // With remember off, both stored identifiers are blanked, which makes
                        // recuperaEmail and recuperaPhone find nothing.
                        Preferences.Set("NombreEmail", "");
                        Preferences.Set("NombrePhone", "");
                    }
                }
                catch
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Usuario o contraseña incorrectos."), true);
                }
            });
        }
       
        /// <summary>
        /// Second step: it clears the token, authenticates with the identifier for the current mode
        /// and the password, then chooses an outcome from the values found in SettingsService after
        /// the call.
        /// </summary>
        private async Task LoginPassword()
        {
            if (IsBusy)
                return;

            if (string.IsNullOrEmpty(Password))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Debe ingresar una contraseña."), true);

                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {

                    //Limpia seting global
                    await CleanSettingsService();

                    //Datos dispositivo
                    string deviceInfo = new GetDeviceInfo().GetDeviceId();
                    // The device id and model are sent with the credentials; Validacion sends the
                    // same pair again in the code step.
                    string deviceModel = DeviceInfo.Model.ToString();

                    if (EmailSelection)
                        await _authenticateService.AuthenticateAsync(_email, _password, deviceInfo, deviceModel);
                    else
                        await _authenticateService.AuthenticateAsync(_phone, _password, deviceInfo, deviceModel);

                    // These values are read from SettingsService after AuthenticateAsync returns,
                    // not from its return value.
                    bool cambioDispositivo = SettingsService.cambioDispositivo;
                    bool isBlock = SettingsService.isBlock;
                    string telefono = SettingsService.Telefono;

                    if (isBlock)
                    {

                      await popupNavigation.PushAsync(new PopUpPage("Información", "-"+SettingsService.blockMessage+"-"), true);
                    }
                    else
                    {

                        // A blank phone, or one equal to the literal 123456789, stops the login
                        // here, because the code step needs a phone number to validate against.
                        if (string.IsNullOrWhiteSpace(telefono) || telefono.Equals("123456789"))
                        {
                            await popupNavigation.PushAsync(new PopUpPage("Información", "El usuario no tiene número telefónico asignado."), true);
                        }
                        else
                        {

                            // Same device: the password and identifiers are cleared and login
                            // finishes through GetGeolocalizacion. GlobalSetting.Logeado is set
                            // only after that call returns.
                            if (cambioDispositivo == false)
                            {
                                Password = string.Empty;
                                IsOpenEnterPassword = false;
                                await GetGeolocalizacion();

                                Email = string.Empty;
                                Phone = string.Empty;

                                GlobalSetting.Logeado = true;
                            }
                            else
                            {
                                //se abre popupIngresarCodigo
                                IsOpenEnterPassword = false;
                                // Changed device: the password dialog is swapped for the code
                                // dialog, and the login continues in Validacion.
                                IsOpenEnterSMS = true;

                            }
                        }
                    }
                }
                catch (Exception exp)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Usuario o contraseña incorrectos."), true);
                }
            });

            

        }

        /// <summary>
        /// Checks the device code against SettingsService.Telefono and IdUser, then finishes login
        /// the same way as the same-device path in LoginPassword.
        /// </summary>
        private async Task Validacion()
        {
            if (IsBusy)
                return;

            // Only the length is checked here: "123" and "12345" are rejected and "12a4" is
            // accepted; any further check is left to the service.
            if (string.IsNullOrEmpty(CodigoValidacion) || CodigoValidacion.Length != 4)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar el código de verificación"), true);
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {

                    //Datos dispositivo
                    string deviceInfo = new GetDeviceInfo().GetDeviceId();
                    string deviceModel = DeviceInfo.Model.ToString();


                    // Uses the phone and user id left in SettingsService by the earlier
                    // authentication, so this step depends on LoginPassword having run first.
                    var validacion = await _authenticateService.ValidaCodigoCelular(SettingsService.Telefono,
                        CodigoValidacion,
                        deviceInfo,
                        deviceModel,
                        SettingsService.IdUser);

                    if (validacion.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + validacion.Message + "-"), true);
                        
                        return;
                    }
                    else
                    {
                        // Clears the code after a successful check so the field is empty if the
                        // dialog opens again.
                        if (CodigoValidacion.ToString() != string.Empty)
                        {
                            CodigoValidacion = null;
                        }

                        IsOpenEnterSMS = false;

                        // The code dialog is already closed when geolocation runs, so any location
                        // popup appears over the login page.
                        await GetGeolocalizacion();

                        GlobalSetting.Logeado = true;
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions whose message contains "Obverio.ApiGateway" after its first
                    // character show the same text wrapped in dashes. This is the same
                    // dash-wrapped form used for server-supplied messages, which lets the two
                    // kinds of failure be told apart on screen.
                    if (exc.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the code by SMS and then by email, one after the other; each sender opens the code
        /// dialog again on success.
        /// </summary>
        private async Task ReenviarCodigo()
        {
            await EnviarCodigo();
            await EnviarCodigoEmail();
        }

        private async Task EnviarCodigo()
        {

            // When busy, it waits 500 ms and starts another attempt without awaiting it, so this
            // call returns before that attempt finishes.
            if (IsBusy)
            {
                await Task.Delay(500);
                EnviarCodigo();
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {


                    var buscar = await _onBoardingService.EnviaCodigoCelular(SettingsService.Telefono,
                        SettingsService.IdUser);

                    if (buscar.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + buscar.Message + "-"), true);
                        return;
                    }

                    
                    // Reopens the code dialog only when the send succeeded; on a service error the
                    // popup is shown and the dialog state is left unchanged.
                    IsOpenEnterSMS = true;


                }
                catch (Exception exc)
                {
                    if (exc.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }
                }
            });
        }

        /// <summary>
        /// Email counterpart of EnviarCodigo, with the same busy retry and error handling, sending
        /// to the current Email value.
        /// </summary>
        private async Task EnviarCodigoEmail()
        {

            if (IsBusy)
            {
                await Task.Delay(500);
                EnviarCodigoEmail();
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    // Sends to the Email property as it is now; on the same-device path
                    // LoginPassword has already blanked it.
                    var buscar = await _onBoardingService.EnviarCodigoEmail( Email);


                    if (buscar.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + buscar.Message + "-"), true);
                        return;
                    }


                    IsOpenEnterSMS = true;


                }
                catch (Exception exc)
                {
                    if (exc.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }
                }
            });
        }

        /// <summary>
        /// Drops the stored token so that a failed authentication does not leave the previous
        /// session's token in place.
        /// </summary>
        private async Task CleanSettingsService()
        {
            SettingsService.Token = null;
        }

        //GEOLOCALIZACION

        bool _isCheckingLocation;

        /// <summary>
        /// Last step of every successful login: it gets a location, posts it with the device id,
        /// and only if the service reports no error saves the remember choice, starts session
        /// expiry and navigates to the main page.
        /// </summary>
        private async Task GetGeolocalizacion()
        {
            await validatePermission();
            // validatePermission leaves location null on every failure path, and it can also be
            // null when the platform returned no location; in both cases login stops here with the
            // user still on this page.
            if (location == null)
                return;
            // Operacion, Id_operacion and the empty account and scenario fields are fixed values
            // sent for this login request.
            var deviceInfo = new GetDeviceInfo().GetDeviceId();
            //Respuesta
            GeolocalizacionResponse geoResponse = await _geolocalizacionService.PostGeolocalizacionServicio(new GeolocalizacionRequest()
            {
                Longitud = location.Longitude.ToString(),
                Latitud = location.Latitude.ToString(),
                Ubicacion = address.Trim(),
                Operacion = "6",
                Id_dispositivo = deviceInfo,
                Numero_cuenta = "",
                Id_operacion = "0",
                Escenario = ""
            });


            // A null response ends the method with nothing saved and no navigation.
            if (geoResponse != null)
            {
                

                if (geoResponse.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + geoResponse.Message + "-"), true);
                }
                else if (!geoResponse.Error)
                {

                    // The remembered user is stored as a type tag ("Email" or "Telefono") plus its
                    // value; RefreshAsync reads this pair back.
                    if (RecordarUsuario)
                    {
                        SettingsService.TipoUsuarioRecordado = EmailSelection ? "Email" : "Telefono";
                        SettingsService.UsuarioRecordado = EmailSelection ? Email : Phone;

                    }
                    else
                    {

                        SettingsService.TipoUsuarioRecordado = string.Empty;
                        SettingsService.UsuarioRecordado = string.Empty;

                    }
                    //Start session
                    if (GlobalSetting.Logeado)
                    {
                            // GlobalSetting.Logeado is set by the callers only after this method
                            // returns, so this branch sees its value from before the current
                            // login.
                            Preferences.Set("SesionExpiradaBool", true);
                            SessionExpiredManager.StartSessionExpire();

                    }
                    else
                    {
                        // Session expiry is started in both branches; the first also sets the
                        // SesionExpiradaBool preference.
                        SessionExpiredManager.StartSessionExpire();
                    }


                    // Both flags are set before navigating, so the main page can read them as soon
                    // as it loads.
                    SettingsService.AccesFromLogin = true;
                    SettingsService.LoginComplete = true;

                    var detalleParams = new Dictionary<string, object> {
                {"newLogin",true }
                };

                    // The absolute route replaces the login stack, and newLogin=true is passed as
                    // a query parameter.
                    await Shell.Current.GoToAsync("//Main/Inicio", true, detalleParams);
                }

            }

        }


        /// <summary>
        /// Fills Email from the value that AccederAsync stored in Preferences, but only in email
        /// mode; an empty stored value only writes a console line.
        /// </summary>
        public async Task recuperaEmail()
        {
            // Obtener el nombre de usuario almacenado en las preferencias
            string storedEmail = Preferences.Get("NombreEmail", string.Empty);

            // Verificar si se obtuvo el nombre de usuario con éxito
            if (!string.IsNullOrEmpty(storedEmail))
            {
                if (EmailSelection)
                { 
                    Email = storedEmail;
                } 
            }
            else
            {
                // El nombre de usuario no se encontró o está vacío
                Console.WriteLine("No se ha guardado un nombre de usuario.");
            }
        }

        /// <summary>
        /// Phone counterpart of recuperaEmail: it fills Phone only when phone mode is active and a
        /// value was stored.
        /// </summary>
        public async Task recuperaPhone()
        {
            // Obtener el nombre de usuario almacenado en las preferencias
            string storedPhone = Preferences.Get("NombrePhone", string.Empty);

            // Verificar si se obtuvo el nombre de usuario con éxito
            if (!string.IsNullOrEmpty(storedPhone))
            {
                if (!EmailSelection)
                {
                    Phone = storedPhone;
                } 
            }
            else
            {
                // El nombre de usuario no se encontró o está vacío
                Console.WriteLine("No se ha guardado un nombre de usuario.");
            }
        }


        /// <summary>
        /// Gets the device location into the location field and the street address into address;
        /// each failure shows a popup and sets location to null, which makes GetGeolocalizacion
        /// stop.
        /// </summary>
        public async Task validatePermission()
        {
            try
            {

                _isCheckingLocation = true;


                // Medium accuracy with a 10-second timeout for the platform location request.
                GeolocationRequest request = new GeolocationRequest
                (GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

                cts = new CancellationTokenSource();

                // The token comes from the new cts so CancelRequest can stop this request while it
                // is running.
                location = await Geolocation.GetLocationAsync(request, cts.Token);
                if (location != null)
                {
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                    try
                    {
                        var placemarks = await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);
                        var placemark = placemarks?.FirstOrDefault();

                        // Builds the address from four placemark parts joined by spaces; when
                        // there are no placemarks, placemark is null, the exception is caught, and
                        // the address is empty.
                        address = placemark.SubLocality + " " + placemark.Thoroughfare + " " + placemark.SubThoroughfare + " " + placemark.Locality;
                    }
                    catch 
                    {
                        address = "";
                    }

                }
                else
                {
                    // A null location shows a popup, but location stays null, so
                    // GetGeolocalizacion stops without navigating.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Error al obtener la ubicación del dispositivo"), true);
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // The popup is awaited until it closes, and then the app navigates back one level
                // when the awaited result is non-null.
                var popUp = new PopUpPage("Información", "Error al obtener la ubicación.");
                await popupNavigation.PushAsync(popUp, true);

                // Manejo del error: Dispositivo no admite la característica de geolocalización
                if(await popUp.PopupClosedTask!=null)
                {
                   await Shell.Current.GoToAsync("..");
                }

                // Cleared explicitly so GetGeolocalizacion sees no location after this failure.
                location = null;
            }
            catch (FeatureNotEnabledException fneEx)
            {
                // Manejo del error: La geolocalización no está habilitada en el dispositivo
                var popUp = new PopUpPage("Información", "Error al obtener la ubicación, verifique que tenga el sensor de ubicación activo.");
                await popupNavigation.PushAsync(popUp, true);

                if (await popUp.PopupClosedTask != null)
                {
                    await Shell.Current.GoToAsync("..");
                }

                location = null;
            }
            catch (PermissionException pEx)
            {
                // Manejo del error: Usuario ha denegado el permiso de geolocalización
                var popUp = new PopUpPage("Información", "Permiso denegado, verifique que haya otorgado el permiso de localización.");
                // For a denied permission, closing the popup opens the app's system settings
                // instead of navigating back.
                await popupNavigation.PushAsync(popUp, true);

                // Sugerencia: Abre la configuración de la aplicación para que el usuario pueda habilitar la geolocalización
                if (await popUp.PopupClosedTask != null)
                {
                    AppInfo.Current.ShowSettingsUI();
                }
                location = null;


            }
            catch (Exception ex)
            {
                var popUp = new PopUpPage("Información", "Error al obtener la ubicación, intente más tarde.");
                await popupNavigation.PushAsync(popUp, true);

                // Manejo del error: Otro error no contemplado ocurrió
                if (await popUp.PopupClosedTask != null)
                {
                    await Shell.Current.GoToAsync("..");
                }
                location = null;
            }
            finally
            {
                // Cleared whether the lookup succeeded or failed.
                _isCheckingLocation = false;
                CancelRequest();
            }
        }

        /// <summary>
        /// Last location read by validatePermission; it is read only by GetGeolocalizacion.
        /// </summary>
        Location location;
        /// <summary>
        /// Cancels only while a location check is marked as running and the token has not already
        /// been cancelled.
        /// </summary>
        public void CancelRequest()
        {
            if (_isCheckingLocation && cts != null && !cts.IsCancellationRequested)
                cts.Cancel();
        }


    }
}
