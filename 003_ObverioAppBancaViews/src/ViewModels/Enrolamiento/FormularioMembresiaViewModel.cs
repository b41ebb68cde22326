/*
 * Drives the membership sign-up form: it receives an onboarding model through navigation query
 * data, prefills it from the customer's stored profile, validates the entries, shows the terms,
 * sends an SMS code and, once that code is verified, submits the registration and moves to the
 * welcome page. The expected order is ApplyQueryAttributes, RefreshCommand, OpenTerminosCommand,
 * AcceptTerminosCommand and then ValidateSmsCommand, because each step reads state an earlier one
 * set. The request built on accepting the terms is kept in a field and sent only after SMS
 * validation succeeds. Each command returns early while IsBusy is set, and failures appear as
 * informational popups.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.Perfil;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.TerminosCondiciones;
using Obverio.App.Banca.Views.Enrolamiento;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using Microsoft.Maui.ApplicationModel;
using Mopups.Interfaces;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Obverio.App.Banca.Views.Views.PopUps;
using Obverio.App.Banca.Models.Entities.Perfil;
using Obverio.App.Banca.Models.Entities.TerminosCondiciones;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento
{

    /// <summary>
    /// Implements IQueryAttributable so Shell navigation hands in the onboarding model; every
    /// command below dereferences OnBoarding, so the model must arrive before any of them runs.
    /// </summary>
    public class FormularioMembresiaViewModel : ViewModelBase, IQueryAttributable
    {
        #region Private_Fields

        private readonly IAccountService _accountService;
        private readonly IOnBoardingService _onBoardingService;
        private readonly ITerminosCondicionesService _terminosCondicionesService;
        private readonly IPerfilService _perfilService;
        private readonly IRegistroService _registroService;
        /// <summary>
        /// Used for every validation, service and error message the user sees in this form.
        /// </summary>
        private IPopupNavigation popupNavigation;
        private OnBoardingModel onBoarding;
        private ObservableCollection<CodigoPais> codigosPaises;
        private CodigoPais _paisSeleccionado;
        private string confirmPassword;
        /// <summary>
        /// Only checked for being non-empty in Validations; it is not copied into the registration
        /// request.
        /// </summary>
        private string fechaVencimiento;
        private bool isTerminosPopupOpen;
        private bool isSmsVerifyPopupOpen;
        private string terminos;
        private string _codigoValidacion;
        /// <summary>
        /// Holds the registration request between accepting the terms and validating the SMS code,
        /// so the data sent is what the form held at acceptance time and later edits are not
        /// included.
        /// </summary>
        private RegistroMembresiaRequest registro;

        #endregion Private_Fields

        #region Public_Properties
        public OnBoardingModel OnBoarding
        {
            get { return onBoarding; }
            set { SetProperty(ref onBoarding, value); }
        }

        public ObservableCollection<CodigoPais> CodigosPaises
        {
            get { return codigosPaises; }
            set { SetProperty(ref codigosPaises, value); }
        }
        /// <summary>
        /// Defaults to the first country code after SetCodigoPaises, and Validations rejects a null
        /// selection; the code is not added to the phone number sent for the SMS or the
        /// registration.
        /// </summary>
        public CodigoPais PaisSeleccionado
        {
            get { return _paisSeleccionado; }
            set
            {
                SetProperty(ref _paisSeleccionado, value);
            }
        }

        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set { SetProperty(ref confirmPassword, value); }
        }

        public string FechaVencimiento
        {
            get { return fechaVencimiento; }
            set { SetProperty(ref fechaVencimiento, value); }
        }
        /// <summary>
        /// Set true once the terms are fetched, and back to false when the SMS code is sent, at
        /// which point IsSmsVerifyPopupOpen turns true.
        /// </summary>
        public bool IsTerminosPopupOpen
        {
            get => isTerminosPopupOpen;
            set
            {
                SetProperty(ref isTerminosPopupOpen, value);
            }
        }

        public bool IsSmsVerifyPopupOpen
        {
            get => isSmsVerifyPopupOpen;
            set
            {
                SetProperty(ref isSmsVerifyPopupOpen, value);
            }
        }

        /// <summary>
        /// Filled by GetTerminos; it keeps its previous value when the service reports an error.
        /// </summary>
        public string Terminos
        {
            get => terminos;
            set { SetProperty(ref terminos, value); }
        }
        /// <summary>
        /// Code the user types from the SMS; ValidacionSms sends it together with the phone number.
        /// </summary>
        public string CodigoValidacion
        {
            get { return _codigoValidacion; }
            set { SetProperty(ref _codigoValidacion, value); }
        }

        #endregion Public_Properties
        #region Public_Commands

        public ICommand OpenTerminosCommand { get; }

        public ICommand AcceptTerminosCommand { get; }

        public ICommand ValidateSmsCommand { get; }

        public ICommand RefreshCommand { get; }

        #endregion Public_Commands
        #region Constructors
        /// <summary>
        /// Each command wraps one of the methods below; the dialog, navigation and settings
        /// services go to the base class.
        /// </summary>
        public FormularioMembresiaViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, ITerminosCondicionesService terminosCondicionesService, IOnBoardingService onBoardingService, IPerfilService perfilService, IRegistroService registroService) : base(dialogService, navigationService, settingsService)
        {
            _terminosCondicionesService = terminosCondicionesService;
            _onBoardingService = onBoardingService;
            _perfilService = perfilService;
            _registroService = registroService;

            OpenTerminosCommand = new AsyncRelayCommand(OpenTerminosAsync);
            AcceptTerminosCommand = new AsyncRelayCommand(AcceptTerminosAsync);
            ValidateSmsCommand = new AsyncRelayCommand(ValidacionSms);
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            this.popupNavigation = popupNavigation;
        }

        #endregion Constructors

        /// <summary>
        /// Reloads the country codes and overwrites the personal and address fields with the stored
        /// profile fetched by OnBoarding.IdCliente. Any exception ends in the generic error popup,
        /// and fields assigned before the failure keep their new values.
        /// </summary>
        private async Task RefreshAsync()
        {
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {
                try
                {
                    SetCodigoPaises();
                    DatosPersonalesResponse DatoCliente = await _perfilService.DatosPersonales(OnBoarding.IdCliente);
                    OnBoardingModel modelo = OnBoarding;
                    // Creates the personal data object when it is absent; the address object gets
                    // no such fallback, so a null DatosDomicilio throws and is caught below.
                    modelo.DatosPersonales ??= new();
                    modelo.DatosPersonales.Nombre = DatoCliente.Nombre;
                    modelo.DatosPersonales.ApellidoPaterno = DatoCliente.ApellidoPaterno;
                    modelo.DatosPersonales.ApellidoMaterno = DatoCliente.ApellidoMaterno;
                    // The profile's mobile number becomes the phone that the SMS code is later
                    // sent to.
                    modelo.DatosPersonales.Telefono = DatoCliente.Movil;
                    modelo.DatosPersonales.CorreoElectronico = DatoCliente.Email;
                    // The profile sends the date as yyyyMMdd text, so "19900415" parses to 15
                    // April 1990; any other shape throws FormatException and reaches the catch.
                    modelo.DatosPersonales.FechaNacimiento = DateTime.ParseExact(DatoCliente.FechaNacimiento, "yyyyMMdd", CultureInfo.InvariantCulture);
                    modelo.DatosPersonales.Genero = DatoCliente.Sexo;
                    modelo.DatosDomicilio.Calle = DatoCliente.Direccion.Calle;
                    modelo.DatosDomicilio.NumExterior = DatoCliente.Direccion.CalleNumero;
                    modelo.DatosDomicilio.Municipio = DatoCliente.Direccion.DelegacionMunicipio;
                    // Assigning the whole model raises change notification once (also when it is the
                    // same instance), so the bindings pick up every field at the same time.
                    OnBoarding = modelo;
                    OnPropertyChanged(nameof(OnBoarding));
                }
                catch (Exception ex)
                {
                    // IndexOf > 0 matches only when the gateway name appears after the first
                    // character; those errors get the dash-wrapped text, the same style as service
                    // messages, and all others get the plain wording.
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
        /// Requires the acceptance flag on the model. It snapshots the form into registro, adding
        /// the store app id and the running app version, and then asks for the SMS code.
        /// </summary>
        private async Task AcceptTerminosAsync()
        {
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {
                if (OnBoarding.AceptoTerminosCondiciones)
                {
                    registro = new RegistroMembresiaRequest
                    {
                        IdCliente = OnBoarding.IdCliente,
                        Nombre = OnBoarding.DatosPersonales.Nombre,
                        ApellidoPaterno = OnBoarding.DatosPersonales.ApellidoPaterno,
                        ApellidoMaterno = OnBoarding.DatosPersonales.ApellidoMaterno,
                        FechaNacimiento = OnBoarding.DatosPersonales.FechaNacimiento,
                        Genero = OnBoarding.DatosPersonales.Genero,
                        Email = OnBoarding.DatosPersonales.CorreoElectronico,
                        Telefono = OnBoarding.DatosPersonales.Telefono,
                        PasswordUno = OnBoarding.DatosPersonales.Contrasenia,
                        PasswordDos = OnBoarding.DatosPersonales.ConfirmarContrasenia,
                        Calle = OnBoarding.DatosDomicilio.Calle,
                        NumeroExterior = OnBoarding.DatosDomicilio.NumExterior,
                        DelegacionMunicipio = OnBoarding.DatosDomicilio.Municipio,
                        CiudadEstado = OnBoarding.DatosDomicilio.Estado,
                        IdAppTienda = GlobalSetting.IdAppTienda,
                        VersionApp = AppInfo.Current.VersionString
                    };
                    // Not awaited, so this busy block finishes without waiting for the SMS to go
                    // out; EnviarCodigo retries on its own until IsBusy is clear.
                    EnviarCodigo();
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de aceptar los términos y conciones para continuar."), true);
                }

            });
        }

        /// <summary>
        /// An error response leaves Terminos unchanged without throwing, so OpenTerminosAsync still
        /// opens the popup with the previous text, which is null on first use.
        /// </summary>
        public async Task GetTerminos()
        {
            var terminosCondicionesResonse = await _terminosCondicionesService.GetAsync();
            if (!terminosCondicionesResonse.Error)
            {
                Terminos = terminosCondicionesResonse.TerminosCondiciones;
            }
        }

        /// <summary>
        /// Rebuilds the list on every refresh with the +52 entry first and the +1 entry second,
        /// then selects the first entry, so the selection resets to +52 each time RefreshAsync
        /// runs.
        /// </summary>
        public async void SetCodigoPaises()
        {
            codigosPaises = new ObservableCollection<CodigoPais>();
            codigosPaises.Add(new CodigoPais { Icon = "flag_for_mexico", Codigo = "+52" });
            codigosPaises.Add(new CodigoPais { Icon = "flag_for_united_states", Codigo = "+1" });
            CodigosPaises = codigosPaises;
            PaisSeleccionado = codigosPaises.FirstOrDefault();
        }

        /// <summary>
        /// Reads the model passed under the key OnBoardingModel; a missing key throws
        /// KeyNotFoundException, and a value of another type leaves OnBoarding null.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            OnBoarding = query["OnBoardingModel"] as OnBoardingModel;
        }

        /// <summary>
        /// Validation runs before the busy block, so its popups can appear while IsBusy is false;
        /// only a form that passes every check fetches the terms and opens the terms popup.
        /// </summary>
        private async Task OpenTerminosAsync()
        {
            if (IsBusy) { return; }
            if (!await Validations()) { return; }
            await IsBusyFor(async () =>
            {
                try
                {
                    await GetTerminos();
                    IsTerminosPopupOpen = true;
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
        /// Checks the fields in a fixed order and stops at the first failure, showing one popup and
        /// returning false; for example, an empty maternal surname and an empty email report only
        /// the surname.
        /// </summary>
        private async Task<bool> Validations()
        {
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.Nombre)) { await popupNavigation.PushAsync(new PopUpPage("Información", "Tu Nombre es requerido"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.ApellidoPaterno)) { await popupNavigation.PushAsync(new PopUpPage("Información", "Tu Apellido Paterno es requerido"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.ApellidoMaterno)) { await popupNavigation.PushAsync(new PopUpPage("Información", "Tu Apellido Materno es requerido"), true); return false; }
            if (PaisSeleccionado == null) { await popupNavigation.PushAsync(new PopUpPage("Información", "El Código de País es requerido"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.Telefono)) { await popupNavigation.PushAsync(new PopUpPage("Información", "El Télefono es requerido"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.Contrasenia)) { await popupNavigation.PushAsync(new PopUpPage("Información", "La contraseña es requerida"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.ConfirmarContrasenia)) { await popupNavigation.PushAsync(new PopUpPage("Información", "Vuelve a ingresar tu contraseña para confirmarla"), true); return false; }
            // string.Equals compares ordinally and case-sensitively, so "Clave1" and "clave1"
            // count as different; both values are already known to be non-empty here.
            if (!OnBoarding.DatosPersonales.ConfirmarContrasenia.Equals(OnBoarding.DatosPersonales.Contrasenia)) { await popupNavigation.PushAsync(new PopUpPage("Información", "Las contraseñas no coinciden"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.CorreoElectronico)) { await popupNavigation.PushAsync(new PopUpPage("Información", "El Correo Electrónico es requerido"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosDomicilio.Calle)) { await popupNavigation.PushAsync(new PopUpPage("Información", "La calle es requerida"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosDomicilio.NumExterior)) { await popupNavigation.PushAsync(new PopUpPage("Información", "El número exterior es requerido"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosDomicilio.Municipio)) { await popupNavigation.PushAsync(new PopUpPage("Información", "El municipio es requerido"), true); return false; }
            if (string.IsNullOrEmpty(FechaVencimiento)) { await popupNavigation.PushAsync(new PopUpPage("Información", "La Fecha de vencimiento es requerida"), true); return false; }
            if (string.IsNullOrEmpty(OnBoarding.DatosPersonales.Genero)) { await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione su género"), true); return false; }
            
            return true;
        }

        /// <summary>
        /// Sends a code to the form's phone for the customer id. If another operation holds IsBusy,
        /// it waits 500 ms and calls itself again, repeating until the flag clears. On a service
        /// error the terms popup stays open; on success it switches to the SMS popup.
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
                    ResponseGeneric response = await _onBoardingService.EnviaCodigoCelular(OnBoarding.DatosPersonales.Telefono, OnBoarding.IdCliente);
                    if (response.Error)
                    {
                        // The service's own message is shown wrapped in dashes, so a message X
                        // appears as -X-.
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
                        return;
                    }
                    IsTerminosPopupOpen = false;
                    IsSmsVerifyPopupOpen = true;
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
        /// Runs two server steps in order: it checks the code against the phone, and only if that
        /// succeeds does it submit registro. A failure at either step shows the service message and
        /// leaves the SMS popup open.
        /// </summary>
        private async Task ValidacionSms()
        {
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {
                try
                {
                    var response = await _onBoardingService.ValidaCodigoCelular(OnBoarding.DatosPersonales.Telefono, CodigoValidacion);
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
                        return;
                    }
                    // With the phone verified, the membership registration built on accepting the
                    // terms is sent.
                    var responseRegistro = await _registroService.RegistroMembresia(registro);
                    if (responseRegistro.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + responseRegistro.Message + "-"), true);
                        return;
                    }
                    IsSmsVerifyPopupOpen = false;
                    // Navigates only after the registration succeeds, using the Shell route named
                    // after BienvenidoPage; the popup flag is cleared just before.
                    await Shell.Current.GoToAsync(nameof(BienvenidoPage), true);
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
    }
}
