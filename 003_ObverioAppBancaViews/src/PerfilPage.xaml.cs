/*
 * Shows the profile screen, bound to an injected view model, with the shell navigation bar hidden
 * and the back button blocked. Taps open the biometric or code-recovery routes, and each later
 * appearance hides the OTP token and re-runs the view model's refresh.
 */
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views;

public partial class PerfilPage : ContentPageBase
{

    private readonly PerfilViewModel _viewModel;

    public PerfilPage(PerfilViewModel viewModel)
    {

        _viewModel = viewModel;
    
        // Set before InitializeComponent, so XAML bindings resolve against the view model as they
        // are created.
        BindingContext = _viewModel;

        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        // Marca como manejado el evento del botón de retroceso
        return true;
    }

    private void Biometrico_OnTapped(object? sender, TappedEventArgs e)
    {
        Shell.Current.GoToAsync("BiometricoPage");
    }

    private void OlvidaCodigo_OnTapped(object? sender, TappedEventArgs e)
    {
        Shell.Current.GoToAsync("RecuperaCodigoPage");
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Skipped until the view model reports it is initialized, so the first appearance does not
        // trigger a refresh.
        if (_viewModel.IsInitialized)
        {
            _viewModel.IsVisibleTokenOTP = false;
            _viewModel.RefrechCommand.Execute(null);
        }
    }
}
