/*
 * Gives the injected DetallePrestamoViewModel to the page as binding context, then loads its XAML.
 */
using Obverio.App.Banca.Views.ViewModels.Prestamo;

namespace Obverio.App.Banca.Views.Views.Prestamo;

public partial class DetallePrestamoPage : ContentPage
{
    public DetallePrestamoPage(DetallePrestamoViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
