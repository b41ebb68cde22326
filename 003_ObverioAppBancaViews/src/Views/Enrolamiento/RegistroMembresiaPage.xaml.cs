/*
 * Page whose XAML binds to a view model passed in through its constructor.
 */
using Obverio.App.Banca.Views.ViewModels.Enrolamiento;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class RegistroMembresiaPage : ContentPage
{
    RegistroMembresiaViewModel _viewModel;

    public RegistroMembresiaPage(RegistroMembresiaViewModel viewModel)
    {
        _viewModel = viewModel;
        // Set before InitializeComponent, so bindings created while the XAML loads already resolve
        // against the view model.
        BindingContext = _viewModel;
        InitializeComponent();
    }
}
