/*
 * Drives a screen for restoring a security code (Nip). The user types a new code and picks email
 * or SMS, and the service is asked to send a validation code. On success the validation popup
 * opens; the typed CodeVal is then checked with the stored user id, and that popup gives way to a
 * confirmation popup. A support popup can open WhatsApp or the phone dialer with numbers from
 * settings. Popups are shown by setting bool properties the view binds to, and messages are pushed
 * through the popup navigation stack.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Mopups.Interfaces;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.RequestProvider;

namespace Obverio.App.Banca.Views.ViewModels;

public class RecuperaCodigoViewModel : ViewModelBase
{
    private readonly ICodigoSeguridadService _codigoSeguridadService;

    private IPopupNavigation popupNavigation;
    private string _nip;

    /// <summary>
    /// The two switches pick the delivery channel. If both are on, SendCodigoAsync checks email
    /// first, so only email is used.
    /// </summary>
    private bool _switchPhone;
    private bool _switchEmail;
    
    /// <summary>
    /// Backs the popup where the user types the validation code. It opens only after the email or
    /// SMS request succeeds.
    /// </summary>
    private bool _isNipPopupOpen2;
    /// <summary>
    /// Set to true only after the validation code is accepted in SendCodeValPopUpAsync.
    /// </summary>
    private bool _confirmationPopUpOpen;
    
    private bool _isSoportePopupOpen;
    public bool IsSoportePopupOpen
    {
        get => _isSoportePopupOpen;
        set
        {
            _isSoportePopupOpen = value;
            OnPropertyChanged(nameof(IsSoportePopupOpen));
        }
    }

    /// <summary>
    /// Holds the most recent response from the send or exist-check calls. Each call overwrites it.
    /// </summary>
    private CodigoSeguridadResponse _codeSecurity;
    /// <summary>
    /// Holds the validation code the user received and typed in. It is cleared on success or when
    /// the popup is closed.
    /// </summary>
    private string _codeVal;

    public string Nip
    {
        get => _nip;
        set => SetProperty(ref _nip, value);
    }

    public bool IsNipPopupOpen2
    {
        get => _isNipPopupOpen2;
        set
        {
            _isNipPopupOpen2 = value;
            OnPropertyChanged(nameof(IsNipPopupOpen2));
        }
    }
    
    public bool ConfirmationPopupOpen
    {
        get => _confirmationPopUpOpen;
        set
        {
            _confirmationPopUpOpen = value;
            OnPropertyChanged(nameof(ConfirmationPopupOpen));
        }
    }

    public bool SwitchPhoneStateSms
    {
        get => _switchPhone;
        set
        {
            _switchPhone = value;
            OnPropertyChanged(nameof(SwitchPhoneStateSms));
        }
    }

    public bool SwitchEmailState
    {
        get => _switchEmail;
        set
        {
            _switchEmail = value;
            OnPropertyChanged(nameof(SwitchEmailState));
        }
    }

    public CodigoSeguridadResponse CodeSecurity
    {
        get => _codeSecurity;
        set => SetProperty(ref _codeSecurity, value);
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

    public ICommand SendCodigoCommand { get; set; }
    public ICommand GoBackPerfilPageCommand { get; set; }
    
    public ICommand CloseNipPopupCommand { get; }
    public ICommand CloseConfirmationPopUpCommad { get; }
    public ICommand SendCodeValPopUpCommand { get; }
    
    public ICommand SoporteCommand { get; }
    public ICommand WhatsappCommand { get; }
    public ICommand TelefonoCommand { get; }

    /// <summary>
    /// requestProviderService is accepted but not stored. The other services go to the base class
    /// or to fields.
    /// </summary>
    public RecuperaCodigoViewModel(
        IPopupNavigation popupNavigation
        ,IDialogService dialogService
        ,INavigationService navigationService
        ,ISettingsService settingsService
        ,ICodigoSeguridadService codigoSeguridadService
        ,IRequestProvider requestProviderService
    ) : base(dialogService, navigationService, settingsService)
    {
        _codigoSeguridadService = codigoSeguridadService;

        SendCodigoCommand = new AsyncRelayCommand(SendCodigoAsync);
        GoBackPerfilPageCommand = new AsyncRelayCommand(GoBackPerfil);        
        CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);
        CloseConfirmationPopUpCommad = new AsyncRelayCommand(CloseConfirmationPopUp);
        SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
        
        SoporteCommand = new AsyncRelayCommand(OpenSoporteAsync);
        WhatsappCommand = new AsyncRelayCommand(OpenWhatsappAsync);
        TelefonoCommand = new AsyncRelayCommand(OpenTelefonoAsync);

        this.popupNavigation = popupNavigation;
    }
    
    async Task OpenSoporteAsync()
    {
        IsSoportePopupOpen = true;
    }

    /// <summary>
    /// Clears both inputs as well as closing the popup, so reopening it starts empty.
    /// </summary>
    async Task CloseNipPopupAsync()
    {
        IsNipPopupOpen2 = false;
        Nip = "";
        CodeVal = "";
    }
    
    async Task CloseConfirmationPopUp()
    {
        ConfirmationPopupOpen = false;
    }

    /// <summary>
    /// Overwrites CodeSecurity and returns its error flag, so true means the service reported a
    /// failure.
    /// </summary>
    async Task<bool> VerifyExistNipAsync()
    {
        CodeSecurity = await _codigoSeguridadService.PostExistNipAsync();
        
        return CodeSecurity.error;
    }

    async Task OpenWhatsappAsync()
    {
        if (IsBusy)
            return;
        
        // The support popup is closed before launching. With no WhatsApp number configured, the
        // popup still closes and nothing opens.
        await IsBusyFor(async () =>
        {
            IsSoportePopupOpen = false;
            if (!string.IsNullOrEmpty(SettingsService.TelefonoWhatsapp))
            {
                var message = "Hola, necesito ayuda";
                // Only the message text is escaped, so its spaces and comma survive in the query
                // string. The phone number is appended as stored.
                await Launcher.OpenAsync(new Uri("https://api.whatsapp.com/send?phone=" + SettingsService.TelefonoWhatsapp + "&text=" + Uri.EscapeDataString(message)));
            }
        });
    }
    
    async Task OpenTelefonoAsync()
    {
        if (IsBusy)
            return;
        
        await IsBusyFor(async () =>
        {
            IsSoportePopupOpen = false;
            if (!string.IsNullOrEmpty(SettingsService.TelefonoSoporte))
            {
                PhoneDialer.Open(SettingsService.TelefonoSoporte ?? "");
            }
        });
    }

    async Task GoBackPerfil()
    {
        // Removes the top page from the popup stack.
        await popupNavigation.PopAsync(true);
    }

    async Task SendCodigoAsync()
    {
        if (IsBusy)
            return;
        
        await IsBusyFor(async () =>
        {
            // An empty Nip shows a prompt and returns. This skips the reset at the end, so the
            // chosen channel stays selected.
            if (string.IsNullOrEmpty(Nip))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el nuevo código de seguridad"));
                return;
            }
            else
            {
                // Email is tested before SMS. This ordering decides the outcome when both switches
                // are on.
                if (SwitchEmailState)
                {
                    CodeSecurity = await _codigoSeguridadService.PostRestorationEmailNipAsync(Nip);
                    
                    if (!CodeSecurity.error)
                    {
                        // On success the validation popup opens and the inputs reset, so the form
                        // is empty if the user comes back.
                        IsNipPopupOpen2 = true;
                        Nip = "";
                        SwitchEmailState = false;
                        SwitchPhoneStateSms = false;
                    }
                    else
                    {
                        // The service message is wrapped in hyphens. The return skips the final
                        // reset, so the user can retry with the same Nip and channel.
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                        return;
                    }
                }
                else if (SwitchPhoneStateSms)
                {
                    CodeSecurity = await _codigoSeguridadService.PostRestorationSmsNipAsync(Nip);
                    
                    if (!CodeSecurity.error)
                    {
                        IsNipPopupOpen2 = true;
                        Nip = "";
                        SwitchEmailState = false;
                        SwitchPhoneStateSms = false;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + CodeSecurity.message + "-"));
                        return;
                    }
                }
                else
                {
                    // With no channel selected, control falls through to the reset below, so the
                    // typed Nip is cleared along with the prompt.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione un método de confirmación"));
                }
            }
            
            // Runs after a successful send, where it repeats the earlier reset, and after the
            // no-channel prompt. Error paths and the empty-Nip path return before reaching it.
            Nip = "";
            SwitchEmailState = false;
            SwitchPhoneStateSms = false;
        });
    }
    
    async Task SendCodeValPopUpAsync()
    {
        if (IsBusy)
            return;
        
        await IsBusyFor(async () =>
        {
            if (string.IsNullOrEmpty(CodeVal))
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"));
            }
            else
            {
                // The check pairs the user id kept in settings with the typed code. The result is
                // kept in a local, so CodeSecurity keeps the send response.
                var codigoSeguridad =
                    await _codigoSeguridadService.PostRestorationCode(SettingsService.IdUser, CodeVal);

                if (!codigoSeguridad.error)
                {
                    // The validation popup closes before the confirmation popup opens, so only one
                    // of them is shown.
                    CodeVal = "";
                    IsNipPopupOpen2 = false;
                    ConfirmationPopupOpen = true;
                }
                else
                {
                    // On failure CodeVal and the validation popup stay as they are, so the user
                    // can correct the code and try again.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + codigoSeguridad.message + "-"));
                    return;
                }
            }
        });
    }
}
