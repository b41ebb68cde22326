/*
 * Runs a self-service cash withdrawal from a savings account, with an optional reset of the
 * security code. Continuar checks the amount, phone, email and terms against the account balance
 * and a daily cap, asks the security-code service whether a code exists, then shows the code
 * entry. Confirmar sends the withdrawal as a SpeiDappRequest through ISpeiService and moves to the
 * receipt page on success. The reset path goes from a popup where the user picks email or SMS
 * delivery to a validation popup that checks the code received. Popup visibility is held in
 * boolean properties, and messages are pushed as PopUpPage instances onto the Mopups stack.
 */
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Geolocalizacion;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.Spei;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Mopups.Interfaces;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Mopups.Services;
using SkiaSharp;

namespace Obverio.App.Banca.Views.ViewModels;

/// <summary>
/// Shell supplies CuentaAhorro and MediosPago from the "account" and "mediosPago" parameters;
/// Continuar and Confirmar read CuentaAhorro without a null check.
/// </summary>
[QueryProperty(nameof(CuentaAhorro), "account")]
[QueryProperty(nameof(MediosPago), "mediosPago")]
public class RetiroAutoServicioViewModel : ViewModelBase
{
    private readonly ISpeiService _speiService;
    private readonly IGeolocalizacionService _geolocalizacionService;
    private readonly ICodigoSeguridadService _codigoSeguridadService;
    private readonly IRequestProvider _requestProvider;
    private IPopupNavigation popupNavigation;
    private List<MedioPago> _mediosPago;
    private decimal _amount;
    private string _amountString;
    private string _email;
    private string _phone;
    private bool _isVisibleNip;
    private bool _isCodePopupOpen;
    /// <summary>
    /// Holds both the security code typed for the withdrawal and, inside the reset popup, the new
    /// code to register; the flows clear it when switching between the two.
    /// </summary>
    private string _nip;
    private bool _radioButtonEmail;
    private bool _radioButtonSms;
    private bool _isCodeValPopupOpen;
    private bool _acceptCashout;
    /// <summary>
    /// Code received after a reset request, checked by SendCodeValPopUpAsync.
    /// </summary>
    private string _codeVal;
    /// <summary>
    /// Last response from the security-code service; VerifyExistNipAsync and SendCodigoPopUpAsync
    /// both overwrite it and read its error flag and message.
    /// </summary>
    private CodigoSeguridadResponse _codeSecurity;
    private CuentaAhorro _cuentaAhorro;
    /// <summary>
    /// Assigned the same injected service as _codigoSeguridadService; VerifyExistNipAsync uses this
    /// field and the reset methods use the other.
    /// </summary>
    private readonly ICodigoSeguridadService _codigoSeguridad;

    public List<MedioPago> MediosPago
    {
        get => _mediosPago;
        set => SetProperty(ref _mediosPago, value);
    }

    public ICommand ContinuarCommand { get; set; }

    public ICommand CloseNipPopupCommand { get; }

    public ICommand ConfirmarCommand { get; set; }

    public bool AceptoContratoRetiroAutoservicio
    {
        get => _acceptCashout;
        set => SetProperty(ref _acceptCashout, value);
    }

    public decimal Amount
    {
        get => _amount;
        set => SetProperty(ref _amount, value);
    }
    public string AmountString
    {
        get => _amountString;
        set => SetProperty(ref _amountString, value);
    }
    public string Email
    {
        get => _email;
        set => SetProperty(ref _email, value);
    }
    public string Phone
    {
        get => _phone;
        set => SetProperty(ref _phone, value);
    }

    public CodigoSeguridadResponse CodeSecurity
    {
        get => _codeSecurity;
        set => SetProperty(ref _codeSecurity, value);
    }

    public CuentaAhorro CuentaAhorro
    {
        get => _cuentaAhorro;
        set => SetProperty(ref _cuentaAhorro, value);
    }

