/*
 * Runs a money-transfer screen. Shell navigation supplies the source savings account and the
 * allowed payment methods, and Refresh resets the form and loads banks and saved destinations.
 * Continuar validates the form and shows a summary sheet. Enviar checks the balance against amount
 * plus commission and opens the security-code entry, and Confirmar posts the transfer. After a
 * successful post, the device location is read, reverse-geocoded and reported to the geolocation
 * service before the receipt page opens. Side flows restore and validate a security code through
 * popups driven by boolean properties, and filter a searchable destination list; several setters
 * trigger further work, so assigning a property can change selection, bank or search state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Entities.Catalogs;
using Obverio.App.Banca.Models.Services.Catalogs.Bancos;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Cuentas;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Spei;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.BottomSheet;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;
using Mopups.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Obverio.App.Banca.Models.Entities.Geolocalizacion;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Geolocalizacion;
using System.Runtime.CompilerServices;

namespace Obverio.App.Banca.Views.ViewModels;

/// <summary>
/// Shell navigation fills CuentaAhorro from the "account" query parameter and MediosPago from
/// "mediosPago". Refresh, Continuar, Enviar, Confirmar and metodoPagoValidations read both, so they
/// must be set before those run.
/// </summary>
[QueryProperty(nameof(CuentaAhorro), "account")]
[QueryProperty(nameof(MediosPago), "mediosPago")]
public class TransferenciaViewModel : ViewModelBase
{
    private readonly ICuentaDestinoService _cuentaDestinoService;
    private readonly IBancoService _bancoService;
    private readonly ISpeiService _speiService;
    private readonly IGeolocalizacionService _geolocalizacionService;
    private readonly ICodigoSeguridadService _codigoSeguridadService;
    readonly IRequestProvider _requestProvider;
    /// <summary>
    /// Every informational PopUpPage in this class is pushed on this stack; closePopUps pops the
    /// top one.
    /// </summary>
    private Mopups.Interfaces.IPopupNavigation popupNavigation;

    /// <summary>
    /// Created by Continuar and dismissed by Enviar, so Enviar relies on Continuar having shown a
    /// sheet first.
    /// </summary>
    private TransferenciasSheet sheet;
    /// <summary>
    /// Created only when MostrarNuevaCuenta finds count at 2; NuevaCuenta dismisses it, so it must
    /// exist before that command runs.
    /// </summary>
    private NuevaTransferenciaSheet nuevaCuentaSheet;

    #region Propiedades

    private CuentaAhorro _cuentaAhorro;
    public CuentaAhorro CuentaAhorro
    {
        get => _cuentaAhorro;
        set => SetProperty(ref _cuentaAhorro, value);
    }

    private TransferenciaModel _transferenciaModel;
    public TransferenciaModel TransferenciaModel
    {
        get { return _transferenciaModel; }
        set { SetProperty(ref _transferenciaModel, value); }
    }

    private ObservableCollection<ContactoModel> _cuentasDestino;
    public ObservableCollection<ContactoModel> CuentasDestino
    {
        get => _cuentasDestino;
        set => SetProperty(ref _cuentasDestino, value);
    }

    private ContactoModel _cuentaDestinoSeleccionada;
    public ContactoModel CuentaDestinoSeleccionada
    {
        get => _cuentaDestinoSeleccionada;
        set
        {
            // The work below runs even when SetProperty sees the same value and raises no change,
            // as happens when Continuar reassigns the current object.
            SetProperty(ref _cuentaDestinoSeleccionada, value);

            // MostrarNuevaCuenta is not awaited; it clears this property again, which re-enters
            // this setter with null and takes the else branch.
            if (value != null && value.IsNueva)
            {
                count++;
                MostrarNuevaCuenta();
            }
            else
            {
                // A selected destination with a nonzero IdCliente turns GuardarCuenta off; a null
                // value only refreshes the highlight.
                if (value != null && value.IdCliente != 0)
                {
                    GuardarCuenta = false;
                }
                ActualizarDestinoSeleccionado();
            }

            // Any selection, including null, closes the destination search panel.
            if(IsOpenBuscadorDestinatario)
            {
                IsOpenBuscadorDestinatario = false;
            }
        }
    }


    private decimal _monto;
    public decimal Monto
    {
        get => _monto;
        set => SetProperty(ref _monto, value);
    }

    private string _montoString;
    public string MontoString
    {
        get => _montoString;
        set => SetProperty(ref _montoString, value);
    }
    private string _concepto;
    public string Concepto
    {
        get => _concepto;
        set => SetProperty(ref _concepto, value);
    }
    private string _referencia;
    public string Referencia
    {
        get => _referencia;
        set => SetProperty(ref _referencia, value);
    }

    private string _beneficiario;
    public string Beneficiario
    {
        get => _beneficiario;
        set => SetProperty(ref _beneficiario, value);
    }

    private string _cuentaClabe;
    public string CuentaClabe
    {
        get => _cuentaClabe;
        set
        {
            SetProperty(ref _cuentaClabe, value);

            // The first three characters pick the bank: for "0021234…" the code "002" is looked up
            // in Bancos.Codigo, and no match sets BancoSeleccionado to null. This lookup relies on
            // Bancos being assigned; Refresh clears CuentaClabe to empty, which skips the lookup,
            // before creating Bancos.
            if (value != null && value.Length >= 3)
            {
                var claveBanco = value.Substring(0, 3);
                BancoSeleccionado = Bancos.FirstOrDefault(x => x.Codigo == claveBanco);
            }
        }
    }

    private bool _guardarCuenta;
    public bool GuardarCuenta
    {
        get => _guardarCuenta;
        set => SetProperty(ref _guardarCuenta, value);
    }

    private ObservableCollection<BancoResponse> _bancos;
    public ObservableCollection<BancoResponse> Bancos
    {
        get => _bancos;
        set => SetProperty(ref _bancos, value);
    }

    public BancoResponse _bancoSeleccionado;
    public BancoResponse BancoSeleccionado
    {
        get => _bancoSeleccionado;
        set => SetProperty(ref _bancoSeleccionado, value);
    }

    private bool _isVisibleConfirmacion;
    public bool IsVisibleConfirmacion
    {
        get => _isVisibleConfirmacion;
        set
        {
            // Unlike the SetProperty-backed properties, this setter and the others written this
            // way raise PropertyChanged on every assignment, even when the value does not change.
            _isVisibleConfirmacion = value;
            OnPropertyChanged();
        }
    }

    private bool _isVisibleNuevaCuenta;
    public bool IsVisibleNuevaCuenta
    {
        get => _isVisibleNuevaCuenta;
        set
        {
            _isVisibleNuevaCuenta = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Shows the security-code entry that Enviar opens; Confirmar, CloseNipPopupAsync,
    /// CloseCodigoPopUpAsync and NuevoCodigoPopUpAsync hide it.
    /// </summary>
    private bool _isVisibleNip;
    public bool IsVisibleNip
    {
        get => _isVisibleNip;
        set => SetProperty(ref _isVisibleNip, value);
    }

    private string _nip;
    public string Nip
    {
        get => _nip;
        set => SetProperty(ref _nip, value);
    }

    public ICommand RefreshCommand { get; set; }
    public ICommand NuevaCuentaCommand { get; set; }
    public ICommand ContinuarCommand { get; set; }
    public ICommand EnviarCommand { get; set; }
    public ICommand ConfirmarCommand { get; set; }

    /// <summary>
    /// Opened by VerifyExistNipAsync when the existence check reports an error and by
    /// NuevoCodigoPopUpAsync; closed by CloseCodigoPopUpAsync and at the end of
    /// SendCodigoPopUpAsync.
    /// </summary>
    private bool _isCodePopupOpen;
    public bool IsCodePopupOpen
    {
        get => _isCodePopupOpen;
        set
        {
            _isCodePopupOpen = value;
            OnPropertyChanged();
        }
    }

    public ICommand NuevoCodigoPopUpCommand { get; }
    public ICommand CloseCodigoPopUpCommand { get; }
    public ICommand SendCodigoPopUpCommand { get; }

    private bool _radioButtonEmail;
    /// <summary>
    /// Chooses the channel SendCodigoPopUpAsync uses; email is tested first, so if both flags are
    /// true only the email request is sent.
    /// </summary>
    public bool RadioButtonEmail
    {
        get => _radioButtonEmail;
        set
        {
            _radioButtonEmail = value;
            OnPropertyChanged();
        }
    }
    private bool _radioButtonSms;
    public bool RadioButtonSms
    {
        get => _radioButtonSms;
        set
        {
            _radioButtonSms = value;
            OnPropertyChanged();
        }
    }
    /// <summary>
    /// Holds the last response from the security-code service, written by both VerifyExistNipAsync
    /// and SendCodigoPopUpAsync.
    /// </summary>
    private CodigoSeguridadResponse _codeSecurity;
    public CodigoSeguridadResponse CodeSecurity
    {
        get => _codeSecurity;
        set => SetProperty(ref _codeSecurity, value);
    }

    private bool _isOpenBuscadorDestinatario;
    /// <summary>
    /// Gates the search list: BusquedaDestinatarioText and ConsultarCuentasDestino update
    /// CuentasDestinoBusqueda only while this is true.
    /// </summary>
    public bool IsOpenBuscadorDestinatario
    {
        get => _isOpenBuscadorDestinatario;
        set => SetProperty(ref _isOpenBuscadorDestinatario, value);
    }

    private ObservableCollection<ContactoModel> _cuentasDestinoBusqueda;
    public ObservableCollection<ContactoModel> CuentasDestinoBusqueda
    {
        get => _cuentasDestinoBusqueda;
        set => SetProperty(ref _cuentasDestinoBusqueda, value);
    }

    private string _busquedaDestinatarioText;
    public string BusquedaDestinatarioText
    {
        get => _busquedaDestinatarioText;
        set
        {
            SetProperty(ref _busquedaDestinatarioText, value);

            // Text typed while the search panel is closed is stored but triggers no filtering.
            if(IsOpenBuscadorDestinatario)
            {
                BuscarCuentaDestino(value);
            }
        }
    }

    public ICommand MostrarBuscadorDestinatarioCommand { get; }
    public ICommand CloseNuevaCuentaCommand { get; }

    private string _codeVal;
    /// <summary>
    /// Validation code typed in the popup opened after a restoration request succeeds;
    /// SendCodeValPopUpAsync sends and clears it.
    /// </summary>
    public string CodeVal
    {
        get => _codeVal;
        set
        {
            _codeVal = value;
            OnPropertyChanged();
        }
    }

    private bool _isCodeValPopupOpen;
    public bool IsCodeValPopupOpen
    {
        get => _isCodeValPopupOpen;
        set
        {
            _isCodeValPopupOpen = value;
            OnPropertyChanged();
        }
    }

    public ICommand SendCodeValPopUpCommand { get; }
    public ICommand CloseCodeValPopUpCommand { get; }

    public ICommand CloseConfirmacionCommand { get; }
    public ICommand RemoveContactCommand { get; }

    private List<MedioPago> _mediosPago;
    public List<MedioPago> MediosPago
    {
        get => _mediosPago;
        set => SetProperty(ref _mediosPago, value);
    }

    private MedioPago _selectedMedioPago;
    public MedioPago SelectedMedioPago
    {
        get => _selectedMedioPago;
        set
        {
            SetProperty(ref _selectedMedioPago, value);
            // Assigning null keeps the previous NombreMedioPago, so the displayed name is not
            // cleared by Refresh.
            if (value != null)
            {
                NombreMedioPago = value.Nombre;
            }
        }
    }


    private string _nombreMedioPago;
    public string NombreMedioPago
    {
        get => _nombreMedioPago;
        set => SetProperty(ref _nombreMedioPago, value);
    }

    private ImageSource _imageCard;
    public ImageSource ImageCard
    {
        get => _imageCard;
        set => SetProperty(ref _imageCard, value);
    }

    public ICommand CloseNipPopupCommand { get; }

    #endregion
    /// <summary>
    /// Last reverse-geocoded address, written by validatePermission and again by
    /// GetGeolocalizacion, which sends it trimmed.
    /// </summary>
    private string address;
    /// <summary>
    /// Counts selections of the new-destination entry; MostrarNuevaCuenta opens the sheet when it
    /// reaches 2 and resets it to 0.
    /// </summary>
    private int count;

    public TransferenciaViewModel(
        IPopupNavigation popupNavigation,
        IDialogService dialogService,
        INavigationService navigationService,
        ISettingsService settingsService,
        ICuentaDestinoService cuentaDestinoService,
        IBancoService bancoService,
        ISpeiService speiService,
        IGeolocalizacionService geolocalizacionService,
        ICodigoSeguridadService codigoSeguridadService,
        IRequestProvider requestProviderService
        ) : base(dialogService, navigationService, settingsService)
    {
        _cuentaDestinoService = cuentaDestinoService;
        _bancoService = bancoService;
        _speiService = speiService;
        _geolocalizacionService = geolocalizacionService;
        _codigoSeguridadService = codigoSeguridadService;
        _requestProvider = requestProviderService;

        RefreshCommand = new AsyncRelayCommand(Refresh);
        NuevaCuentaCommand = new AsyncRelayCommand(NuevaCuenta);
        ContinuarCommand = new AsyncRelayCommand(Continuar);
        EnviarCommand = new AsyncRelayCommand(Enviar);
        ConfirmarCommand = new AsyncRelayCommand(Confirmar);
        NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);
        CloseCodigoPopUpCommand = new AsyncRelayCommand(CloseCodigoPopUpAsync);
        SendCodigoPopUpCommand = new AsyncRelayCommand(SendCodigoPopUpAsync);
        MostrarBuscadorDestinatarioCommand = new AsyncRelayCommand(MostrarBuscadorDestinatarioAsync);
        CloseNuevaCuentaCommand = new AsyncRelayCommand(CloseNuevaCuentaAsync);
        SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
        CloseCodeValPopUpCommand = new AsyncRelayCommand(CloseCodeValPopUpAsync);
        CloseConfirmacionCommand = new AsyncRelayCommand(CloseConfirmacionAsync);
        RemoveContactCommand = new AsyncRelayCommand<ContactoModel>(RemoveContact);
        CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);
        // Holds the same service instance as _codigoSeguridadService; VerifyExistNipAsync uses
        // this field, the restoration methods use the other.
        _codigoSeguridad = codigoSeguridadService;
        this.popupNavigation = popupNavigation;
        // Monto is still 0 here, so the text box starts as "0".
        MontoString = Monto.ToString();
    }
    #region Acciones Commandos

    /// <summary>
    /// Asks the service whether a security code exists; an error response also opens the code
    /// popup. Both branches return the same error flag, so a true result means the popup was
    /// opened.
    /// </summary>
    private async Task<Boolean>  VerifyExistNipAsync()
    {
        CodeSecurity = await _codigoSeguridad.PostExistNipAsync();

        if (CodeSecurity.error)
        {
            IsCodePopupOpen = true;
            return CodeSecurity.error;
        }
        return CodeSecurity.error;
    }
    private readonly ICodigoSeguridadService _codigoSeguridad;

    /// <summary>
    /// Pops the topmost popup with animation.
    /// </summary>
    public async Task closePopUps()
    {
        await popupNavigation.PopAsync(true);
    }

    /// <summary>
    /// Hides the code entry and discards what was typed; it awaits nothing and is async only to fit
    /// AsyncRelayCommand.
    /// </summary>
    private async Task CloseNipPopupAsync()
    {
        IsVisibleNip = false;
        Nip = "";
    }

    private async Task CloseConfirmacionAsync()
    {
        IsVisibleConfirmacion = false;
    }
    private async Task CloseCodeValPopUpAsync()
    {
        IsCodeValPopupOpen = false;
    }
    private async Task SendCodeValPopUpAsync()
    {
        // Returning while busy keeps a second tap from sending the same code twice.
        if (IsBusy)
        {
            return;
        }
        await IsBusyFor(async () =>
        {
            if (String.IsNullOrEmpty(CodeVal))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"));
                return;
            }

            // The code is checked against the stored user id; on success the entry is cleared and
            // the validation popup closes, otherwise it stays open for another try.
            CodigoSeguridadResponse response = await _codigoSeguridadService.PostRestorationCode(SettingsService.IdUser, CodeVal);
            if (!response.error)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación con éxito"));
                CodeVal = "";
                IsCodeValPopupOpen = false;
            }
            else
            {
                // Service messages are shown between dashes, for example "-Código inválido-", the
                // same format used for other service errors here.
                await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.message}-"));
            }
        });

    }

    private async Task CloseNuevaCuentaAsync()
    {
        IsVisibleNuevaCuenta = false;
    }
    /// <summary>
    /// Sends the new code through the chosen channel and, on success, swaps the code popup for the
    /// validation popup.
    /// </summary>
    private async Task SendCodigoPopUpAsync()
    {
        if (IsBusy)
        {
            return;
        }
        await IsBusyFor(async () =>
        {
            if (String.IsNullOrEmpty(Nip))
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
                    // Success opens the validation popup so the user can enter the code sent to
                    // them.
                    IsCodeValPopupOpen = true;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{CodeSecurity.message}-"));
                    // On failure the method returns here, so the typed code and channel choice
                    // remain for a retry.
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
            // Reached after a success, which repeats the resets already done, or when no channel
            // was chosen, in which case the message is shown and the popup closes with its inputs
            // cleared.
            Nip = "";
            RadioButtonEmail = false;
            RadioButtonSms = false;
            IsCodePopupOpen = false;
        });
    }
    /// <summary>
    /// Shares its resets with NuevoCodigoPopUpAsync below; the only difference is that this one
    /// leaves the code popup closed and the other opens it.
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
    /// Resets the form and reloads its data; the overlays are hidden before the busy work so a
    /// stale sheet state cannot remain visible while loading.
    /// </summary>
    async Task Refresh()
    {
        if (IsBusy)
            return;

        IsVisibleConfirmacion = false;
        IsVisibleNuevaCuenta = false;
        IsVisibleNip = false;

        await IsBusyFor(async () =>
        {
            try
            {
                SelectedMedioPago = null;
                // Clearing the destination runs its setter, which removes every highlight and
                // closes the search panel.
                CuentaDestinoSeleccionada = null;
                Concepto = string.Empty;
                Monto = 0;
                MontoString = Monto.ToString();
                Referencia = string.Empty;
                Beneficiario = string.Empty;
                CuentaClabe = string.Empty;
                BancoSeleccionado = null;
                GuardarCuenta = false;
                Nip = string.Empty;
                // A fresh collection is needed before ConsultarBancos, which adds to Bancos
                // instead of replacing it.
                Bancos = new ObservableCollection<BancoResponse>();
              // The stream factory runs when the image is loaded and blocks on the download there;
              // it needs CuentaAhorro and the token to be set at that moment.
              ImageCard = ImageSource.FromStream(() => _requestProvider.GetImageAsStreamAsync(CuentaAhorro.Imagen, SettingsService.Token).ConfigureAwait(true).GetAwaiter().GetResult());
              // ConsultarBancos is not awaited, so banks may arrive after the destinations have
              // loaded and after this method returns.
              ConsultarBancos();
                await ConsultarCuentasDestino();
                // Not awaited; with zero payment methods it leaves the page, with exactly one it
                // selects it, and with more it leaves the choice to the user.
                metodoPagoValidations();
            }
            catch (Exception ex)
            {
                // A message containing "Obverio.ApiGateway" after its first character is shown
                // with dashes; any other error gets the same text without them.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-Ocurrió un error al obtener la información-"));
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al obtener la información"));
                }

            }
        });
    }

    private async void metodoPagoValidations()
    {
        if (MediosPago.Count == 0)
        {
            // With no payment method there is nothing to pay with, so the page is popped from
            // Shell navigation.
            await Shell.Current.Navigation.PopAsync();
        }
        else if(MediosPago.Count == 1)
        {
            // A single method is selected automatically, which also sets NombreMedioPago.
            SelectedMedioPago = MediosPago[0];
        }
    }

    /// <summary>
    /// Runs when the new-destination entry is selected: it clears the manual fields and the
    /// selection, and only every second call opens the sheet. For example, the first selection sets
    /// count to 1 and shows nothing; the second sets it to 2, shows the sheet and resets count to
    /// 0.
    /// </summary>
    async Task MostrarNuevaCuenta()
    {
        if (IsBusy)
            return;

        Beneficiario = string.Empty;
        CuentaClabe = string.Empty;
        BancoSeleccionado = null;
        GuardarCuenta = false;
        // Setting null re-enters the CuentaDestinoSeleccionada setter, which clears highlights and
        // closes the search panel.
        CuentaDestinoSeleccionada = null;

        if (count == 2)
        {
            nuevaCuentaSheet = new NuevaTransferenciaSheet(this);
            await nuevaCuentaSheet.ShowAsync();
            count = 0;
        }

        if (CuentasDestino != null)
        {
         // Removes any entry with IdDestinatario -1, the id NuevaCuenta gives to a manually
         // entered destination; only the first such entry is removed.
         var destinoNuevo = CuentasDestino.FirstOrDefault(x => x.IdDestinatario == -1);
            
            if (destinoNuevo != null)
            {
                CuentasDestino.Remove(destinoNuevo);
            }
        }
    }

    /// <summary>
    /// Builds an unsaved destination from the manual fields and selects it. The sheet is dismissed
    /// before validation, so a failed check shows its message with the sheet already closed.
    /// </summary>
    async Task NuevaCuenta()
    {
        if (IsBusy)
            return;

        // Throws if MostrarNuevaCuenta never created the sheet.
        await nuevaCuentaSheet.DismissAsync();

        if (!await ValidarDatosNuevaCuenta())
            return;

        await IsBusyFor(async () =>
        {
            // Id -1 marks this entry as not coming from the saved list; it takes the first palette
            // color and the bank code and name from BancoSeleccionado, which validation guarantees
            // is set.
            CuentaDestinoSeleccionada = new ContactoModel()
            {
                BgColor = (Color)Colors()[0],
                IdDestinatario = -1,
                NombreBeneficiario = Beneficiario,
                Alias = Beneficiario,
                Clabe = CuentaClabe,
                Tipo = 0,
                NBanco = BancoSeleccionado.Codigo,
                NombreBanco = BancoSeleccionado.Nombre,
            };
        });
    }

    /// <summary>
    /// Checks the form in a fixed order and stops at the first failing rule with a message; only
    /// when all pass does it fill in the bank name and open the summary sheet.
    /// </summary>
    async Task Continuar()
    {
        // Rejects no selection, or an entry with IdDestinatario 0 that is not marked IsNueva.
        if (CuentaDestinoSeleccionada == null || (CuentaDestinoSeleccionada.IdDestinatario == 0 && CuentaDestinoSeleccionada.IsNueva != true))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario seleccionar una cuenta destino"));
            return;
        }

        // The amount is rounded to cents first, using the default to-even midpoint rule: 0.004 and
        // 0.005 both become 0.00 and are rejected, while 0.01 passes.
        if (Math.Round(Monto, 2) <= 0.001m)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar un monto mayor a 0"));
            return;
        }

        // This compares the amount alone; Enviar later adds the commission. An excess also resets
        // the amount to 0 and the text to "0".
        if (Monto > CuentaAhorro.SaldoAhorro)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "El monto no puede ser  mayor al saldo total de la cuenta"));
            Monto = 0;
            MontoString = Monto.ToString();
            return;
        }

        if (string.IsNullOrEmpty(Concepto))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario ingresar un concepto"));
            return;
        }
        // Only letters, digits and plain spaces pass; char.IsLetter also accepts accented letters
        // such as "é", while "-" or "." fails.
        bool caracterValido = Concepto.All(ch => char.IsLetter(ch) || char.IsDigit(ch) || ch == ' ');

        if (caracterValido == false) 
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "No se pueden incluir caracteres especiales en el concepto."));
            return;
        }

        if(SelectedMedioPago == null)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "Es necesario seleccionar un medio de pago"));
            return;
        }

        // Referencia must not be null here; Refresh sets it to empty. An empty reference passes
        // both checks, while "1234567" passes and "12345678" or "0123" fail.
        if(Referencia.Length > 7)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "La referencia solo puede contener 7 digitos"));
            return;
        }

        if (Referencia.StartsWith("0"))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", "La referencia no puede iniciar con 0"));
            return;
        }

        // Maps the destination's bank code to a display name, or empty when Bancos has no matching
        // code.
        var banco = Bancos.FirstOrDefault(x => x.Codigo == CuentaDestinoSeleccionada.NBanco);

        var destino = CuentaDestinoSeleccionada;
        destino.Banco = (banco != null ? banco.Nombre : string.Empty);
        // Reassigning the same object raises no change, but the setter's side effects still run,
        // refreshing the highlight and closing the search panel.
        CuentaDestinoSeleccionada = destino;
    
        // The sheet is kept in the field so Enviar can dismiss it.
        sheet = new TransferenciasSheet(this);
        await sheet.ShowAsync();
    }

    /// <summary>
    /// Called from the summary sheet; it adds the payment method's commission and compares the
    /// total with the balance before asking for the security code.
    /// </summary>
    public async Task Enviar()
    {
        double comision = 0;

        // TipoComision 1 is a fixed amount and 2 a percentage of the amount; any other type means
        // no commission. For example, ValorComision "2.5" with type 2 and Monto 1000 gives 25, so
        // 1025 must not exceed SaldoAhorro. ValorComision is parsed with the current culture.
        if(SelectedMedioPago.TipoComision == 1)
        {
            comision = double.Parse(SelectedMedioPago.ValorComision);
        }else if(SelectedMedioPago.TipoComision == 2)
        {
            comision = (double.Parse(SelectedMedioPago.ValorComision) / 100) * (double)Monto;
        }

        if ((double)Monto + comision <= (double)CuentaAhorro.SaldoAhorro)
        {
            // The returned flag is not used; when the check reports an error, the code popup opens
            // alongside the code entry shown below.
            await VerifyExistNipAsync();
            await sheet.DismissAsync();
            Nip = string.Empty;
            IsVisibleNip = true;
        }
        else
        {
            await sheet.DismissAsync();
            await popupNavigation.PushAsync(new PopUpPage("Información", "No cuentas con el saldo suficiente para realizar esta transacción."));
        }
    }

    /// <summary>
    /// Sends the transfer with the entered security code. The code entry is hidden before the
    /// request, so on any failure the user must reopen it through Enviar.
    /// </summary>
    async Task Confirmar()
    {
        if (IsBusy)
            return;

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
                // IdUser is converted to a 64-bit integer; the beneficiary name falls back to the
                // alias when absent, and RFC, email and OTP are always sent empty.
                var transaccion = new SpeiRequest()
                {
                    IdUsuario = Convert.ToInt64(SettingsService.IdUser),
                    IdCuentaOrigen = (long)CuentaAhorro.IdCuentaAhorro,
                    IdMedioPago = SelectedMedioPago.IdMedioPago,
                    Importe = Monto,
                    CuentaDestino = CuentaDestinoSeleccionada.Clabe,
                    Concepto = Concepto,
                    CodigoSeguridad = Nip,
                    CodigoBanco = CuentaDestinoSeleccionada.NBanco,
                    GuardarCuentaDestino = GuardarCuenta,
                    NombreBeneficiario = CuentaDestinoSeleccionada.NombreBeneficiario ?? CuentaDestinoSeleccionada.Alias,
                    RfcBeneficiario = string.Empty,
                    EmailBeneficiario = string.Empty,
                    OtpToken = string.Empty,
                    NumeroReferencia = Referencia,
                };

                ResponseGeneric<SpeiResponse> response = await _speiService.PostAsync(transaccion);

                if (response != null)
                {
                    // A service error clears the selected destination, so the user must pick it
                    // again before retrying.
                    if (response.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"));
                        CuentaDestinoSeleccionada = null;
                        return;
                    }
                    // On success the flow continues with location reporting, which also navigates
                    // to the receipt.
                    await GetGeolocalizacion(CuentaAhorro, response);
                   
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"Error al procesar la transferencia"));
                }
            }
            catch (Exception ex)
            {
                // Same message rule as Refresh, except that the gateway case also appends the
                // exception text.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-Ocurrió un error al procesar la transferencia -" + ex.Message));
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al procesar la transferencia"));
                }

            }

        });
    }

    /// <summary>
    /// Reports where a completed transfer was made, then opens its receipt. It depends on
    /// validatePermission leaving a fix in location; without one it only shows an error.
    /// </summary>
    private async Task GetGeolocalizacion(CuentaAhorro cuentaAhorro, ResponseGeneric<SpeiResponse> response)
    {
        await validatePermission();

        if (location != null)
        {
            try
            {
                IEnumerable<Placemark> placemarks = await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);
                Placemark placemark = placemarks?.FirstOrDefault();

                // Joins sub-locality, street, number and locality with single spaces; any failure,
                // including no placemark, leaves an empty address.
                address = placemark.SubLocality + " " + placemark.Thoroughfare + " " + placemark.SubThoroughfare + " " + placemark.Locality;
            }
            catch
            {
                address = "";
            }

            var idDispocitivo = new GetDeviceInfo().GetDeviceId();

            // Operacion "1" and the transaction id from the SPEI response link this report to the
            // transfer, together with the device id and the account number.
            var geolocalizacion = await _geolocalizacionService.PostGeolocalizacionServicio(new GeolocalizacionRequest()
            {
                Longitud = location.Longitude.ToString(),
                Latitud = location.Latitude.ToString(),
                Ubicacion = address.Trim(),
                Operacion = "1",
                Id_operacion = response.Result.IdTransaccion.ToString() ?? "1",
                Id_dispositivo = idDispocitivo,
                Numero_cuenta = CuentaAhorro.NoCuenta.ToString(),
                Escenario = ""
            });

            if (geolocalizacion != null)
            {
                // A reporting error clears the destination and keeps the user on this page without
                // showing the receipt.
                if (geolocalizacion.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{geolocalizacion.Message}-"));
                    CuentaDestinoSeleccionada = null;
                    return;
                }
                ComprobanteModel comprobante = new ComprobanteModel() { IdCuenta = CuentaAhorro.IdCuentaAhorro, IdTransaccion = response.Result.IdTransaccion, CuentaAhorro = CuentaAhorro, EsTransferencia = true };

                // Pops this page first so the receipt replaces it, then opens ComprobantePage with
                // the receipt model under the key "Comprobante"; a null service result leads to
                // neither step.
                await Application.Current.MainPage.Navigation.PopAsync();
                var parameters = new Dictionary<string, object> { { "Comprobante", comprobante } };
                await Shell.Current.GoToAsync($"ComprobantePage",true, parameters);

            }
        }
        else
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", $"Error al obtener la ubicación del dispositivo"));
        }
    }

    /// <summary>
    /// Rebuilds the destination list: a blank placeholder entry first, then every saved destination
    /// with a rotating color, optionally selects one by id, and finally swaps bank codes for bank
    /// names.
    /// </summary>
    async Task ConsultarCuentasDestino(long? idDestinatario = null)
    {
        // The list is replaced before the request, so on failure it holds only the placeholder.
        CuentasDestino = new ObservableCollection<ContactoModel>()
        {
            new ContactoModel()
            {
                NombreBeneficiario = string.Empty,
            }
        };

        var response = await _cuentaDestinoService.GetAsync();
       
        Console.WriteLine("Cuentas guardadas " + response.Count);

        if (response != null)
        {
            // One palette is read for the whole list so colors rotate across contacts.
            var colors = Colors();
            var index = 0;
            // The search list is rebuilt only while the panel is open, so its results match the
            // refreshed data.
            if(IsOpenBuscadorDestinatario)
            {
                CuentasDestinoBusqueda = new ObservableCollection<ContactoModel>();
            }

            response.ForEach(x =>
            {
                var item = new ContactoModel()
                {
                    Alias = x.Alias,
                    IsDefault = x.IsDefault,
                    NumeroTarjeta = x.NumeroTarjeta,
                    Clabe = x.Clabe,
                    EmailBeneficiario = x.EmailBeneficiario,
                    FechaActualizacion = x.FechaActualizacion,
                    FechaAlta = x.FechaAlta,
                    IdDestinatario = x.IdDestinatario,
                    IdCliente = x.IdCliente,
                    NBanco = x.NBanco,
                    NombreBeneficiario = x.NombreBeneficiario,
                    RfcBeneficiario = x.RfcBeneficiario,
                    Status = x.Status,
                    Tipo = x.Tipo,
                    NombreBanco = x.NBanco,
                    BgColor = (Color)colors[index],
                };

                // Cycles through the palette: with its seven entries, contacts 1 to 7 take indexes
                // 0 to 6 and the eighth starts again at 0.
                index = index != colors.Count - 1 ? index + 1 : index = 0;
                CuentasDestino.Add(item);

                if(IsOpenBuscadorDestinatario && item.IsNueva != true)
                {
                    CuentasDestinoBusqueda.Add(item);
                }

                Console.WriteLine("Alias: "+x.Alias + "\nNBanco" + x.NBanco);
            });

            // Selecting through the property runs its side effects; no match selects null.
            if (idDestinatario.HasValue)
            {
                var val = CuentasDestino.FirstOrDefault(x => x.IdDestinatario == idDestinatario);
                CuentaDestinoSeleccionada = val;
            }
            // Fetches the banks again here instead of reusing Bancos, because ConsultarBancos may
            // not have finished yet.
            var dictioBancos = await ConsultarDiccionarioBancos();

            foreach (var destino in CuentasDestino)
            {
                // Destinations whose code is empty or unknown keep the raw code set earlier as
                // NombreBanco.
                if (!string.IsNullOrEmpty(destino.NBanco) && dictioBancos.ContainsKey(destino.NBanco))
                {
                    destino.NombreBanco = dictioBancos[destino.NBanco];
                }
            }
        }
    }

    #endregion

    #region Metodos

    /// <summary>
    /// Checks the manual destination fields, showing the first problem found; it also returns false
    /// while busy, with no message.
    /// </summary>
    public async Task<Boolean> ValidarDatosNuevaCuenta()
    {
        if (IsBusy)
            return false;

        if (string.IsNullOrEmpty(Beneficiario))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", $"Es necesario ingresar el nombre del beneficiario"));
            return false;
        }

        if (string.IsNullOrEmpty(CuentaClabe))
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", $"Es necesario ingresar la Clabe o No. Tarjeta"));
            return false;
        }

        // Lengths 15 through 18 inclusive pass: for example, 16 or 18 characters are accepted,
        // while 14 or 19 are rejected.
        if (CuentaClabe.Length < 15 || CuentaClabe.Length > 18)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", $"La Clabe o No. Tarjeta debe tener más de 15 y menos de 18 caracteres"));
            return false;
        }

        if (BancoSeleccionado == null)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", $"Es necesario seleccionar el Banco"));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fills the existing Bancos collection; it is async void, so callers cannot await it and
    /// errors surface only as the popup.
    /// </summary>
    public async void ConsultarBancos()
    {
        try
        {
            var response = await _bancoService.GetAsync();

            // A null response adds nothing.
            response?.ForEach(x =>
            {
                Bancos.Add(x);
            });
        }
        catch (Exception)
        {
            await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al obtener la información"));
        }
    }

    /// <summary>
    /// Builds a code-to-name map from a fresh bank request; a repeated code keeps the last name.
    /// </summary>
    public async Task<Dictionary<string, string>> ConsultarDiccionarioBancos()
    {
        var response = await _bancoService.GetAsync();
        var diccionarioBancos = new Dictionary<string, string>();

        response.ForEach(x =>
        {
            // The indexer overwrites instead of throwing on duplicate codes.
            diccionarioBancos[x.Codigo] = x.Nombre;
        });

        return diccionarioBancos;
    }

    /// <summary>
    /// Reads color resources from the application dictionary; a missing key leaves null in its
    /// slot. The returned list has seven entries, the fixed length ConsultarCuentasDestino cycles
    /// through.
    /// </summary>
    private List<object> Colors()
    {
        Application.Current.Resources.TryGetValue("Secondary", out var colorSecondary);
        Application.Current.Resources.TryGetValue("Fuchsia", out var colorFuchsia);
        Application.Current.Resources.TryGetValue("Grape", out var colorGrape);
        Application.Current.Resources.TryGetValue("Cyan100Accent", out var colorCyan);
        Application.Current.Resources.TryGetValue("Primary", out var colorBlue);
        Application.Current.Resources.TryGetValue("Gray50", out var colorGray50);
        Application.Current.Resources.TryGetValue("Success", out var colorSuccess);

        return new List<object>() { colorSecondary, colorFuchsia, colorGrape, colorCyan, colorBlue,colorGrape,colorSuccess };
    }

    /// <summary>
    /// Highlights with a stroke of 3 each entry whose IdDestinatario equals the selection's, and
    /// sets 0 on the rest, or on all when nothing is selected.
    /// </summary>
    private void ActualizarDestinoSeleccionado() 
    {
        if (CuentasDestino != null)
        {
            foreach (var destino in CuentasDestino) 
            {
                destino.StrokeThickness = (CuentaDestinoSeleccionada!= null && destino.IdDestinatario == CuentaDestinoSeleccionada.IdDestinatario) ? 3 : 0;
            }
        }
    }

    /// <summary>
    /// Opens the destination search with every entry not marked IsNueva listed.
    /// </summary>
    async Task MostrarBuscadorDestinatarioAsync()
    {
        if (IsBusy)
            return;

        await IsBusyFor(async () =>
        {
            // The panel opens only after a half-second delay.
            await Task.Delay(500);
            IsOpenBuscadorDestinatario = true;
            CuentasDestinoBusqueda = new ObservableCollection<ContactoModel>();
            // The flag is already true, so this assignment goes through BuscarCuentaDestino; the
            // next line then adds the unfiltered entries.
            BusquedaDestinatarioText = string.Empty;
            CuentasDestino.Where(x=>x.IsNueva != true).ToList().ForEach(x => CuentasDestinoBusqueda.Add(x));
        });
    }

    /// <summary>
    /// Replaces the search results with entries matching the text; async void so the catch can
    /// await its popup.
    /// </summary>
    async void BuscarCuentaDestino(string filter)
    {
        // While busy the current results stay unchanged.
        if (IsBusy)
            return;

        try
        {
            // Upper-casing both sides makes the match case-insensitive: "ana" matches a name such
            // as "Mariana". An empty filter matches every entry with a non-null name, card number
            // or CLABE.
            filter = filter.ToUpper();
            var existeCuentaDestino = CuentasDestino.Where(x =>x.IsNueva != true &&
                    ((x.Nombre != null && x.Nombre.ToUpper().Contains(filter)) ||
                    (x.NumeroTarjeta != null && x.NumeroTarjeta.ToUpper().Contains(filter)) ||
                    (x.Clabe != null && x.Clabe.ToUpper().Contains(filter)))).ToList();

            CuentasDestinoBusqueda = new ObservableCollection<ContactoModel>();
            existeCuentaDestino.ForEach(x => CuentasDestinoBusqueda.Add(x));
        }
        catch (Exception ex)
        {
            if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", $"-Ocurrió un error al obtener la información-"));
            }
            else
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al obtener la información"));
            }

        }
    }

    /// <summary>
    /// Deletes a saved destination by IdDestinatario and reloads the list.
    /// </summary>
    async Task RemoveContact(ContactoModel contacto)
    {
        if (IsBusy)
            return;

        await IsBusyFor(async () =>
        {
            try
            {
                var response = await _cuentaDestinoService.DeleteAsync(contacto.IdDestinatario);

                if (!response.Error)
                {
                    // The list is reloaded before the three-second pause, so the removal is
                    // visible before the confirmation appears.
                    await ConsultarCuentasDestino();
                    await Task.Delay(TimeSpan.FromSeconds(3));
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"Has eliminado con éxito el destinatario."));
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al eliminar el destinatario"));
                }
            }
            catch (Exception ex)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al eliminar el destinatario"));
            }
        });
    }

    #endregion
    //Geolocalizacion
    public async Task validatePermission()
    {
        try
        {
            // Obtains a medium-accuracy fix with a ten-second timeout and stores it in location,
            // then reverse-geocodes it into address. Each kind of failure shows its own message.
            _isCheckingLocation = true;
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));

            // A new token source is created on every call and stored so CancelRequest can reach
            // it.
            cts2 = new CancellationTokenSource();
            // If this throws, location keeps the value from an earlier call.
            location = await Geolocation.GetLocationAsync(request, cts2.Token);

            if (location != null)
            {
                Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");

                try
                {
                    IEnumerable<Placemark> placemarks = await Geocoding.Default.GetPlacemarksAsync(location.Latitude, location.Longitude);
                    Placemark placemark = placemarks?.FirstOrDefault();

                    address = placemark.SubLocality + " " + placemark.Thoroughfare + " " + placemark.SubThoroughfare + " " + placemark.Locality;
                }
                catch
                {
                    address = "";
                }

            }
            else
            {
                // A null fix shows this message here, and GetGeolocalizacion shows its own one as
                // well.
                await popupNavigation.PushAsync(new PopUpPage("Información", $"Error al obtener la ubicación del dispositivo"));
            }
        }
        catch (FeatureNotSupportedException fnsEx)
        {
            // El característica no es compatible con el dispositivo.
            _ = fnsEx;
            var popUp = new PopUpPage("Información", $"Error al obtener la ubicación.");
            await popupNavigation.PushAsync(popUp);
            // After the popup's PopupClosedTask completes with a non-null result, the user is
            // taken back one page.
            if (await popUp.PopupClosedTask != null)
                await Shell.Current.GoToAsync("..");

        }
        catch (FeatureNotEnabledException fneEx)
        {
            // La característica no está habilitada en el dispositivo.
            _ = fneEx;
            var popUp = new PopUpPage("Información", $"Error al obtener la ubicación, verifique que tenga el sensor de ubicación activo.");
            await popupNavigation.PushAsync(popUp);
            if (await popUp.PopupClosedTask != null)
                await Shell.Current.GoToAsync("..");

        }
        catch (PermissionException pEx)
        {
            // Permiso no concedido.
            _ = pEx;
            var popUp = new PopUpPage("Información", $"Permiso denegado, verifique que haya otorgado el permiso de localización.");
            await popupNavigation.PushAsync(popUp);
            // For a denied permission, the app's system settings page opens instead of navigating
            // back.
            if (await popUp.PopupClosedTask != null)
                AppInfo.Current.ShowSettingsUI();

        }
        catch (Exception ex)
        {
            // Manejar las excepciones generales aquí.
            _ = ex;
            var popUp = new PopUpPage("Información", $"Error al obtener la ubicación, intente más tarde.");
            await popupNavigation.PushAsync(popUp);
            if (await popUp.PopupClosedTask != null)
                await Shell.Current.GoToAsync("..");
        }
        finally
        {
            // The flag is cleared before CancelRequest, whose check then sees no lookup in
            // progress.
            _isCheckingLocation = false;
            CancelRequest();
        }
    }
    private bool _isCheckingLocation;
    /// <summary>
    /// Last fix from validatePermission, read by GetGeolocalizacion.
    /// </summary>
    Location location;
    CancellationTokenSource cts2;
    /// <summary>
    /// Cancels the pending location request only while a lookup is in progress and its token has
    /// not been cancelled yet.
    /// </summary>
    public void CancelRequest()
    {
        if (_isCheckingLocation && cts2 != null && !cts2.IsCancellationRequested)
            cts2.Cancel();
    }

}
