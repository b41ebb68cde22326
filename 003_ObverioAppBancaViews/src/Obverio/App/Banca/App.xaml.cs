using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Handlers;
using Plugin.Fingerprint.Abstractions;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Models.Services.Spei;
using Microsoft.Maui.Controls;
using Obverio.App.Banca.Models.Entities.Notificaciones;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Views;

namespace Obverio.App.Banca
{
    public partial class App : Application
    {
        ScanQrViewModel _qrViewModel;
        ISettingsService _settingsService;
        INavigationService _navigationService;

        IFingerprint _fingerprint;
        IntroViewModel _viewModel;
        ISpeiService _speiService;

        public static bool IsOnboarding { get; set; }

        public App(
                ISettingsService settingsService,
                IFingerprint fingerprint,
                ISpeiService speiService,
                INavigationService navigationService,
                IntroViewModel viewModel,
                ScanQrViewModel qrViewModel
            )
        {
            _settingsService = settingsService;
            _fingerprint = fingerprint;

            // These values must be stored before SetStyles runs, because SetStyles reads the
            // colours back from the settings service.
            _settingsService.DefaultEndpoint = GlobalSetting.DefaultEndpoint;
            _settingsService.PrimaryColor = GlobalSetting.PrimaryColor;
            _settingsService.SecondaryColor = GlobalSetting.SecondaryColor;
            _settingsService.AccesFromLogin = true;


            _navigationService = navigationService;
            _viewModel = viewModel;
            _qrViewModel = qrViewModel;
            _speiService = speiService;

            // Loads App.xaml, including the merged colour dictionaries; SetStyles later overwrites
            // the Primary and Secondary keys with the brand colours.
            InitializeComponent();
            IsOnboarding = false;
            // Handlers are appended before the first page is created so that its controls already
            // get these mappings.
            SetHandlers();
            SetMainPage();
            SetMessages();
            SetStyles();
        }

        //Aplica estilos directamente a algunos controles
        public void SetHandlers()
        {
#if ANDROID
            // Every page handler runs this mapping, but only ContentPageBase pages get the
            // screenshot handler; a page mapped more than once gets one more subscription each
            // time.
            PageHandler.Mapper.AppendToMapping("ContentPageBase", (handler, view) =>
            {
                if (view is ContentPageBase contentPageBase)
                {
                    contentPageBase.OnDrawBitmap += (sender, args) =>
                    {
                        // Assumes the platform view nests three ViewGroup levels and draws the
                        // innermost first child; if that layout changes, the casts throw or
                        // capture the wrong view.
                        var rootView = ((global::Android.Views.ViewGroup)((global::Android.Views.ViewGroup)(handler.PlatformView as global::Android.Views.ViewGroup).GetChildAt(0))
                        .GetChildAt(0)).GetChildAt(0);

                        var width = rootView.Width;
                        var height = rootView.Height;

                        // CreateBitmap throws if width or height is zero, so this only works once
                        // the page has been laid out.
                        var b = global::Android.Graphics.Bitmap.CreateBitmap(width, height, global::Android.Graphics.Bitmap.Config.Argb8888);
                        var c = new global::Android.Graphics.Canvas(b);

                        rootView.Draw(c);
                        var stream = new MemoryStream();
                        // PNG is lossless, so the quality value of 100 has no effect; the bytes
                        // are handed back through the event args for the page to use.
                        b.Compress(global::Android.Graphics.Bitmap.CompressFormat.Png, 100, stream);
                        var bytes = stream.ToArray();
                        args.ImageTransfer = bytes;
                    };

                }
            });

            // A transparent native background removes the Android underline, which is drawn as
            // part of the background.
            EntryHandler.Mapper.AppendToMapping("BorderlessEntry", (handler, entry) =>
            {
                if (entry is BorderlessEntry)
                {
                    handler.PlatformView.SetBackgroundColor(Colors.Transparent.ToPlatform());
                }
            });


            EditorHandler.Mapper.AppendToMapping("BorderlessEditor", (handler, editor) =>
            {
                if (editor is BorderlessEditor)
                {
                    handler.PlatformView.SetBackgroundColor(Colors.Transparent.ToPlatform());
                }
            });
            DatePickerHandler.Mapper.AppendToMapping("BorderlessDatePicker", (handler, entry) =>
            {
                if (entry is BorderlessDatePicker)
                {
                    handler.PlatformView.SetBackgroundColor(Colors.Transparent.ToPlatform());
                }
            });

            PickerHandler.Mapper.AppendToMapping("BorderlessPicker", (handler, picker) =>
            {
                if (picker is BorderlessPicker)
                {
                    handler.PlatformView.SetBackgroundColor(Colors.Transparent.ToPlatform());
                }
            });


            SwitchHandler.Mapper.AppendToMapping("CustomSwitch", (handler, view) =>
            {
            });
#endif
        }

