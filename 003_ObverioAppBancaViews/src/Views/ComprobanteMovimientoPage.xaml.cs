/*
 * Attaches the injected ComprobanteMovimientoViewModel as binding context, then loads the page's
 * XAML.
 */
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class ComprobanteMovimientoPage : ContentPage
{
    public ComprobanteMovimientoPage(ComprobanteMovimientoViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
