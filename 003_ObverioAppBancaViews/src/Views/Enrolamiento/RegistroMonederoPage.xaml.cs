/*
 * Page whose XAML bindings resolve against the view model passed to its constructor.
 */
using Obverio.App.Banca.Views.ViewModels.Enrolamiento;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class RegistroMonederoPage : ContentPage
{
    RegistroMonederoViewModel _viewModel;
    public RegistroMonederoPage(RegistroMonederoViewModel viewModel)
    {
        _viewModel = viewModel;
        // Assigned before InitializeComponent, so the XAML-built controls inherit this context as
        // they are created.
        BindingContext = _viewModel;

        InitializeComponent();

    }
}
