/*
 * Runs the last onboarding step, in which the user sets a password, accepts two agreements, draws
 * a signature, and gets registered. The shared OnBoardingModel arrives through navigation and is
 * read and changed by each step. Continue validates the input and opens the signature popup.
 * FirmarClicked then renders the strokes to an image, uploads it with RegistroDocumento, and calls
 * ObtenerInfoCliente, which builds and sends the client registration before navigating to the
 * welcome page. Any failing step shows a message popup and stops the chain.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Graphics;
using Mopups.Interfaces;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Entities.Perfil;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.TerminosCondiciones;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Enrolamiento;
using Obverio.App.Banca.Views.Views.PopUps;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Obverio.App.Banca.Models.Entities;
using CommunityToolkit.Maui.Views;
using Color = Microsoft.Maui.Graphics.Color;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento;

/// <summary>
/// Maps the navigation query parameter named OnBoardingModel onto the property of the same name, so
/// the model is assigned after construction rather than injected. Continue checks it for null
/// before anything else runs.
/// </summary>
[QueryProperty("OnBoardingModel", "OnBoardingModel")]    
public class ContrasenaViewModel : ViewModelBase
{
    #region fields
    private readonly IRegistroService _registroService;
    private readonly ITerminosCondicionesService _terminosCondicionesService;
    private readonly IOnBoardingService _onBoardingService;
    /// <summary>
    /// Mopups navigation, used to show every message popup in this class and by closePopUps to pop
    /// one.
    /// </summary>
    private IPopupNavigation popupNavigation;
    private OnBoardingModel _onBoardingModel;
    /// <summary>
    /// Separate from _isFirmaPopupOpen. In this class it is only ever set to false, after the
    /// client registration succeeds.
    /// </summary>
    private bool _isVisibleFirmaPopup;
            
    private bool _aceptoTerminosCondiciones;
    private bool _aceptoContratoServiciosFinancieros;
    private Color _borderTerminosStroke;
    private Color _labelTerminosColor;
    private Color _borderContratoStroke;
    private Color _labelContratoColor;
    private bool _isFirmaPopupOpen;
    /// <summary>
    /// Signature strokes, bound to the drawing surface. FirmarClicked treats an empty collection as
    /// "not signed".
    /// </summary>
    private ObservableCollection<IDrawingLine> _firmaLines;
    private bool _isTerminosPopupOpen;
    private string _terminos;
    /// <summary>
    /// Holds the birth date parsed in ObtenerInfoCliente. It is copied into DatosPersonales right
    /// away and read nowhere else.
    /// </summary>
    private DateTime dateConvert;
    #endregion
    #region Properties
    public OnBoardingModel OnBoardingModel { get => _onBoardingModel; set => SetProperty(ref _onBoardingModel, value); }
    public bool IsVisibleFirmaPopup { get => _isVisibleFirmaPopup; set => SetProperty(ref _isVisibleFirmaPopup, value); }
            
    /// <summary>
    /// The setter calls CheckBoxTerminosChanged on every assignment, even when the value does not
    /// change, because the result of SetProperty is ignored. The constructor's false assignment
    /// relies on this to set the initial colors.
    /// </summary>
    public bool AceptoTerminosCondiciones
    {
        get => _aceptoTerminosCondiciones; set
        {
            SetProperty(ref _aceptoTerminosCondiciones, value);
            CheckBoxTerminosChanged();
        }
    }

    /// <summary>
    /// Same pattern as AceptoTerminosCondiciones, but it recolors the contract label and border.
    /// </summary>
    public bool AceptoContratoServiciosFinancieros
    {
        get => _aceptoContratoServiciosFinancieros; set
        {
            SetProperty(ref _aceptoContratoServiciosFinancieros, value);
            CheckBoxContratoChanged();
        }
    }
    public Color BorderTerminosStroke { get => _borderTerminosStroke; set => SetProperty(ref _borderTerminosStroke, value); }
    public Color LabelTerminosColor { get => _labelTerminosColor; set => SetProperty(ref _labelTerminosColor, value); }
    public Color BorderContratoStroke { get => _borderContratoStroke; set => SetProperty(ref _borderContratoStroke, value); }
    public Color LabelContratoColor { get => _labelContratoColor; set => SetProperty(ref _labelContratoColor, value); }
    public bool IsFirmaPopupOpen { get => _isFirmaPopupOpen; set => SetProperty(ref _isFirmaPopupOpen, value); }
    public ObservableCollection<IDrawingLine> FirmaLines { get => _firmaLines; set => SetProperty(ref _firmaLines, value); }
    public bool IsTerminosPopupOpen { get => _isTerminosPopupOpen; set => SetProperty(ref _isTerminosPopupOpen, value); }
    public string Terminos { get => _terminos; set => SetProperty(ref _terminos, value); }
    #endregion
    #region Commands

    public ICommand ContinueCommand { get; set; }
    public ICommand FirmarClickedCommand { get; set; }
    public ICommand OpenTerminosCondicionesCommand { get; }
    public ICommand CloseTerminosCommand { get; }
    public ICommand CloseFirmaPopupCommand { get; set; }
    #endregion
    #region Constructors
    public ContrasenaViewModel(IPopupNavigation popupNavigation, 
                               IDialogService dialogService,
                               INavigationService navigationService, 
                               ISettingsService settingsService,
                               IRegistroService registroService,
                               ITerminosCondicionesService terminosCondicionesService,
                               IOnBoardingService onBoardingService) : base(dialogService, navigationService, settingsService)

    {
        _registroService = registroService;
        _terminosCondicionesService = terminosCondicionesService;
        _onBoardingService = onBoardingService;
        // Each command wraps an async method in AsyncRelayCommand. Most of these methods also
        // check IsBusy themselves, so a second tap while work is running returns at once.
        ContinueCommand = new AsyncRelayCommand(Continue);
        FirmarClickedCommand = new AsyncRelayCommand(FirmarClicked);
        OpenTerminosCondicionesCommand = new AsyncRelayCommand(OpenTerminosCondiciones);
        CloseTerminosCommand = new AsyncRelayCommand(CloseTerminosCondiciones);
        CloseFirmaPopupCommand = new AsyncRelayCommand(CloseFirmaPopup);

        // Assigning through the properties instead of the fields runs the checkbox handlers. This
        // loads the unchecked colors from Application.Current.Resources, so those resources must
        // already exist when the view model is built.
        AceptoTerminosCondiciones = false;
        AceptoContratoServiciosFinancieros = false;
        // Starts with an empty collection, so the signature check finds Count 0 instead of failing
        // on null.
        FirmaLines = new ObservableCollection<IDrawingLine>();
                
        this.popupNavigation = popupNavigation;
    }
    #endregion
    #region Methods

    /// <summary>
    /// Pops the topmost Mopups page.
    /// </summary>
    public async Task closePopUps()
    {
        await popupNavigation.PopAsync();
    }
                    

    /// <summary>
    /// Closes the terms popup under the same busy guard as opening it. A close request made while
    /// the terms are still loading is ignored.
    /// </summary>
    private async Task CloseTerminosCondiciones()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            IsTerminosPopupOpen = false;
        });

    }

    private async Task OpenTerminosCondiciones()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            // When the result reports Error, nothing is shown and the terms popup stays closed, so
            // the tap appears to do nothing.
            var terminos = await _terminosCondicionesService.GetAsync();
            if (!terminos.Error)
            {
                Terminos = terminos.TerminosCondiciones;
                IsTerminosPopupOpen = true;
            }
        });

    }

    /// <summary>
    /// Checks run in a fixed order, and the first failure shows its popup and returns. The order
    /// is: model present, password present, confirmation present, both equal, terms accepted,
    /// contract accepted. Only when all pass does the signature popup open. This method checks
    /// IsBusy but does not set it.
    /// </summary>
    private async Task Continue()
    {
        if (IsBusy)
        {
            return;
        }
        if (OnBoardingModel == null || OnBoardingModel.DatosPersonales == null)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al consultar la información"));

            return;
        }

        if (string.IsNullOrEmpty(OnBoardingModel.DatosPersonales.Contrasenia))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar la contraseña"));
            return;
        }
        if (string.IsNullOrEmpty(OnBoardingModel.DatosPersonales.ConfirmarContrasenia))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar la confirmación de la contraseña"));
            return;
        }

        // String != is an ordinal, case-sensitive comparison, so "Clave1" and "clave1" count as a
        // mismatch.
        if (OnBoardingModel.DatosPersonales.Contrasenia != OnBoardingModel.DatosPersonales.ConfirmarContrasenia)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "La contraseña y su confirmación no coinciden"));
            return;
        }
        
        if (!AceptoTerminosCondiciones)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para continuar, es necesario que aceptes los términos y condiciones."));
            return;
        }

        if (!AceptoContratoServiciosFinancieros)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para continuar, es necesario que aceptes el contrato de los servicios financieros."));
            return;
        }

        IsFirmaPopupOpen = true;

    }

    /// <summary>
    /// Has no IsBusy guard, so the signature popup can be closed even while an upload is running.
    /// </summary>
    private async Task CloseFirmaPopup()
    {
        IsFirmaPopupOpen = false;
    }
    
    /// <summary>
    /// Runs the signature, upload and registration chain inside one busy scope. An empty signature,
    /// or a failed document upload, stops the chain before any client registration is sent.
    /// </summary>
    private async Task FirmarClicked()
    {
        if (IsBusy)
        {
            return;
        }
                        
        await IsBusyFor(async () =>
        {
            if (FirmaLines == null || FirmaLines.Count == 0)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Para continuar, es necesario que firmes en el recuadro."));
                return;
            }
                
            // The acceptance flags are copied into the model only here, after they were validated
            // in Continue.
            OnBoardingModel.AceptoTerminosCondiciones = AceptoTerminosCondiciones;
            OnBoardingModel.AceptoContratoServiciosFinancieros = AceptoContratoServiciosFinancieros;
            
            // Renders the strokes onto a 350 by 210 image with a white background and returns it
            // as a stream.
            Stream signature = await DrawingView.GetImageStream(FirmaLines, new Size(350, 210), Colors.White);
            using MemoryStream memory = new MemoryStream();

            // Copies the rendered stream into memory so it can become a byte array for the
            // request.
            signature.CopyTo(memory);
            
            // Replaces any earlier Documentos object, so a second attempt sends only the newest
            // signature.
            OnBoardingModel.Documentos = new DocumentosOnBoarding();
            OnBoardingModel.Documentos.FirmaBytes = memory.ToArray();
            

            if (OnBoardingModel.Documentos.FirmaBytes != null)
            {
                // TipoDocumento is sent as the fixed string "6". IdCliente comes from the shared
                // model.
                RegistroDocumentoRequest request = new RegistroDocumentoRequest
                {
                    Documento = OnBoardingModel.Documentos.FirmaBytes,
                    IdCliente = OnBoardingModel.IdCliente,
                    TipoDocumento = "6"
                };

                try
                {
                    await _registroService.RegistroDocumento(request);
                }
                catch (Exception ex)
                {
                    // Same choice of message as the catch in ObtenerInfoCliente. Returning here
                    // means the client registration is never attempted after a failed upload.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"));
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"));
                    }
                    return;
                }    
                                
            }
            
            // ObtenerInfoCliente is awaited, so the outer IsBusyFor ends only after registration
            // completes; any exception it raises shows the generic error message.
            try
            {
                // The two password values are read here as arguments, before ObtenerInfoCliente
                // may replace DatosPersonales with a new object that does not carry them.
                await ObtenerInfoCliente(OnBoardingModel.DatosPersonales.Contrasenia, OnBoardingModel.DatosPersonales.ConfirmarContrasenia);
            }
            catch (Exception)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"));
            }
        });
    }


    /// <summary>
    /// Builds and sends the registration request, then navigates on success. It is called from
    /// inside FirmarClicked's IsBusyFor, so its own IsBusyFor runs nested in that one.
    /// </summary>
    private async Task ObtenerInfoCliente(string password, string confirmPassword)
    {
        await IsBusyFor(async () =>
        {
            // Reloads the personal data from the service only when ActividadEconomica is null and
            // CorreoElectronico is not. Otherwise the existing DatosPersonales are sent as they
            // are.
            if (OnBoardingModel.DatosPersonales.ActividadEconomica == null && OnBoardingModel.DatosPersonales.CorreoElectronico != null)
            {
                var infocliente = await _onBoardingService.InfoCliente(OnBoardingModel.IdCliente);
                // ParseExact with "yyyyMMdd" turns "19900215" into 15 February 1990. Any other
                // shape throws a FormatException.
                DateTime fechaNacimiento = DateTime.ParseExact(infocliente.FechaNacimiento, "yyyyMMdd", null);
                dateConvert = fechaNacimiento;
                // A fresh object replaces the old one, so fields not copied below, such as the
                // password fields, are lost. This is why the passwords travel as parameters.
                OnBoardingModel.DatosPersonales = new DatosPersonalesOnBoarding();
                OnBoardingModel.DatosPersonales.Nombre = infocliente.Nombre;
                OnBoardingModel.DatosPersonales.ApellidoPaterno = infocliente.ApellidoPaterno;
                OnBoardingModel.DatosPersonales.ApellidoMaterno = infocliente.ApellidoMaterno;
                OnBoardingModel.DatosPersonales.FechaNacimiento = dateConvert;
                OnBoardingModel.DatosPersonales.Curp = infocliente.Curp;
                OnBoardingModel.DatosPersonales.CorreoElectronico = infocliente.Email;
                OnBoardingModel.DatosPersonales.Genero = infocliente.Sexo;
                OnBoardingModel.DatosPersonales.LugarNacimiento = infocliente.PaisNacimiento;
                OnBoardingModel.DatosPersonales.ActividadEconomica = infocliente.OcupacionActividad;
                OnBoardingModel.DatosPersonales.SimilitudFacial = infocliente.CoincidenciaFacial;
                OnBoardingModel.DatosPersonales.NumIdentidicacion = infocliente.Rfc;
                OnBoardingModel.DatosPersonales.IdNacionalidad = infocliente.IdNacionalidad;
                // Entidad is set to an empty string rather than taken from the service response.
                OnBoardingModel.DatosPersonales.Entidad = "";
                OnBoardingModel.DatosPersonales.IdPais = infocliente.IdPais;
            }
                                                
            // The device identifier and model are sent with the registration request.
            var CommandGetDeviceId = new GetDeviceInfo();
            string DeviceId = CommandGetDeviceId.GetDeviceId();
            string deviceModel = DeviceInfo.Model.ToString();

            // Several values are fixed literals: OnboardingCompleto 1, SinPassword 0,
            // OnboardingPantallaPendiente 5, and empty Rfc and Nacionalidad. The "%" sign is
            // stripped from CoincidenciaFacial, so "92.5%" becomes "92.5", and IdPais is converted
            // to a long.
            RegistroClienteRequest registroCliente = new RegistroClienteRequest
            {
                IdCliente = OnBoardingModel.IdCliente,
                OnboardingCompleto = 1,
                Nombre = OnBoardingModel.DatosPersonales.Nombre,
                ApellidoPaterno = OnBoardingModel.DatosPersonales.ApellidoPaterno,
                ApellidoMaterno = OnBoardingModel.DatosPersonales.ApellidoMaterno,
                FechaNacimiento = OnBoardingModel.DatosPersonales.FechaNacimiento,
                Curp = OnBoardingModel.DatosPersonales.Curp,
                Email = OnBoardingModel.DatosPersonales.CorreoElectronico ?? OnBoardingModel.DatosPersonales.CorreoElectronico,
                Sexo = OnBoardingModel.DatosPersonales.Genero,
                EntidadNacimiento = OnBoardingModel.DatosPersonales.Entidad,
                PaisNacimiento = OnBoardingModel.DatosPersonales.LugarNacimiento,
                Password = password,
                PasswordConfirm = confirmPassword,
                Rfc = "",
                Actividad = OnBoardingModel.DatosPersonales.ActividadEconomica,
                CoincidenciaFacial = OnBoardingModel.DatosPersonales.SimilitudFacial.Replace("%",""),
                SinPassword = 0,
                OnboardingPantallaPendiente = 5,
                IdDispositivo = DeviceId,
                DeviceModel = deviceModel,
                idNacionalidad=OnBoardingModel.DatosPersonales.IdNacionalidad,
                idPais=Convert.ToInt64(OnBoardingModel.DatosPersonales.IdPais),
                Nacionalidad=""
            };

            try
            {
                ResponseGeneric<RegistroClienteResponse> response = await _registroService.RegistroCliente(registroCliente);

                // A response that reports Error shows the service's own message with dashes around
                // it and stops before navigation.
                if (response.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"));
                    return;
                }

            }
            catch (Exception ex)
            {
                // IndexOf greater than 0 requires "Obverio.ApiGateway" after the first character
                // of the message; it only changes the text shown, with dashes around it, and both
                // branches stop the flow.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"));
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"));
                }
                return;
            }

            // Runs only after a registration without errors. The welcome page is pushed onto the
            // main page's navigation stack rather than through a route.
            IsVisibleFirmaPopup = false;
            await Application.Current.MainPage.Navigation.PushAsync(new BienvenidoPage());
            
        });


    }

    /// <summary>
    /// Checked means both the label and the border use the "Secondary" resource color. Unchecked
    /// means the label uses "Primary500" and the border uses "Gray100". The TryGetValue results are
    /// ignored, so a missing key leaves a null value for the cast.
    /// </summary>
    private void CheckBoxTerminosChanged()
    {
        if (AceptoTerminosCondiciones)
        {
            Application.Current.Resources.TryGetValue("Secondary", out var secondaryColor);
            LabelTerminosColor = (Color)secondaryColor;
            BorderTerminosStroke = (Color)secondaryColor;
        }
        else
        {
            Application.Current.Resources.TryGetValue("Gray100", out var gray100Color);
            Application.Current.Resources.TryGetValue("Primary500", out var primary500);
            LabelTerminosColor = (Color)primary500;
            BorderTerminosStroke = (Color)gray100Color;
        }
    }

    /// <summary>
    /// Mirrors CheckBoxTerminosChanged for the financial services contract, with the same resource
    /// keys and the same checked and unchecked mapping.
    /// </summary>
    private void CheckBoxContratoChanged()
    {
        if (AceptoContratoServiciosFinancieros)
        {
            Application.Current.Resources.TryGetValue("Secondary", out var secondaryColor);
            LabelContratoColor = (Color)secondaryColor;
            BorderContratoStroke = (Color)secondaryColor;
        }
        else
        {
            Application.Current.Resources.TryGetValue("Gray100", out var gray100Color);
            Application.Current.Resources.TryGetValue("Primary500", out var primary500);
            LabelContratoColor = (Color)primary500;
            BorderContratoStroke = (Color)gray100Color;
        }
    }

    #endregion
}
