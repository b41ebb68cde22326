/*
 * Drives the service-payment screen: it receives the payment, selected account and account list
 * through Shell query parameters, checks that the required payment fields are filled, asks for a
 * security code in a popup, verifies it with the security-code service and then posts the payment
 * receipt. Before the receipt is posted, the device location is read, turned into a text address
 * and logged through the geolocation service, and a failure there stops the payment. When
 * GuardarServicio is set, the payment is first saved as a frequent payment, and a failure there
 * also stops it. Side flows request a new security code by email or SMS, confirm it with a
 * validation code, and load help entries and an image for the service. Messages appear as popups
 * pushed through IPopupNavigation, and most actions run inside IsBusyFor after an IsBusy check.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Entities.Geolocalizacion;
using Obverio.App.Banca.Models.Entities.PagoServicios;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Geolocalizacion;
using Obverio.App.Banca.Models.Services.PagoServicios;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Devices.Sensors;
using Mopups.Pages;
using Mopups.Interfaces;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels.PagoServicios
{
    /// <summary>
    /// Implements IQueryAttributable so Shell hands the navigation query to ApplyQueryAttributes;
    /// the popup flags below are bound state that the methods switch to move between the NIP,
    /// new-code and validation popups.
    /// </summary>
    public class PagoServicioViewModel : ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Payment being made; ApperingItems and ConfirmarPago write the account number, security
        /// code and user id into it before it is posted.
        /// </summary>
        private PagoServicio _pagoServicio;
        /// <summary>
        /// Account the payment is charged to; its number goes into the payment and the geolocation
        /// log, and it is passed to CuentaPage after a receipt.
        /// </summary>
        private CuentaAhorro _cuentaAhorro;
        /// <summary>
        /// Full account list received on navigation; it is only carried to CuentaPage together with
        /// the selected account.
        /// </summary>
        private List<CuentaAhorro> _cuentasAhorro;

        /// <summary>
        /// True while the NIP entry popup is shown; Continuar opens it, and the close, new-code and
        /// successful payment paths clear it.
        /// </summary>
        private bool _isPopupOpen;
        private bool _isTypeFront;
        /// <summary>
        /// Code typed by the user, used as the NIP in ConfirmarPago and as the new code in
        /// SendCodigoPopUpAsync, and cleared whenever those popups close.
        /// </summary>
        private string _securitycode;
        private bool _isCodePopupOpen;
        private bool _radioButtonEmail;
        private bool _radioButtonSms;
        /// <summary>
        /// Latest response from a security-code service call; each send or verify method overwrites
        /// it before checking its error flag.
        /// </summary>
        private CodigoSeguridadResponse _codeSecurity;
        private bool _isCodeValPopupOpen;
        private string _codeVal;
        private bool _isHelpIcon;
        /// <summary>
        /// Help entries for the current service; only the first entry is read, both for the icon
        /// check and for the image.
        /// </summary>
        private List<AyudaPagoServicio> _ayudaPagoServicios;
        /// <summary>
        /// When set, ConfirmarPago saves the payment as a frequent payment before it posts the
        /// receipt.
        /// </summary>
        private bool _guardarServicio;
        /// <summary>
        /// Filled from the FrecuenteEnabled query value in ApplyQueryAttributes.
        /// </summary>
        private bool _frecuenteEnabled;

        private readonly IGeolocalizacionService _geolocalizacionService;
        public IPagoServiciosService _pagoServiciosService;
        public ICodigoSeguridadService _codigoSeguridadService;
        /// <summary>
        /// Token source for the current location request; validatePermission replaces it on every
        /// call and CancelRequest cancels it.
        /// </summary>
        private CancellationTokenSource cts2;
        /// <summary>
        /// Last position read by validatePermission; reset to null before each read, so a failed
        /// read does not leave an earlier position for GetGeolocalizacion.
        /// </summary>
        private Microsoft.Maui.Devices.Sensors.Location location;
        /// <summary>
        /// Text address shared by validatePermission and GetGeolocalizacion; empty when reverse
        /// geocoding fails.
        /// </summary>
        private string address;
        /// <summary>
        /// Set during a validatePermission call; CancelRequest checks it before cancelling.
        /// </summary>
        private bool _isCheckingLocation;
        /// <summary>
        /// Mopups navigation that pushes the informational popups and, in closePopUps, pops the top
        /// one.
        /// </summary>
        IPopupNavigation popupNavigation;
        public PagoServicio PagoServicio
        {
            get => _pagoServicio;
            set => SetProperty(ref _pagoServicio, value);
        }
        public CuentaAhorro CuentaAhorro
        {
            get => _cuentaAhorro;
            set => SetProperty(ref _cuentaAhorro, value);
        }

        public List<CuentaAhorro> CuentasAhorro
        {
            get => _cuentasAhorro;
            set => SetProperty(ref _cuentasAhorro, value);
        }


        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                _isPopupOpen = value;
                OnPropertyChanged(nameof(IsPopupOpen));
            }
        }
        /// <summary>
        /// True when the payment's TipoFront is anything other than "1"; ApperingItems sets it.
        /// </summary>
        public bool IsTypeFront
        {
            get => _isTypeFront;
            set
            {
                _isTypeFront = value;
                OnPropertyChanged(nameof(IsTypeFront));
            }
        }

        public string SecurityCode
        {
            get => _securitycode;
            set
            {
                _securitycode = value;
                OnPropertyChanged(nameof(SecurityCode));
            }
        }

        public bool IsCodePopupOpen
        {
            get => _isCodePopupOpen;
            set
            {
                _isCodePopupOpen = value;
                OnPropertyChanged(nameof(IsCodePopupOpen));
            }
        }

        /// <summary>
        /// Email choice for delivering a new security code; SendCodigoPopUpAsync tests it before
        /// the SMS choice.
        /// </summary>
        public bool RadioButtonEmail
        {
            get => _radioButtonEmail;
            set
            {
                _radioButtonEmail = value;
                OnPropertyChanged(nameof(RadioButtonEmail));
            }
        }

        public bool RadioButtonSms
        {
            get => _radioButtonSms;
            set
            {
                _radioButtonSms = value;
                OnPropertyChanged(nameof(RadioButtonSms));
            }
        }

        public CodigoSeguridadResponse CodeSecurity
        {
            get => _codeSecurity;
            set => SetProperty(ref _codeSecurity, value);
        }
        /// <summary>
        /// True while the validation-code popup is shown; it opens after a new code is sent
        /// successfully.
        /// </summary>
        public bool IsCodeValPopupOpen
        {
            get => _isCodeValPopupOpen;
            set
            {
                _isCodeValPopupOpen = value;
                OnPropertyChanged(nameof(IsCodeValPopupOpen));
            }
        }
        public string CodeVal
        {
            get => _codeVal;
            set
            {
                _codeVal = value;
                OnPropertyChanged(nameof(CodeVal));
            }
        }

        /// <summary>
        /// Set only after LoadHelpAsync finds an image on the first help entry.
        /// </summary>
        public bool IsHelpIcon
        {
            get => _isHelpIcon;
            set
            {
                _isHelpIcon = value;
                OnPropertyChanged(nameof(IsHelpIcon));
            }
        }

        public List<AyudaPagoServicio> AyudaPagoServicios
        {
            get => _ayudaPagoServicios;
            set 
            {
                _ayudaPagoServicios = value;
                OnPropertyChanged(nameof(AyudaPagoServicios));
            }
        }

        public bool GuardarServicio
        {
            get => _guardarServicio;
            set
            {
                _guardarServicio = value;
                OnPropertyChanged(nameof(GuardarServicio));
            }
        }

        public bool FrecuenteEnabled
        {
            get => _frecuenteEnabled;
            set
            {
                _frecuenteEnabled = value;
                OnPropertyChanged(nameof(FrecuenteEnabled));
            }
        }

        /// <summary>
        /// Each command wraps one private async method below in an AsyncRelayCommand built in the
        /// constructor.
        /// </summary>
        public ICommand ContinuarCommand { get; set; }
        public ICommand ConfirmarCommand { get; set; }
        public ICommand ApperingItemsCommand { get; set; }
        public ICommand NuevoCodigoPopUpCommand { get; }
        public ICommand CloseCodigoPopUpCommand { get; }
        public ICommand SendCodigoPopUpCommand { get; }
        public ICommand SendCodeValPopUpCommand { get; }
        public ICommand CloseCodeValPopUpCommand { get; }
        public ICommand LoadHelpCommand { get; }
        public ICommand LoadImageCommand { get; }
        public ICommand CloseNipPopupCommand { get; }


        /// <summary>
        /// Dialog, navigation and settings services go to ViewModelBase; SettingsService.IdUser is
        /// read later as the client id for codes and payments.
        /// </summary>
        public PagoServicioViewModel(
            IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService,
            IPagoServiciosService pagoServiciosService, ICodigoSeguridadService codigoSeguridadService, IGeolocalizacionService geolocalizacionService
            ) : base(
                dialogService, navigationService, settingsService)
        {
            _pagoServiciosService = pagoServiciosService;
            _codigoSeguridadService = codigoSeguridadService;
            _geolocalizacionService = geolocalizacionService;
            ContinuarCommand = new AsyncRelayCommand(Continuar);
            ConfirmarCommand = new AsyncRelayCommand(ConfirmarPago);
            ApperingItemsCommand = new AsyncRelayCommand(ApperingItems);
            NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);
            CloseCodigoPopUpCommand = new AsyncRelayCommand(CloseCodigoPopUpAsync);
            SendCodigoPopUpCommand = new AsyncRelayCommand(SendCodigoPopUpAsync);
            SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
            CloseCodeValPopUpCommand = new AsyncRelayCommand(CloseCodeValPopUpAsync);
            LoadHelpCommand = new AsyncRelayCommand(LoadHelpAsync);
            LoadImageCommand = new AsyncRelayCommand(LoadImageAsync);
            CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);
            this.popupNavigation = popupNavigation;
        }

        /// <summary>
        /// Removes the topmost Mopups popup from the stack.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync();
        }

        /// <summary>
        /// Closes the NIP popup and drops the typed code; unlike most actions here it has no IsBusy
        /// check, so it also runs while another action is busy.
        /// </summary>
        private async Task CloseNipPopupAsync()
        {
            IsPopupOpen = false;
            SecurityCode = "";
        }

        /// <summary>
        /// Opens ImageTokenPage with the first help entry's image path; AyudaPagoServicios must
        /// already hold at least one entry, and LoadHelpAsync assigns it only when that entry has
        /// an image.
        /// </summary>
        private async Task LoadImageAsync()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                var navigationParameter = new Dictionary<string, object>
                {
                    { "ImagePath", AyudaPagoServicios[0].Imagen }
                };

                await Shell.Current.GoToAsync("ImageTokenPage", false, navigationParameter);
            });

        }

        /// <summary>
        /// Fetches help entries for the service and product of the current payment. Indexing
        /// ayudas[0] needs a non-empty result; when the first entry has no image, neither the icon
        /// flag nor the list changes, so earlier values stay.
        /// </summary>
        private async Task LoadHelpAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                var ayudas = await _pagoServiciosService.GetAyudaPagoServicios(PagoServicio.Servicio, PagoServicio.Producto);

                if (!string.IsNullOrEmpty(ayudas[0].Imagen))
                {
                    IsHelpIcon = true;
                    AyudaPagoServicios = ayudas;
                }
            });
        }

        private async Task CloseCodeValPopUpAsync()
        {
            IsCodeValPopupOpen = false;
        }

        /// <summary>
        /// Sends the validation code together with the user id from settings. On success it clears
        /// the code and closes the validation popup; on error the popup stays open and the service
        /// message is shown wrapped in dashes.
        /// </summary>
        private async Task SendCodeValPopUpAsync()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                if (string.IsNullOrEmpty(CodeVal))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"));
                    return;
                }

                CodeSecurity = await _codigoSeguridadService.PostRestorationCode(SettingsService.IdUser, CodeVal);

                if (!CodeSecurity.error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación con éxito"));
                    CodeVal = "";
                    IsCodeValPopupOpen = false;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                    return;
                }
            });
        }

        /// <summary>
        /// Requests a new security code, delivered by email or SMS depending on the radio choice,
        /// and moves to the validation popup on success.
        /// </summary>
        private async Task SendCodigoPopUpAsync()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                if (string.IsNullOrEmpty(SecurityCode))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el nuevo código de seguridad"));
                    return;
                }

                // Email is tested before SMS, so when both are set only the email request is sent.
                if (RadioButtonEmail)
                {
                    CodeSecurity = await _codigoSeguridadService.PostRestorationEmailNipAsync(SecurityCode);
                    if (!CodeSecurity.error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"));
                        SecurityCode = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        // Success hands over from the new-code popup to the validation popup,
                        // where SendCodeValPopUpAsync completes the change.
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                        return;
                    }
                }
                else if (RadioButtonSms)
                {
                    CodeSecurity = await _codigoSeguridadService.PostRestorationSmsNipAsync(SecurityCode);
                    if (!CodeSecurity.error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"));
                        SecurityCode = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                        return;
                    }
                }
                else
                {
                    // No delivery method chosen: after this prompt the shared reset below still
                    // runs and closes the new-code popup, so the user must open it again.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione un método de confirmación"));
                }

                // Reached after a success or when no method was chosen, since the error paths
                // return first. On success these lines repeat the resets above and leave
                // IsCodeValPopupOpen true.
                SecurityCode = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = false;
            });

        }

        /// <summary>
        /// Closes both the NIP and the new-code popups and clears the code and radio choices.
        /// </summary>
        private async Task CloseCodigoPopUpAsync()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                IsPopupOpen = false;
                SecurityCode = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = false;
            });
        }

        /// <summary>
        /// Swaps the NIP popup for the new-code popup, starting with an empty code and no delivery
        /// method selected.
        /// </summary>
        private async Task NuevoCodigoPopUpAsync()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                IsPopupOpen = false;
                SecurityCode = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = true;
            });
        }

        /// <summary>
        /// Copies the selected account number into the payment and derives IsTypeFront: TipoFront
        /// "1" gives false, "2" gives true, and a null TipoFront would throw on Equals.
        /// PagoServicio and CuentaAhorro must already be set by ApplyQueryAttributes.
        /// </summary>
        private async Task ApperingItems()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                PagoServicio.CuentaAhorro = CuentaAhorro.NoCuenta;

                IsTypeFront = !PagoServicio.TipoFront.Equals("1");
            });
        }

        /// <summary>
        /// Completes the payment in a fixed order: code check, optional frequent-payment save,
        /// location log, then receipt post. Each failure shows a popup and returns, leaving the NIP
        /// popup open and the typed code in place.
        /// </summary>
        private async Task ConfirmarPago()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                try
                {
                    if (string.IsNullOrEmpty(SecurityCode))
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Introduce el código de seguridad"));
                        return;
                    }

                    // The NIP is verified before anything is posted; on error the service message
                    // is shown wrapped in dashes and nothing else runs.
                    CodeSecurity = await _codigoSeguridadService.PostVerifyNipAsync(SecurityCode);
                    if (!CodeSecurity.error)
                    {
                        // Written only after the NIP is accepted, so the receipt request carries
                        // the verified code and the current user id.
                        PagoServicio.CodigoSeguridad = SecurityCode;
                        PagoServicio.IdCliente = SettingsService.IdUser;

                        if (GuardarServicio)
                        {
                            // Built and saved before the location log and the receipt, so a failed
                            // save stops the whole payment.
                            var pagoFrecuente = new PagoFrecuente
                            {
                                IdCliente = SettingsService.IdUser,
                                IdServicio = PagoServicio.IdServicio,
                                Servicio = PagoServicio.Servicio,
                                IdCuentaAhorro = CuentaAhorro.IdCuentaAhorro,
                                IdProducto = PagoServicio.IdProducto,
                                Producto = PagoServicio.Producto,
                                TipoFront = PagoServicio.TipoFront,
                                TipoReferencia = PagoServicio.TipoReferencia,
                                MontoCobro = PagoServicio.MontoCobro,
                                MontoComisionProveedor = PagoServicio.ComisionProveedor,
                                ComisionProveedor = PagoServicio.ComisionProveedor,
                                Referencia = PagoServicio.Referencia,
                                Telefono = PagoServicio.Telefono,
                                MontoComision = PagoServicio.MontoComision,
                                CodigoSeguridad = PagoServicio.CodigoSeguridad
                            };

                            var pagofrecuente = await _pagoServiciosService.PostPagoFrecuenteServicio(pagoFrecuente);

                            if (pagofrecuente.Error)
                            {
                                await popupNavigation.PushAsync(new PopUpPage("Información", "-" + pagofrecuente.Message + "-"));
                                return;
                            }

                            // The location must be logged successfully before the receipt is
                            // requested.
                            if (await GetGeolocalizacion(CuentaAhorro))
                            {
                                var comprobanteRes = await _pagoServiciosService.PostComprobanteServicio(PagoServicio);

                                var navigationParameterCuenta = new ShellNavigationQueryParameters
                                {
                                    { "account", CuentaAhorro},
                                    { "accounts", CuentasAhorro}
                                };

                                // Checked before any navigation, so a rejected receipt keeps the
                                // user on this page with the message.
                                if (comprobanteRes.error)
                                {
                                    await popupNavigation.PushAsync(new PopUpPage("Información", comprobanteRes.message));
                                    return;
                                }
                                // CuentaPage is opened first with the account data, then
                                // ComprobanteServicioPage with the receipt and an empty
                                // PagoFrecuente.
                                await Shell.Current.GoToAsync("CuentaPage", false, navigationParameterCuenta);
                                var navigationParameter = new Dictionary<string, object>
                                {
                                    { "ComprobantePago", comprobanteRes }, { "PagoFrecuente", new PagoFrecuente() }
                                };
                                await Shell.Current.GoToAsync("ComprobanteServicioPage", navigationParameter);
                            }
                            else
                            {
                                await popupNavigation.PushAsync(new PopUpPage("Información", "Error al obtener la ubicación del dispositivo"));
                                return;
                            }
                            // Reached only on the success path; the NIP popup closes and the code
                            // is cleared after navigation.
                            IsPopupOpen = false;
                            SecurityCode = string.Empty;
                        }
                        else
                        {
                            // Same sequence as the frequent-payment branch, without saving the
                            // payment first.
                            if (await GetGeolocalizacion(CuentaAhorro))
                            {
                                var comprobanteRes = await _pagoServiciosService.PostComprobanteServicio(PagoServicio);

                                var navigationParameterCuenta = new ShellNavigationQueryParameters
                                {
                                    { "account", CuentaAhorro},
                                    { "accounts", CuentasAhorro}
                                };

                                if (comprobanteRes.error)
                                {
                                    await popupNavigation.PushAsync(new PopUpPage("Información", comprobanteRes.message));
                                    return;
                                }
                                await Shell.Current.GoToAsync("CuentaPage", false, navigationParameterCuenta);
                                var navigationParameter = new Dictionary<string, object>
                                {
                                    { "ComprobantePago", comprobanteRes }, { "PagoFrecuente", new PagoFrecuente() }
                                };
                                await Shell.Current.GoToAsync("ComprobanteServicioPage", navigationParameter);
                                IsPopupOpen = false;
                                SecurityCode = string.Empty;
                            }
                            else
                            {
                                await popupNavigation.PushAsync(new PopUpPage("Información", "Error al obtener la ubicación del dispositivo"));
                                return;
                            }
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
                    // IndexOf greater than zero means the gateway name appears after the message's
                    // first character; such errors get the dash-wrapped wording, and all others
                    // the plain one.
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
        /// Reads the position through validatePermission, turns it into an address and posts a log
        /// for the operation; returns true only when the service answers without error. The account
        /// number comes from the CuentaAhorro property.
        /// </summary>
        private async Task<bool> GetGeolocalizacion(CuentaAhorro cuentaAhorro)
        {
            await validatePermission();
            if (location != null)
            {
                try
                {
                    // Example: SubLocality "Centro", Thoroughfare "Reforma", SubThoroughfare "12"
                    // and Locality "Norte" give "Centro Reforma 12 Norte"; missing parts leave
                    // extra spaces, and the Trim below removes only the outer ones. An empty
                    // result leaves placemark null, the member access throws, and the catch sets
                    // address empty.
                    IEnumerable<Placemark> placemarks = await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);
                    Placemark? placemark = placemarks?.FirstOrDefault();
                    address = placemark.SubLocality + " " + placemark.Thoroughfare + " " + placemark.SubThoroughfare + " " + placemark.Locality;
                }
                catch
                {
                    //Error is expected if a valid address is not found
                    address = "";
                }

                // Device identifier for the log, taken from GetDeviceInfo.
                var FriendlyName = new GetDeviceInfo().GetDeviceId();
                var log = await _geolocalizacionService.PostGeolocalizacionServicio(new GeolocalizacionRequest
                {
                    Longitud = location.Longitude.ToString(),
                    Latitud = location.Latitude.ToString(),
                    Ubicacion = address.Trim(),
                    Operacion = "7",
                    Id_dispositivo = FriendlyName,
                    Numero_cuenta = CuentaAhorro.NoCuenta.ToString(),
                    Id_operacion = "7",
                    Escenario = ""
                });

                // A null response and an error response both return false, each with its own
                // popup.
                if (log != null)
                {
                    if (log.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + log.Message + "-"));
                        return false;
                    }

                    return true;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Error al obtener la ubicación del dispositivo"));
                    return false;
                }
            }
            else
            {
                // location is null after any failed read in validatePermission, so this popup can
                // follow one that validatePermission already showed.
                await popupNavigation.PushAsync(new PopUpPage("Información", "Error al obtener la ubicación del dispositivo"));
                return false;
            }
        }

        /// <summary>
        /// Opens the NIP popup only when Concepto, Referencia and Telefono are all non-empty;
        /// otherwise it shows a prompt and nothing opens.
        /// </summary>
        private async Task Continuar()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                if (!string.IsNullOrEmpty(PagoServicio.Concepto) && !string.IsNullOrEmpty(PagoServicio.Referencia) && !string.IsNullOrEmpty(PagoServicio.Telefono))
                {
                    IsPopupOpen = true;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de llenar todos los datos para continuar"));
                }
            });
        }

        /// <summary>
        /// Reads the current position with medium accuracy and a ten-second timeout, storing it in
        /// location and its address in address. Exceptions are caught here and shown as popups
        /// instead of reaching callers, so callers must check location for null.
        /// </summary>
        public async Task validatePermission() 
        {
            try
            {
                _isCheckingLocation = true;

                GeolocationRequest request = new(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

                // A new source for each request; the previous one is replaced.
                cts2 = new CancellationTokenSource();
                location = null;
                // If this call throws, location stays null.
                location = await Geolocation.GetLocationAsync(request, cts2.Token);

                if (location != null)
                {
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                    try
                    {
                        IEnumerable<Placemark> placemarks = await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);
                        Placemark? placemark = placemarks?.FirstOrDefault();
                        address = placemark.SubLocality + " " + placemark.Thoroughfare + " " + placemark.SubThoroughfare + " " + placemark.Locality;

                    }
                    catch
                    {
                        //Error is expected if a valid address is not found
                        address = "";
                    }
                }
                else
                {
                    //No location found
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Error al obtener la ubicación del dispositivo"));
                }
            }
            catch (FeatureNotSupportedException fneEx)
            {
                // When the user closes the popup and it returns a non-null result, Shell goes back
                // one page.
                PopUpPage popUp = new PopUpPage("Información", "Error al obtener la ubicación.");
                await popupNavigation.PushAsync(popUp);
                var result = await popUp.PopupClosedTask;
                if (result != null)
                {
                    await Shell.Current.GoToAsync("..");
                }
            }
            catch (FeatureNotEnabledException fneEx)
            {
                PopUpPage popUp = new PopUpPage("Información", "Error al obtener la ubicación, verifique que tenga el sensor de ubicación activo.");
                await popupNavigation.PushAsync(popUp);
                var result = await popUp.PopupClosedTask;
                if (result != null)
                {
                    await Shell.Current.GoToAsync("..");
                }
            }
            catch (PermissionException pEx)
            {
                // Permission errors open the app's settings screen instead of going back.
                PopUpPage popUp = new PopUpPage("Información", "Permiso denegado, verifique que haya otorgado el permiso de localización.");
                await popupNavigation.PushAsync(popUp);
                var result = await popUp.PopupClosedTask;
                if (result != null)
                {
                    AppInfo.Current.ShowSettingsUI();
                }
            }
            catch (Exception ex)
            {
                PopUpPage popUp = new PopUpPage("Información", "Error al obtener la ubicación, intente más tarde.");
                await popupNavigation.PushAsync(popUp);
                var result = await popUp.PopupClosedTask;
                if (result != null)
                {
                    await Shell.Current.GoToAsync("..");
                }
            }
            finally
            {
                // Runs on every exit path, resetting the flag and then calling CancelRequest.
                _isCheckingLocation = false;
                CancelRequest();
            }
        }

        /// <summary>
        /// Cancels only while _isCheckingLocation is set, a token source exists and it is not
        /// already cancelled; otherwise it does nothing.
        /// </summary>
        public void CancelRequest()
        {
            if (_isCheckingLocation && cts2 != null && !cts2.IsCancellationRequested)
            {
                cts2.Cancel();
            }
        }

        /// <summary>
        /// Shell calls this with the navigation query. The indexer throws KeyNotFoundException if
        /// any of the four keys is missing, as yields null for a value of the wrong type, and the
        /// bool cast throws on a null or non-bool value.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            PagoServicio = query["PagoServicio"] as PagoServicio;
            CuentaAhorro = query["CuentaAhorro"] as CuentaAhorro;
            CuentasAhorro = query["CuentasAhorro"] as List<CuentaAhorro>;
            FrecuenteEnabled = (bool)query["FrecuenteEnabled"];
        }
    }
}
