/*
 * Loads the customer's start data, prepares each savings account's card lock display and the
 * benefit shortcuts, and drives a set of popups through bound boolean flags. Most commands share
 * one pattern: they return at once when IsBusy is set, then run inside IsBusyFor, so a second tap
 * while work runs is dropped. Opening an account and accepting a transfer try biometrics when
 * enabled. Otherwise, and always for card locking, VerifyExistNipAsync checks that a NIP exists
 * before a NIP popup opens, and that popup's command verifies the NIP with the server before
 * acting. When no NIP exists, the new NIP form opens instead. That form sends a NIP by email or
 * SMS, and a validation code then confirms it. CurrentCardPosition, set by PositionChangedCommand,
 * picks the entry of Inicio.CuentasAhorro that card actions change, and SettingInitialToggle marks
 * switch writes made by code.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Storage;
using Mopups.Interfaces;
using Mopups.Services;
using Plugin.Fingerprint.Abstractions;
using Obverio.App.Banca.Models.Services.Inicio;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Helpers;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.PopUps;
using Obverio.App.Banca.Models.Entities.Inicio;
using Obverio.App.Banca.Models.Helpers;
using Microsoft.Maui.Controls;
using Obverio.App.Banca.Models.Services.Tarjeta;
using Obverio.App.Banca.Models.Entities.Tarjeta;
using ZXing.Net.Maui;
using Obverio.App.Banca.Models.Services.Spei;
using Obverio.App.Banca.Views.Services.Network;
using Obverio.App.Banca.Views.ViewModels.Base;

namespace Obverio.App.Banca.Views.ViewModels
{
    /// <summary>
    /// NewLogin is filled from the "newLogin" navigation query value; setting it to true clears
    /// IsLoaded, so the screen reads as not loaded until LoadInicioAsync finishes and sets IsLoaded
    /// back to true.
    /// </summary>
    [QueryProperty(nameof(NewLogin), "newLogin")]
    public class InicioViewModel : ViewModelBase
    {
        /// <summary>
        /// Title for the card lock NIP popup, set by ValidadIdentidadAsyncBloqueo from the current
        /// card's status: status 1 gives "Bloquear tarjeta", any other status gives "Desbloquear
        /// tarjeta".
        /// </summary>
        public string BloqueoTarjetaText
        {
            get { return bloqueoTarjetaText; }
            set
            {
                bloqueoTarjetaText = value;
                OnPropertyChanged(nameof(BloqueoTarjetaText));
            }
        }
        private readonly ISpeiService _speiService;
        public List<Descuento> Descuentos
        {
            get { return _descuentos; }
            set
            {
                _descuentos = value;
                OnPropertyChanged(nameof(Descuentos));
            }
        }

        public List<Descuento> Tarjetas
        {
            get { return _tarjetas; }
            set
            {
                _tarjetas = value;
                OnPropertyChanged(nameof(Tarjetas));
            }
        }
        /// <summary>
        /// Sent as the "account" parameter when navigating to CuentaPage, next to the whole account
        /// list; this class only reads it.
        /// </summary>
        public CuentaAhorro CuentaAhorroSelect
        {
            get { return cuentaAhorroSelect; }
            set
            {
                cuentaAhorroSelect = value;
                OnPropertyChanged(nameof(CuentaAhorroSelect));
            }
        }
        private readonly INetworkService _networkService;
        private List<Descuento> _descuentos;
        private List<Descuento> _tarjetas;
        private CuentaAhorro cuentaAhorroSelect;
        private string bloqueoTarjetaText;
        /// <summary>
        /// True while the NIP popup for opening an account is shown; ValidadIdentidadAsync raises
        /// it when biometrics are off or fall back, and AbrirCuentaAsync lowers it after the NIP is
        /// accepted.
        /// </summary>
        public bool IsNipPopupOpen
        {
            get { return _isNipPopupOpen; }
            set
            {
                _isNipPopupOpen = value;
                OnPropertyChanged(nameof(IsNipPopupOpen));
            }
        }
        /// <summary>
        /// True while the NIP popup for blocking or unblocking the current card is shown;
        /// ValidadIdentidadAsyncBloqueo raises it and BloquearTarjetaAsync lowers it once the NIP
        /// is accepted.
        /// </summary>
        public bool IsNipPopupOpen2
        {
            get { return _isNipPopupOpen2; }
            set
            {
                _isNipPopupOpen2 = value;
                OnPropertyChanged(nameof(IsNipPopupOpen2));
            }
        }
        /// <summary>
        /// True while the prompt about a pending transfer is shown;
        /// ExecAutenticacionTransaccionAsync raises it when a stored authentication code is
        /// waiting, and accepting or closing the prompt lowers it.
        /// </summary>
        public bool IsNipPopupOpenTransfer
        {
            get { return _isNipPopupOpenTrnasfer; }
            set
            {
                _isNipPopupOpenTrnasfer = value;
                OnPropertyChanged(nameof(IsNipPopupOpenTransfer));
            }
        }
        /// <summary>
        /// True while the NIP popup that authorizes a pending transfer is shown;
        /// AceptarTransferenciaAsync raises it when biometrics are off or do not succeed, and
        /// ValidateTrasnferWithNip lowers it once the NIP is accepted.
        /// </summary>
        public bool IsNipValidatePopupOpenTransfer
        {
            get { return _isNipValidatePopupOpenTransfer; }
            set
            {
                _isNipValidatePopupOpenTransfer = value;
                OnPropertyChanged(nameof(IsNipValidatePopupOpenTransfer));
            }
        }
        /// <summary>
        /// Transfer code kept between AceptarTransferenciaAsync and ValidateTrasnferWithNip, so the
        /// NIP path can send the same code after its popup; ValidateTrasnferWithNip empties it
        /// before the request goes out.
        /// </summary>
        public string NotificationCode
        {
            get { return _notificationCode; }
            set
            {
                _notificationCode = value;
                OnPropertyChanged(nameof(NotificationCode));
            }
        }
        /// <summary>
        /// True while the new NIP form is shown; VerifyExistNipAsync raises it when the server
        /// reports no NIP, and NuevoCodigoPopUpAsync raises it on request.
        /// </summary>
        public bool IsCodePopupOpen
        {
            get { return _isCodePopupOpen; }
            set
            {
                _isCodePopupOpen = value;
                OnPropertyChanged(nameof(IsCodePopupOpen));
            }
        }
        public bool IsSoportePopupOpen
        {
            get { return _isSoportePopupOpen; }
            set
            {
                _isSoportePopupOpen = value;
                OnPropertyChanged(nameof(IsSoportePopupOpen));
            }
        }
        /// <summary>
        /// Email choice for sending the new NIP; SendCodigoPopUpAsync checks it before
        /// RadioButtonSms, so email wins when both are true.
        /// </summary>
        public bool RadioButtonEmail
        {
            get { return _radioButtonEmail; }
            set
            {
                _radioButtonEmail = value;
                OnPropertyChanged(nameof(RadioButtonEmail));
            }
        }
        public bool RadioButtonSms
        {
            get { return _radioButtonSms; }
            set
            {
                _radioButtonSms = value;
                OnPropertyChanged(nameof(RadioButtonSms));
            }
        }
        /// <summary>
        /// True while LoadInicioAsync waits for the start data; it stays raised if that call
        /// throws.
        /// </summary>
        public bool LoadingCard
        {
            get => _loadingCard;
            set => SetProperty(ref _loadingCard, value);
        }

        /// <summary>
        /// Floating overlay flag; OpenFloatPopup raises it and leaves it up, so callers end it with
        /// CloseFloatingPopup, and VerifyExistNipAsync also drops it before opening the new NIP
        /// form.
        /// </summary>
        public bool IsFloatingOpen
        {
            get
            {
                return _isFloatingOpen;
            }

            set
            {
                _isFloatingOpen = value;
                OnPropertyChanged(nameof(IsFloatingOpen));
            }
        }
        /// <summary>
        /// Leaving overlay flag, which OpenFloatingSaliendo keeps up for SplashTime before a
        /// navigation.
        /// </summary>
        public bool IsFloatingSaliendoOpen
        {
            get
            {
                return _isFloatingSaliendoOpen;
            }

            set
            {
                _isFloatingSaliendoOpen = value;
                OnPropertyChanged(nameof(IsFloatingSaliendoOpen));
            }
        }
        public bool NewLogin
        {
            get => _newLogin;
            set
            {
                SetProperty(ref _newLogin, value);
                if (value)
                {
                    IsLoaded = false;
                }
            }
        }
        /// <summary>
        /// Set from Inicio.Membresia.Prestamos after loading; the same value is also sent to
        /// Shell.Current as a "SetPrestamosIsVisible" message.
        /// </summary>
        public bool ShowPrestamosButton
        {
            get
            {
                return _showPrestamosButton;
            }

            set
            {
                SetProperty(ref _showPrestamosButton, value);
            }
        }
        private readonly IPopupNavigation popupNavigation;
        /// <summary>
        /// A new Command is built on every read; it only stores the reported position, which later
        /// picks the entry of Inicio.CuentasAhorro that the card actions and CloseNipPopupAsync
        /// change.
        /// </summary>
        public ICommand PositionChangedCommand
        {
            get
            {
                return new Command<int>((position) =>
                {
                    CurrentCardPosition = position;
                });
            }
        }
        readonly IInicioService _inicioService;
        readonly IFingerprint _fingerprint;
        readonly ICodigoSeguridadService _codigoSeguridad;

        private InicioResponse _inicio;
        private readonly ITarjetaService _tarjetaService;

        /// <summary>
        /// Left false by NewLogin = true and set true only at the end of a successful
        /// LoadInicioAsync.
        /// </summary>
        public bool IsLoaded { get; set; }
        /// <summary>
        /// Held true while code writes SwitchTarjetaBloqueo: for the whole load, and around the
        /// switch writes in CloseNipPopupAsync and BloquearTarjetaAsync.
        /// </summary>
        public bool SettingInitialToggle { get; set; }
        /// <summary>
        /// Removes only the topmost popup from the popup stack; any popups under it stay open.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync(true);
        }

        public List<Beneficio> Opciones { get => _opciones; set { _opciones = value; OnPropertyChanged(nameof(Opciones)); } }
        /// <summary>
        /// Choosing a benefit starts OpenBeneficioAsync without awaiting it and clears the
        /// selection at once, so the bound list does not stay on that item; the inner set to null
        /// skips the open call.
        /// </summary>
        public Beneficio BeneficioSeleccionado
        {
            get => _beneficioSeleccionado;
            set
            {
                SetProperty(ref _beneficioSeleccionado, value);
                if (value != null)
                {
                    BeneficioSeleccionado = null;
                    OpenBeneficioAsync(value);
                }
            }
        }
        /// <summary>
        /// Raises a change only when the name differs; LoadInicioAsync blanks it before loading and
        /// then sets it to Inicio.NombreCliente.
        /// </summary>
        public string NameUser
        {
            get
            {
                return _nameUser;
            }

            set
            {
                if (_nameUser != value)
                {
                    _nameUser = value;
                    OnPropertyChanged(nameof(NameUser));
                }
            }
        }
        private bool _hasCuentasAhorro;
        public bool HasCuentasAhorro
        {
            get => _hasCuentasAhorro;
            set => SetProperty(ref _hasCuentasAhorro, value);
        }
        public InicioResponse Inicio { get => _inicio; set => SetProperty(ref _inicio, value); }
        public CodigoSeguridadResponse CodeSecurity { get => _codeSecurity; set => SetProperty(ref _codeSecurity, value); }

        public string Nip
        {
            get => _nip;
            set => SetProperty(ref _nip, value);
        }
        /// <summary>
        /// The popup runs only on a change from false to true; setting true again while already
        /// true shows nothing. The constructor sets this from the stored preference, so a true
        /// preference pushes the popup while the view model is built.
        /// </summary>
        public bool MostrarPopUpNotificacionesOffline
        {
            get
            {
                return _mostrarPopUpNotificacionesOffline;
            }
            set
            {
                if (_mostrarPopUpNotificacionesOffline != value)
                {
                    _mostrarPopUpNotificacionesOffline = value;
                    OnPropertyChanged(nameof(MostrarPopUpNotificacionesOffline));
                    if (_mostrarPopUpNotificacionesOffline)
                    {
                        MostrarPopupNotificacionsOffline();
                    }
                }
            }
        }
        public bool IsCodeValPopupOpen
        {
            get { return _isCodeValPopupOpen; }
            set
            {
                _isCodeValPopupOpen = value;
                OnPropertyChanged(nameof(IsCodeValPopupOpen));
            }
        }
        /// <summary>
        /// Validation code the user types after a new NIP was sent; SendCodeValPopUpAsync sends it
        /// and empties it on success.
        /// </summary>
        public string CodeVal
        {
            get { return _codeVal; }
            set
            {
                _codeVal = value;
                OnPropertyChanged(nameof(CodeVal));
            }
        }
        /// <summary>
        /// async void, so the MostrarPopUpNotificacionesOffline setter starts it and does not wait
        /// for the popup push.
        /// </summary>
        private async void MostrarPopupNotificacionsOffline()
        {
            var getDeviceInfo = new GetDeviceInfo();
            var Mensaje = $"Las notificaciones push por el momento no están disponibles en este dispositivo: {getDeviceInfo.GetDeviceId()}";
            await popupNavigation.PushAsync(new PopUpPage("Información", "Las notificaciones push por el momento no están disponibles en este dispositivo"));
        }
        #region Commands
        public ICommand RefreshCommand { get; }
        public ICommand NotificacionesCommand { get; }
        public ICommand ValidarIdentidadCommand { get; }
        public ICommand AbrirCuentaCommand { get; }
        public ICommand ValidateTrasnferNip { get; }
        public ICommand AceptarTransferenciaCommand { get; }
        public ICommand BloquearTarjetaCommand { get; }
        public ICommand VerCategoriasCommand { get; }
        public ICommand NuevoCodigoPopUpCommand { get; }
        public ICommand CloseCodigoPopUpCommand { get; }
        public ICommand SendCodigoPopUpCommand { get; }
        public ICommand PrestamoCommand { get; }        
        public ICommand SendCodeValPopUpCommand { get; }
        public ICommand CloseCodeValPopUpCommand { get; }
        public ICommand CloseNipPopupCommand { get; }
        public ICommand CloseTransferPopupCommand { get; }
        public ICommand WhatsappCommand { get; }
        public ICommand TelefonoCommand { get; }
        public ICommand SoporteCommand { get; }
        #endregion

        /// <summary>
        /// Only wiring happens here; the start data loads only when RefreshCommand runs
        /// LoadInicioAsync.
        /// </summary>
        public InicioViewModel(
            IPopupNavigation popupNavigation,
            IInicioService inicioService,
            IDialogService dialogService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IFingerprint fingerprint,
            ICodigoSeguridadService codigoSeguridadService,
            ITarjetaService tarjeta,
            ScanQrViewModel qrViewModel,
            ISpeiService speiService,
            INetworkService networkService) : base(dialogService, navigationService, settingsService)
        {
            ShowPrestamosButton = false;
            IsNipPopupOpenTransfer = false;
            IsNipValidatePopupOpenTransfer = false;
            this.popupNavigation = popupNavigation;
            _inicioService = inicioService;
            _fingerprint = fingerprint;
            _codigoSeguridad = codigoSeguridadService;
            _tarjetaService = tarjeta;
            _networkService = networkService;
            RefreshCommand = new AsyncRelayCommand(LoadInicioAsync);
            NotificacionesCommand = new AsyncRelayCommand(OpenNotificacionesAsync);
            ValidarIdentidadCommand = new AsyncRelayCommand(ValidadIdentidadAsync);
            AbrirCuentaCommand = new AsyncRelayCommand(AbrirCuentaAsync);
            ValidateTrasnferNip = new AsyncRelayCommand(ValidateTrasnferWithNip);
            AceptarTransferenciaCommand = new AsyncRelayCommand(AceptarTransferenciaAsync);
            BloquearTarjetaCommand = new AsyncRelayCommand(BloquearTarjetaAsync);
            VerCategoriasCommand = new AsyncRelayCommand(VerCategoriasAsync);
            NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);
            CloseCodigoPopUpCommand = new AsyncRelayCommand(CloseCodigoPopUpAsync);
            SendCodigoPopUpCommand = new AsyncRelayCommand(SendCodigoPopUpAsync);
            PrestamoCommand = new AsyncRelayCommand(PrestamoAsync);
            SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
            CloseCodeValPopUpCommand = new AsyncRelayCommand(CloseCodeValPopUpAsync);
            CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);
            CloseTransferPopupCommand = new AsyncRelayCommand(CloseTransferPopupAsync);
            WhatsappCommand = new AsyncRelayCommand(OpenWhatsappAsync);
            TelefonoCommand = new AsyncRelayCommand(OpenTelefonoAsync);
            SoporteCommand = new AsyncRelayCommand(OpenSoporteAsync);

            // A missing preference counts as false, so no popup is shown in that case.
            MostrarPopUpNotificacionesOffline = Preferences.Get("ErrorRegisteringNotifications", false);
            _qrViewModel = qrViewModel;
            _speiService = speiService;
        }

        /// <summary>
        /// Only opens the support popup; OpenWhatsappAsync and OpenTelefonoAsync each close it
        /// again.
        /// </summary>
        private async Task OpenSoporteAsync()
        {
            IsSoportePopupOpen = true;
        }

        /// <summary>
        /// Closes the support popup and, when a WhatsApp number is configured, opens a chat link
        /// with a fixed greeting; the text goes through Uri.EscapeDataString so its spaces and
        /// comma are encoded in the query. With no number only the popup closes.
        /// </summary>
        private async Task OpenWhatsappAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                IsSoportePopupOpen = false;

                if (!string.IsNullOrEmpty(SettingsService.TelefonoWhatsapp))
                {
                    string mensaje = "Hola, necesito ayuda";
                    await Launcher.OpenAsync(new Uri($"https://api.whatsapp.com/send?phone={SettingsService.TelefonoWhatsapp}&text={Uri.EscapeDataString(mensaje)}"));
                }
            });
        }

        /// <summary>
        /// Same pattern as the chat command, but hands the configured support number to the
        /// platform phone dialer; an empty number only closes the popup.
        /// </summary>
        private async Task OpenTelefonoAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                IsSoportePopupOpen = false;

                if (!string.IsNullOrEmpty(SettingsService.TelefonoSoporte))
                {
                    PhoneDialer.Open(SettingsService.TelefonoSoporte ?? "");
                }
            });
        }

        /// <summary>
        /// The 500 ms wait runs inside IsBusyFor, so the busy flag stays raised and other guarded
        /// commands are ignored until the prompt closes.
        /// </summary>
        private async Task CloseTransferPopupAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                await Task.Delay(500);
                IsNipPopupOpenTransfer = false;
            });
        }

        /// <summary>
        /// Same delayed close, applied to the transfer NIP popup.
        /// </summary>
        private async Task CloseValidateNipTransferPopupAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                await Task.Delay(500);
                IsNipValidatePopupOpenTransfer = false;
            });
        }

        /// <summary>
        /// Closes all three NIP popups and clears the typed NIP; since the body runs under
        /// IsBusyFor, the 500 ms wait also blocks other guarded commands.
        /// </summary>
        private async Task CloseNipPopupAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                await Task.Delay(500);
                IsNipPopupOpen = false;
                IsNipPopupOpen2 = false;
                IsNipValidatePopupOpenTransfer = false;
                Nip = "";
                
                // The current card's SwitchTarjetaBloqueo is inverted with SettingInitialToggle
                // raised, so the write is marked as coming from code; a switch that reads on
                // becomes off. It indexes Inicio.CuentasAhorro by CurrentCardPosition, so it
                // expects loaded accounts.
                SettingInitialToggle = true;
                Inicio.CuentasAhorro[CurrentCardPosition].SwitchTarjetaBloqueo = !Inicio.CuentasAhorro[CurrentCardPosition].SwitchTarjetaBloqueo;
                Inicio.CuentasAhorro[CurrentCardPosition].SwitchTarjetaBloqueo = Inicio.CuentasAhorro[CurrentCardPosition].SwitchTarjetaBloqueo;
                SettingInitialToggle = false;
            });
        }

        /// <summary>
        /// Closes the validation code popup without clearing CodeVal, so the typed code is still
        /// held if the popup opens again.
        /// </summary>
        private async Task CloseCodeValPopUpAsync()
        {
            IsCodeValPopupOpen = false;
        }

        /// <summary>
        /// Second step of NIP restoration: sends the user id and the typed validation code to the
        /// server. An empty code only shows a prompt. On success the code is cleared and the popup
        /// closes; on failure the server message is shown between dashes, and the popup and code
        /// stay as they are for a retry.
        /// </summary>
        private async Task SendCodeValPopUpAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                if (String.IsNullOrEmpty(CodeVal))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"));
                    return;
                }

                CodeSecurity = await _codigoSeguridad.PostRestorationCode(SettingsService.IdUser, CodeVal);

                if (!this.CodeSecurity.error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación con éxito"));
                    CodeVal = "";
                    IsCodeValPopupOpen = false;
                    return;
                }

                await popupNavigation.PushAsync(new PopUpPage("Información", "-" + this.CodeSecurity.message + "-"));
                return;
            });
        }

        /// <summary>
        /// Shows the leaving overlay for SplashTime, then pushes PrestamosPage; unlike most
        /// commands this one has no IsBusy guard.
        /// </summary>
        private async Task PrestamoAsync()
        {
            await OpenFloatingSaliendo();
            await Shell.Current.GoToAsync("PrestamosPage");
        }

        /// <summary>
        /// First step of NIP restoration: sends the new NIP by email or SMS, with email taking
        /// priority when both choices are set. Success clears the form, closes this popup and opens
        /// the validation code popup. A server error returns early, keeping the NIP and the chosen
        /// method for another try.
        /// </summary>
        private async Task SendCodigoPopUpAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {

                if (String.IsNullOrEmpty(Nip))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el nuevo código de seguridad"));
                    return;
                }

                if (RadioButtonEmail)
                {
                    CodeSecurity = await _codigoSeguridad.PostRestorationEmailNipAsync(Nip);

                    if (!this.CodeSecurity.error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"));

                        Nip = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + this.CodeSecurity.message + "-"));
                        return;
                    }
                    
                }
                else if (RadioButtonSms)
                {
                    CodeSecurity = await _codigoSeguridad.PostRestorationSmsNipAsync(Nip);

                    if (!this.CodeSecurity.error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"));

                        Nip = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        Console.WriteLine("The code could not be sent in SMS");
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + this.CodeSecurity.message + "-"));
                        return;
                    }
                    
                }
                else
                {
                    // With no method chosen the prompt is shown, but control then falls through to
                    // the resets below, so the NIP is cleared and this popup closes.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione un método de confirmación"));
                }

                // Reached after a success or after the no-method prompt; both error branches
                // return before it.
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = false;
            });

        }

        /// <summary>
        /// Discards the new NIP form: clears the NIP and both choices and closes the code popup
        /// along with the account NIP popup.
        /// </summary>
        private async Task CloseCodigoPopUpAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                IsNipPopupOpen = false;
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = false;
            });
        }

        /// <summary>
        /// Switches from any NIP entry popup to the new NIP form, with an empty NIP and no send
        /// method chosen.
        /// </summary>
        private async Task NuevoCodigoPopUpAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                IsNipPopupOpen = false;
                IsNipPopupOpen2 = false;
                IsNipValidatePopupOpenTransfer = false;
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = true;
            });
        }

        /// <summary>
        /// Shows the leaving overlay first, then navigates to RedDescuentosPage without animation
        /// while the busy flag is raised.
        /// </summary>
        private async Task VerCategoriasAsync()
        {
            if (IsBusy) { return; }
            await OpenFloatingSaliendo();
            await IsBusyFor(async () =>
            {
                await Shell.Current.GoToAsync("RedDescuentosPage", false
                );
            });
        }

        /// <summary>
        /// Accepts a pending transfer. The code is read from GlobalSetting, then the pending code
        /// and message in SettingsService are emptied and the prompt closes, all before the busy
        /// check, so they are cleared even when the command returns early.
        /// </summary>
        private async Task AceptarTransferenciaAsync()
        {
            string codigo = GlobalSetting.AutenticacionCodigo;
            string mensaje = SettingsService.AutenticacionMensaje;

            SettingsService.AutenticacionCodigo = string.Empty;
            SettingsService.AutenticacionMensaje = string.Empty;

            IsNipPopupOpenTransfer = false;

            if (IsBusy) { return; }
            await IsBusyFor(async () =>
            {
                try
                {
                    // Kept for the NIP path: when biometrics are off or do not succeed,
                    // ValidateTrasnferWithNip sends this same code after the NIP popup.
                    NotificationCode = codigo;

                    // With biometrics enabled, a Succeeded status with an Authenticated result
                    // sends the transfer at once. Any other status falls back to the NIP path, and
                    // Succeeded without Authenticated ends with a denial popup.
                    if (SettingsService.AutenticacionBiometrica)
                    {
                        AuthenticationRequestConfiguration authRequest = new AuthenticationRequestConfiguration("Autorizar transferencia", "Aceptar la transacción por medio de tus datos biométricos.");
                        FingerprintAuthenticationResult fingerprintResult = await _fingerprint.AuthenticateAsync(authRequest);
                        if (fingerprintResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
                        {
                            if (fingerprintResult.Authenticated)
                            {
                                new GetDeviceInfo().GetDeviceId();
                                var latitud = SettingsService.Latitud;
                                var longitud = SettingsService.Longitud;
                                var deviceIP = _networkService.GetIpAddress();
                                // The user id string is parsed as a 64-bit number and cast to int;
                                // a non-numeric id throws and lands in the catch below, and in the
                                // default unchecked context an id beyond int range keeps only its
                                // low 32 bits.
                                int idUser = (int)Convert.ToInt64(SettingsService.IdUser);

                                var speiRequest = new SpeiPushRequest()
                                {
                                    Codigo = codigo,
                                    IdUser = idUser,
                                    Tipo = 1,
                                    Latitud = latitud,
                                    Longitud = longitud,
                                    DeviceIp = deviceIP
                                };

                                var response = await _speiService.SpeiPush(speiRequest);

                                // The error and success replies both show the server message
                                // between dashes; only a null reply gets the fixed failure text.
                                if (response != null)
                                {
                                    if (response.Error)
                                    {
                                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"));
                                        return;
                                    }
                                    else
                                    {
                                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"));
                                        return;
                                    }
                                }
                                else
                                {
                                    await popupNavigation.PushAsync(new PopUpPage("Información", "Hubo un problema al procesar la transferencia"));
                                    return;
                                }
                            }
                            else
                            {
                                await popupNavigation.PushAsync(new PopUpPage("No pudimos validar tu identidad", "Hubo un problema al autorizar la transferencia"));
                                return;
                            }

                        }
                        else
                        {
                            // VerifyExistNipAsync returns false when a NIP exists; the overlay
                            // then closes and the transfer NIP popup opens. When it returns true
                            // it has already opened the new NIP form instead.
                            if (!await VerifyExistNipAsync())
                            {
                                await CloseFloatingPopup();
                                IsNipValidatePopupOpenTransfer = true;
                            }
                        }

                    }
                    else
                    {
                        // Same NIP fallback, used when biometrics are turned off.
                        if (!await VerifyExistNipAsync())
                        {
                            await CloseFloatingPopup();
                            IsNipValidatePopupOpenTransfer = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed id parse or service call, ends in this one
                    // fixed message.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Hubo un problema al procesar la transferencia"));
                }
            });
        }

        /// <summary>
        /// Second half of the NIP path for a transfer: the typed NIP is verified first, and only an
        /// accepted NIP sends the code kept in NotificationCode. A rejected NIP shows the server
        /// message and leaves the popup, the NIP and the stored code in place for another try.
        /// </summary>
        private async Task ValidateTrasnferWithNip()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                try
                {
                    CodeSecurity = await _codigoSeguridad.PostVerifyNipAsync(Nip);

                    if (!this.CodeSecurity.error)
                    {
                        IsNipValidatePopupOpenTransfer = false;

                        // The NIP is cleared right after it is accepted, before the transfer goes
                        // out.
                        Nip = string.Empty;
                        new GetDeviceInfo().GetDeviceId();
                        var latitud = SettingsService.Latitud;
                        var longitud = SettingsService.Longitud;
                        var deviceIP = _networkService.GetIpAddress();
                        int idUser = (int)Convert.ToInt64(SettingsService.IdUser);

                        var speiRequest = new SpeiPushRequest()
                        {
                            Codigo = NotificationCode,
                            IdUser = idUser,
                            Tipo = 1,
                            Latitud = latitud,
                            Longitud = longitud,
                            DeviceIp = deviceIP
                        };

                        // Cleared after it is copied into the request and before the call, so a
                        // second submit finds no code even if the call throws.
                        NotificationCode = string.Empty;

                        var response = await _speiService.SpeiPush(speiRequest);

                        if (response != null)
                        {
                            if (response.Error)
                            {
                                await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"));
                                return;
                            }
                            else
                            {
                                await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"));
                                return;
                            }
                        }
                        else
                        {
                            await popupNavigation.PushAsync(new PopUpPage("Información", "Hubo un problema al procesar la transferencia"));
                            return;
                        }
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"));
                    return;
                }
            });
        }

        /// <summary>
        /// Handles the account NIP popup: verifies the typed NIP, then opens CuentaPage with the
        /// chosen account and the whole list. The popup closes and the NIP clears only after
        /// navigation returns; a rejected NIP shows the server message and keeps the popup open.
        /// </summary>
        private async Task AbrirCuentaAsync()
        {
            if (IsBusy) { return; }
            await IsBusyFor(async () =>
            {
                try
                {
                    CodeSecurity = await _codigoSeguridad.PostVerifyNipAsync(Nip);

                    if (!this.CodeSecurity.error)
                    {
                        // Pass the dictionary instead of the object
                        var navigationParams = new ShellNavigationQueryParameters
    {
        { "account", CuentaAhorroSelect },
        { "accounts", Inicio.CuentasAhorro }
    };

                        // Navigate with parameters
                        await Shell.Current.GoToAsync($"CuentaPage", false, navigationParams);

                        IsNipPopupOpen = false;
                        Nip = string.Empty;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                    }
                }
                catch (Exception ex)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"));
                    return;
                }
            });
        }

        /// <summary>
        /// Handles the card lock NIP popup. After the NIP is accepted the popup closes, and the
        /// requested status is the opposite of the current one: EstatusTarjeta 1 gives "2", and any
        /// other value gives "1".
        /// </summary>
        private async Task BloquearTarjetaAsync()
        {
            if (IsBusy) { return; }
            await IsBusyFor(async () =>
            {
                try
                {
                    CodeSecurity = await _codigoSeguridad.PostVerifyNipAsync(Nip);

                    if (!this.CodeSecurity.error)
                    {
                        IsNipPopupOpen2 = false;

                        var estatus = Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjeta == 1 ? "2" : "1";

                        // The verified NIP goes out both as Nip and as SoftToken, with ValidaToken
                        // "0"; the card number field takes the account's NoCuenta.
                        var bloqueotarjetaRequest = new BloqueoDesbloqueoTarjetaRequest()
                        {
                            NumeroTarjeta = Inicio.CuentasAhorro[CurrentCardPosition].NoCuenta,
                            Estatus = estatus,
                            Nip = Nip,
                            SoftToken = Nip,
                            ValidaToken = "0"
                        };

                        BloqueoDesbloqueoTarjetaResponse responseBloqueoTarjeta = await _tarjetaService.PostBloqueoDesbloqueoTarjetaServicio(bloqueotarjetaRequest);
                        // Cleared only after the request object has taken the NIP.
                        Nip = string.Empty;
                        Console.WriteLine("JDSAHJDSA" + responseBloqueoTarjeta.Message);

                        // A null reply throws when its Message is read just above and ends in the
                        // catch.
                        if (!responseBloqueoTarjeta.Error)
                        {
                            await popupNavigation.PushAsync(new PopUpPage("Información", "-" + responseBloqueoTarjeta.Message + "-"));
                            Console.WriteLine("Consumo Exitoso!");
                            // The four derived fields below read the old EstatusTarjeta, so the
                            // status flip must stay after them. For example, an old status of 1
                            // gives "Desbloquear", unlock_padlock and the switch on, as loading
                            // shows status 2, and then the status becomes 2. The switch is set
                            // under SettingInitialToggle so its change asks for no PIN again.
                            Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjetaBloqueo = Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjeta == 1 ? "Desbloquear" : "Bloquear";
                            Inicio.CuentasAhorro[CurrentCardPosition].BloquoImageTarjeta = Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjeta == 1 ? "unlock_padlock" : "lock_padlock";
                            SettingInitialToggle = true;
                            Inicio.CuentasAhorro[CurrentCardPosition].SwitchTarjetaBloqueo = Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjeta == 1;
                            SettingInitialToggle = false;
                            Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjeta = Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjeta == 1 ? 2 : 1;
                            // Unlike the load step, which shows the label for every number that
                            // passes the Luhn check, this sets it from TipoAhorro: "3" shows it
                            // and any other value hides it.
                            Inicio.CuentasAhorro[CurrentCardPosition].MostrarTarjetaBloqueoLabel = Inicio.CuentasAhorro[CurrentCardPosition].TipoAhorro == "3";
                            return;
                        }

                        // Reached when the service reports an error; the server message is not
                        // shown in this case.
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrio un problema al bloquear/desbloquear la tarjeta"));
                        return;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Algo paso...-" + CodeSecurity.message + "-"));
                    }
                }
                catch (Exception ex)
                {
                    // IndexOf returns the match position, so the dash-wrapped text is used only
                    // when the gateway name appears after the start of the message; a match at
                    // position 0, or no match, gives the plain text.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"));
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"));
                    }
                }
            });
        }

        /// <summary>
        /// Gate before opening an account. The floating overlay shows for SplashTime even before
        /// the busy check. With biometrics enabled, a succeeded and authenticated check opens
        /// CuentaPage directly. A non-succeeded status, or biometrics turned off, falls back to
        /// VerifyExistNipAsync and the account NIP popup, which AbrirCuentaAsync then handles.
        /// </summary>
        public async Task ValidadIdentidadAsync()
        {
            await OpenFloatPopup();
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                try
                {
                    if (SettingsService.AutenticacionBiometrica)
                    {
                        AuthenticationRequestConfiguration authRequest = new AuthenticationRequestConfiguration("Estás siendo redirigido a tu cuenta CalreNia", "Necesitamos validar tu identidad");
                        FingerprintAuthenticationResult fingerprintResult = await _fingerprint.AuthenticateAsync(authRequest);
                        if (fingerprintResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
                        {
                            if (fingerprintResult.Authenticated)
                            {
                                // Pass the dictionary instead of the object
                                var navigationParams = new ShellNavigationQueryParameters
                                {
                                    { "account", CuentaAhorroSelect },
                                    { "accounts", Inicio.CuentasAhorro }
                                };

                                // Navigate with parameters
                                await Shell.Current.GoToAsync($"CuentaPage", false, navigationParams);
                                // The overlay and the account NIP popup close only after
                                // navigation has returned.
                                await CloseFloatingPopup();
                                IsNipPopupOpen = false;
                            }
                            else
                            {
                                // Succeeded but not authenticated: only a denial popup is shown.
                                await popupNavigation.PushAsync(new PopUpPage("No pudimos validar tu identidad", "Acceso Denegado"));
                            }

                        }
                        else
                        {
                            if (!await VerifyExistNipAsync())
                            {
                                await CloseFloatingPopup();
                                IsNipPopupOpen = true;
                            }
                        }
                    }
                    else
                    {
                        if (!await VerifyExistNipAsync())
                        {
                            await CloseFloatingPopup();
                            IsNipPopupOpen = true;
                        }
                    }
                }

                catch (Exception )
                {
                    // The overlay is closed before the message, so it does not stay up behind the
                    // error.
                    await CloseFloatingPopup();
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"));
                }
            });

        }

        /// <summary>
        /// Gate before blocking or unblocking the current card. It waits SplashTime without raising
        /// an overlay and uses no biometrics. When a NIP exists, it sets the popup title from the
        /// current status and opens the card NIP popup, which BloquearTarjetaAsync handles;
        /// otherwise VerifyExistNipAsync has already opened the new NIP form.
        /// </summary>
        public async Task ValidadIdentidadAsyncBloqueo()
        {
            await OpenFloatPopupBloqueo();
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                try
                {
                    if (!await VerifyExistNipAsync())
                    {
                        await CloseFloatingPopup();
                        BloqueoTarjetaText = Inicio.CuentasAhorro[CurrentCardPosition].EstatusTarjeta == 1 ? "Bloquear tarjeta" : "Desbloquear tarjeta";
                        IsNipPopupOpen2 = true;
                    }
                }
                catch (Exception )
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"));
                }
            });
        }

        /// <summary>
        /// Loads the start data, refreshes the stored customer settings and prepares every
        /// account's card lock display; it is bound to RefreshCommand and guarded by IsBusy.
        /// </summary>
        private async Task LoadInicioAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                try
                {
                    // It has no await inside, so it runs to completion before the next line even
                    // though it is not awaited; a pending transfer code opens its prompt first.
                    ExecAutenticacionTransaccionAsync();
                    this.LoadingCard = true;
                    // Raised for the whole load so the switch writes in the account loop are
                    // marked as made by code; it drops only at the end of a successful load.
                    this.SettingInitialToggle = true;
                    NameUser = "";
                    // Latitude and longitude are stored as strings and parsed with decimal.Parse
                    // under the current culture; an empty or non-numeric value throws and ends in
                    // the catch with the load error popup.
                    Inicio = await _inicioService.GetInicioAsync(decimal.Parse(SettingsService.Latitud), decimal.Parse(SettingsService.Longitud));

                    // When the server reports a different device, the user is told to sign in
                    // again. Once the popup closes with a result, the session ends: the token is
                    // emptied, the expiry moves to a day in the past, both login flags clear, the
                    // session timer stops and the shell resets to the Login route. A null popup
                    // result skips this and loading goes on.
                    if (!Inicio.isSameDevice)
                    {
                        var popup = new PopUpPage("Información", $"Por favor, vuelve a iniciar sesión ingresando tus datos para reforzar la seguridad de tu cuenta.");
                        await popupNavigation.PushAsync(popup);
                        var popupResult = await popup.PopupClosedTask;
                        if (popupResult != null)
                        {
                            SettingsService.Token = "";
                            SettingsService.FechaExpiracionToken = DateTime.Now.AddDays(-1);
                            SettingsService.Logeado = false;
                            GlobalSetting.Logeado = false;
                            SessionExpiredManager.StopSessionExpire();
                            await Shell.Current.GoToAsync("//Login");
                            return;
                        }


                    }

                    // HasCuentasAhorro is false only when the membership number is "0" and there
                    // are no accounts. For example, number "0" with two accounts gives true, and
                    // number "12" with no accounts also gives true.
                    if (Inicio.Membresia.Numero == "0" && !Inicio.CuentasAhorro.Any())
                    {
                        HasCuentasAhorro = false;
                    }
                    else
                    {
                        HasCuentasAhorro = true;
                    }
                    this.LoadingCard = false;
                    // Later calls in this class read these settings: IdUser feeds
                    // SendCodeValPopUpAsync and the transfer requests, and Membresia feeds
                    // FillOpciones.
                    SettingsService.Membresia = Inicio.Membresia;
                    SettingsService.IdUser = Inicio.IdCliente;
                    SettingsService.Nombre = Inicio.NombreCliente;
                    NameUser = Inicio.NombreCliente;
                    Descuentos = Inicio.Descuentos;
                    SettingsService.ApellidoPaterno = Inicio.ApellidoPaternoCliente;
                    SettingsService.ApellidoMaterno = Inicio.ApellidoMaternoCliente;
                    SettingsService.NombreCompleto = Inicio.NombreCompletoCliente;
                    SettingsService.IdEmpresa = Inicio.IdEmpresa;
                    SettingsService.Telefono = Inicio.TelefonoCliente;
                    ShowPrestamosButton = Inicio.Membresia.Prestamos;
                    MessagingCenter.Send(Shell.Current, "SetPrestamosIsVisible", ShowPrestamosButton);

                    if (Inicio.CuentasAhorro != null)
                    {
                        foreach (var account in Inicio.CuentasAhorro)
                        {
                            // Each account gets the full name saved just above, and NoCuentaOculto
                            // starts from the plain account number.
                            account.NombreCliente = SettingsService.NombreCompleto;
                            account.NoCuentaOculto = account.NoCuenta;
                            var currentDateTime = DateTime.Now;
                            var accountDate = account.FechaActualizacion;

                            // Check if the current date and time do not match the account's date
                            if (currentDateTime.Day != accountDate.Day ||
                                currentDateTime.Month != accountDate.Month ||
                                currentDateTime.Year != accountDate.Year)
                            {
                                // Only the calendar day is compared: a date from yesterday at
                                // 23:50 is replaced by now, while one from today at 08:00 is kept.
                                account.FechaActualizacion = DateTime.Now;
                            }

                            // Numbers that pass the Luhn check get the lock display fields. Status
                            // 1 shows "Bloquear", the closed padlock and the switch off; any other
                            // status shows "Desbloquear", the open padlock and the switch on.
                            // Numbers that fail hide the label and keep their image and switch
                            // values.
                            if (LuhnValidator.ValidateLuhn(account.NoCuenta))
                            {
                                // El número cumple con el algoritmo de Luhn
                                if (account.EstatusTarjeta == 1)
                                {
                                    account.EstatusTarjetaBloqueo = "Bloquear";
                                    account.BloquoImageTarjeta = "lock_padlock";
                                    account.MostrarTarjetaBloqueoLabel = true;
                                    account.SwitchTarjetaBloqueo = false;                                    
                                }
                                else
                                {
                                    account.EstatusTarjetaBloqueo = "Desbloquear";
                                    account.BloquoImageTarjeta = "unlock_padlock";
                                    account.MostrarTarjetaBloqueoLabel = true;
                                    account.SwitchTarjetaBloqueo = true;
                                }
                            }
                            else
                            {
                                // El número no cumple con el algoritmo de Luhn
                                account.EstatusTarjetaBloqueo = "";
                                account.MostrarTarjetaBloqueoLabel = false;
                            }
                        }
                    }
                    // Its result is ignored here; when no NIP exists it opens the new NIP form
                    // right after loading.
                    await VerifyExistNipAsync();
                    this.SettingInitialToggle = false;
                    IsLoaded = true;
                    // The from-login marker is cleared, and the benefit shortcuts are built last
                    // because FillOpciones reads the SettingsService.Membresia written above.
                    SettingsService.AccesFromLogin = false;
                    FillOpciones();
                }
                catch (Exception ex)
                {
                    // Same position test as in BloquearTarjetaAsync, which picks the dashed or the
                    // plain message.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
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

        /// <summary>
        /// Consumes a pending authentication code from settings. Both stored values are emptied on
        /// every call, and the transfer prompt opens only when the code had non-blank text, so
        /// later calls find nothing and the prompt opens once per stored code.
        /// </summary>
        private async Task ExecAutenticacionTransaccionAsync()
        {
            string codigo = SettingsService.AutenticacionCodigo;
            string mensaje = SettingsService.AutenticacionMensaje;

            SettingsService.AutenticacionCodigo = String.Empty;
            SettingsService.AutenticacionMensaje = String.Empty;

            if (string.IsNullOrWhiteSpace(codigo))
            {
                return;
            }

            IsNipPopupOpenTransfer = true;
        }

        /// <summary>
        /// Builds the benefit shortcuts from the saved membership. Ids 0 and 5 are always present,
        /// and 1 to 4 depend on the membership flags; for example, only Seguros and Trabajo set
        /// gives ids 0, 2, 4 and 5 in that order. These ids are the cases OpenBeneficioAsync
        /// switches on.
        /// </summary>
        private void FillOpciones()
        {
            var membresia = SettingsService.Membresia;
            List<Beneficio> opciones = new List<Beneficio>();
            opciones.Add(new Beneficio()
            {
                Id = 0,
                Nombre = "Beneficios \nEspeciales",
                Imagen = "beneficiosespeciales"
            });
            if (membresia.BeneficiosEspeciales)
                opciones.Add(new Beneficio()
                {
                    Id = 1,
                    Nombre = "Asistencias",
                    Imagen = "asistencias"
                });
            if (membresia.Seguros)
                opciones.Add(new Beneficio()
                {
                    Id = 2,
                    Nombre = "Seguros",
                    Imagen = "seguros"
                });
            if (membresia.Prestamos)
                opciones.Add(new Beneficio()
                {
                    Id = 3,
                    Nombre = "Préstamos",
                    Imagen = "prestamos"
                });
            if (membresia.Trabajo)
                opciones.Add(new Beneficio()
                {
                    Id = 4,
                    Nombre = "Trabajo",
                    Imagen = "trabajo"
                });
            opciones.Add(new Beneficio()
            {
                Id = 5,
                Nombre = "Membresía",
                Imagen = "membresias"
            });

            Opciones = opciones;
        }

        private async Task OpenNotificacionesAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                await Shell.Current.GoToAsync("NotificationPage", animate: false);
            });
        }

        /// <summary>
        /// Asks the server whether the user has a NIP and returns the reply's error flag. True
        /// means no NIP: the floating overlay closes and the new NIP form opens. Callers open their
        /// NIP popup only on false. CodeSecurity is replaced by the reply.
        /// </summary>
        async Task<bool> VerifyExistNipAsync()
        {
            CodeSecurity = await _codigoSeguridad.PostExistNipAsync();
            if (CodeSecurity.error)
            {
                IsFloatingOpen = false;
                IsCodePopupOpen = true;
                return CodeSecurity.error;
            }
            return CodeSecurity.error;
        }

        /// <summary>
        /// Shows the floating overlay and waits SplashTime; it does not hide it, so callers close
        /// it with CloseFloatingPopup.
        /// </summary>
        public async Task OpenFloatPopup()
        {
            IsFloatingOpen = true;
            await Task.Delay(SettingsService.SplashTime);
        }

        /// <summary>
        /// Waits SplashTime only; unlike OpenFloatPopup it raises no overlay flag.
        /// </summary>
        public async Task OpenFloatPopupBloqueo()
        {
            await Task.Delay(SettingsService.SplashTime);
        }

        public async Task CloseFloatingPopup()
        {
            IsFloatingOpen = false;
        }

        /// <summary>
        /// Shows the leaving overlay for SplashTime and hides it again before returning, so callers
        /// navigate only after it ends.
        /// </summary>
        private async Task OpenFloatingSaliendo()
        {
            IsFloatingSaliendoOpen = true;
            await Task.Delay(SettingsService.SplashTime);
            IsFloatingSaliendoOpen = false;
        }

        /// <summary>
        /// Navigates for a chosen benefit by its Id. Ids 0 to 2 show the leaving overlay first,
        /// before the busy wrap. Ids 3 and 5 use absolute routes under //Main, and the others push
        /// a page. An Id outside 0 to 5 navigates nowhere.
        /// </summary>
        async Task OpenBeneficioAsync(Beneficio beneficio)
        {
            if (IsBusy) { return; }
            switch (beneficio.Id)
            {
                case 0:
                case 1:
                case 2:
                    await OpenFloatingSaliendo();
                    break;
            }
            await IsBusyFor(async () =>
            {
                switch (beneficio.Id)
                {
                    case 0:
                        await Shell.Current.GoToAsync("BeneficiosEspecialesPage");
                        break;
                    case 1:
                        await Shell.Current.GoToAsync("AsistenciasPage");
                        break;
                    case 2:
                        await Shell.Current.GoToAsync("SegurosPage");
                        break;
                    case 3:
                        await Shell.Current.GoToAsync("//Main/Prestamo");
                        break;
                    case 4:
                        await Shell.Current.GoToAsync("TrabajoPage");
                        break;
                    case 5:
                        await Shell.Current.GoToAsync("//Main/Membresia");
                        break;
                }


            });
        }

        #region properties
        private readonly ScanQrViewModel _qrViewModel;

        /// <summary>
        /// Last reply from the security code service; each NIP check, restoration call and
        /// existence check replaces it.
        /// </summary>
        private CodigoSeguridadResponse _codeSecurity;
        private bool _isNipPopupOpen;
        private bool _isNipPopupOpen2;
        private bool _isNipPopupOpenTrnasfer;
        private bool _isNipValidatePopupOpenTransfer;
        private string _notificationCode;
        private bool _isCodePopupOpen;
        private bool _isSoportePopupOpen;
        private bool _radioButtonEmail;
        private bool _radioButtonSms;
        private bool _loadingCard;
        private bool _isFloatingOpen;
        private bool _isFloatingSaliendoOpen;
        private bool _newLogin;
        private List<Beneficio> _opciones;
        private Beneficio _beneficioSeleccionado;
        private bool _showPrestamosButton;
        private bool _isCodeValPopupOpen;
        private string _codeVal;
        /// <summary>
        /// Index into Inicio.CuentasAhorro, set by PositionChangedCommand. It starts at 0 and is
        /// never checked against the list length, so card actions need a loaded, non-empty list.
        /// </summary>
        private int CurrentCardPosition;

        private string _nameUser;
        private string _nip;
        private bool _mostrarPopUpNotificacionesOffline;
        private string _titlePop;
        private string _messagePop;

        #endregion
    }
}
