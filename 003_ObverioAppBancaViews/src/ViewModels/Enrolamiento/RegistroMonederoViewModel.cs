/*
 * Drives wallet enrolment: it checks the form, registers the card number and activation code with
 * the onboarding service, sends SMS and email codes, checks the SMS code and then moves the user
 * to the next onboarding page. Continue is the entry point. The server's screen number picks
 * either the fresh path or the resume path. On the fresh path (0) both codes are sent with the SMS
 * popup, then ValidarCodigo and UpdateDataAsync run. On the resume path (1 to 4) the banner is
 * shown and ValidarCodigo2 routes by _onboardingStatus. OnBoardingModel, _parameters and
 * _onboardingStatus are written by Continue and read by the later steps, so Continue must run
 * first; failures surface as popups.
 */
using System.Windows.Input;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Enrolamiento;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Mopups.Interfaces;
using Mopups.Pages;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Helpers;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento
{
    /// <summary>
    /// Bound to the wallet registration page. The constructor wires every command, and each server
    /// call runs inside IsBusyFor from ViewModelBase.
    /// </summary>
    public class RegistroMonederoViewModel : ViewModelBase
    {
        private readonly IAccountService _accountService;
        /// <summary>
        /// Assigned at the end of the constructor and used for every message shown to the user,
        /// including the validation errors.
        /// </summary>
        private IPopupNavigation popupNavigation;
        private readonly IOnBoardingService _onBoardingService;
        private readonly IRegistroService _registroService;
        /// <summary>
        /// Backing list for the country picker; the constructor fills it with two entries.
        /// </summary>
        private ObservableCollection<CodigoPais> codigosPaises;
        private CodigoPais _paisSeleccionado;
        private bool _isVisibleValidation;
        private string _monedero;
        private string _codigo;
        private string _telefono;
        private string _email;
        private string _fechaVencimiento;
        private string _codigoValidacion;
        private string _codigoValidacion2;
        /// <summary>
        /// Opened by EnviarCodigo and EnviarCodigoEmail when they succeed on the fresh path, and
        /// closed after a successful code check.
        /// </summary>
        private bool _isSmsPopupOpen;
        /// <summary>
        /// Shown on the resume path (screen numbers 1 to 4) and hidden by
        /// CloseOnboardingPopupCommand.
        /// </summary>
        private bool _isOpenEnterMonederoBanner;
        private OnBoardingModel _onBoardingModel;
        /// <summary>
        /// Exposes _onboardingStatus without raising change notification, so a binding is not told
        /// when Continue changes it.
        /// </summary>
        public string OnboardingStatus => _onboardingStatus;
        /// <summary>
        /// Stays "0" until Continue gets a screen number from 1 to 4 and stores it as text;
        /// ValidarCodigo2 switches on it. Continue never resets it.
        /// </summary>
        private string _onboardingStatus;
        /// <summary>
        /// Screen number from the last registration response, copied into
        /// OnBoardingModel.PantallaOb.
        /// </summary>
        private int pantallaOb;
        /// <summary>
        /// Client id from the last registration response; on the card-already-assigned reply it
        /// comes from IdClienteMonedero.
        /// </summary>
        private long idCliente;

        public bool IsOpenEnterMonederoBanner
        {
            get => _isOpenEnterMonederoBanner;
            set => SetProperty(ref _isOpenEnterMonederoBanner, value);
        }

        public ObservableCollection<CodigoPais> CodigosPaises
        {
            get => codigosPaises;
            set
            {
                codigosPaises = value;
                OnPropertyChanged(nameof(CodigosPaises));
            }
        }
        public CodigoPais PaisSeleccionado
        {
            get => _paisSeleccionado;
            set
            {
                _paisSeleccionado = value;
                OnPropertyChanged(nameof(PaisSeleccionado));
            }
        }
        public bool IsVisibleValidation
        {
            get => _isVisibleValidation;
            set => SetProperty(ref _isVisibleValidation, value);
        }
        public string Monedero
        {
            get => _monedero;
            set => SetProperty(ref _monedero, value);
        }
        public string Codigo
        {
            get => _codigo;
            set => SetProperty(ref _codigo, value);
        }
        public string Telefono
        {
            get => _telefono;
            set => SetProperty(ref _telefono, value);
        }
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }
        public string FechaVencimiento
        {
            get => _fechaVencimiento;
            set => SetProperty(ref _fechaVencimiento, value);
        }
        public bool IsSmsPopupOpen
        {
            get => _isSmsPopupOpen;
            set => SetProperty(ref _isSmsPopupOpen, value);
        }
        public string CodigoValidacion
        {
            get => _codigoValidacion;
            set => SetProperty(ref _codigoValidacion, value);
        }
        public string CodigoValidacion2
        {
            get => _codigoValidacion2;
            set => SetProperty(ref _codigoValidacion2, value);
        }
        /// <summary>
        /// The setter raises no change notification. Continue replaces the whole model on each
        /// registration that gets past the error checks, and the later steps read IdCliente and
        /// DatosPersonales from it.
        /// </summary>
        public OnBoardingModel OnBoardingModel
        {
            get => _onBoardingModel;
            set { _onBoardingModel = value; }
        }
        public ICommand RefreshCommand { get; set; }
        public ICommand ContinueCommand { get; set; }
        public ICommand EnviarCodigoCommand { get; set; }
        public ICommand EnviarCodigo2Command { get; set; }
        public ICommand ValidacionCommand { get; set; }
        public ICommand Validacion2Command { get; set; }
         public ICommand CloseOnboardingPopupCommand { get; }
        

        /// <summary>
        /// Navigation parameters for the resume path. Continue puts the model under
        /// "OnBoardingModel" only on that path, and ValidarCodigo2 passes the dictionary to the
        /// target page.
        /// </summary>
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();
        
        public RegistroMonederoViewModel(IPopupNavigation popupNavigation,IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService,
            IAccountService accountService, IOnBoardingService onBoardingService, IRegistroService registroService) : base(dialogService, navigationService, settingsService)
        {
            _accountService = accountService;
            _onBoardingService = onBoardingService;
            _registroService = registroService;
            // Seeds the picker with +52 and +1; the first entry becomes the default selection.
            codigosPaises = new ObservableCollection<CodigoPais>();
            codigosPaises.Add(new CodigoPais() { Icon = "flag_for_mexico", Codigo = "+52" });
            codigosPaises.Add(new CodigoPais() { Icon = "flag_for_united_states", Codigo = "+1" });
            // Assigning the same collection through the property raises change notification for
            // CodigosPaises.
            CodigosPaises = codigosPaises;
            PaisSeleccionado = codigosPaises.FirstOrDefault();
            RefreshCommand = new AsyncRelayCommand(Refresh);
            ContinueCommand = new AsyncRelayCommand(Continue);
            EnviarCodigoCommand = new AsyncRelayCommand(EnviarCodigo);
            EnviarCodigo2Command = new AsyncRelayCommand(EnviarCodigo2);
            ValidacionCommand = new AsyncRelayCommand(ValidarCodigo);
            Validacion2Command = new AsyncRelayCommand(ValidarCodigo2);
            CloseOnboardingPopupCommand = new AsyncRelayCommand(CloseOnboardingPopupAsync);
            this.popupNavigation = popupNavigation;
            // Set through the fields, so no change notification is raised for these initial
            // values.
            _isOpenEnterMonederoBanner = false;
            _onboardingStatus = "0";

        }

        /// <summary>
        /// Hides the resume banner; ignored while another command is busy.
        /// </summary>
        private async Task CloseOnboardingPopupAsync()
        {
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {
                
                IsOpenEnterMonederoBanner = false;
            });
        }

        /// <summary>
        /// Only ensures OnBoardingModel is not null. Nothing is awaited, so it completes
        /// synchronously.
        /// </summary>
        private async Task Refresh()
        {
            if (IsBusy)
            {
                return;
            }
            if (OnBoardingModel == null)
            {
                OnBoardingModel = new OnBoardingModel();
            }
        }

        /// <summary>
        /// Validates the form, registers the wallet and chooses the next step from the returned
        /// screen number. A tap while busy is ignored.
        /// </summary>
        private async Task Continue()
        {
            if (IsBusy)
            {
                return;
            }

            // Validation runs before IsBusyFor, so its popups appear outside the busy scope.
            if (!await Validations())
                return;
            await IsBusyFor(async () =>
            {
                try
                {
                    // GetLastKnownLocationAsync can return null when no cached fix exists; the
                    // coordinates are then sent as null.
                    var responsedataLocation = await Geolocation.Default.GetLastKnownLocationAsync();
                    // A new GUID on each call, so each attempt sends a different IdDispositivo;
                    // UpdateDataAsync later sends GetDeviceInfo's ID instead.
                    string idDispositivo = Guid.NewGuid().ToString();

                    // Latitude and longitude are formatted with double.ToString, which follows the
                    // current culture.
                    var request = new RegisterRequest()
                    {
                        Membresia = Monedero,
                        Codigo = Codigo,
                        Email = Email,
                        Telefono = Telefono,
                        OnBoardingType = "Monedero",
                        Tipo = "1",
                        Latitud = responsedataLocation?.Latitude.ToString(),
                        Longitud = responsedataLocation?.Longitude.ToString(),
                        IdDispositivo = idDispositivo
                    };

                    var response = await _onBoardingService.NuevoRegistro(request);
                    // A null response skips everything below without a message.
                    if (response != null)
                    {
                        // An exact, case-sensitive match against the server text. That reply
                        // carries on using PantallaObMonedero and IdClienteMonedero; any other
                        // error shows a popup and stops before the model is rebuilt.
                        if (response.Error)
                        {
                            if (response.Message.Equals("La tarjeta ya ha sido asignada a otro usuario."))
                            {
                                pantallaOb = response.PantallaObMonedero;
                                idCliente = response.IdClienteMonedero;
                            }
                            else
                            {
                                // The server message is shown between dashes, the format used for
                                // every error reply in this class.
                                await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                                return;
                            }
                        }
                        else
                        {
                            pantallaOb = response.Result.PantallaOb;
                            idCliente = response.Result.IdCliente;
                        }


                        
                            
                            // A fresh model is built each time. EnviarCodigo and EnviarCodigo2
                            // read IdCliente from it, so it must be set before those calls.
                            OnBoardingModel = new OnBoardingModel();
                            OnBoardingModel.IdCliente = idCliente;
                            OnBoardingModel.PantallaOb = pantallaOb;
                            OnBoardingModel.DatosPersonales = new DatosPersonalesOnBoarding
                            {
                                Telefono = Telefono, 
                                CorreoElectronico = Email
                            };
                            OnBoardingModel.DatosMonedero = new DatosMonederoOnBoarding
                            {
                                Numero = Monedero,
                                CodigoActivacion = Codigo
                            };
                            OnBoardingModel.DatosPersonales = new DatosPersonalesOnBoarding
                            {
                                Telefono = Telefono,
                                CorreoElectronico = Email,
                                    
                                
                            };
                            // Screen 0 is the fresh path: the SMS code, then the email code, each
                            // opening the SMS popup, with ValidarCodigo as the next step. Example:
                            // Result.PantallaOb = 0 leaves _onboardingStatus and _parameters as
                            // they were.
                            if (pantallaOb == 0)
                            {
                                await EnviarCodigo();

                                await EnviarCodigoEmail(); 
                            }
                            else
                            {
                                

                                // Only the resume path hands the model to the next page through
                                // _parameters.
                                _parameters["OnBoardingModel"] = OnBoardingModel;
                                    
                                // Screens 1 to 4 all show the banner and send both codes without
                                // opening the popup. They differ only in the status string that
                                // ValidarCodigo2 later maps to a page. A value above 4 or below 0
                                // stores the parameters and does nothing else.
                                if (pantallaOb == 1)
                                {
                                        

                                    IsOpenEnterMonederoBanner = true;
                                    // Called inside Continue's IsBusyFor. If IsBusy is still set
                                    // at this point, EnviarCodigo2 schedules a retry and returns
                                    // at once.
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "1";
                                }
                                if (pantallaOb == 2)
                                {
                                    IsOpenEnterMonederoBanner = true;
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "2";
                                }

                                if (pantallaOb == 3)
                                {
                                        
                                    IsOpenEnterMonederoBanner = true;  
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "3";
                                }

                                if (pantallaOb == 4)
                                {
                                         
                                    IsOpenEnterMonederoBanner = true;
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "4";
                                }
                            }
                    }
                }
                catch (Exception ee)
                {
                    // IndexOf > 0 matches only when the gateway name appears after the first
                    // character. Example: for "Error in Obverio.ApiGateway" the index is 9, so the
                    // generic text is shown; other messages get the exception text appended.
                    if (ee.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al procesar la información {ee.Message}"), true);
                    }
                }
            });
        }

        /// <summary>
        /// Sends the email code and opens the SMS popup on success. While IsBusy is set, it waits
        /// 500 ms and starts itself again without awaiting. The caller's await therefore returns
        /// before the email is sent, and the retry repeats every 500 ms until IsBusy clears.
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
                    var response = await _onBoardingService.EnviarCodigoEmail(Email);
                    // An error reply shows the server message and leaves IsSmsPopupOpen unchanged.
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                        return;
                    }

                    IsSmsPopupOpen = true;
                }
                catch (Exception ex)
                {
                    // Both branches show the same text; they differ only in the surrounding
                    // dashes.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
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
        /// The same email send as EnviarCodigoEmail, but it leaves IsSmsPopupOpen unchanged, for
        /// the resume path where the banner is shown instead.
        /// </summary>
        private async Task EnviarCodigoEmail2()
        {
            if (IsBusy)
            {
                await Task.Delay(500);
                EnviarCodigoEmail2();
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    var response = await _onBoardingService.EnviarCodigoEmail(Email);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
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
        /// Checks the fields in order and stops at the first missing one with its own popup, so
        /// only one message appears per tap. Null or empty strings count as missing; values made
        /// only of whitespace pass.
        /// </summary>
        private async Task<bool> Validations()
        {
            if (string.IsNullOrEmpty(Monedero))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "El Número de monedero es requerido"), true);
                return false;
            }

            if (string.IsNullOrEmpty(Codigo))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "El Código de activación es requerido"), true);
                return false;
            }

            // Only checked for null; the request built in Continue does not read PaisSeleccionado.
            if (PaisSeleccionado == null)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "El Código de País es requerido"), true);
                return false;
            }

            if (string.IsNullOrEmpty(Telefono))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "El Télefono es requerido"), true);
                return false;
            }

            if (string.IsNullOrEmpty(Email))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "El Correo Electrónico es requerido"), true);
                return false;
            }

            return true;
        }

        #region GetSMSCode

        /// <summary>
        /// Sends the SMS code for Telefono and the model's client id, and opens the SMS popup on
        /// success. It reads _onBoardingModel.IdCliente, so Continue must have built the model
        /// first; with a null model the exception is caught below and the generic message is shown.
        /// The IsBusy retry works as in EnviarCodigoEmail.
        /// </summary>
        private async Task EnviarCodigo()
        {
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
                    var response = await _onBoardingService.EnviaCodigoCelular(Telefono, _onBoardingModel.IdCliente);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                        return;
                    }

                    IsSmsPopupOpen = true;
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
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
        /// The same SMS send as EnviarCodigo, without opening the popup; used on the resume path.
        /// </summary>
        private async Task EnviarCodigo2()
        {
            if (IsBusy)
            {
                await Task.Delay(500);
                EnviarCodigo2();
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    var response = await _onBoardingService.EnviaCodigoCelular(Telefono, _onBoardingModel.IdCliente);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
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

        #endregion

        #region Validate SMS Code

        /// <summary>
        /// Checks CodigoValidacion against Telefono. On success it closes the popup and starts
        /// UpdateDataAsync. An error reply leaves the popup open so the user can retry.
        /// </summary>
        private async Task ValidarCodigo()
        {
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    var response = await _onBoardingService.ValidaCodigoCelular(Telefono, CodigoValidacion);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                        return;
                    }
                    else
                    {
                        IsSmsPopupOpen = false;
                    }
                    // Not awaited, so ValidarCodigo's busy scope can end while the client update
                    // and navigation are still running.
                    UpdateDataAsync();
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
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
        /// Checks CodigoValidacion2 and routes by _onboardingStatus. "0" runs UpdateDataAsync. "1"
        /// to "4" go to TipoIDPage, SelfiePage, DatosPersonalesPage and ContrasenaPage, with
        /// _parameters carrying the model. Any other value only logs.
        /// </summary>
        private async Task ValidarCodigo2()
        {
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    var response = await _onBoardingService.ValidaCodigoCelular(Telefono, CodigoValidacion2);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                        return;
                    }
                    else
                    {
                        // Example: Continue received PantallaOb 2, so the status is "2" and a
                        // valid code opens SelfiePage with the model.
                        switch (_onboardingStatus)
                        {
                            case "0":
                                // Not awaited. UpdateDataAsync builds its own parameters, so it
                                // does not depend on _parameters.
                                UpdateDataAsync();
                                break;
                            case "1":
                               await Shell.Current.GoToAsync("TipoIDPage", true, _parameters);
                                Console.WriteLine("Debug: 1 Mandar a INE");
                                break;
                            case "2":
                                await Shell.Current.GoToAsync("SelfiePage", true, _parameters);
                                Console.WriteLine("Debug: 2 Mandar a Retos : _parameters  " +  _parameters?.ToString());
                                break;
                            case "3":
                                Console.WriteLine("Debug: 1 Mandar a Formulario");
                                await Shell.Current.GoToAsync("DatosPersonalesPage", true, _parameters);
                                break;
                            case "4":
                                Console.WriteLine("Debug: 1 Mandar a Firma");
                                await Shell.Current.GoToAsync("ContrasenaPage", true, _parameters);
                                break;
                            default:
                                Console.WriteLine("Debug: Default");
                                break;
                        }

                        // Runs after the navigation has been awaited. On an error reply above, the
                        // popup stays open.
                        IsSmsPopupOpen = false;
                    }
                   
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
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

        #endregion

        /// <summary>
        /// Saves a partial client record with most text fields blank, then opens TipoIDPage with
        /// the model. It needs OnBoardingModel and its DatosPersonales, which Continue sets. Unlike
        /// the commands, it does not return early when IsBusy is set.
        /// </summary>
        private async Task UpdateDataAsync()
        {
            await IsBusyFor(async () =>
            {
                var getDeviceInfo = new GetDeviceInfo();
                var idDispositivo = getDeviceInfo.GetDeviceId();
                var model = DeviceInfo.Model.ToString();

                // FechaNacimiento comes from DatosPersonales, which Continue fills with phone and
                // email only.
                var request = new RegistroClienteRequest
                {
                    IdCliente = OnBoardingModel.IdCliente,
                    OnboardingCompleto = 0,
                    Nombre = "",
                    ApellidoPaterno = "",
                    ApellidoMaterno = "",
                    FechaNacimiento = OnBoardingModel.DatosPersonales.FechaNacimiento,
                    Curp = "",
                    Email = OnBoardingModel.DatosPersonales.CorreoElectronico,
                    Sexo = "",
                    EntidadNacimiento = "",
                    PaisNacimiento = "",
                    Password = "",
                    PasswordConfirm = "",
                    Rfc = "",
                    Actividad = "",
                    CoincidenciaFacial = "",
                    SinPassword = 2,
                    OnboardingPantallaPendiente = 1,
                    IdDispositivo = idDispositivo,
                    DeviceModel = model,
                    idNacionalidad = 0,
                    idPais = 0,
                    Nacionalidad = ""
                };

                try
                {
                    // On an error reply or an exception, a popup is shown and the method returns,
                    // so navigation happens only after a successful save.
                    var response = await _registroService.RegistroCliente(request);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"), true);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }

                    return;
                }

                // A new dictionary is built here rather than reusing _parameters, which Continue
                // leaves unfilled on the fresh path.
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "OnBoardingModel", OnBoardingModel }
                };
                await Shell.Current.GoToAsync("TipoIDPage", true, parameters);
            });
        }
    }
}
