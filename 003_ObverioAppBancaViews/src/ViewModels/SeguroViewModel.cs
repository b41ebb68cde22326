/*
 * Backs a page that shows one Seguro received through Shell navigation. ApplyQueryAttributes
 * stores it and sets HasUrl, and two commands either open a given link with the system launcher or
 * navigate to WebViewPage with the Seguro's Url passed in the query. Both commands return at once
 * if IsBusy is already set, then run their work inside IsBusyFor.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using System.Windows.Input;
using Obverio.App.Banca.Models.Entities.Membresias;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;

namespace Obverio.App.Banca.Views.ViewModels;

public class SeguroViewModel : ViewModelBase, IQueryAttributable
{
    private Seguro _seguro;
    public Seguro Seguro { get => _seguro; set => SetProperty(ref _seguro, value); }
    
    private bool _hasUrl;
    public bool HasUrl { get => _hasUrl; set => SetProperty(ref _hasUrl, value);}
    
    public SeguroViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
    {
        // AbrirEnlaceCommand receives the link to open as its command parameter.
        AbrirEnlaceCommand = new AsyncRelayCommand<string>(AbrirEnlaceAsync);
        OpenTerminosCondicionesCommand = new AsyncRelayCommand(AbrirTerminosCondicionesAsync);
    }
    
    private async Task AbrirTerminosCondicionesAsync()
    {
        if (IsBusy) return;
        await IsBusyFor(async () =>
        {
            if (string.IsNullOrEmpty(Seguro.Url)) return;
            // EscapeDataString keeps characters such as ? and & in the Url from breaking the
            // route's query, so "?a=1" is sent as "%3Fa%3D1".
            await Shell.Current.GoToAsync($"WebViewPage?url={Uri.EscapeDataString(Seguro.Url)}");
        });
    }
    
    private async Task AbrirEnlaceAsync(string url)
    {
        if (IsBusy) return;
        await IsBusyFor(async () =>
        {
            await Launcher.OpenAsync(url);
        });
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The indexer needs the "Seguro" key to be present, and the as cast yields null for any
        // other type, which makes HasUrl false.
        Seguro = query["Seguro"] as Seguro;
        HasUrl = !string.IsNullOrEmpty(Seguro?.Url);
    }

    public ICommand AbrirEnlaceCommand { get; }
    public ICommand OpenTerminosCondicionesCommand { get; }
}
