/*
 * Shows a page bound to its view model, with the navigation bar hidden and the back button
 * blocked. Each time it appears with an initialized view model, it refreshes data and may show a
 * splash overlay for a set time.
 */
using Obverio.App.Banca.Helpers;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views;

public partial class MembresiaPage : ContentPageBase
{
    private readonly MembresiaViewModel _viewModel;
    private readonly ISettingsService _settingsService;

    public MembresiaPage(MembresiaViewModel viewModel, ISettingsService settingsService)
    {
        _viewModel = viewModel;
        _settingsService = settingsService;

        BindingContext = _viewModel;
        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the back press, so this page cannot be left that way.
        return true;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (_viewModel.IsInitialized)
        {
            _viewModel.RefreshCommand.Execute(null);

            if (_settingsService.ShowSplash)
            {
                MainGrid.IsVisible = false;
                FloatingView.IsOpen = true;
                await Task.Delay(_settingsService.SplashTime);
                MainGrid.IsVisible = true;
                FloatingView.IsOpen = false;
                // Clearing the flag after the delay means later appearances skip the splash unless
                // the setting is turned on again.
                _settingsService.ShowSplash = false;
            }
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        // Rounds the height down to a whole hundred, so 745 gives 700.
        var newHeight = Math.Floor(height / 100) * 100;
        base.OnSizeAllocated(width, height);
        MainList.WidthRequest = width;
        MainList.HeightRequest = newHeight;
    }
}
