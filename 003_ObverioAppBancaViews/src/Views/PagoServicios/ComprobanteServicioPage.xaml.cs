/*
 * Shows a service-payment receipt page bound to an injected view model, with the Shell tab bar and
 * navigation bar hidden.
 */
namespace Obverio.App.Banca.Views.Views.PagoServicios;

using Obverio.App.Banca.Views.ViewModels.PagoServicios;

public partial class ComprobanteServicioPage : ContentPage
{
    public ComprobanteServicioViewModel _comprobanteServicio;

    public ComprobanteServicioPage(ComprobanteServicioViewModel comprobanteServicio)
    {
        _comprobanteServicio = comprobanteServicio;
        BindingContext = _comprobanteServicio;

        // These attached properties apply only to this page, so other Shell pages keep their bars.
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, false);

        InitializeComponent();
    }
}
