/*
 * Creates a MAUI page whose XAML bindings resolve against the view model passed to its
 * constructor.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class NotificacionDetallePage : ContentPage
{
    public Obverio.App.Banca.Views.ViewModels.NotificacionDetalleViewModel _viewModel;

    public NotificacionDetallePage(NotificacionDetalleViewModel viewModel)
    {
        InitializeComponent();
        
        _viewModel = viewModel;
        // Set after InitializeComponent, once the XAML controls exist, so their bindings pick up
        // this view model.
        BindingContext = _viewModel;
    }
}
