/*
 * Binds the page to the injected view model and hides the Shell tab and navigation bars, then
 * sends taps either to back navigation, to a pop to the navigation root, or to the view model's
 * WhatsApp and phone commands.
 */
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class RecuperaCodigoPage : ContentPageBase
{
    private readonly RecuperaCodigoViewModel _viewModel;

    public RecuperaCodigoPage(RecuperaCodigoViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, false);

        InitializeComponent();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
    }
    
    private void GoBackPerfil_OnTapped(object sender, TappedEventArgs e)
    {
        // The relative route ".." goes back one page in Shell navigation.
        Shell.Current.GoToAsync("..");
    }
    
    private async void CancelButton_Clicked(object sender, EventArgs e)
    {
        // Clears every page above the root of this navigation stack.
        await Navigation.PopToRootAsync();
    }
    
    private void TapWhatsapp_Tapped(object sender, TappedEventArgs e)
    {
        // The command gets a null parameter.
        _viewModel.WhatsappCommand.Execute(null);
    }

    private void TapTelefono_Tapped(object sender, TappedEventArgs e)
    {
        _viewModel.TelefonoCommand.Execute(null);
    }
}