    public bool IsVisibleNip
    {
        get => _isVisibleNip;
        set => SetProperty(ref _isVisibleNip, value);
    }
    public string Nip
    {
        get => _nip;
        set => SetProperty(ref _nip, value);
    }

    public bool IsCodePopupOpen
    {
        get { return _isCodePopupOpen; }
        set { _isCodePopupOpen = value; OnPropertyChanged(); }
    }
    public bool RadioButtonEmail
    {
        get { return _radioButtonEmail; }
        set { _radioButtonEmail = value; OnPropertyChanged(); }
    }
    public bool RadioButtonSms
    {
        get { return _radioButtonSms; }
        set { _radioButtonSms = value; OnPropertyChanged(); }
    }
    public bool IsCodeValPopupOpen
    {
        get { return _isCodeValPopupOpen; }
        set { _isCodeValPopupOpen = value; OnPropertyChanged(); }
    }
    public string CodeVal
    {
        get { return _codeVal; }
        set { _codeVal = value; OnPropertyChanged(); }
    }
    public ICommand NuevoCodigoPopUpCommand { get; }
    public ICommand CloseCodigoPopUpCommand { get; }
    public ICommand SendCodigoPopUpCommand { get; }
    public ICommand CloseCodeValPopUpCommand { get; }
    public ICommand SendCodeValPopUpCommand { get; }

