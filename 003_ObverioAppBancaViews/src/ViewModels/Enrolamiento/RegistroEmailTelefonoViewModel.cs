/*
 * Drives the enrolment screen where the user enters a country code, a phone number and an email,
 * then confirms a code sent to them. Refresh clears the inputs, creates OnBoardingModel if it is
 * missing, and loads two country codes. Continue checks the form, registers the attempt, stores
 * the server's IdCliente and PantallaOb, sends the phone and email codes, and keeps PantallaOb as
 * _onboardingStatus. Validacion checks a 4-character code and uses that status to pick the next
 * page. Refresh must run before Continue, and Continue before Validacion, because each reads state
 * the earlier one sets.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Enrolamiento;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Mopups.Interfaces;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento
{
    public class RegistroEmailTelefonoViewModel : ViewModelBase
    {
        private readonly IAccountService _accountService;
        private readonly IOnBoardingService _onBoardingService;
        /// <summary>
        /// Every message in this class is shown as a PopUpPage pushed through this navigator. It is
        /// set in the constructor.
        /// </summary>
        private IPopupNavigation popupNavigation;

        private readonly IRegistroService _registroService;

        private ObservableCollection<CodigoPais> _codigosPaises;
        private CodigoPais _paisSeleccionado;
        private string _telefono;
        private string _email;
        private bool _isVisibleValidacion;
        private OnBoardingModel _onBoardingModel = null;
        private string _code1;
        private string _code2;
        private string _code3;
        private string _code4;
        private string _code5;
        private string _codigoValidacion;
        private bool _isSmsPopupOpen;
        private bool _isOpenEnterOnboBanner;
        private bool _isCancelarOnboButtonEnabled;
        private bool _isAceptarOnboButtonEnabled;
        /// <summary>
        /// Holds "0" to "4", copied from PantallaOb in Continue and read by the switch in
        /// Validacion. It starts at "0" and is set back to "0" when Continue registers a new
        /// enrolment.
        /// </summary>
        private string _onboardingStatus;

        /// <summary>
        /// Read-only view of _onboardingStatus. Only the constructor and Continue assign the
        /// backing field.
        /// </summary>
        public string OnboardingStatus
        {
            get => _onboardingStatus;
        }

        public bool IsCancelarOnboButtonEnabled
        {
            get => _isCancelarOnboButtonEnabled;
            set => SetProperty(ref _isCancelarOnboButtonEnabled, value);
        }

        public bool IsAceptarOnboButtonEnabled
        {
            get => _isAceptarOnboButtonEnabled;
            set => SetProperty(ref _isAceptarOnboButtonEnabled, value);
        }

        public ObservableCollection<CodigoPais> CodigosPaises
        {
            get => _codigosPaises;
            set => SetProperty(ref _codigosPaises, value);
        }

        public CodigoPais PaisSeleccionado
        {
            get => _paisSeleccionado;
            set => SetProperty(ref _paisSeleccionado, value);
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

        public bool IsVisibleValidacion
        {
            get => _isVisibleValidacion;
            set => SetProperty(ref _isVisibleValidacion, value);
        }

        /// <summary>
        /// The setter raises no change notice. Refresh creates the model when it is null, and
        /// Continue fills IdCliente, PantallaOb and DatosPersonales. This same object is handed to
        /// the next pages.
        /// </summary>
        public OnBoardingModel OnBoardingModel
        {
            get => _onBoardingModel;
            set
            {
                _onBoardingModel = value;
            }
        }
        /// <summary>
        /// Validacion accepts only a value of exactly 4 characters. It sets this to null after a
        /// successful check.
        /// </summary>
        public string CodigoValidacion
        {
            get => _codigoValidacion;
            set => SetProperty(ref _codigoValidacion, value);
        }

        public string Code1
        {
            get => _code1;
            set => SetProperty(ref _code1, value);
        }

        public string Code2
        {
            get => _code2;
            set => SetProperty(ref _code2, value);
        }

        public string Code3
        {
            get => _code3;
            set => SetProperty(ref _code3, value);
        }

        public string Code4
        {
            get => _code4;
            set => SetProperty(ref _code4, value);
        }

        public string Code5
        {
            get => _code5;
            set => SetProperty(ref _code5, value);
        }

        public bool IsSmsPopupOpen // Bandera para mostrar el popupcontrol
        {
            get => _isSmsPopupOpen;
            set
            {
                SetProperty(ref _isSmsPopupOpen, value);
            }
        }

        public bool IsOpenEnterOnboBanner
        {
            get => _isOpenEnterOnboBanner;
            set => SetProperty(ref _isOpenEnterOnboBanner, value);
        }

        public ICommand RefreshCommand { get; set; }
        public ICommand ContinueCommand { get; set; }
        public ICommand ValidacionCommand { get; set; }
        public ICommand EnviarCodigoCommand { get; set; }
        public ICommand EnviarCodigo2Command { get; set; }

        public ICommand OpenWhatsAppCommand { get; set; }



        public ICommand CloseOnboardingPopupCommand { get; }

        /// <summary>
        /// Continue fills this under the key "OnBoardingModel" for PantallaOb 1 to 4. Validacion
        /// passes it to navigation for statuses "2" to "4".
        /// </summary>
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        /// <summary>
        /// Wires each command to its private async method. The screen starts with the banner
        /// closed, both onboarding buttons enabled and status "0".
        /// </summary>
        public RegistroEmailTelefonoViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService,
        IAccountService accountService, IOnBoardingService onBoardingService, IRegistroService registroService
        ) : base(dialogService, navigationService, settingsService)
        {
            _accountService = accountService;
            _onBoardingService = onBoardingService;
            _registroService = registroService;

            RefreshCommand = new AsyncRelayCommand(Refresh);
            ContinueCommand = new AsyncRelayCommand(Continue);
            ValidacionCommand = new AsyncRelayCommand(Validacion);
            EnviarCodigoCommand = new AsyncRelayCommand(EnviarCodigo);
            EnviarCodigo2Command = new AsyncRelayCommand(EnviarCodigo2);
            OpenWhatsAppCommand = new AsyncRelayCommand(OpenWhatsApp);

            CloseOnboardingPopupCommand = new AsyncRelayCommand(CloseOnboardingPopupAsync);


            this.popupNavigation = popupNavigation;

            IsOpenEnterOnboBanner = false;

            _isCancelarOnboButtonEnabled = true;
            _isAceptarOnboButtonEnabled = true;

            _onboardingStatus = "0";
        }

        /// <summary>
        /// Returns at once if IsBusy. Otherwise it opens a WhatsApp send link built from
        /// SettingsService.TelefonoWhatsapp and a URL-escaped fixed help message. A failure to
        /// launch is only written to the console.
        /// </summary>
        private async Task OpenWhatsApp()
        {
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    // Mensaje que se envía al número de ayuda
                    string mensaje = "Hola, necesito ayuda con mi registro";

                    // Abrir la aplicación de WhatsApp con MAUI Essentials
                    await Launcher.OpenAsync(new Uri($"https://api.whatsapp.com/send?phone=" + SettingsService.TelefonoWhatsapp + "&text=" + Uri.EscapeDataString(mensaje)));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error al abrir WhatsApp: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// Closes the banner that Continue opens for PantallaOb 1 to 4.
        /// </summary>
        private async Task CloseOnboardingPopupAsync()
        {
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                IsOpenEnterOnboBanner = false;
            });
        }

        private async Task Refresh()
        {
            if (IsBusy)
            {
                return;
            }

            // A new collection is created before CodigosPaisesAsync adds entries, so each Refresh
            // ends with exactly two codes rather than appending more.
            CodigosPaises = new();
            PaisSeleccionado = null;

            // An existing model is kept, so any data already in it survives a refresh.
            if (OnBoardingModel == null)
            {
                OnBoardingModel = new OnBoardingModel();
            }
            IsVisibleValidacion = false;
            Telefono = string.Empty;
            Email = string.Empty;
            Code1 = string.Empty;
            Code2 = string.Empty;
            Code3 = string.Empty;
            Code4 = string.Empty;
            Code5 = string.Empty;

            await IsBusyFor(async () =>
            {
                try
                {
                    await CodigosPaisesAsync();

                }
                catch (Exception ex)
                {
                    // If the message contains "Obverio.ApiGateway" after its first character, the
                    // text is shown wrapped in dashes. If the text is not found, or starts at
                    // position 0, the plain text is shown. The same test recurs in every catch
                    // block below.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"), true);
                    }

                }


            });
        }

        private async Task Continue()
        {

            if (IsBusy)
            {
                return;
            }
            // ValidationFormulario shows its own popup, so nothing else is shown here when it
            // fails.
            if (!await ValidationFormulario())
            {
                return;
            }


            await IsBusyFor(async () =>
            {
                try
                {

                    // For example, "+52" + "5512345678" gives "+525512345678". Only
                    // DatosPersonales receives this full number; NuevoRegistro and the code
                    // services receive Telefono without the country code.
                    string telefonoCompleto = PaisSeleccionado.Codigo + Telefono;

                    //Coordenadas
                    var location = await Geolocation.Default.GetLastKnownLocationAsync() ?? await Geolocation.Default.GetLocationAsync();
                    Guid guid = Guid.NewGuid();
                    // Location can be null when the device has no cached fix and no current fix.
                    // The coordinates are then sent as null. A new GUID is sent
                    // as the device id on every attempt.
                    var response = await _onBoardingService.NuevoRegistro(new RegisterRequest() { Email = Email.Trim(), Telefono = Telefono, OnBoardingType = "NuevoRegistro", Longitud = location?.Longitude.ToString(), Latitud = location?.Latitude.ToString(), IdDispositivo = guid.ToString() });
                    // A null response ends the attempt without any message.
                    if (response != null)
                    {



                        if (response.Error)
                        {
                            await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
                        }
                        else
                        {
                            // OnBoardingModel must already exist, which Refresh ensures. A null
                            // model throws here and ends in the generic error popup.
                            OnBoardingModel.IdCliente = response.Result.IdCliente;
                            OnBoardingModel.PantallaOb = response.Result.PantallaOb;
                            // Replaces any earlier DatosPersonales, so only the untrimmed email
                            // and the full phone number are kept in it. NuevoRegistro received the
                            // trimmed email.
                            OnBoardingModel.DatosPersonales = new DatosPersonalesOnBoarding
                            {
                                CorreoElectronico = Email,
                                Telefono = telefonoCompleto

                            };

                            // PantallaOb 0 sends both codes with the variants that open the SMS
                            // popup on success.
                            if (response.Result.PantallaOb == 0)
                            {
                                _onboardingStatus = "0";
                                await EnviarCodigo();
                                await EnviarCodigoEmail();
                            }
                            else
                            {
                                var parameters = new Dictionary<string, object>()
                                    {
                                        { "OnBoardingModel", OnBoardingModel },
                                    };

                                _parameters["OnBoardingModel"] = OnBoardingModel;

                                // Statuses 1 to 4 all open the banner and send both codes with
                                // variants that leave the popups alone; only the stored status
                                // differs. Any other PantallaOb sends no code and keeps the
                                // previous _onboardingStatus.
                                if (response.Result.PantallaOb == 1)
                                {
                                    IsOpenEnterOnboBanner = true;
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "1";
                                }
                                else if (response.Result.PantallaOb == 2)
                                {
                                    IsOpenEnterOnboBanner = true;
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "2";
                                }
                                else if (response.Result.PantallaOb == 3)
                                {
                                    IsOpenEnterOnboBanner = true;
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "3";
                                }
                                else if (response.Result.PantallaOb == 4)
                                {
                                    IsOpenEnterOnboBanner = true;
                                    await EnviarCodigo2();
                                    await EnviarCodigoEmail2();
                                    _onboardingStatus = "4";
                                }
                            }
                        }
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

        private async Task Validacion()
        {
            if (IsBusy)
            {
                return;
            }
            // The onboarding buttons are disabled before the code is checked. They are not
            // re-enabled in this method, even when the check fails.
            _isCancelarOnboButtonEnabled = false;
            _isAceptarOnboButtonEnabled = false;
            // For example, "1234" passes, while null, "", "123" or "12345" show the prompt and
            // stop before any service call.
            if (string.IsNullOrEmpty(CodigoValidacion) || CodigoValidacion.Length != 4)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar el código de verificación"), true);
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    // The code is checked against Telefono without the country code.
                    var responseCodigo = await _onBoardingService.ValidaCodigoCelular(Telefono, CodigoValidacion);

                    if (responseCodigo.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + responseCodigo.Message + "-"), true);
                    }
                    else
                    {

                        // Clears the code so a later attempt starts empty.
                        if (!(CodigoValidacion.ToString() == string.Empty))
                        {
                            CodigoValidacion = null;
                        }
                        // Statuses "0" and "1" go through UpdateDataAsync, which registers the
                        // client and opens TipoIDPage. "2" opens SelfiePage, "3" opens
                        // DatosPersonalesPage and "4" opens ContrasenaPage, each with _parameters.
                        // Any other value only logs.
                        switch (_onboardingStatus)
                        {
                            case "0":
                                UpdateDataAsync();
                                break;
                            case "1":
                                UpdateDataAsync();
                                Console.WriteLine("Debug: 1 Mandar a INE");
                                break;
                            case "2":

                                await Shell.Current.GoToAsync("SelfiePage", true, _parameters);
                                Console.WriteLine("Debug: 2 Mandar a Retos : _parameters  " + _parameters?.ToString());
                                break;
                            case "3":
                                await Shell.Current.GoToAsync("DatosPersonalesPage", true, _parameters);
                                break;
                            case "4":
                                await Shell.Current.GoToAsync("ContrasenaPage", true, _parameters);
                                break;
                            default:
                                Console.WriteLine("Debug: Default");
                                break;
                        }
                        // Closes the SMS popup after any successful check, whichever branch ran.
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
        /// <summary>
        /// Registers the client through RegistroCliente. The request uses IdCliente and the email
        /// from OnBoardingModel, a device id from GetDeviceInfo and the device model, with most
        /// other fields sent as empty strings or zeros. An error response or an exception shows a
        /// popup and returns before navigating. Otherwise TipoIDPage opens with OnBoardingModel.
        /// </summary>
        private async Task UpdateDataAsync()
        {
            await IsBusyFor(async () =>
            {
                string id = new GetDeviceInfo().GetDeviceId();

                RegistroClienteRequest registroClienteRequest = new RegistroClienteRequest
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
                    IdDispositivo = id,
                    DeviceModel = DeviceInfo.Model.ToString(),
                    idNacionalidad = 0,
                    idPais = 0,
                    Nacionalidad = "",


                };

                try
                {
                    var response = await _registroService.RegistroCliente(registroClienteRequest);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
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

                // A new dictionary is passed here, not _parameters.
                var parameters = new Dictionary<string, object>()
                    {
                        { "OnBoardingModel", OnBoardingModel }
                    };
                await Shell.Current.GoToAsync("TipoIDPage", true, parameters);


            });
        }
        /// <summary>
        /// Sends the SMS code for Telefono and IdCliente. On success it closes the banner and sets
        /// IsSmsPopupOpen. If IsBusy is set, it waits 500 ms, starts a fresh call of itself and
        /// returns, so the send happens in that later call.
        /// </summary>
        private async Task EnviarCodigo()
        {

            if (IsBusy)
            {
                // Si el proceso ya está en curso, espera y reanuda
                await Task.Delay(500); // Esperar un breve tiempo

                EnviarCodigo();

                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {

                    var response = await _onBoardingService.EnviaCodigoCelular(Telefono, OnBoardingModel.IdCliente);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
                    }
                    else
                    {
                        IsOpenEnterOnboBanner = false;



                        IsSmsPopupOpen = true;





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
        /// Makes the same request as EnviarCodigo, with the same busy retry. On success it changes
        /// no popup or banner state, so the banner opened by Continue for PantallaOb 1 to 4 stays
        /// up.
        /// </summary>
        private async Task EnviarCodigo2()
        {
            if (IsBusy)
            {
                // Si el proceso ya está en curso, espera y reanuda
                await Task.Delay(500); // Esperar un breve tiempo

                EnviarCodigo2();

                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    var response = await _onBoardingService.EnviaCodigoCelular(Telefono, OnBoardingModel.IdCliente);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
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
        /// Sends the email code to Email as typed, without trimming, with the same busy retry.
        /// Success sets IsSmsPopupOpen, so one popup serves both codes.
        /// </summary>
        private async Task EnviarCodigoEmail()
        {
            if (IsBusy)
            {
                // Si el proceso ya está en curso, espera y reanuda
                await Task.Delay(500); // Esperar un breve tiempo

                EnviarCodigoEmail();

                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    var response = await _onBoardingService.EnviarCodigoEmail(Email);

                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
                    }
                    else
                    {
                        IsSmsPopupOpen = true;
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
        /// Makes the same request as EnviarCodigoEmail with the same busy retry, but success leaves
        /// the popup state unchanged.
        /// </summary>
        private async Task EnviarCodigoEmail2()
        {
            if (IsBusy)
            {
                // Si el proceso ya está en curso, espera y reanuda
                await Task.Delay(500); // Esperar un breve tiempo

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
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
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
        /// Adds "+52" first and then "+1", then selects the first entry. After Refresh, "+52" is
        /// therefore the selected code.
        /// </summary>
        private async Task CodigosPaisesAsync()
        {
            CodigosPaises.Add(new CodigoPais() { Icon = "flag_for_mexico", Codigo = "+52" });
            CodigosPaises.Add(new CodigoPais() { Icon = "flag_for_united_states", Codigo = "+1" });
            await CodigoPaisSeleccionadoAsync();
        }

        /// <summary>
        /// When the list is empty, PaisSeleccionado is left as it was, which is null after Refresh.
        /// </summary>
        private async Task CodigoPaisSeleccionadoAsync()
        {
            if (CodigosPaises.Any())
            {
                PaisSeleccionado = CodigosPaises.FirstOrDefault();
            }
        }

        /// <summary>
        /// Checks the country, then the phone, then the email, stopping at the first missing value
        /// with its own popup. Only null or empty text is rejected, so a value made of spaces
        /// passes.
        /// </summary>
        private async Task<bool> ValidationFormulario()
        {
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

    }
}
