/*
 * Backs the account screen of a banking app: it receives the selected savings account and the
 * account list through Shell query parameters, loads that account's detail and movements, and
 * drives the send, receive, statement-download and card lock/unlock flows. Commands built in the
 * constructor call private async handlers, most of which return at once while IsBusy is set and
 * otherwise run their work inside IsBusyFor. The handlers share state through fields:
 * getMovimientos fills detalleCuentaRes and MediosPagoAgrupado, which VerTodosAsync and
 * MostrarAsync read later, while Nip, CodeSecurity and the popup flags carry the security-code
 * flows from one step to the next. The statement flow runs EstadoCuentaAsync, then Continue, then
 * Confirmar; the card flow runs ValidadIdentidadAsyncBloqueo, then BloquearTarjetaAsync. Failures
 * are mostly reported as PopUpPage messages pushed through the popup navigation service.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Authenticate;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Entities.Tarjeta;
using Obverio.App.Banca.Models.Services.Authenticate;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Cuentas;
using Obverio.App.Banca.Models.Services.Movimientos;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.Spei;
using Obverio.App.Banca.Models.Services.Tarjeta;
using Obverio.App.Banca.Models.Services.VersionesApp;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Mopups.Interfaces;
using Plugin.Fingerprint.Abstractions;
using System.Collections.ObjectModel;
using System.Net;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels
{
    /// <summary>
    /// Shell fills CuentaAhorro from the "account" query key and CuentasAhorro from "accounts"; the
    /// CuentasAhorro setter reads CuentaAhorro, so "account" must already be set when "accounts"
    /// arrives.
    /// </summary>
    [QueryProperty(nameof(CuentaAhorro), "account")]
    [QueryProperty(nameof(CuentasAhorro), "accounts")]
    public class CuentaViewModel : ViewModelBase
    {
        /// <summary>
        /// Debounce flag for VerTodosAsync: set when a tap is handled and cleared by a one-shot
        /// timer a second later, so further taps within that second do nothing.
        /// </summary>
        private bool isTapHandled = false;
        /// <summary>
        /// Resource dictionary taken by getMovimientos on each load to pick the Error, Success and
        /// Secondary colors for movement rows.
        /// </summary>
        private ResourceDictionary rd;
        /// <summary>
        /// Last account detail loaded by getMovimientos; VerTodosAsync uses its movement count to
        /// decide between navigating and showing a no-movements message.
        /// </summary>
        private DetalleCuenta detalleCuentaRes;
        private List<MovimientoItemList> movimientosList;
        /// <summary>
        /// Caption for the card lock/unlock NIP popup, set by ValidadIdentidadAsyncBloqueo from the
        /// card status.
        /// </summary>
        public string BloqueoTarjetaText { get => bloqueoTarjetaText; set { bloqueoTarjetaText = value; OnPropertyChanged("BloqueoTarjetaText"); } }
        /// <summary>
        /// Visibility of the NIP popup in the card lock flow; opened by
        /// ValidadIdentidadAsyncBloqueo, closed after a successful NIP check in
        /// BloquearTarjetaAsync, by CloseNipPopupAsync or by NuevoCodigoPopUpAsync.
        /// </summary>
        public bool IsNipPopupOpen2 { get => _isNipPopupOpen2; set { _isNipPopupOpen2 = value; OnPropertyChanged("IsNipPopupOpen2"); } }

        private bool _isNipPopupOpen = false;
        /// <summary>
        /// Account number of the current CuentaAhorro, kept in step by its setter; empty when the
        /// account or its NoCuenta is null or empty, in which case CopyCardNumberAsync copies
        /// nothing.
        /// </summary>
        private string _noCuenta = string.Empty;
        private CuentaAhorro cuentaAhorro;
        /// <summary>
        /// Currently shown account. Besides raising the change, the setter refreshes _noCuenta;
        /// getMovimientos, the transfer flows and the card flow all act on this object.
        /// </summary>
        public CuentaAhorro CuentaAhorro
        {
            get => cuentaAhorro;
            set
            {
                SetProperty(ref cuentaAhorro, value);
                _noCuenta = value != null && !string.IsNullOrEmpty(value.NoCuenta) ? value.NoCuenta : string.Empty;
            }
        }
        private List<CuentaAhorro> cuentasAhorro = new List<CuentaAhorro>();
        /// <summary>
        /// Account list for the carousel, rebuilt so the current CuentaAhorro comes first and is
        /// not repeated: with selected id 3 and incoming ids 7, 3, 9 the stored list is 3, 7, 9. A
        /// null value makes the foreach throw NullReferenceException.
        /// </summary>
        public List<CuentaAhorro> CuentasAhorro
        {
            get => cuentasAhorro;
            set
            {
                List<CuentaAhorro> localCuentasAhorro = new List<CuentaAhorro>() { CuentaAhorro };
                foreach (var cuenta in value)
                {
                    if (cuenta.IdCuentaAhorro != CuentaAhorro.IdCuentaAhorro)
                    {
                        localCuentasAhorro.Add(cuenta);
                    }
                }

                SetProperty(ref cuentasAhorro, localCuentasAhorro);
            }
        }
        public ICommand RefreshCommand { get; }
        public ICommand EnviarCommand { get; }
        public ICommand MostrarCommand { get; }
        public ICommand VerTodosCommand { get; }
        public ICommand WhatsappCommand { get; }
        public ICommand TelefonoCommand { get; }
        public ICommand SoporteCommand { get; }
        public ICommand MoreCommand { get; }
        public ICommand ClosePoupCommand { get; }
        public ICommand EstadoCuentaCommand { get; }
        public ICommand ContinueCommand { get; }
        public ICommand FloatingCommand { get; }
        public ICommand CopyCardNumberCommand { get; }
        public ICommand NuevoCodigoPopUpCommand { get; }
        public ICommand ConfirmarCommand { get; }
        public ICommand RecibirCommand { get; }
        public ICommand CloseCodigoPopUpCommand { get; }
        public ICommand SendCodigoPopUpCommand { get; }
        public ICommand SendCodeValPopUpCommand { get; }
        public ICommand CloseCodeValPopUpCommand { get; }
        public ICommand CloseNipPopupCommand { get; }
        public ICommand ValidarIdentidadCommand { get; }
        public ICommand BloquearTarjetaCommand { get; }
        private ObservableCollection<MovimientoItemList> movimiento;
        private bool _isOpenMoreDrawer;
        private bool _isOpenEstadoCuentaDrawer;
        /// <summary>
        /// Statement months from EstadoCuentaAsync, newest first; getMovimientos clears both this
        /// list and the selection on each load.
        /// </summary>
        private List<EstadoCuentaMes> _estadoCuentaMeses;
        private Obverio.App.Banca.Models.Entities.EstadoCuentaMes _estadoCuentaMesSeleccionado;
        public ObservableCollection<MovimientoItemList> Movimiento { get { return movimiento; } set { SetProperty(ref movimiento, value); } }
        public bool IsOpenMoreDrawer { get { return _isOpenMoreDrawer; } set { SetProperty(ref _isOpenMoreDrawer, value, nameof(IsOpenMoreDrawer)); } }
        public bool IsOpenEstadoCuentaDrawer { get { return _isOpenEstadoCuentaDrawer; } set { SetProperty(ref _isOpenEstadoCuentaDrawer, value, nameof(IsOpenEstadoCuentaDrawer)); } }
        public List<EstadoCuentaMes> EstadoCuentaMeses { get => _estadoCuentaMeses; set { SetProperty(ref _estadoCuentaMeses, value); } }
        /// <summary>
        /// Month picked in the statement drawer; Continue refuses to proceed while it is null, and
        /// Confirmar uses its Fecha for the request and its Etiqueta for the file name.
        /// </summary>
        public EstadoCuentaMes EstadoCuentaMesSeleccionado { get => _estadoCuentaMesSeleccionado; set { SetProperty(ref _estadoCuentaMesSeleccionado, value); } }
        /// <summary>
        /// Last feature-flag response, fetched again by validateEnabledSend and
        /// validateEnabledReceive on every check.
        /// </summary>
        public VersionAppResponse VersionAppResponse { get; private set; }

        /// <summary>
        /// Overlay flag, shown for SplashTime by OpenFloatPopup and during the held PopToRoot
        /// navigation in CurrentOnNavigating; several flows clear it after navigating.
        /// </summary>
        public bool IsFloatingOpen
        {
            get { return _isFloatingOpen; }

            set
            {
                _isFloatingOpen = value;
                OnPropertyChanged("IsFloatingOpen");
            }
        }
        private bool _isFloatingOpen;

        /// <summary>
        /// Opened by OpenSoporteAsync and closed by OpenTelefonoAsync before dialing.
        /// </summary>
        public bool IsSoportePopupOpen
        {
            get { return _isSoportePopupOpen; }

            set
            {
                _isSoportePopupOpen = value;
                OnPropertyChanged("IsSoportePopupOpen");
            }
        }

        private bool _isSoportePopupOpen;

        private bool _isVisibleNip;

        /// <summary>
        /// Shows the NIP entry of the statement flow; Continue sets it, and Confirmar's download
        /// handler, CloseNipPopupAsync and the code popup commands clear it.
        /// </summary>
        public bool IsVisibleNip
        {
            get { return _isVisibleNip; }

            set
            {
                SetProperty(ref _isVisibleNip, value);
            }
        }

        /// <summary>
        /// Security code typed by the user, shared by the statement, card and new-code flows; most
        /// of them clear it after use or on cancel.
        /// </summary>
        public string Nip
        {
            get { return _nip; }

            set
            {
                SetProperty(ref _nip, value);
            }
        }
        private string _nip;
        /// <summary>
        /// Popup for creating a new security code; opened by NuevoCodigoPopUpAsync or by
        /// VerifyExistNipAsync on an error response, closed by the send and close commands.
        /// </summary>
        public bool IsCodePopupOpen
        {
            get { return _isCodePopupOpen; }

            set
            {
                _isCodePopupOpen = value;
                OnPropertyChanged("IsCodePopupOpen");
            }
        }
        /// <summary>
        /// Channel choice for SendCodigoPopUpAsync; email is checked before SMS, so if both are set
        /// the email path wins.
        /// </summary>
        public bool RadioButtonEmail
        {
            get { return _radioButtonEmail; }

            set
            {
                _radioButtonEmail = value;
                OnPropertyChanged("RadioButtonEmail");
            }
        }
        private bool _isCodePopupOpen;
        private bool _radioButtonEmail;

        public bool RadioButtonSms
        {
            get { return _radioButtonSms; }

            set
            {
                _radioButtonSms = value;
                OnPropertyChanged("RadioButtonSms");
            }
        }
        private bool _radioButtonSms;
        /// <summary>
        /// Last response from the security-code service; each caller reads error and message right
        /// after assigning it, so the value only matters within one flow.
        /// </summary>
        public CodigoSeguridadResponse CodeSecurity
        {
            get { return _codeSecurity; }

            set
            {
                SetProperty(ref _codeSecurity, value);
            }
        }

        /// <summary>
        /// Soft token for the statement download, taken from OptTokenAsync; when that returns null
        /// the previous value stays and is still sent.
        /// </summary>
        public string CodigoValidacion
        {
            get { return _codigoValidacion; }

            set
            {
                SetProperty(ref _codigoValidacion, value);
            }
        }
        private string _codigoValidacion;

        /// <summary>
        /// Popup for the confirmation code; opened after SendCodigoPopUpAsync succeeds, closed when
        /// SendCodeValPopUpAsync succeeds or by its close command.
        /// </summary>
        public bool IsCodeValPopupOpen
        {
            get { return _isCodeValPopupOpen; }

            set
            {
                _isCodeValPopupOpen = value;
                OnPropertyChanged("IsCodeValPopupOpen");
            }
        }

        public bool IsNipPopupOpen
        {
            get { return _isNipPopupOpen; }

            set
            {
                _isNipPopupOpen = value;
                OnPropertyChanged("IsNipPopupOpen");
            }
        }

        public string CodeVal
        {
            get { return _codeVal; }

            set
            {
                _codeVal = value;
                OnPropertyChanged("CodeVal");
            }
        }

        private CodigoSeguridadResponse _codeSecurity;
        private bool _isCodeValPopupOpen;
        private string _codeVal;

        /// <summary>
        /// Setting true stores and announces true, then the setter assigns false through itself, so
        /// the bound refresh indicator ends at false right after any true assignment; the recursion
        /// stops because the nested call receives false.
        /// </summary>
        public bool IsRefreshingList
        {
            get => _isRefreshingList;
            set
            {
                SetProperty(ref _isRefreshingList, value);

                if (value)
                {
                    IsRefreshingList = false;
                }
            }
        }
        private bool _isRefreshingList;

        /// <summary>
        /// Bindable detail; getMovimientos writes detalleCuentaRes, not this property.
        /// </summary>
        public DetalleCuenta DetalleCuenta { get => _detalleCuenta; set { _detalleCuenta = value; OnPropertyChanged("DetalleCuenta"); } }
        private readonly IMovimientoService _movimientoService;
        private readonly ICuentaService _cuentaService;
        private readonly ICodigoSeguridadService _codigoSeguridad;
        private readonly INewAppVersionService _newAppVersionService;
        /// <summary>
        /// Supplies the OTP soft token for the statement download in Confirmar.
        /// </summary>
        private IAuthenticateService _authenticationService;
        /// <summary>
        /// Biometric prompt used by ValidadIdentidadAsync when
        /// SettingsService.AutenticacionBiometrica is on.
        /// </summary>
        private readonly IFingerprint _fingerprint;
        private readonly ITarjetaService _tarjetaService;
        private readonly ISpeiService _speiService;
        private DetalleCuenta _detalleCuenta;

        private List<MedioPagoAgrupado> _mediosPagoAgrupado;
        /// <summary>
        /// Payment-method groups for the current account's product; MostrarAsync builds its action
        /// sheet from the backing field.
        /// </summary>
        public List<MedioPagoAgrupado> MediosPagoAgrupado
        {
            get => _mediosPagoAgrupado;
            set
            {
                SetProperty(ref _mediosPagoAgrupado, value);
            }
        }
        private IPopupNavigation popupNavigation;
        /// <summary>
        /// Message from the last feature-flag check; the send and receive flows show it when the
        /// feature is disabled.
        /// </summary>
        string msg;
        private bool _isNipPopupOpen2 = false;
        private string bloqueoTarjetaText;
        int CurrentCardPosition;

        /// <summary>
        /// Stores the services, binds each command to its handler and subscribes
        /// CurrentOnNavigating to Shell navigation, which needs Shell.Current to exist when the
        /// view model is built.
        /// </summary>
        public CuentaViewModel(IPopupNavigation popupNavigation,
            ISpeiService speiService,
            IMovimientoService movimientoService,
            IDialogService dialogService,
            INavigationService navigationService,
            ISettingsService settingsService,
            ICuentaService cuentaService,
            ICodigoSeguridadService codigoSeguridadService,
            INewAppVersionService newAppVersionService,
            ITarjetaService tarjeta,
            IAuthenticateService authenticateService,
            IFingerprint fingerprint)
            : base(dialogService,
                  navigationService,
                  settingsService)
        {
            _movimientoService = movimientoService;
            _cuentaService = cuentaService;
            _codigoSeguridad = codigoSeguridadService;
            _tarjetaService = tarjeta;
            _speiService = speiService;
            _authenticationService = authenticateService;
            _fingerprint = fingerprint;
            RefreshCommand = new AsyncRelayCommand(getMovimientos);
            EnviarCommand = new AsyncRelayCommand(EnviarAsync);
            MostrarCommand = new AsyncRelayCommand(MostrarAsync);
            VerTodosCommand = new AsyncRelayCommand(VerTodosAsync);
            WhatsappCommand = new AsyncRelayCommand(OpenWhatsappAsync);
            MoreCommand = new AsyncRelayCommand(MoreAsync);
            RecibirCommand = new AsyncRelayCommand(Recibir);
            ClosePoupCommand = new AsyncRelayCommand(ClosePoupAsync);
            EstadoCuentaCommand = new AsyncRelayCommand(EstadoCuentaAsync);
            NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);
            ValidarIdentidadCommand = new AsyncRelayCommand(ValidadIdentidadAsync);
            ContinueCommand = new AsyncRelayCommand(Continue);
            FloatingCommand = new AsyncRelayCommand(OpenFloatPopup);
            CopyCardNumberCommand = new AsyncRelayCommand(CopyCardNumberAsync);
            ConfirmarCommand = new AsyncRelayCommand(Confirmar);
            SendCodigoPopUpCommand = new AsyncRelayCommand(SendCodigoPopUpAsync);
            CloseCodigoPopUpCommand = new AsyncRelayCommand(CloseCodigoPopUpAsync);
            SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
            CloseCodeValPopUpCommand = new AsyncRelayCommand(CloseCodeValPopUpAsync);
            CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);
            TelefonoCommand = new AsyncRelayCommand(OpenTelefonoAsync);
            SoporteCommand = new AsyncRelayCommand(OpenSoporteAsync);
            BloquearTarjetaCommand = new AsyncRelayCommand(BloquearTarjetaAsync);
            Shell.Current.Navigating += CurrentOnNavigating;
            this.popupNavigation = popupNavigation;
            _newAppVersionService = newAppVersionService;
        }
        /// <summary>
        /// Pops the top page from the popup stack, such as a PopUpPage pushed by the message calls
        /// below.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync();
        }
        /// <summary>
        /// Fetches the app-version flags on every call and reports whether sending is enabled; the
        /// section's message is kept in msg even when sending is enabled. A null response or null
        /// enviar section makes the member access throw NullReferenceException.
        /// </summary>
        private async Task<bool> validateEnabledSend()
        {
            VersionAppResponse = await _newAppVersionService.GetVersionAppAsync();
            var validate = VersionAppResponse.enviar.habilitado;
            msg = VersionAppResponse.enviar.mensaje;
            if (validate.Equals(true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same check as validateEnabledSend for the recibir section, used by Recibir.
        /// </summary>
        private async Task<bool> validateEnabledReceive()
        {
            VersionAppResponse = await _newAppVersionService.GetVersionAppAsync();
            var validate = VersionAppResponse.recibir.habilitado;
            msg = VersionAppResponse.recibir.mensaje;

            if (validate.Equals(true))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Creates a new command on each read; given a carousel position it selects that account
        /// from CuentasAhorro and starts getMovimientos without awaiting it, so the handler returns
        /// before the load ends. Right after CuentasAhorro is assigned, position 0 is the account
        /// already selected.
        /// </summary>
        public ICommand PositionChangedCommand
        {
            get
            {
                return new Command<int>(
                    (int position) =>
                    {
                        CuentaAhorro = CuentasAhorro[position];
                        getMovimientos();
                    });
            }
        }
        /// <summary>
        /// Returns the index of the first account with the given id, or -1 when none matches.
        /// </summary>
        public int ObtenerIndiceCuentaAhorroPorId(int idCuentaAhorro, List<CuentaAhorro> cuentasAhorro)
        {
            return cuentasAhorro.FindIndex(cuenta => cuenta.IdCuentaAhorro == idCuentaAhorro);
        }
        /// <summary>
        /// Closes the card-lock NIP popup and clears the typed NIP and the statement NIP entry; it
        /// has no IsBusy guard, so it also runs while an operation is busy.
        /// </summary>
        private async Task CloseNipPopupAsync()
        {
            IsNipPopupOpen2 = false;
            IsVisibleNip = false;
            Nip = "";
        }
        private async Task CloseCodeValPopUpAsync()
        {
            IsCodeValPopupOpen = false;
        }
        /// <summary>
        /// Sends the confirmation code with the user id from settings; on success it clears CodeVal
        /// and closes the popup, otherwise it shows the service message wrapped in dashes and
        /// leaves the popup open for another try.
        /// </summary>
        private async Task SendCodeValPopUpAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                if (string.IsNullOrEmpty(CodeVal))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"), true);
                    return;
                }
                CodeSecurity = await _codigoSeguridad.PostRestorationCode(SettingsService.IdUser, CodeVal);
                if (CodeSecurity.error == false)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación con éxito"), true);
                    CodeVal = "";
                    IsCodeValPopupOpen = false;
                }

                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"), true);
                }
            });
        }
        /// <summary>
        /// Cancels the new-code popup, clearing the NIP and both channel choices so the next open
        /// starts blank.
        /// </summary>
        private async Task CloseCodigoPopUpAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                IsVisibleNip = false;
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = false;

            });
        }
        /// <summary>
        /// Sends the new security code through the chosen channel. An empty NIP stops before any
        /// service call; on success the entries are reset and the flow moves on to the
        /// confirmation-code popup; with no channel chosen the popup closes and its entries are
        /// cleared.
        /// </summary>
        private async Task SendCodigoPopUpAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                if (string.IsNullOrEmpty(Nip))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el nuevo código de seguridad"), true);
                    return;

                }
                if (RadioButtonEmail)
                {

                    // The email and SMS paths differ only in the service call made here.
                    CodeSecurity = await _codigoSeguridad.PostRestorationEmailNipAsync(Nip);


                    if (CodeSecurity.error == false)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"), true);
                        Nip = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        // Hands over to the confirmation step, which SendCodeValPopUpAsync
                        // completes.
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"), true);
                    }
                }
                else if (RadioButtonSms)
                {

                    CodeSecurity = await _codigoSeguridad.PostRestorationSmsNipAsync(Nip);


                    if (CodeSecurity.error == false)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"), true);

                        Nip = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"), true);
                    }
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione un método de confirmación"), true);
                    Nip = "";
                    RadioButtonEmail = false;
                    RadioButtonSms = false;
                    IsCodePopupOpen = false;
                }
            });
        }
        /// <summary>
        /// Intercepts pop-to-root navigation leaving a location that ends in CuentaPage. A target
        /// not ending in "false" is cancelled and replaced by a relative back navigation carrying
        /// newLogin=false; a target ending in "false" is held by a deferral while the overlay shows
        /// for SplashTime, then allowed to continue.
        /// </summary>
        private async void CurrentOnNavigating(object sender, ShellNavigatingEventArgs e)
        {
            // Any other navigation source passes through untouched.
            if (e.Source.Equals(ShellNavigationSource.PopToRoot))
            {
                var before = e.Current.Location.OriginalString;
                var to = e.Target.Location.OriginalString;

                if (before.EndsWith("CuentaPage"))
                {
                    var deferral = e.GetDeferral();

                    // Example: a target ending in "?newLogin=false" passes this check and takes
                    // the delayed branch; any other target, such as a plain root route, is
                    // replaced.
                    if (!to.EndsWith("false"))
                    {
                        e.Cancel();
                        // The new navigation is not awaited; the cancelled one ends while it
                        // starts.
                        Shell.Current.GoToAsync("..?newLogin=false");
                    }

                    else
                    {
                        IsFloatingOpen = true;
                        // Completing the deferral only after the delay lets the held navigation
                        // continue once the overlay has been shown.
                        await Task.Delay(SettingsService.SplashTime);
                        deferral.Complete();
                        IsFloatingOpen = false;
                    }
                }
            }
        }
        /// <summary>
        /// Second step of the statement flow: requires a month from the statement drawer, then
        /// shows the NIP entry that Confirmar reads.
        /// </summary>
        private async Task Continue()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                if (EstadoCuentaMesSeleccionado == null)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario seleccionar un rango de mes y año"), true);
                    return;
                }
                IsVisibleNip = true;
            });
        }

        /// <summary>
        /// Opens a WhatsApp chat link for the support number from settings with a prefilled
        /// message; the message is URL-escaped while the number is appended as stored. Nothing
        /// happens when no number is set.
        /// </summary>
        private async Task OpenWhatsappAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                if (!string.IsNullOrEmpty(SettingsService.TelefonoWhatsapp))
                {
                    string message = "Hola, necesito ayuda con mi registro";
                    await Launcher.OpenAsync(new Uri("https://api.whatsapp.com/send?phone=" + SettingsService.TelefonoWhatsapp + "&text=" + Uri.EscapeDataString(message)));
                }
            });
        }
        /// <summary>
        /// Closes the support popup first, then opens the phone dialer with the support number when
        /// one is configured.
        /// </summary>
        private async Task OpenTelefonoAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                IsSoportePopupOpen = false;
                if (!string.IsNullOrEmpty(SettingsService.TelefonoSoporte))
                {
                    PhoneDialer.Open(SettingsService.TelefonoSoporte ?? "");
                }
            });
        }
        private async Task OpenSoporteAsync()
        {
            IsSoportePopupOpen = true;
        }

        /// <summary>
        /// Loads the current account's detail, turns its movements into display rows, updates the
        /// balance and loads the payment-method groups for the account's product. Before loading it
        /// closes both drawers and clears the statement months and selection. Any failure,
        /// including a null CuentaAhorro, ends in one generic error popup; a failure before the
        /// rows are built leaves the previous rows in place.
        /// </summary>
        private async Task getMovimientos()
        {
            if (IsBusy)
                return;

            IsOpenMoreDrawer = false;
            IsOpenEstadoCuentaDrawer = false;
            EstadoCuentaMeses = null;
            EstadoCuentaMesSeleccionado = null;
            await IsBusyFor(async () =>
            {
                try
                {
                    // First throws when there is no merged dictionary, which lands in the catch
                    // below.
                    rd = Application.Current.Resources.MergedDictionaries.First();
                    detalleCuentaRes = await _cuentaService.GetDetalleCuenta(CuentaAhorro.IdCuentaAhorro);
                    List<MovimientoItemList> movimientosList = new List<MovimientoItemList>();

                    // Negating the comparison sorts newest first, in place on the fetched list.
                    detalleCuentaRes.Movimientos.Sort((a, b) => -1 * DateTime.Compare(a.FechaAlta, b.FechaAlta));
                    foreach (var movimiento in detalleCuentaRes.Movimientos)
                    {
                        // ToString("C") formats the currency with the current thread culture, not
                        // GlobalSetting.Culture.
                        var montoString = movimiento.Monto.ToString("C");
                        // A movement from today shows as "Hoy, " plus the time; an earlier one
                        // shows the title-cased month name in GlobalSetting.Culture, the two-digit
                        // day and the time, which is formatted in the current culture. The amount
                        // color follows the sign, the icon color maps IdEstatus 3 to Error, 2 to
                        // Success and anything else to Secondary, and the glyph depends only on
                        // whether Establecimiento is null.
                        movimientosList.Add(new MovimientoItemList
                        {
                            Nombre = movimiento.Concepto,
                            Fecha = !movimiento.FechaAlta.Date.Equals(DateTime.Today)
                                ? $"{GlobalSetting.Culture.TextInfo.ToTitleCase(movimiento.FechaAlta.ToString("MMMM", GlobalSetting.Culture))} {movimiento.FechaAlta.ToString("dd", GlobalSetting.Culture)}, {movimiento.FechaAlta.ToString("h:mm tt")}"
                                : "Hoy, " + movimiento.FechaAlta.ToString("h:mm tt"),
                            Icono = movimiento.Establecimiento == null ? "\uE91C" : "\uE914",
                            Monto = montoString,
                            Estatus = movimiento.Estatus,
                            Mes = GlobalSetting.Culture.TextInfo.ToTitleCase(movimiento.FechaAlta.ToString("MMMM", GlobalSetting.Culture)),
                            MontoColor = movimiento.Monto < 0 ? (Color)rd["Error"] : (Color)rd["Success"],
                            ColorIcono = movimiento.IdEstatus == 3 ? (Color)rd["Error"] : (movimiento.IdEstatus == 2 ? (Color)rd["Success"] : (Color)rd["Secondary"]),
                            ImagenEstablecimiento = movimiento.Establecimiento,
                            ClaveRastreo = movimiento.ClaveRastreo,
                            IdTransaccion = movimiento.IdTransaccion,
                        });
                    }

                    if (movimientosList is not null)
                    {
                        // The rows are assigned, then after 500 ms replaced by a second new
                        // collection with the same rows, so bound views are notified twice.
                        Movimiento = new ObservableCollection<MovimientoItemList>(movimientosList);
                        await Task.Delay(500);
                        Movimiento = new ObservableCollection<MovimientoItemList>(movimientosList);
                    }

                    // Writes the fresh balance onto the CuentaAhorro object, which is also the
                    // instance held in CuentasAhorro when it was chosen through that list's setter
                    // or PositionChangedCommand.
                    CuentaAhorro.SaldoAhorro = detalleCuentaRes.Saldo;
                    DateTime now = DateTime.Now;
                    DateTime apiTime = detalleCuentaRes.FechaActualizacion;

                    // A FechaActualizacion whose calendar day differs from today's local date is
                    // replaced by the current time; a timestamp from earlier today is kept.
                    if (now.Day != apiTime.Day || now.Month != apiTime.Month || now.Year != apiTime.Year)
                    {
                        detalleCuentaRes.FechaActualizacion = DateTime.Now;
                    }

                    // The payment methods depend on the account's product. MostrarAsync reads this
                    // list (none while the load never completed).
                    var med = await _speiService.GetMedioPagoAgrupado(CuentaAhorro.IdProductoAhorroEmpresa);
                    MediosPagoAgrupado = med;

                }
                catch (Exception error)
                {
                    // An exception message containing the gateway name after its first character
                    // gets the dashed variant of the text; every other message gets the plain one.
                    // The same rule recurs in the catch blocks below.
                    if (error.Message.IndexOf("Obverio.ApiGateway") > 0)
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"), true);
                    else
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"), true);
                }
                finally
                {
                    (rd as IDisposable)?.Dispose();
                    (detalleCuentaRes as IDisposable)?.Dispose();
                    (movimientosList as IDisposable)?.Dispose();
                }
            });
        }
        /// <summary>
        /// Checks the send flag, waits a second, then opens the transfer page with the current
        /// account under the "account" key. Navigation errors are swallowed and leave the overlay
        /// as it was; a disabled flag shows msg wrapped in dashes.
        /// </summary>
        private async Task EnviarAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                if (await validateEnabledSend())
                {
                    try
                    {
                        await Task.Delay(1000);
                        Dictionary<string, object> queryAttributes = new()
                        {
                            { "account", CuentaAhorro }
                        };
                        await Shell.Current.GoToAsync("TransferenciaPage", false, queryAttributes);
                        IsFloatingOpen = false;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + msg + "-"), true);
                }
            });
        }
        /// <summary>
        /// Lets the user pick a payment-method group by name, checks the send flag again and opens
        /// a page with the account and that group's MediosPago.
        /// </summary>
        private async Task MostrarAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                var mediosNames = new List<string>();
                // Until the payment methods have loaded, the sheet has no options. The catch inside
                // covers only the code after the action sheet.
                foreach (var item in _mediosPagoAgrupado ?? new())
                {
                    mediosNames.Add(item.NombreMedioPago);
                }
                // The sheet returns null when dismissed, which ends the command with no further
                // action.
                string respuesta = await Shell.Current.DisplayActionSheet("Selecciona un medio de pago", null, null, mediosNames.ToArray());
                if(respuesta != null)
                {
                    if (await validateEnabledSend())
                    {
                        try
                        {
                            await Task.Delay(1000);
                            long mediosDePago = 0;
                            List<MedioPago> mediosPagoParams = new List<MedioPago>();
                            // Matches the chosen name against the groups in order, so with
                            // duplicate names the first group wins; if nothing matches the list
                            // stays empty and the no-options message is shown.
                            foreach (var medio_pago in _mediosPagoAgrupado)
                            {
                                if(respuesta.Equals(medio_pago.NombreMedioPago))
                                {
                                    mediosPagoParams = medio_pago.MediosPago;
                                    mediosDePago = medio_pago.IdMedioPagoGroup;
                                    break;
                                }
                            }

                            if(mediosPagoParams.Count > 0)
                            {
                                Dictionary<string, object> queryAttributes = new()
                                {
                                    { "account", CuentaAhorro },
                                    { "mediosPago", mediosPagoParams }
                                };
                                // Group id 5 routes to RetiroAutoServicio; every other id goes to
                                // TransferenciaPage with the same parameters.
                                if (mediosDePago == 5)
                                {
                                    await Shell.Current.GoToAsync("RetiroAutoServicio", false, queryAttributes);
                                }
                                else
                                {
                                    await Shell.Current.GoToAsync("TransferenciaPage", false, queryAttributes);
                                }
                                IsFloatingOpen = false;
                            }
                            else
                            {
                                IsFloatingOpen = false;
                                await popupNavigation.PushAsync(
                                new PopUpPage("Información", "La opción de método de pago elegida, actualmente no cuenta con opciones disponibles para su transacción, por favor seleccione una opción diferente."),
                                true
                                );
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + msg + "-"), true);
                    }
                }
            });
        }
        /// <summary>
        /// Opens the full movement list for the current account, or a message when the last loaded
        /// detail has no movements.
        /// </summary>
        private async Task VerTodosAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                if (!isTapHandled)
                {
                    isTapHandled = true;

                    Dictionary<string, object> queryAttributes = new()
                    {
                        { "account", CuentaAhorro }
                    };
                    // This reads the detail loaded by getMovimientos. If no load has succeeded
                    // yet, detalleCuentaRes is null and the account counts as having no movements.
                    Console.WriteLine("Movimientos:" + detalleCuentaRes?.Movimientos.Count);
                    if ((detalleCuentaRes?.Movimientos.Count ?? 0) == 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "No se encontraron movimientos en esta cuenta"), true);
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("MovimientosPage", false, queryAttributes);
                    }
                    // One-shot timer: returning false stops it after the first tick, clearing the
                    // flag a second after the tap.
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        isTapHandled = false;
                        return false;
                    });
                }
            });
        }
        /// <summary>
        /// Opens the options drawer unless an operation is busy.
        /// </summary>
        private async Task MoreAsync()
        {
            if (IsBusy)
                return;
            IsOpenMoreDrawer = true;
        }

        /// <summary>
        /// Closes whichever of the two drawers is open.
        /// </summary>
        private async Task ClosePoupAsync()
        {
            if (IsBusy)
                return;
            if (IsOpenMoreDrawer)
            {
                IsOpenMoreDrawer = false;
            }
            if (IsOpenEstadoCuentaDrawer)
            {
                IsOpenEstadoCuentaDrawer = false;
            }
        }

        /// <summary>
        /// First step of the statement flow: closes the options drawer, loads the months that have
        /// a statement, sorts them newest first by Fecha and opens the statement drawer. A null
        /// list is turned into an exception so it reaches the same error popup as a failed call.
        /// </summary>
        private async Task EstadoCuentaAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                try
                {
                    IsOpenMoreDrawer = false;
                    var edoCuenta = await _cuentaService.EstadoCuentaMesAsync(CuentaAhorro.IdCuentaAhorro);
                    if (edoCuenta == null) throw new Exception();
                    edoCuenta = edoCuenta.OrderByDescending(x => x.Fecha).ToList();
                    EstadoCuentaMeses = edoCuenta;
                    IsOpenEstadoCuentaDrawer = true;
                }
                catch (Exception e)
                {
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"), true);
                    else
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"), true);
                }
            });
        }
        /// <summary>
        /// Final step of the statement flow. It verifies the NIP, fetches a soft token, then
        /// downloads the statement for the selected month with the session token as a bearer
        /// header. The completion handler saves the bytes as a PDF in the app data folder and opens
        /// it on the main thread.
        /// </summary>
        private async Task Confirmar()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                try
                {
                    if (string.IsNullOrEmpty(Nip))
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Debe de ingresar su código de seguridad"), true);
                        return;
                    }
                    CodeSecurity = await _codigoSeguridad.PostVerifyNipAsync(Nip);

                    if (CodeSecurity.error == false)
                    {
                        OptTokenResponse optToken = await _authenticationService.OptTokenAsync();
                        if (optToken != null)
                            CodigoValidacion = optToken.Token;
                        // The query carries the account id, the selected month's Fecha, the store
                        // app id, the NIP and the soft token; a null selection throws here into
                        // the catch below.
                        string url = $"{SettingsService.DefaultEndpoint}/api/v1/cuenta/estadodecuenta?id_cuenta={cuentaAhorro.IdCuentaAhorro}&Fecha={EstadoCuentaMesSeleccionado.Fecha}&app_movil={GlobalSetting.IdAppTienda}&codigo_seguridad={Nip}&soft_token={CodigoValidacion}";
                        var webClient = new WebClient();
                        // Runs when the download finishes; e.Result throws when the download
                        // failed or was cancelled, and the inner catch then returns without any
                        // message.
                        webClient.DownloadDataCompleted += async (s, e) =>
                        {
                            try
                            {
                                var bytes = e.Result;
                                string path = FileSystem.Current.AppDataDirectory;
                                // Spaces are removed from the month label, so a label "Mes Uno"
                                // gives EstadoCuenta_MesUno.pdf; an existing file with that name
                                // is overwritten.
                                string filePath = Path.Combine(path, $"EstadoCuenta_{EstadoCuentaMesSeleccionado.Etiqueta.Replace(" ", "")}.pdf");
                                File.WriteAllBytes(filePath, bytes);
                                // Clears the NIP entry and opens the saved PDF on the main thread.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    Nip = string.Empty;
                                    IsVisibleNip = false;
                                    await Launcher.OpenAsync(new OpenFileRequest
                                    {
                                        File = new ReadOnlyFile(filePath)
                                    });
                                });
                            }
                            catch (Exception)
                            {
                                return;
                            }

                        };
                        webClient.Headers.Add("Authorization", $"Bearer {SettingsService.Token}");
                        // Awaiting the download keeps the command busy until it ends; a failed
                        // download faults this task and goes to the outer catch.
                        await webClient.DownloadDataTaskAsync(new Uri(url));
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"), true);
                    }
                }
                catch (Exception e)
                {
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Por el momento no se puede realizar esta acción reintentelo más tarde.-"), true);
                    else
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Por el momento no se puede realizar esta acción reintentelo más tarde."), true);
                }
            });
        }
        /// <summary>
        /// Shows the overlay for SettingsService.SplashTime, then hides it.
        /// </summary>
        public async Task OpenFloatPopup()
        {
            IsFloatingOpen = true;
            await Task.Delay(SettingsService.SplashTime);
            IsFloatingOpen = false;
        }
        /// <summary>
        /// Switches from the NIP popups to the new-code popup, closing both NIP entries and
        /// clearing the NIP and channel choices first.
        /// </summary>
        private async Task NuevoCodigoPopUpAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                IsVisibleNip = false;
                IsNipPopupOpen2 = false;
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = true;
            });
        }
        /// <summary>
        /// Copies the account number kept in _noCuenta to the clipboard, closes the options drawer
        /// and shows a short toast; with no number it does nothing. It runs outside IsBusyFor, so
        /// only the IsBusy check blocks it.
        /// </summary>
        private async Task CopyCardNumberAsync()
        {
            if (IsBusy)
                return;
            try
            {
                if (string.IsNullOrEmpty(_noCuenta))
                    return;
                await Clipboard.Default.SetTextAsync(_noCuenta);
                IsOpenMoreDrawer = false;
                var toast = Toast.Make("Numero de tarjeta copiado.", ToastDuration.Short, 14);
                toast.Show();
            }
            catch (Exception e)
            {
                if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Error al copiar número de tarjeta-"), true);
                else
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Error al copiar número de tarjeta"), true);
            }
        }

        public async Task CloseFloatingPopup()
        {
            IsFloatingOpen = false;
        }
        /// <summary>
        /// Checks the receive flag, waits a second and opens RecibirPage. The account goes under
        /// the key "CuentaAhorro", not "account" as in the send flows, so the receiving page must
        /// read that key.
        /// </summary>
        private async Task Recibir()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                if (await validateEnabledReceive())
                {
                    try
                    {
                        await Task.Delay(1000);
                        Dictionary<string, object> queryAttributes = new()
                        {
                            { "CuentaAhorro", CuentaAhorro }
                        };
                        await Shell.Current.GoToAsync("RecibirPage", false, queryAttributes);
                        IsFloatingOpen = false;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + msg), true);
                }
            });
        }
        /// <summary>
        /// Asks the service whether the user already has a security code. On an error response the
        /// overlay closes, the new-code popup opens and true is returned; callers open their NIP
        /// popup only when this returns false.
        /// </summary>
        private async Task<bool> VerifyExistNipAsync()
        {
            CodeSecurity = await _codigoSeguridad.PostExistNipAsync();

            if (CodeSecurity.error == true)
            {
                IsFloatingOpen = false;
                IsCodePopupOpen = true;
                return CodeSecurity.error;
            }
            return CodeSecurity.error;
        }
        /// <summary>
        /// Shows the overlay for SplashTime before the IsBusy check, then validates identity. With
        /// biometrics on, a succeeded prompt that authenticates only writes a console line and one
        /// that does not shows a retry message; any other prompt status, and the non-biometric
        /// path, fall back to the NIP check that opens IsNipPopupOpen. Exceptions are only logged
        /// to the console.
        /// </summary>
        public async Task ValidadIdentidadAsync()
        {
            await OpenFloatPopup();
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                try
                {
                    if (SettingsService.AutenticacionBiometrica)
                    {
                        var request = new AuthenticationRequestConfiguration("Bloquear tarjeta", "Necesitamos validar tu identidad");

                        var result = await _fingerprint.AuthenticateAsync(request);

                        if (result.Status == FingerprintAuthenticationResultStatus.Succeeded)
                        {


                            if (result.Authenticated == true)
                            {
                                Console.WriteLine("Llamar el servicio");
                            }
                            else
                            {
                                await popupNavigation.PushAsync(
                                  new PopUpPage("No pudimos validar tu identidad", "Intenta de nuevo"),
                                  true);
                            }
                        }
                        else
                        {
                            if (await VerifyExistNipAsync() == false)
                            {
                                await CloseFloatingPopup();
                                IsNipPopupOpen = true;
                            }
                        }
                    }
                    else
                    {
                        if (await VerifyExistNipAsync() == false)
                        {
                            await CloseFloatingPopup();
                            IsNipPopupOpen = true;
                        }
                    }
                }
                catch (Exception)
                {
                    Console.WriteLine("Error al autenticar");
                }
            });
        }
        /// <summary>
        /// Waits SplashTime without showing the overlay.
        /// </summary>
        public async Task OpenFloatPopupBloqueo()
        {
            await Task.Delay(SettingsService.SplashTime);
        }
        /// <summary>
        /// Entry of the card flow: after the wait it checks that a security code exists, sets the
        /// popup caption from the card status (1 gives "Bloquear tarjeta", anything else
        /// "Desbloquear tarjeta") and opens IsNipPopupOpen2.
        /// </summary>
        public async Task ValidadIdentidadAsyncBloqueo()
        {
            await OpenFloatPopupBloqueo();
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {
                try
                {


                    if (await VerifyExistNipAsync() == false)
                    {
                        await CloseFloatingPopup();
                        BloqueoTarjetaText = CuentaAhorro.EstatusTarjeta == 1 ? "Bloquear tarjeta" : "Desbloquear tarjeta";
                        IsNipPopupOpen2 = true;
                    }

                }
                catch (Exception)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"));
                }
            });
        }
        /// <summary>
        /// Verifies the typed NIP, then asks the card service to switch the card status and, on
        /// success, updates the labels and image of the current account and of its entry in
        /// CuentasAhorro. Card status 1 requests "2"; any other status requests "1".
        /// </summary>
        private async Task BloquearTarjetaAsync()
        {
            if (IsBusy)
                return;
            await IsBusyFor(async () =>
            {

                try
                {

                    CodeSecurity = await _codigoSeguridad.PostVerifyNipAsync(Nip);

                    if (CodeSecurity.error == false)
                    {

                        IsNipPopupOpen2 = false;
                        var estatusTarjeta = CuentaAhorro.EstatusTarjeta == 1 ? "2" : "1";
                        var response = await _tarjetaService.PostBloqueoDesbloqueoTarjetaServicio(new BloqueoDesbloqueoTarjetaRequest
                        {
                            NumeroTarjeta = CuentaAhorro.NoCuenta,
                            Estatus = estatusTarjeta,
                            Nip = Nip,
                            SoftToken = Nip,
                            ValidaToken = "0",
                        });
                        // The NIP is cleared once the request has returned, whatever the response.
                        Nip = string.Empty;
                        if (response.Error == false)
                        {
                            await popupNavigation.PushAsync(new PopUpPage("Información", response.Message), true);
                            Console.WriteLine("Consumo Exitoso!");
                            CuentaAhorro.EstatusTarjetaBloqueo = CuentaAhorro.EstatusTarjeta == 1 ? "Desbloquear" : "Bloquear";
                            // When CuentaAhorro is the instance stored in CuentasAhorro, as the
                            // list setter and PositionChangedCommand arrange, these writes reach
                            // that one object and the status flip on the third of them is seen by
                            // the lines below. Example: status 1 gives label Desbloquear, status 2
                            // and final image lock_padlock.
                            CuentasAhorro[ObtenerIndiceCuentaAhorroPorId(CuentaAhorro.IdCuentaAhorro, CuentasAhorro)].EstatusTarjetaBloqueo = CuentaAhorro.EstatusTarjeta == 1 ? "Desbloquear" : "Bloquear";
                            CuentasAhorro[ObtenerIndiceCuentaAhorroPorId(CuentaAhorro.IdCuentaAhorro, CuentasAhorro)].BloquoImageTarjeta = CuentaAhorro.EstatusTarjeta == 1 ? "unlock_padlock" : "lock_padlock";
                            CuentasAhorro[ObtenerIndiceCuentaAhorroPorId(CuentaAhorro.IdCuentaAhorro, CuentasAhorro)].EstatusTarjeta = CuentaAhorro.EstatusTarjeta == 1 ? 2 : 1;


                            // The lock label is shown only for accounts whose TipoAhorro is "3".
                            CuentaAhorro.MostrarTarjetaBloqueoLabel = CuentaAhorro.TipoAhorro == "3";
                            CuentaAhorro.BloquoImageTarjeta = CuentaAhorro.EstatusTarjeta == 1 ? "unlock_padlock" : "lock_padlock";
                        }
                        else
                        {
                            await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrio un problema al bloquear/desbloquear la tarjeta"), true);
                        }
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Algo paso...-" + CodeSecurity.message + "-"), true);
                    }
                }
                catch (Exception e)
                {
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    else
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                }
            });
        }
    }
}
