using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.VersionesApp;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Mopups.Interfaces;
using Plugin.Fingerprint.Abstractions;
using Microsoft.Maui.Storage;
using CommunityToolkit.Mvvm.Input;
using Mopups.Pages;

namespace Obverio.App.Banca.Views.ViewModels
{
    /// <summary>
    /// Shell sets SessionExpired from the "sessionExpired" query parameter when this page is
    /// navigated to, which is how the expired-session flow starts.
    /// </summary>
    [QueryProperty(nameof(SessionExpired), "sessionExpired")]
    public class IntroViewModel : ViewModelBase
    {
        private readonly IFingerprint _fingerprint;
        private readonly INewAppVersionService _newAppVersionService;
        private IPopupNavigation popupNavigation;

        public bool SessionExpired
        {
            //se busca en la prefecencias si la sesión fue expirada para mostrar un mensaje en el PopUp
            get => _sesionExpired;
            // Setting true again re-runs SessionExpiredAsync; setting false only stores the value.
            set
            {
                SetProperty(ref _sesionExpired, value);
                if (value)
                {
                    // Fire-and-forget: the setter cannot await, so exceptions thrown inside
                    // SessionExpiredAsync are not observed here.
                    SessionExpiredAsync();
                }
            }
        }
        private bool _sesionExpired;
        /// <summary>
        /// Copy of the "SesionExpiradaBool" preference, read once per SessionExpiredAsync run; the
        /// query flag alone does not show the popup.
        /// </summary>
        private bool sesionExpiradaBool;


        private ObservableCollection<Benefits> benefits;
        public ObservableCollection<Benefits> Benefits
        {
            get => benefits;
            set
            {
                benefits = value;
                OnPropertyChanged(nameof(Benefits));
            }
        }

        public ICommand GoLoginCommand { get; }
        public ICommand GoRegisterCommand { get; }
        public VersionAppResponse VersionAppResponse { get; private set; }

        /// <summary>
        /// Benefits is filled here, so the three cards exist before the view binds to them.
        /// </summary>
        public IntroViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IFingerprint fingerprint, INewAppVersionService newAppVersionService)
            : base(dialogService, navigationService, settingsService)
        {
            this.popupNavigation = popupNavigation;
            _fingerprint = fingerprint;
            _newAppVersionService = newAppVersionService;
            this.Benefits = new ObservableCollection<Benefits>();
            addBenefits();
            // AsyncRelayCommand keeps the awaited task; both handlers also guard with IsBusy so a
            // double tap cannot start two version checks.
            GoLoginCommand = new AsyncRelayCommand(GoLoginAsync);
            GoRegisterCommand = new AsyncRelayCommand(GoRegisterAsync);
        }

