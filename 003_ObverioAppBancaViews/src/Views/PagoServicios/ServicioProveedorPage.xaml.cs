/*
 * Binds the page to its view model and refreshes it each time the page reappears, once the view
 * model reports it is initialized. It closes popups when the page leaves, sizes the service list
 * to the page, and passes a tapped item's data to the view model as the selected service.
 */
using Obverio.App.Banca.Views.ViewModels.PagoServicios;

namespace Obverio.App.Banca.Views.Views.PagoServicios;

public partial class ServicioProveedorPage : ContentPageBase {
    private readonly ServicioProveedorViewModel _viewModel;

    public ServicioProveedorPage(ServicioProveedorViewModel viewModel) {
        _viewModel = viewModel;
        BindingContext = _viewModel;

        InitializeComponent();
    }


    protected override void OnAppearing() {
        base.OnAppearing();

        // Skips the refresh while the view model is not yet initialized.
        if (_viewModel.IsInitialized) {
            _viewModel.RefreshCommand.Execute(null);
        }
    }

    protected override void OnDisappearing() {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }
    protected override void OnSizeAllocated(double width, double height) {
        base.OnSizeAllocated(width, height);
        collectionServicios.HeightRequest = height;
        collectionServicios.WidthRequest = width;
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e) {

        // The tapped element's binding context is its list item; a non-null context of another
        // type makes the cast below throw.
        var servicio = (sender as Element).BindingContext;

        if (servicio != null) {
            _viewModel.SelectedServicio = (global::Obverio.App.Banca.Models.Entities.PagoServicios.Servicio)servicio;
        }
    }
}
