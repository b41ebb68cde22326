using Mopups.Interfaces;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;

namespace Obverio.App.Banca.Views.ViewModels;

/// <summary>
/// Turns biometric authentication on or off. The choice is kept in the settings, where the login,
/// transfer and QR flows read it.
/// </summary>
public class BiometricoViewModel : ViewModelBase
{
    private IPopupNavigation popupNavigation;

    public bool AutenticacionBiometrica
    {
        get => SettingsService.AutenticacionBiometrica;
        set
        {
            SettingsService.AutenticacionBiometrica = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(SwitchText));
        }
    }

    public string SwitchText => AutenticacionBiometrica ? "Activada" : "Desactivada";

    public BiometricoViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService)
        : base(dialogService, navigationService, settingsService)
    {
        this.popupNavigation = popupNavigation;
    }

    public async Task closePopUps()
    {
        await popupNavigation.PopAsync();
    }
}
