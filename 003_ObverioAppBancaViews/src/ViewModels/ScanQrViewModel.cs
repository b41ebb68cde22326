/*
 * Takes text read from a QR scanner, accepts it only as a GUID, confirms the user's identity and
 * then submits a SPEI QR request carrying that code, the device's GPS position and its IP address.
 * LeidoAsync parses the text and either runs biometric authentication, which calls SendQRAsync
 * directly, or falls back to the NIP popup, whose command AprobarTransaccionAsync verifies the NIP
 * before calling SendQRAsync. SendQRAsync gets the position from GetGpsLocation, calls the
 * service, reports the result in a popup and either navigates away or turns Reading back on. Code
 * and IsQRCodeValid together remember a code the service rejected, so that rescanning it is
 * refused.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Entities.Inicio;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Inicio;
using Obverio.App.Banca.Models.Services.Membresias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.Spei;
using Obverio.App.Banca.Views.Helpers;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.Services.Network;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Mopups.Interfaces;
using Plugin.Fingerprint.Abstractions;
using System;
using System.Windows.Input;

using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class ScanQrViewModel : ViewModelBase
    {
        #region "Campos"
        private readonly ISpeiService _speiService;
        private readonly INetworkService _networkService;
        private IPopupNavigation popupNavigation;


        /// <summary>
        /// True while a new scan may be accepted; it is set false once a GUID is taken or the flow
        /// leaves the page, and back to true whenever the user must scan again.
        /// </summary>
        private bool reading;
        /// <summary>
        /// Set false only when the service rejects a transfer; LeidoAsync then refuses that same
        /// code, and sets this back to true once a different GUID is scanned.
        /// </summary>
        private bool isQRCodeValid;
        /// <summary>
        /// The GUID from the last accepted scan; SendQRAsync sends it as the request's Codigo.
        /// </summary>
        private Guid code;
        private readonly IFingerprint _fingerprint;
        private readonly ISettingsService _settingsService;
        #endregion
        #region "Propiedades"
        private readonly ICodigoSeguridadService _codigoSeguridad;
        private bool _isFloatingOpen = false;
        private bool _isCodePopupOpen = false;
        private bool _isNipPopupOpen = false;
        /// <summary>
        /// Holds the error flag returned by PostExistNipAsync, filled in by the background task the
        /// constructor starts; the NIP popup is opened only while it is false.
        /// </summary>
        private bool _existeNip = false;
        private string _nip;
        private CodigoSeguridadResponse _codeSecurity;

        public bool Reading { get => reading; set => SetProperty(ref reading, value); }

        public bool IsQRCodeValid { get => isQRCodeValid; set => SetProperty(ref isQRCodeValid, value); }

        public Guid Code { get => code; set => SetProperty(ref code, value); }
        public CodigoSeguridadResponse CodeSecurity { get => _codeSecurity; set => SetProperty(ref _codeSecurity, value); }


        public bool IsFloatingOpen
        {
            get => _isFloatingOpen;
            set
            {
                _isFloatingOpen = value;
                OnPropertyChanged(nameof(IsFloatingOpen));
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

        public bool IsNipPopupOpen
        {
            get => _isNipPopupOpen;
            set
            {
                _isNipPopupOpen = value;
                OnPropertyChanged(nameof(IsNipPopupOpen));
            }
        }
        public string Nip { get => _nip; set => SetProperty(ref _nip, value); }

        #endregion
        #region "Comandos"
        public ICommand LeidoCommand { get; }
        public ICommand CloseNipPopupCommand { get; }
        public ICommand AutorizarTransferenciaCommand { get; }
        public ICommand NuevoCodigoPopUpCommand { get; }



        /// <summary>
        /// Pops the topmost popup from the Mopups navigation stack.
        /// </summary>
        public async Task closePopUps() { await popupNavigation.PopAsync(); }
        #endregion

        #region "Constructor"
        public ScanQrViewModel(IPopupNavigation popupNavigation, IDialogService dialogService,
            INavigationService navigationService, ISettingsService settingsService,
            ICodigoSeguridadService codigoSeguridadService, ISpeiService speiService, IFingerprint fingerprint,
            INetworkService networkService)
            : base(dialogService, navigationService, settingsService)
        {
            _fingerprint = fingerprint;
            _settingsService = settingsService;
            _speiService = speiService;
            _networkService = networkService;
            // The command parameter is the raw text the scanner produced.
            LeidoCommand = new AsyncRelayCommand<string>(LeidoAsync);


            // Both start true, so the first scan is accepted and is not treated as an earlier
            // rejection.
            Reading = true;
            IsQRCodeValid = true;
            this.popupNavigation = popupNavigation;
            CloseNipPopupCommand = new AsyncRelayCommand(CloseFloatingPopup);
            AutorizarTransferenciaCommand = new AsyncRelayCommand(AprobarTransaccionAsync);
            NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);

            // Runs without being awaited, so _existeNip keeps its default false until the service
            // answers, and a scan handled before then treats it as false.
            Task.Run(async () =>
            {
                return _existeNip = await VerifyExistNipAsync();
            });

            _codigoSeguridad = codigoSeguridadService;


        }
        #endregion

        /// <summary>
        /// Stores the full response in CodeSecurity and returns only its error flag.
        /// </summary>
        public async Task<bool> VerifyExistNipAsync()
        {
            CodeSecurity = await _codigoSeguridad.PostExistNipAsync();

            return CodeSecurity.error;
        }
        public async Task LeidoAsync(string codigo)
        {
            // A scan that arrives while any busy operation runs is dropped.
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                try
                {

                    Guid guid;
                    if (Guid.TryParse(codigo, out guid))
                    {
                        Guid guId = Code;
                        // Guid.ToString() gives the lowercase hyphenated form, so only text in
                        // exactly that form matches the stored code; anything else counts as a new
                        // code and clears the rejection.
                        if (!guId.ToString().Equals(codigo))
                        {
                            IsQRCodeValid = true;
                        }
                        else
                        {
                            // Same code as before: it is refused only if the service rejected it
                            // last time.
                            if (!IsQRCodeValid)
                            {
                                await App.Current.MainPage.DisplayAlert("Información", "El código QR no es correcto", "Ok");
                                return;
                            }
                        }
                        Code = guid;
                        // Posted to the main thread and not awaited, so the outer busy scope can
                        // finish before the prompt does; the authenticated path checks IsBusy
                        // again and wraps SendQRAsync in its own busy scope.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            Reading = false;
                            if (_settingsService.AutenticacionBiometrica)
                            {
                                var authConfig = new AuthenticationRequestConfiguration("Accesar a CalreNia", "Necesitamos validar tu identidad");
                                var authResult = await _fingerprint.AuthenticateAsync(authConfig);
                                // A Succeeded status whose Authenticated flag is false runs
                                // neither branch, leaving Reading false.
                                if (authResult.Status == FingerprintAuthenticationResultStatus.Succeeded)
                                {
                                    if (authResult.Authenticated)
                                    {
                                        if (IsBusy) return;
                                        await IsBusyFor(async () => await SendQRAsync());
                                    }
                                }
                                else
                                {
                                    // Any other status, such as a cancelled or failed prompt,
                                    // opens the NIP popup when _existeNip is false and lets
                                    // scanning resume.
                                    if (!_existeNip)
                                        IsNipPopupOpen = true;
                                    Reading = true;
                                }
                            }
                            else
                            {
                                if (!_existeNip)
                                    IsNipPopupOpen = true;
                                Reading = true;
                            }
                        });
                    }
                    else
                    {
                        // Text that is not a GUID ends the flow: after the alert, scanning stops
                        // and the app goes to the //Main/Inicio route.
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Current.MainPage.DisplayAlert("Información", "El código QR no es correcto", "Ok");
                            Reading = false;
                            await Shell.Current.GoToAsync("//Main/Inicio");
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while handling the scan is reported the same way and also goes
                    // to the //Main/Inicio route.
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await App.Current.MainPage.DisplayAlert("Ocurrió un error al leer el código QR", "Información", "Ok");
                        Reading = false;
                        await Shell.Current.GoToAsync("//Main/Inicio");
                    });
                }

            });

        }
        private async Task AprobarTransaccionAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                try
                {

                    // Checks the NIP typed into the popup with the service; only a response whose
                    // error flag is false allows the transfer.
                    CodeSecurity = await _codigoSeguridad.PostVerifyNipAsync(Nip);
                    if (!CodeSecurity.error)
                    {

                        // The popup is closed and the NIP cleared only after SendQRAsync returns;
                        // a rejected NIP keeps both and shows the service message between dashes.
                        await SendQRAsync();
                        IsNipPopupOpen = false;
                        Nip = string.Empty;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                    }
                    return;
                }
                catch (Exception ex)
                {

                    // An exception from verification or from SendQRAsync lands here, leaving the
                    // NIP popup open.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"));
                }
            });

        }
        /// <summary>
        /// Hides only the NIP popup; the other popup flags are not touched.
        /// </summary>
        public async Task CloseFloatingPopup()
        {
            IsNipPopupOpen = false;
        }
        /// <summary>
        /// The page has no code-reset popup of its own: the reset is done in RecuperaCodigoPage.
        /// </summary>
        private async Task NuevoCodigoPopUpAsync()
        {
            IsNipPopupOpen = false;
            Nip = string.Empty;
            // A relative Shell route, so the page is pushed onto the current navigation stack.
            await Shell.Current.GoToAsync("RecuperaCodigoPage");
        }



        /// <summary>
        /// Returns (0, 0) as its failure value: when permission is refused, when no location is
        /// returned, or when any exception is caught.
        /// </summary>
        private async Task<Tuple<decimal, decimal>> GetGpsLocation()
        {
            try
            {
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

                if (status != PermissionStatus.Granted)
                {
                    // The user is asked only when the when-in-use permission is not already
                    // granted.
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                }

                if (status == PermissionStatus.Granted)
                {
                    GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.High);
                    // ConfigureAwait(false) means the code after this await may continue off the
                    // main thread.
                    Location location = await Geolocation.GetLocationAsync(request).ConfigureAwait(false);

                    if (location != null)
                    {

                        // Converted to decimal by formatting and then parsing the double, both
                        // using the current culture.
                        string latitude = location.Latitude.ToString();
                        string longitude = location.Longitude.ToString();


                        return new Tuple<decimal, decimal>(decimal.Parse(latitude), decimal.Parse(longitude));

                    }

                }
                else
                {
                    return new Tuple<decimal, decimal>(decimal.Zero, decimal.Zero);
                }
            }
            catch (Exception ex)
            {

                // Whatever the exception type, control reaches the final return, so every caught
                // exception produces (0, 0).
                if (ex is FeatureNotEnabledException || ex is FeatureNotEnabledException || ex is PermissionException)
                {
                    return new Tuple<decimal, decimal>(decimal.Zero, decimal.Zero);

                }

            }
            return new Tuple<decimal, decimal>(decimal.Zero, decimal.Zero);
        }

        private async Task SendQRAsync()
        {
            var gpointo = await GetGpsLocation();
            // (0, 0) is the failure value from GetGpsLocation, so a real position at exactly zero
            // latitude and longitude is also refused; no request is sent and scanning resumes.
            if (gpointo.Item1 == decimal.Zero && gpointo.Item2 == decimal.Zero)
            {
                await DialogService.ShowAlertAsync("No fue posible obtener la ubicación.", "Información", "Ok");
                Reading = true;
                return;

            }

            var ip = _networkService.GetIpAddress();

            var deviceInfo = new GetDeviceInfo();
            var id = (int)Convert.ToInt64(SettingsService.IdUser);
            // Latitud and Longitud are sent as decimal strings in the current culture's format.
            SpeiQrRequest request = new SpeiQrRequest
            {
                Codigo = Code.ToString(),
                IdUser = id,
                Tipo = 0,
                Latitud = gpointo.Item1.ToString(),
                Longitud = gpointo.Item2.ToString(),
                DeviceIp = ip
            };
            var result = await _speiService.SpeiQr(request);
            if (result != null)
            {
                // On a service error the message is shown between dashes, scanning resumes and
                // IsQRCodeValid is set false, so LeidoAsync refuses the same code if it is scanned
                // again.
                if (result.Error == true)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + result.Message + "-"));
                    Reading = true;
                    IsQRCodeValid = false;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Transferencia realizada con éxito."));
                    // Success navigates to the //Main/Inicio route, passing newLogin=false as a
                    // query parameter.
                    await Shell.Current.GoToAsync("//Main/Inicio?newLogin=false");
                }
            }
            else
            {
                // A null result resumes scanning but leaves IsQRCodeValid unchanged, so the same
                // code may be tried again.
                await popupNavigation.PushAsync(new PopUpPage("Información", "Error al procesar la transferencia"));
                Reading = true;
            }
        }
    }
}
