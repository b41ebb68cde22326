/*
 * Backs the registration choice screen. Each of its two commands navigates by Shell route to the
 * wallet or the membership registration page, and taps are ignored while a previous navigation is
 * busy.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento;

public class RegistroViewModel : ViewModelBase
{
    public ICommand RegistrateWalletTappedCommand { get; }
    public ICommand RegistrateMembershipTappedCommand { get; }

    public RegistroViewModel(IDialogService dialogService, INavigationService navigationService,
        ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
    {
        RegistrateWalletTappedCommand = new AsyncRelayCommand(RegistrateWalletTappedAsync);
        RegistrateMembershipTappedCommand = new AsyncRelayCommand(RegistrateMembershipTappedAsync);
    }

    /// <summary>
    /// Navigation runs inside IsBusyFor without animation, so a second tap during the transition
    /// returns early.
    /// </summary>
    private async Task RegistrateMembershipTappedAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            await Shell.Current.GoToAsync("RegistroMembresiaPage", false); });
    }

    /// <summary>
    /// The same pattern as the membership command, targeting the RegistroMonederoPage route.
    /// </summary>
    private async Task RegistrateWalletTappedAsync()
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            await Shell.Current.GoToAsync("RegistroMonederoPage", false);
        });
    }
}