        async void SetMainPage()
        {
            var rootView = new AppShell(_navigationService, _settingsService);

            MainPage = rootView;
        }

        protected override async void OnStart()
        {
            base.OnStart();

            // Location is only requested while the user allows it; a denial or an unsupported,
            // disabled or unpermitted feature turns the flag off, so later starts stop asking.
            if (_settingsService.AllowGpsLocation)
            {
                await GetGpsLocation();
            }
            await GetPermissionsCamera();

            // OnResume is called directly so that resume logic also runs on first start.
            OnResume();
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        private void SetMessages()
        {
            MessagingCenter.Subscribe<App>(Application.Current, "IniciarSesion", (sender) =>
            {
                IniciarSesion();

            });

            MessagingCenter.Subscribe<App>(Application.Current, "CerrarSesion", (sender) =>
            {

                CerrarSesion();

            });

            MessagingCenter.Subscribe<Shell, NotificacionP>(Microsoft.Maui.Controls.Application.Current, "OpenFromNotificationBar", (sender, args) =>
            {
                OpenPageNotificacion(sender, args);
            });
        }

        private void SetStyles()
        {
            // Color.FromArgb parses a hex string; Primary and Secondary are replaced with the
            // values loaded from settings.
            Microsoft.Maui.Controls.Application.Current.Resources["Primary"] = Color.FromArgb(_settingsService.PrimaryColor);
            Microsoft.Maui.Controls.Application.Current.Resources["Secondary"] = Color.FromArgb(_settingsService.SecondaryColor);

        }

        async void CerrarSesion()
        {
            // Pops back to the root page so that only the login route is left on the stack.
            while (Shell.Current.Navigation.NavigationStack.Count > 1)
            {
                await Shell.Current.Navigation.PopAsync();
            }
            await Shell.Current.GoToAsync(nameof(LoginPage),false);
        }

        void IniciarSesion()
        {

            // Replacing MainPage builds a new Shell, which discards all previous navigation state.
            MainPage = new AppShell(_navigationService, _settingsService);
        }


        async Task GetGpsLocation()
        {
            try
            {
                var status = await global::Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<global::Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();

                if (status != PermissionStatus.Granted)
                {
                    status = await global::Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<global::Microsoft.Maui.ApplicationModel.Permissions.LocationWhenInUse>();
                }

                if (status == PermissionStatus.Granted)
                {
                    var location = await global::Microsoft.Maui.Devices.Sensors.Geolocation.GetLocationAsync(new global::Microsoft.Maui.Devices.Sensors.GeolocationRequest
                    {
                        DesiredAccuracy = global::Microsoft.Maui.Devices.Sensors.GeolocationAccuracy.High,
                    }, CancellationToken.None).ConfigureAwait(false);

                    if (location != null)
                    {
                        // ToString uses the current culture, so the decimal separator depends on
                        // device locale.
                        _settingsService.Latitud = location.Latitude.ToString();
                        _settingsService.Longitud = location.Longitude.ToString();
                    }
                }
                else
                {
                    _settingsService.AllowGpsLocation = false;
                }
            }
            catch (Exception ex)
            {
                if (ex is global::Microsoft.Maui.ApplicationModel.FeatureNotSupportedException || ex is global::Microsoft.Maui.ApplicationModel.FeatureNotEnabledException || ex is global::Microsoft.Maui.ApplicationModel.PermissionException)
                {
                    _settingsService.AllowGpsLocation = false;
                }
                // Unable to get location
            }
        }

        async Task GetPermissionsCamera()
        {
            try
            {
                var status = await global::Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();

                if (status != PermissionStatus.Granted)
                {
                    status = await global::Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
                }

            }
            catch (Exception)
            {
            }
        }


        private async void OpenPageNotificacion(Shell arg1, NotificacionP notificacion)
        {
            if (GlobalSetting.Logeado)
            {

                if (notificacion.PageToOpen == "AutorizacionTransferencia")
                {
                    // Clears the stack so the tab switch below lands on the root of the tab.
                    while (Shell.Current.Navigation.NavigationStack.Count > 1)
                    {
                        await Shell.Current.Navigation.PopAsync();
                    }
                    // Navigation only runs when the main page is an AppShell, since Shell.Current
                    // is used above.
                    if (this.MainPage.GetType() == typeof(AppShell))
                    {
                        // Goes to Perfil and then back to Inicio after a 500 ms pause, so that
                        // Inicio is shown again even when it is already the current tab.
                        await Shell.Current.GoToAsync($"//Main/Perfil");
                        await Task.Delay(500);
                        await Shell.Current.GoToAsync($"//Main/Inicio");
                    }
                }
            }
            else
            {
                // When the user is not signed in the notification is only logged and nothing is
                // opened.
                System.Console.WriteLine("Favor de iniciar sesion para continuar...");
            }
        }
    }
}
