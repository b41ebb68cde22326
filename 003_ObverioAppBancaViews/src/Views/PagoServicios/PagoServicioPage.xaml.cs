/*
 * Hosts PagoServicioViewModel. Each time the page appears it runs the view model's item and help
 * load commands, and when the page leaves it asks the view model to close its popups.
 */
using Obverio.App.Banca.Views.ViewModels.PagoServicios;

namespace Obverio.App.Banca.Views.Views.PagoServicios;

public partial class PagoServicioPage : ContentPage
{
    private readonly PagoServicioViewModel _viewModel;

    public PagoServicioPage(PagoServicioViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The payment and account arrive as query attributes before the page appears.
        _viewModel.ApperingItemsCommand.Execute(null);
        // Both commands run on every appearance, including a return from a page pushed above this
        // one.
        _viewModel.LoadHelpCommand.Execute(null);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }
}