    public RetiroAutoServicioViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, ISpeiService speiService, IGeolocalizacionService geolocalizacionService, ICodigoSeguridadService codigoSeguridadService, IRequestProvider requestProviderService) : base(dialogService, navigationService, settingsService)
    {
        _speiService = speiService;
        _geolocalizacionService = geolocalizacionService;
        _codigoSeguridadService = codigoSeguridadService;
        ConfirmarCommand = new AsyncRelayCommand(Confirmar);
        CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);
        ContinuarCommand = new AsyncRelayCommand(Continuar);
        CloseCodeValPopUpCommand = new AsyncRelayCommand(CloseCodeValPopUpAsync);
        NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);
        CloseCodigoPopUpCommand = new AsyncRelayCommand(CloseCodigoPopUpAsync);
        SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
        SendCodigoPopUpCommand = new AsyncRelayCommand(SendCodigoPopUpAsync);
        _codigoSeguridad = codigoSeguridadService;
        this.popupNavigation = popupNavigation;
    }

    /// <summary>
    /// Asks the service whether a security code exists. When the response has error set, it opens
    /// the code popup so a code can be created, then returns that flag. Continuar does not use the
    /// result and opens the code entry after the call either way.
    /// </summary>
    private async Task<bool> VerifyExistNipAsync()
    {
        CodeSecurity = await _codigoSeguridad.PostExistNipAsync();
        if (CodeSecurity.error)
        {
            IsCodePopupOpen = true;
            return CodeSecurity.error;
        }
        return CodeSecurity.error;
    }
    /// <summary>
    /// Checks run in a fixed order and stop at the first failure: amount present, numeric,
    /// positive, within the balance, within the 6,000 cap, then phone, email and acceptance of
    /// terms. Only some failures reset a field. A too-large amount sets both Amount and
    /// AmountString to zero, and a wrong-length phone or an invalid email is cleared. Empty fields
    /// are left as they are.
    /// </summary>
    private async Task Continuar()
    {
        if (string.IsNullOrWhiteSpace(AmountString))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar un monto mayor a 0"));
            Amount = 0.00m;
            return;
        }

        // decimal.TryParse uses the current culture; text that is not a number is rejected here.
        if (!decimal.TryParse(AmountString, out decimal amount))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar un monto mayor a 0"));
            Amount = 0.00m;
            return;
        }
        Amount = amount;

        // Rounding to two places uses the default to-even rule, so 0.004 and 0.005 both become
        // 0.00 and are refused, while 0.006 rounds to 0.01 and passes. The unrounded Amount is the
        // value sent later.
        if (Math.Round(Amount, 2) <= 0.000m)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para poder continuar, es necesario ingresar un monto mayor a 0"));
            return;
        }

        if (Amount > CuentaAhorro.SaldoAhorro)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "El monto no puede ser  mayor al saldo total de la cuenta."));
            Amount = 0.0m;
            AmountString = "0";
            return;
        }

        // Fixed daily ceiling, checked against this single amount: 6000.00 passes and 6000.01 is
        // refused.
        if (Amount > 6000.0m)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "El monto máximo por día es de: $6,000.00"));
            Amount = 0.0m;
            AmountString = "0";
            return;
        }

        if (string.IsNullOrWhiteSpace(Phone))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para poder continuar, debes ingresar un número de teléfono."));
            return;
        }
        // Counts characters, not digits, so any ten-character text passes this check.
        if (_phone.Length != 10)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para poder continuar, debes ingresar un número de teléfono de 10 dígitos."));
            Phone = "";
            return;
        }
        if (string.IsNullOrWhiteSpace(Email))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para poder continuar, debes de ingresar un correo electrónico."));
            return;
        }
        // Only the trimmed text is validated; the Email sent later in the request is the value as
        // typed.
        if (!IsValidEmail(_email.Trim()))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para poder continuar, debes de ingresar un correo electrónico válido"));
            Email = "";
            return;
        }
        if (!AceptoContratoRetiroAutoservicio)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Para poder continuar, debes aceptar los términos y condiciones."));
            return;
        }

        await VerifyExistNipAsync();
        Nip = string.Empty;
        IsVisibleNip = true;
    }

    bool IsValidEmail(string text)
    {
        string pattern = @"^[a-zA-Z0-9_\-\.\+]+@[a-zA-Z0-9_\-\.\+]+\.[a-zA-Z]{2,16}$";
        return Regex.IsMatch(text, pattern);
    }

    /// <summary>
    /// An empty Nip keeps the code entry open with a prompt. Otherwise the entry is hidden before
    /// the busy scope starts, so it stays closed whatever the outcome of the request.
    /// </summary>
    private async Task Confirmar()
    {
        if (IsBusy)
        {
            return;
        }

        if (string.IsNullOrEmpty(Nip))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar el código de seguridad"));
            return;
        }

        IsVisibleNip = false;

        await IsBusyFor(async () =>
        {
            try
            {
                // Only the account, email, phone, amount and code vary per call. The rest are
                // fixed values for an immediate mobile withdrawal with the concept "Retiro
                // autoservicio", and the name, CLABE and similar beneficiary fields are sent
                // empty.
                var spei = new SpeiDappRequest
                {
                    IdCliente = (long)CuentaAhorro.IdCliente,
                    FechaProgramada = "",
                    HoraProgramada = "",
                    EnvioInmediato = true,
                    IdCuentaAhorro = (long)CuentaAhorro.IdCuentaAhorro,
                    CuentaOrigen = 0,
                    NombreBeneficiario = "",
                    Email = Email,
                    Rfc = "",
                    Concepto = "Retiro autoservicio",
                    Importe = Amount,
                    CodigoSeguridad = Nip,
                    SoftToken = "",
                    ApellidoPaterno = "",
                    ApellidoMaterno = "",
                    FechaNacimiento = "",
                    Genero = "",
                    Estado = "",
                    Curp = "",
                    TipoPersona = 0,
                    Telefono = Phone,
                    IdClienteSession = 0,
                    Clabe = "",
                    ConceptoOtro = "",
                    EsMovil = 1
                };
                var res = await _speiService.SpeiDapp(spei);

                // Three outcomes: a null response or a response with Error shows an alert and
                // stays on this page, while success passes the account and the service response to
                // ComprobanteRetiroAutoPage under "account" and "dappResponse".
                if (res != null)
                {
                    if (res.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{res.Message}-"));
                    }
                    else
                    {
                        var data = new Dictionary<string, object>
                        {
                            { "account", CuentaAhorro },
                            {"dappResponse", res }
                        };
                        await Shell.Current.GoToAsync($"ComprobanteRetiroAutoPage", false, data);
                    }
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Error al procesar la transferencia"));
                }
            }
            catch (Exception ex)
            {
                // The exception text is appended only when it contains "Obverio.ApiGateway" after
                // its first character. IndexOf returns 0 for a match at the very start and -1 for
                // none, and both give the generic message.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la transferencia -" + ex.Message));
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la transferencia"));
                }
            }
        });
    }

    /// <summary>
    /// Closing the code entry discards the typed code; unlike most commands here, it has no IsBusy
    /// guard.
    /// </summary>
    private async Task CloseNipPopupAsync()
    {
        IsVisibleNip = false;
        Nip = "";
    }

    /// <summary>
    /// Moves from the code entry to the reset popup, clearing the typed code and any earlier email
    /// or SMS choice so the user must pick again.
    /// </summary>
    private async Task NuevoCodigoPopUpAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            IsVisibleNip = false;
            Nip = "";
            RadioButtonEmail = false;
            RadioButtonSms = false;
            IsCodePopupOpen = true;
        });
    }

    /// <summary>
    /// Closes the validation popup without clearing CodeVal.
    /// </summary>
    private async Task CloseCodeValPopUpAsync()
    {
        IsCodeValPopupOpen = false;
    }

    /// <summary>
    /// Sends the new code held in Nip through the chosen channel. On success the reset popup
    /// closes, the validation popup opens, and the trailing reset below runs again with the same
    /// values. A service error returns early and keeps the inputs so the user can retry. Choosing
    /// no channel shows an alert, then falls through to clear the inputs and close the popup.
    /// </summary>
    private async Task SendCodigoPopUpAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {

            if (string.IsNullOrEmpty(Nip))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el nuevo código de seguridad"));
                return;
            }
            if (RadioButtonEmail)
            {
                CodeSecurity = await _codigoSeguridadService.PostRestorationEmailNipAsync(Nip);
                if (!CodeSecurity.error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"));
                    Nip = "";
                    RadioButtonEmail = false;
                    RadioButtonSms = false;
                    IsCodePopupOpen = false;
                    IsCodeValPopupOpen = true;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{CodeSecurity.message}-"));
                    return;
                }
            }
            else if (RadioButtonSms)
            {
                CodeSecurity = await _codigoSeguridadService.PostRestorationSmsNipAsync(Nip);
                if (!CodeSecurity.error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"));
                    Nip = "";
                    RadioButtonEmail = false;
                    RadioButtonSms = false;
                    IsCodePopupOpen = false;
                    IsCodeValPopupOpen = true;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{CodeSecurity.message}-"));
                    return;
                }
            }
            else
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione un método de confirmación"));
            }

            Nip = "";
            RadioButtonEmail = false;
            RadioButtonSms = false;
            IsCodePopupOpen = false;
        });
    }

    /// <summary>
    /// Cancels the reset popup and also closes the code entry, discarding whatever was typed.
    /// </summary>
    private async Task CloseCodigoPopUpAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            IsVisibleNip = false;
            Nip = "";
            RadioButtonEmail = false;
            RadioButtonSms = false;
            IsCodePopupOpen = false;
        });
    }

    /// <summary>
    /// Validates the received code for the signed-in user id. Success clears the code and closes
    /// the validation popup; an error leaves both in place and shows the service message between
    /// dashes.
    /// </summary>
    private async Task SendCodeValPopUpAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            if (string.IsNullOrEmpty(CodeVal))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"));
                return;
            }

            var response = await _codigoSeguridadService.PostRestorationCode(SettingsService.IdUser, CodeVal);
            if (!response.error)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación con éxito"));
                CodeVal = "";
                IsCodeValPopupOpen = false;
            }
            else
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.message}-"));
                return;
            }
        });
    }

    /// <summary>
    /// Removes the topmost page from the Mopups stack with animation, such as one of the PopUpPage
    /// alerts pushed here.
    /// </summary>
    public async Task closePopUps()
    {
        await popupNavigation.PopAsync(true);
    }
}
