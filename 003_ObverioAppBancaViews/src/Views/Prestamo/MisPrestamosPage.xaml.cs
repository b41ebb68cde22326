/*
 * Loan list page that binds to an injected view model and refreshes it each time it appears. While
 * the settings flag ShowSplash is set, the main grid is hidden behind a floating view for
 * SplashTime, then the flag is cleared.
 */
using Obverio.App.Banca.Views.ViewModels.Prestamo;
using Obverio.App.Banca.Models.Services.Settings;
namespace Obverio.App.Banca.Views.Views.Prestamo;
public partial class MisPrestamosPage : ContentPage
{
    private readonly MisPrestamosViewModel _viewModel;
    private readonly ISettingsService _settingsService;
    public MisPrestamosPage(MisPrestamosViewModel viewModel,ISettingsService settingsService)
    {
        _viewModel = viewModel;
        _settingsService = settingsService;
        BindingContext = _viewModel;
        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();
    }
    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the hardware back button, so this page cannot be left that way.
        return true;
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
       
    }
    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (_viewModel is not null)
        {
            _viewModel.RefreshCommand.Execute(null);
            if (_settingsService.ShowSplash)
            {
                MainGrid.IsVisible = false;
                FloatingView.IsOpen = true;
                await Task.Delay(_settingsService.SplashTime);
                MainGrid.IsVisible = true;
                FloatingView.IsOpen = false;
                // Clearing the flag makes later appearances skip the splash and show the grid at
                // once.
                _settingsService.ShowSplash = false;
            }
          
        }
    }
}
