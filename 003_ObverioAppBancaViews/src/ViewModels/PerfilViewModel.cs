/*
 * Drives the profile screen. RefreshAsync copies the user's name and phone from settings, and
 * CerrarSesionAsync clears the stored session and returns to the login route. The token commands
 * open a bottom sheet showing a one-time code that is refreshed by a one-second countdown. _timer,
 * TokenOTPTime and CodigoValidacion are shared by the tick handler, the IsVisibleTokenOTP setter,
 * Salir and TokenOPTReset. OpenTokenOtpAsync must run before Salir, which uses the timer and sheet
 * it creates.
 */
using Obverio.App.Banca.Models.Entities.Authenticate;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Authenticate;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.BottomSheet;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class PerfilViewModel : ViewModelBase
    {
        #region Attributes
        private IAuthenticateService _authenticationService;
        private TokenOtpSheet sheet;
        private string _nombreCliente;
        private bool _isVisibleTokenOTP;
        private int _tokenOTPTime;
        private string _codigoValidacion;
        private string _telefono;
        System.Timers.Timer _timer;
        private string _appVersion;
        #endregion Attributes

        #region Properties
        public string NombreCliente
        {
            get => _nombreCliente;
            set => SetProperty(ref _nombreCliente, value);
        }

        public bool IsVisibleTokenOTP
        {
            set
            {
                SetProperty(ref _isVisibleTokenOTP, value);
                // Hiding the sheet stops the countdown and sets it back to 30 with no code. The
                // null check covers the case where the sheet is hidden before it was ever opened.
                if (!value && _timer != null)
                {
                    _timer.Stop();
                    TokenOPTReset();
                }
                

            }
            get => _isVisibleTokenOTP;
        }

        public int TokenOTPTime
        {
            set => SetProperty(ref _tokenOTPTime, value);
            get => _tokenOTPTime;
        }

        public string CodigoValidacion
        {
            set => SetProperty(ref _codigoValidacion, value);
            get => _codigoValidacion;
        }

        public string Telefono
        {
            set => SetProperty(ref _telefono, value);
            get => _telefono;
        }

        public string AppVersion
        {
            set => SetProperty(ref _appVersion, value);
            get => _appVersion;
        }
        #endregion Properties

        #region Commands
        public ICommand RefrechCommand { get; }

        public ICommand CerrarSesionCommand { get; }

        public ICommand OpenTokenOtpCommand { get; }

        public ICommand SalirCommand { get; }
        #endregion Commands

        #region Constructors
        public PerfilViewModel(IDialogService dialogService, 
            INavigationService navigationService, 
            ISettingsService settingsService,
            IAuthenticateService authenticateService) : base(dialogService, navigationService, settingsService)
        {
            _authenticationService = authenticateService;
            RefrechCommand = new AsyncRelayCommand(RefreshAsync);
            CerrarSesionCommand = new AsyncRelayCommand(CerrarSesionAsync);
            OpenTokenOtpCommand = new AsyncRelayCommand(OpenTokenOtpAsync);
            SalirCommand = new AsyncRelayCommand(Salir);
            // Built once at construction from the environment name and the app version; for
            // example, Dev and 1.4 give Dev-1.4.
            AppVersion = $"{GlobalSetting.Ambiente}-{AppInfo.Current.VersionString}";
        }
        #endregion Constructors

        private async Task RefreshAsync()
        {
            if(IsBusy)return;
            await IsBusyFor(async () =>
            {
                NombreCliente = SettingsService.NombreCompleto;
                Telefono = SettingsService.Telefono;
                // Each refresh also resets the countdown to 30 and clears any code being shown.
                TokenOPTReset();
            });
        }

        private async Task CerrarSesionAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                SettingsService.Token = "";
                // The token is emptied and the expiry is set one day in the past, so the stored
                // session holds neither a usable token nor a future expiry.
                SettingsService.FechaExpiracionToken = DateTime.Now.AddDays(-1);
                SettingsService.Logeado = false;
                // The logged-in flag is kept in two places, the settings service and the static
                // GlobalSetting, and both are cleared.
                global::Obverio.App.Banca.Models.Services.Settings.GlobalSetting.Logeado = false;
                SessionExpiredManager.StopSessionExpire();
                // The // prefix makes Login an absolute route, so it replaces the navigation stack
                // instead of pushing onto it.
                await Shell.Current.GoToAsync("//Login");
            });
        }

        /// <summary>
        /// Each call makes a new timer and sheet; an earlier timer is stopped and disposed first.
        /// </summary>
        private async Task OpenTokenOtpAsync()
        {
            if (_timer != null)
            {
                _timer.Elapsed -= Timer_Elapsed;
                _timer.Stop();
                _timer.Dispose();
            }
            sheet = new TokenOtpSheet(this);
            // ShowAsync is not awaited, so the timer below starts while the sheet is still
            // appearing.
            sheet.ShowAsync(true);

            _timer = new()
            {
                Interval = 1000,
            };
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();
        }

        async void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // At 30 a new code is due. The timer is stopped first so that no further tick runs
            // while the request is pending, and it restarts only when a response arrives; a null
            // response leaves it stopped.
            if (TokenOTPTime == 30)
            {
                _timer.Stop();
                await IsBusyFor(async () =>
                {
                    OptTokenResponse result = await _authenticationService.OptTokenAsync();
                    if (result != null)
                    {
                        CodigoValidacion = result.Token;
                        _timer.Start();
                    }
                });

            }
            // Counts down by one per tick and wraps 1 back to 30. Traced from a reset: the first
            // tick sees 30, fetches a code and sets 29; later ticks count down to 1, the next one
            // wraps to 30 and clears the code, and the tick after that fetches again.
            // System.Timers.Timer raises Elapsed on a thread-pool thread.
            TokenOTPTime = TokenOTPTime == 1 ? 30 : TokenOTPTime - 1;
            if (TokenOTPTime == 30)
            {
                CodigoValidacion = string.Empty;
            }
        }

        private async Task Salir()
        {
            if (IsBusy) return;
            // Uses the _timer and sheet set by OpenTokenOtpAsync, so that command must have run
            // first. DismissAsync is not awaited.
            _timer.Stop();
            sheet.DismissAsync(true);
            TokenOPTReset();
        }

        private void TokenOPTReset() {
            TokenOTPTime = 30;
            CodigoValidacion = string.Empty;
        }
    }
}