        //metodo para cerrar el PopUp
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync();
        }

        //metodo para validar si existe una nueva versión de la app
        private async Task<bool> validateNewVersionAppAsync()
        {
            //se inicliza el gateway (en esta el servicio del cual se esta heredando el metodo GetVersionAppAsync)
            VersionAppResponse = await _newAppVersionService.GetVersionAppAsync();

            //se obtiene la versión de la App en forma de string desde el MAUI y se pasa a tipo Version
            var appActuallyVersion = Version.Parse(AppInfo.Current.VersionString);

            //validación de la versión
            if (Version.Parse(VersionAppResponse.AppVersion) > appActuallyVersion)
            {
                // Only a strictly greater server version blocks; equal or lower versions proceed
                // to navigation.
                return true;
            }
            return false;
        }

        private async Task GoRegisterAsync()
        {
            // Returns silently while another IsBusyFor operation runs, including the
            // session-expired delay, so taps during that time are dropped.
            if (IsBusy) { return; }
            await IsBusyFor(async () =>
            {
                try
                {
                    //si hay una nueva versión se abre un PopUp para redirigir a la tienda
                    if (await validateNewVersionAppAsync() == true)
                    {
                        // The update popup blocks navigation: whatever the user answers,
                        // registration is not opened in this call.
                        var popUp = new PopUpTwoBtnPage("¡Actualización disponible!", "Hay una nueva versión de la aplicación disponible.  ¡Actualízala para continuar!");
                        await popupNavigation.PushAsync(popUp);
                        var accept = await popUp.PopupClosedTask;
                        // "acceptTrue" must match what PopUpTwoBtnPage returns for its accept
                        // button; any other result just closes the popup.
                        if (accept == "acceptTrue")
                        {
                            // Platforms other than Android and iOS fall through with no store link
                            // opened.
                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                await Launcher.OpenAsync("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID");
                            }
                            else if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {
                                await Launcher.OpenAsync("https://apps.apple.com/us/app/YOUR_APP_NAME/idYOUR_IOS_APP_ID");
                            }
                        }
                    }
                    /*si no hay una nueva versión se redirige a la página de registro*/
                    else
                    {
                        // The session-expire timer is stopped before leaving for registration,
                        // since no session exists there.
                        SessionExpiredManager.StopSessionExpire();
                        try
                        {
                            //se cambia la página a RegistroPage
                            await Shell.Current.GoToAsync(nameof(RegistroPage), false);
                        }
                        catch (Exception ex)
                        {
                            //si ocurre AppCenter se encarga de reportar en el log de analytics, ahí es posible analizar posibles soluciones y priorizarlas
                            //en este caso se presenta un error donde la app se abre pero la navegación de la application se inicializa muy tarde
                            //y no se puede redirigir a la segunda página (aun no se descubre por qué pasa)
                            var properties = new Dictionary<string, string> {
                                { "Error", ex.Message }
                            };
                            // Navigation failures are only reported to App Center; the user stays
                            // on the intro screen with no message.
                            Analytics.TrackEvent("Error en intro viewModel Registro", properties);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Version-check failures, including a null response or an unparsable version
                    // string, land here. IndexOf > 0 excludes a match at position 0, so the dashed
                    // message appears only when the text occurs after the start of the message.
                    if(ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información, verifica tu conexión a internet-"));
                    }else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información, verifica tu conexión a internet"));
                    }
                }
            });
        }

        /// <summary>
        /// Mirrors GoRegisterAsync, but the no-update path goes through the location permission
        /// check before login.
        /// </summary>
        private async Task GoLoginAsync()
        {
            if (IsBusy) { return; }
            await IsBusyFor(async () =>
            {
                try
                {
                    //si hay una nueva versión se abre un PopUp para redirigir a la tienda
                    if (await validateNewVersionAppAsync() == true)
                    {
                        var popUp = new PopUpTwoBtnPage("¡Actualización disponible!", "Hay una nueva versión de la aplicación disponible.  ¡Actualízala para continuar!");
                        await popupNavigation.PushAsync(popUp);
                        var accept = await popUp.PopupClosedTask;
                        if (accept == "acceptTrue")
                        {
                            if (DeviceInfo.Platform == DevicePlatform.Android)
                            {
                                await Launcher.OpenAsync("https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID");
                            }
                            else if (DeviceInfo.Platform == DevicePlatform.iOS)
                            {
                                await Launcher.OpenAsync("https://apps.apple.com/us/app/YOUR_APP_NAME/idYOUR_IOS_APP_ID");
                            }
                        }
                    }
                    /*si no hay una nueva versión se redirige a la página de login*/
                    else
                    {
                        // Login is reached only through validateGeoPermission, so without location
                        // permission the user never gets to LoginPage.
                        await validateGeoPermission();          
                    }                      
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información, verifica tu conexión a internet-"));
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información, verifica tu conexión a internet"));
                    }
                }
            });
        }

        private void addBenefits()
        {
            // Building a separate list and assigning it once raises a single Benefits change
            // instead of one per card.
            var list = new ObservableCollection<Benefits>();
            
            var beneficio1 = new Benefits()
            {
                Name = "Beneficio 1",
                Image = "beneficio_seguros",
                Description = "Digitaliza los servicios financieros"
            };
            list.Add(beneficio1);

            var beneficio2 = new Benefits()
            {
                Name = "Beneficio 2",
                Image = "beneficio_prestamos",
                Description = "Obtén préstamos y caja de ahorro"
            };
            list.Add(beneficio2);

            var beneficio3 = new Benefits()
            {
                Name = "Beneficio 3",
                Image = "beneficio_descuentos",
                Description = "Beneficios exclusivos y red de descuentos"
            };
            list.Add(beneficio3);
            // Replaces the collection, so the empty one created in the constructor is discarded.
            Benefits = list;
        }

        //metodo que valida si la sesión expiró en el MainPage
        private async Task SessionExpiredAsync()
        {
            if (IsBusy) { return; }

            await IsBusyFor(async () =>
            {
                // The user is marked logged out before anything else, so the state is cleared even
                // if the popup or fingerprint step fails.
                GlobalSetting.Logeado = false;
                sesionExpiradaBool = Preferences.Get("SesionExpiradaBool", false);

                //pequeño delay para darle tiempo al MainPage de remover las foto de perfil para que corra sin problemas
                await Task.Delay(2000);

                //si la sesión expiró se muestra el mensaje en el PopUp
                if (sesionExpiradaBool == true)
                {
                    var popUp = new PopUpPage("Sesión Expirada", "La sesión expiró por inactividad.");
                    await popupNavigation.PushAsync(popUp);
                    // The flag is cleared right after the popup is shown, so an expired session is
                    // announced only once.
                    Preferences.Set("SesionExpiradaBool", false);
                    //puede que no se ocupe, pero en caso de tener un token aún sin expirar y los parámetros de autenticación biometrica activados se pasa a la ventana de huella
                    var closePopUp = await popUp.PopupClosedTask;
                    // Fingerprint re-entry is offered only after the popup closes with a non-null
                    // result.
                    if (closePopUp != null)
                    {
                        var token = !string.IsNullOrEmpty(SettingsService.Token);
                        // Compares local time with the stored expiry; an expired or missing token
                        // skips biometrics.
                        var date = DateTime.Now < SettingsService.FechaExpiracionToken;
                        var biometricAuth = SettingsService.AutenticacionBiometrica;

                        // All three are required: a token, an expiry still in the future and
                        // biometric login enabled.
                        if (token && date && biometricAuth)
                        {
                            var request = new AuthenticationRequestConfiguration("Accesar a CalreNia", "Necesitamos validar tu identidad");
                            var result = await _fingerprint.AuthenticateAsync(request);

                            // Status and Authenticated are both checked; a cancel or fallback
                            // leaves the user on the intro screen.
                            if (result.Status == FingerprintAuthenticationResultStatus.Succeeded && result.Authenticated)
                            {
                                GlobalSetting.Logeado = true;
                                // Setting the flag back to true means the next trip to this page
                                // will show the expired message again.
                                Preferences.Set("SesionExpiradaBool", true);
                                SessionExpiredManager.StartSessionExpire();
                                SettingsService.AccesFromLogin = true;
                                // The absolute "//Main/Inicio" route resets the Shell stack, so
                                // back cannot return to the intro page.
                                await Shell.Current.GoToAsync("//Main/Inicio?newLogin=true");
                            }
                        }
                    }
                }
            });
        }
        
        public async Task validateGeoPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                // Relative navigation without animation; here a failure propagates to the caller's
                // catch and shows the connection popup.
                await Shell.Current.GoToAsync(nameof(LoginPage), false);
            }
            else if (status == PermissionStatus.Denied || status == PermissionStatus.Unknown)
            {
                // After a permanent denial the OS may return Denied without asking again, which
                // leads to the settings prompt below.
                var requestResult = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                if (requestResult == PermissionStatus.Granted)
                {
                    try
                    {
                        await Shell.Current.GoToAsync(nameof(LoginPage), false);
                    }
                    catch (Exception ex)
                    {
                        //si ocurre AppCenter se encarga de reportar en el log de analytics, ahí es posible analizar posibles soluciones y priorizarlas
                        //en este caso se presenta un error donde la app se abre pero la navegación de la application se inicializa muy tarde
                        //y no se puede redirigir a la segunda página (aun no se descubre por qué pasa)
                        var properties = new Dictionary<string, string> {
                        { "Error", ex.Message }
                        };
                        Analytics.TrackEvent("Error en intro viewModel Login", properties);
                    }
                }
                // Restricted or other statuses after the request do nothing, leaving the user on
                // this screen.
                if (requestResult == PermissionStatus.Denied)
                {
                    var popUp = new PopUpPage("Información", "Permiso denegado, verifique que haya otorgado el permiso de localización.");
                    await popupNavigation.PushAsync(popUp);
                    var closePopUp = await popUp.PopupClosedTask;
                    if (closePopUp != null)
                    {
                        // Opens the app's system settings so the user can grant location manually;
                        // they must tap login again afterwards.
                        AppInfo.Current.ShowSettingsUI();
                    }
                }
            }
        }
    }
}
