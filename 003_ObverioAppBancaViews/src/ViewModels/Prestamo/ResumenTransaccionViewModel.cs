/*
 * Drives the loan summary screen. It receives the loan data through navigation, loads the
 * agreement questions and the terms, and validates the user's answers and acceptances. It then
 * either moves on to the guarantor page or collects a security code to submit the loan request.
 * ConfirmAsync turns the answered Questions into Respuestas, which SolicitarPrestamoAsync sends
 * together with the InfoPrestamo fields and the Nip. The Is...PopupOpen flags are bound state that
 * the commands switch between: NIP entry, the new-code request with its email or SMS choice, and
 * validation-code entry. Messages are PopUpPage instances pushed on the injected popup navigation,
 * and most commands return early while IsBusy is set.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Entities.Credito;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Credito;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Mopups.Interfaces;

namespace Obverio.App.Banca.Views.ViewModels.Prestamo;

public class ResumenTransaccionViewModel : ViewModelBase, IQueryAttributable
{

    #region Propiedades

    List<Questions> _questions;
    bool _isAcceptTerms;
    bool _isAcceptContract;
    bool _isNipPopupOpen;
    bool _isCodePopupOpen;
    bool _radioButtonEmail;
    bool _radioButtonSms;
    /// <summary>
    /// Holds whatever code is being typed: the NIP verified by SolicitarPrestamoAsync, or the new
    /// code sent by SendCodigoPopUpAsync. Several handlers reset it to an empty string.
    /// </summary>
    string _nip;
    InfoPrestamo _infoPrestamo;
    TerminosCondicionesPrestamo _termsCondicionesPrestamo;
    List<Respuestas> _respuestas;
    bool _isCodeValPopupOpen;
    string _codeVal;
    bool _termsAndConditionsShowButton;
    bool _contracLoanShowButton;

    public List<Questions> Questions
    {
        get => _questions;
        set
        {
            _questions = value;
            OnPropertyChanged(nameof(Questions));
        }
    }

    public bool IsAcceptTerms
    {
        get => _isAcceptTerms;
        set
        {
            _isAcceptTerms = value;
            OnPropertyChanged(nameof(IsAcceptTerms));
        }
    }

    public bool IsAcceptContract
    {
        get => _isAcceptContract;
        set
        {
            _isAcceptContract = value;
            OnPropertyChanged(nameof(IsAcceptContract));
        }
    }

    public InfoPrestamo InfoPrestamo
    {
        get => _infoPrestamo;
        set
        {
            _infoPrestamo = value;
            OnPropertyChanged(nameof(InfoPrestamo));
        }
    }

    public TerminosCondicionesPrestamo TermsCondicionesPrestamo
    {
        get => _termsCondicionesPrestamo;
        set
        {
            _termsCondicionesPrestamo = value;
            OnPropertyChanged(nameof(TermsCondicionesPrestamo));
        }
    }

    public string Nip
    {
        get => _nip;
        set => SetProperty(ref _nip, value);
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

    public bool IsCodePopupOpen
    {
        get => _isCodePopupOpen;
        set
        {
            _isCodePopupOpen = value;
            OnPropertyChanged(nameof(IsCodePopupOpen));
        }
    }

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

    public List<Respuestas> Respuestas
    {
        get => _respuestas;
        set
        {
            _respuestas = value;
            OnPropertyChanged(nameof(Respuestas));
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

    public bool IsCodeValPopupOpen
    {
        get => _isCodeValPopupOpen;
        set
        {
            _isCodeValPopupOpen = value;
            OnPropertyChanged(nameof(IsCodeValPopupOpen));
        }
    }

    public bool TermsAndConditionsShowButton
    {
        get => _termsAndConditionsShowButton;
        set 
        { 
            // Notification is raised only when the value actually changes, unlike most setters
            // here, which notify on every assignment.
            if (_termsAndConditionsShowButton != value)
            {
                _termsAndConditionsShowButton = value;
                OnPropertyChanged(nameof(TermsAndConditionsShowButton));
            }
        }
    }

    public bool ContracLoanShowButton 
    { 
        get => _contracLoanShowButton;
        set
        {
            if (_contracLoanShowButton != value)
            {
                _contracLoanShowButton = value;
                OnPropertyChanged(nameof(ContracLoanShowButton));
            }
        }
    }

    #endregion

    private readonly ICodigoSeguridadService _codigoSeguridadService;
    private readonly ICreditoService _creditoService;

    #region Commands

    public ICommand CancelCommand { get; }
    public ICommand LoadInfoCommand { get; }
    public ICommand ConfirmCommand { get; }
    public ICommand OpenTerminosCommand { get; }
    public ICommand OpenContratoCommand { get; }
    public ICommand SolicitarPrestamoCommand { get; }
    public ICommand NuevoCodigoPopUpCommand { get; }
    public ICommand CloseCodigoPopUpCommand { get; }
    public ICommand SendCodigoPopUpCommand { get; }
    public ICommand SendCodeValPopUpCommand { get; }
    public ICommand CloseCodeValPopUpCommand { get; }
    public ICommand CloseNipPopupCommand { get; }


    #endregion

    /// <summary>
    /// Stack used for every message popup in this class. Each message is pushed with animation on
    /// top of whatever is already shown.
    /// </summary>
    Mopups.Interfaces.IPopupNavigation popupNavigation;

    public ResumenTransaccionViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, ICreditoService creditoService, ICodigoSeguridadService codigoSeguridadService)
        : base(dialogService, navigationService, settingsService)
    {
        _creditoService = creditoService;
        _codigoSeguridadService = codigoSeguridadService;

        CancelCommand = new AsyncRelayCommand(CancelAsync);
        LoadInfoCommand = new AsyncRelayCommand(LoadInfoAsync);
        ConfirmCommand = new AsyncRelayCommand(ConfirmAsync);
        OpenTerminosCommand = new AsyncRelayCommand(OpenTerminosAsync);
        OpenContratoCommand = new AsyncRelayCommand(OpenContratoAsync);
        SolicitarPrestamoCommand = new AsyncRelayCommand(SolicitarPrestamoAsync);
        NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);
        CloseCodigoPopUpCommand = new AsyncRelayCommand(CloseCodigoPopUpAsync);
        SendCodigoPopUpCommand = new AsyncRelayCommand(SendCodigoPopUpAsync);
        SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
        CloseCodeValPopUpCommand = new AsyncRelayCommand(CloseCodeValPopUpAsync);
        CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);

        this.popupNavigation = popupNavigation;
    }

    /// <summary>
    /// Pops only the topmost popup, with animation.
    /// </summary>
    public async Task closePopUps()
    {
        await popupNavigation.PopAsync(true);
    }

    /// <summary>
    /// Only hides the NIP popup and leaves Nip as typed, unlike CloseCodigoPopUpAsync, which clears
    /// it. It has no IsBusy guard, so it works even while a request runs.
    /// </summary>
    private async Task CloseNipPopupAsync()
    {
        IsNipPopupOpen = false;
        return;
    }

    private async Task CloseCodeValPopUpAsync()
    {
        IsCodeValPopupOpen = false;
        return;
    }

    /// <summary>
    /// Second step of the code restoration: the validation code is posted with the user id. On
    /// success the field is cleared and its popup closed. On failure the popup stays open and shows
    /// the server message between dashes.
    /// </summary>
    private async Task SendCodeValPopUpAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            // A null or empty code stops here, before any service call.
            if (string.IsNullOrEmpty(CodeVal))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"), true);
                return;
            }

            var response = await _codigoSeguridadService.PostRestorationCode(SettingsService.IdUser, CodeVal);

            if (!response.error)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "confirmación con éxito"), true);

                CodeVal = "";

                IsCodeValPopupOpen = false;
            }
            else
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.message + "-"), true);
            }
        });
    }

    /// <summary>
    /// Requests a new security code through the channel chosen by the radio buttons. Email is
    /// checked first, so if both flags were true the email path wins. A successful send hides the
    /// code popup and opens the validation-code popup for the next step.
    /// </summary>
    private async Task SendCodigoPopUpAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            if (string.IsNullOrEmpty(Nip))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el nuevo código de seguridad"), true);
                return;
            }

            if (RadioButtonEmail)
            {
                var response = await _codigoSeguridadService.PostRestorationEmailNipAsync(Nip);

                if (!response.error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"), true);

                    Nip = "";

                    RadioButtonEmail = false;
                    RadioButtonSms = false;

                    IsCodePopupOpen = false;
                    IsCodeValPopupOpen = true;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.message + "-"), true);
                    // Returning here skips the reset below, so the code popup stays open with the
                    // typed code for another try.
                    return;
                }
            }
            else if (RadioButtonSms)
            {
                var response = await _codigoSeguridadService.PostRestorationSmsNipAsync(Nip);

                if (!response.error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"), true);

                    Nip = "";

                    RadioButtonEmail = false;
                    RadioButtonSms = false;

                    IsCodePopupOpen = false;
                    IsCodeValPopupOpen = true;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.message + "-"), true);
                    return;
                }
            }
            else
            {
                // With no channel chosen, the message is shown and the reset below then closes the
                // code popup and clears the input.
                await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione un método de confirmación"), true);
            }

            // Reached after a successful send or when no channel was chosen. After a success it
            // repeats clears already made and leaves IsCodeValPopupOpen true.
            Nip = "";
            RadioButtonEmail = false;
            RadioButtonSms = false;
            IsCodePopupOpen = false;
            return;

        });
    }
    /// <summary>
    /// Cancels the new-code request by clearing its input and channel choice; it also hides the NIP
    /// popup.
    /// </summary>
    private async Task CloseCodigoPopUpAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            IsNipPopupOpen = false;
            Nip = "";
            RadioButtonEmail = false;
            RadioButtonSms = false;
            IsCodePopupOpen = false;
            return;
        });
    }
    /// <summary>
    /// Switches from NIP entry to the new-code request, starting with an empty code and no channel
    /// selected.
    /// </summary>
    private async Task NuevoCodigoPopUpAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            IsNipPopupOpen = false;
            Nip = "";
            RadioButtonEmail = false;
            RadioButtonSms = false;
            IsCodePopupOpen = true;
            return;
        });
    }

    /// <summary>
    /// Verifies the entered NIP first. Only when that call reports no error is the loan request
    /// built from InfoPrestamo, the user id, the same Nip and the Respuestas built by ConfirmAsync.
    /// A credit-service error keeps the NIP popup open and shows the message; success closes it and
    /// goes home.
    /// </summary>
    private async Task SolicitarPrestamoAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            try
            {
                var codeResponse = await _codigoSeguridadService.PostVerifyNipAsync(Nip);

                if (!codeResponse.error)
                {
                    // Plazo and TipoDispersion are sent as their ToString text. Avales is sent
                    // empty; the NIP popup leading here is opened by ConfirmAsync only when
                    // InfoPrestamo.SolicitaAval is false.
                    var request = new PrestamoSolicitud()
                    {
                        IdUsuario = SettingsService.IdUser,
                        Clabe = InfoPrestamo.Clabe,
                        IdConvenioEmpresa = InfoPrestamo.IdConvenioEmpresa,
                        IdConvenioPlazo = InfoPrestamo.IdConvenioPlazo,
                        Plazo = InfoPrestamo.PlazoPlazo.ToString(),
                        NumeroPlazo = InfoPrestamo.NumeroPlazo,
                        TasaDiaria = InfoPrestamo.Tasa,
                        Cantidad = InfoPrestamo.Monto,
                        Nip = Nip,
                        TipoDispersion = InfoPrestamo.TipoDispersion.ToString(),
                        Avales = new List<string>(),
                        Respuestas = Respuestas,
                    };

                    var response = await _creditoService.SolicitarCredito(request);

                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
                        return;
                    }

                    IsNipPopupOpen = false;

                    // The absolute route "//Main/Inicio" resets the navigation stack, so back does
                    // not return to this summary after the request is sent. The message is pushed
                    // after it, since leaving this page pops the top popup.
                    await Shell.Current.GoToAsync($"//Main/Inicio?newLogin=false");
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);

                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + codeResponse.message + "-"), true);
                }
            }
            catch (Exception ex)
            {
                // An exception during verification or submission still sends the user home. The
                // message shown there points to the loan tab instead of the error text.
                await Shell.Current.GoToAsync($"//Main/Inicio?newLogin=false");
                await popupNavigation.PushAsync(new PopUpPage("Información", "Puedes revisar tu solicitud en la pestaña de 'Préstamo'"), true);
            }

        });
    }


    /// <summary>
    /// Opens the contract URL from the loaded terms on the WebViewPage route. The URL is escaped so
    /// its own separators survive as one query value; for example, a?b=1 becomes a%3Fb%3D1. Any
    /// exception that escapes IsBusyFor is reported by the catch as a message.
    /// </summary>
    private async Task OpenContratoAsync()
    {
        try
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                await Shell.Current.GoToAsync($"WebViewPage?url={Uri.EscapeDataString(TermsCondicionesPrestamo.UrlDocumentoContrato)}");
            });
        }
        catch (Exception ex)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "No se pudo cargar información sobre el contrato."), true);
        }
    }
    /// <summary>
    /// Same flow as OpenContratoAsync, but with the terms and conditions URL.
    /// </summary>
    private async Task OpenTerminosAsync()
    {
        try
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                await Shell.Current.GoToAsync($"WebViewPage?url={Uri.EscapeDataString(TermsCondicionesPrestamo.UrlTerminosCondiciones)}");
            });
        }
        catch (Exception ex)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "No se pudieron cargar los términos y condiciones."), true);
        }
    }
    /// <summary>
    /// Asks the credit service for the terms of this loan, built from the agreement, client id,
    /// amount, payout account and number of terms. Both show-button flags follow whether a result
    /// came back, so a null response leaves them false and shows a message.
    /// </summary>
    private async Task GetTerminosAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            var request = new SendInfoPrestamo()
            {
                IdConvenioEmpresa = InfoPrestamo.IdConvenioEmpresa,
                IdCliente = SettingsService.IdUser,
                Cantidad = InfoPrestamo.Monto,
                CuentaDispersion = InfoPrestamo.Clabe,
                NumeroPlazo = InfoPrestamo.NumeroPlazo
            };

            var response = await _creditoService.GetTerminos(request);

            if (response != null)
            {
                TermsCondicionesPrestamo = response;
                TermsAndConditionsShowButton = true;
                ContracLoanShowButton = true ;
            }
            else
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "No se pudieron descargar los términos y condiciones"), true);
                TermsAndConditionsShowButton = false;
                ContracLoanShowButton = false;
            }

            return;
        });
    }
    /// <summary>
    /// Runs Validations, then branches on InfoPrestamo.SolicitaAval. With a guarantor, the loan
    /// data and questions go to AvalesPage. Without one, the answers are converted here and the NIP
    /// popup opens for the final request.
    /// </summary>
    private async Task ConfirmAsync()
    {
        if (IsBusy) return;



        await IsBusyFor(async () =>
        {
            try
            {
                if (!await Validations())
                    return;
                else
                {
                    if (InfoPrestamo.SolicitaAval)
                    {
                        var parameters = new Dictionary<string, object>
                        {
                            { "InfoPrestamo", InfoPrestamo },
                            { "Questions", Questions }
                        };

                        await Shell.Current.GoToAsync($"AvalesPage", false, parameters);
                    }
                    else
                    {
                        // Rebuilt on every confirmation, so answers from an earlier attempt are
                        // not duplicated. An answer maps to true only when it is exactly "Si"; for
                        // example, answers Si and No give Respuesta true and false.
                        Respuestas = new List<Respuestas>();
                        foreach (var question in Questions)
                        {
                            var respuestas = new Respuestas()
                            {
                                IdPregunta = question.Id,
                                Respuesta = question.SelectedAnswer == "Si" ? true : false,
                            };

                            Respuestas.Add(respuestas);
                        }


                        IsNipPopupOpen = true;
                    }

                }
            }
            catch (Exception ex)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"), true);
                Console.WriteLine("DBG: error " + ex);
            }
        });
    }

    /// <summary>
    /// Checks in order the questions, the terms acceptance and the contract acceptance. It shows
    /// only the first failing message and returns false; an empty Questions list passes the first
    /// check.
    /// </summary>
    private async Task<bool> Validations()
    {
        foreach (var question in Questions)
        {
            if (string.IsNullOrEmpty(question.SelectedAnswer))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de responder todas las preguntas para continuar"), true);
                return false;
            }

        }

        if (!IsAcceptTerms)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de aceptar los términos y condiciones para continuar"), true);
            return false;
        }

        if (!IsAcceptContract)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de aceptar el contrato para continuar"), true);
            return false;
        }


        return true;
    }

    /// <summary>
    /// The awaits run the two loads one after the other, so the terms are requested only after the
    /// questions call has finished. Each is skipped if IsBusy is already set when it starts.
    /// </summary>
    private async Task LoadInfoAsync()
    {
        await getQuestions();

        await GetTerminosAsync();
    }
    /// <summary>
    /// Goes home without the IsBusy guard, so it runs even during a request.
    /// </summary>
    private async Task CancelAsync()
    {
        await Shell.Current.GoToAsync($"//Main/Inicio?newLogin=false");
    }

    /// <summary>
    /// Resets both acceptance checkboxes, then fetches the agreement questions and offers each with
    /// the fixed answers Si and No and no selection. Questions is replaced only when the response
    /// is not null, so a null response keeps the previous list.
    /// </summary>
    private async Task getQuestions()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            try
            {
                IsAcceptContract = false;
                IsAcceptTerms = false;

                var newQuestions = new List<Questions>();

                var response = await _creditoService.GetPreguntasConvenio();

                if (response != null)
                {
                    foreach (var question in response)
                    {
                        var Question = new Questions()
                        {
                            Id = question.Id,
                            Text = question.Pregunta,
                            Answers = new List<string>()
                            {
                                "Si",
                                "No"
                            },
                            SelectedAnswer = string.Empty
                        };
                        newQuestions.Add(Question);
                    }

                    Questions = newQuestions;
                }
            }
            catch (Exception ex)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error"), true);
                Console.WriteLine("DBG: error " + ex);
            }

        });
    }

    #region Navigation 

    /// <summary>
    /// Handles query attributes during navigation.
    /// </summary>
    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The InfoPrestamo key must be present, since the indexer throws when it is missing; a
        // value of another type becomes null through the as cast. Every later request reads its
        // loan fields from this object.
        InfoPrestamo = query["InfoPrestamo"] as InfoPrestamo;
    }
    #endregion
}
