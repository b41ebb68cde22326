/*
 * Shows a page whose bindings read from the view model passed into its constructor.
 */
using Obverio.App.Banca.Views.ViewModels.PagoServicios;

namespace Obverio.App.Banca.Views.Views.PagoServicios;

public partial class ImageTokenPage : ContentPage
{
    public ImageTokenViewModel _viewModel;
    
    public ImageTokenPage(ImageTokenViewModel viewModel)
    {
        _viewModel = viewModel;
        // Set before InitializeComponent, so the XAML controls inherit this view model when they
        // are created.
        BindingContext = _viewModel;
        InitializeComponent();
    }
}
