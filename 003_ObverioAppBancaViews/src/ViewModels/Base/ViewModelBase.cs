using CommunityToolkit.Mvvm.ComponentModel;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;

namespace Obverio.App.Banca.Views.ViewModels.Base;

/// <summary>
/// Base of every view model: property change notification (SetProperty, OnPropertyChanged), the
/// busy flag the Loading overlays bind to, and the shared dialog, navigation and settings services.
/// </summary>
public abstract class ViewModelBase : ObservableObject, IViewModelBase
{
    private long _isBusy;

    public IDialogService DialogService { get; }

    public ISettingsService SettingsService { get; }

    public bool IsInitialized { get; set; }

    /// <summary>
    /// True while at least one IsBusyFor call is running, so a nested call does not clear it early.
    /// </summary>
    public bool IsBusy => Interlocked.Read(ref _isBusy) > 0;

    protected ViewModelBase(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService)
    {
        DialogService = dialogService;
        SettingsService = settingsService;
    }

    public virtual Task InitializeAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Marks the view model busy while the work runs; the flag is cleared even when it throws.
    /// </summary>
    public async Task IsBusyFor(Func<Task> unitOfWork)
    {
        Interlocked.Increment(ref _isBusy);
        OnPropertyChanged(nameof(IsBusy));

        try
        {
            await unitOfWork();
        }
        finally
        {
            Interlocked.Decrement(ref _isBusy);
            OnPropertyChanged(nameof(IsBusy));
        }
    }
}
