/*
 * Hosts the recurring-service payment screen: binds the injected view model, refreshes it on each
 * reappearance after initialization, shows a masked card number, closes pop-ups on leaving,
 * records the tapped service and sizes the service list to a share of screen height by platform.
 */
using System.CodeDom.Compiler;

using Obverio.App.Banca.Models.Entities.PagoServicios;
using Obverio.App.Banca.Views.ViewModels.PagoServicios;

namespace Obverio.App.Banca.Views.Views.PagoServicios;

public partial class ServiciosRecurrentesPage : ContentPageBase
{
    private readonly ServiciosRecurrentesViewModel _viewModel;
    public ServiciosRecurrentesPage(ServiciosRecurrentesViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        #nullable disable
        InitializeComponent();
        #nullable enable
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The refresh is skipped until the view model reports itself initialized.
        if (_viewModel.IsInitialized)
        {
            _viewModel.RefreshCommand.Execute(null);
        }

        _viewModel.NoTarjeta = string.Empty;
        // Keeps characters from index 12 onward, so a 16-digit account shows its last four; a
        // value under 12 characters throws.
        _viewModel.NoTarjeta = "**** **** **** " + _viewModel.CuentaAhorro.NoCuenta[12..];
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    private void TapGestureRecognizer_SelectedServicio(object sender, TappedEventArgs e)
    {
        object obj = (sender as Element)!.BindingContext;
        if(obj != null)
        {
            // The cast throws if the tapped element's context is not a ServicioRecurrente.
            _viewModel.SelectedServicio = (ServicioRecurrente)obj;
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
        // Converts pixels to device-independent units, e.g. 2400 / 3 = 800, giving 200 on Android.
        var _DisplayHeight = displayInfo.Height / displayInfo.Density;

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            collectionServicios.HeightRequest = _DisplayHeight * 0.25;
        }
        else if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            collectionServicios.HeightRequest = _DisplayHeight * 0.27;
        }
    }
}
